using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Rock.Enums.CheckIn;
using IxroVo.Utilities.CheckIn;
using IxroVo.UI.Views.CheckIn;
using Rock.ViewModels.Blocks.CheckIn;
using Rock.ViewModels.CheckIn;
using Rock.ViewModels.Rest.CheckIn;
using Rock.ViewModels.Utility;

namespace IxroVo.Utilities.CheckIn
{
    /// <summary>
    /// This class represents the current state of the check-in session.
    /// If during the proceess of constructing a new session an error occurs, the new session will be discarded.
    /// </summary>
    internal class CheckInSession
    {
        /// <summary>
        /// All of the attendee selections that have been made.
        /// </summary>
        public Dictionary<string, List<OpportunitySelectionBag>> AllAttendeeSelections { get; private init; } = new Dictionary<string, List<OpportunitySelectionBag>>();

        /// <summary>
        /// Attendances that are been recorded. These are attendances that either
        /// have been confirmed or are pending confirmation. Only use this for
        /// analytics purposes and not for determining state. This is a good place
        /// to check what was the actual code and details of the attendance is
        /// to build labels based on that attendance.
        /// </summary>
        public List<RecordedAttendanceBag> Attendances { get; private init; } = new List<RecordedAttendanceBag>();

        /// <summary>
        /// The unique identifier for this check-in session. It's used to track the same
        /// check-in session across multiple requests.
        /// </summary>
        public Guid SessionGuid { get; private init; } = Guid.NewGuid();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CheckInSession()
        {
            Screen = CheckInScreenType.None;
        }

        /// <summary>
        /// Allow a copy constructor so we can use the "with" expression.
        /// </summary>
        /// <param name="session"></param>
        private CheckInSession( CheckInSession session )
        {
            SessionGuid = session.SessionGuid;

            // Initial properties.
            Configuration = session.Configuration;
            KioskId = session.KioskId;
            SelfCheckIn = session.SelfCheckIn;

            // Validate
            Screen = session.Screen;
            CurrentFamily = session.CurrentFamily;
            Attendees = session.Attendees?.ToList();
            CurrentlyCheckedIn = session.CurrentlyCheckedIn?.ToList();

            // Person Selection
            SelectedAttendeeIds = session.SelectedAttendeeIds?.ToList();
            CurrentAttendeeId = session.CurrentAttendeeId;

            // Opportunities For Current Attendee
            AttendeeOpportunties = session.AttendeeOpportunties;
            SelectedAbilityLevel = session.SelectedAbilityLevel;
            SelectedArea = session.SelectedArea;
            SelectedGroup = session.SelectedGroup;
            SelectedLocation = session.SelectedLocation;
            SelectedSchedules = session.SelectedSchedules?.ToList();

            // Family Schedule Selection
            CurrentFamilyScheduleId = session.CurrentFamilyScheduleId;
            PossibleSchedules = session.PossibleSchedules?.ToList();

            // Data Tracking
            AllAttendeeSelections = session.AllAttendeeSelections?.ToDictionary( kvp => kvp.Key, kvp => kvp.Value.ToList() );
            Attendances = session.Attendances?.ToList();

            // Only used for initial load and subsequent calls.
            ConfigurationTemplateId = session.ConfigurationTemplateId;
            KioskId = session.KioskId;

            // Error details
            ErrorMessage = session.ErrorMessage;

            // Backing properties
            GetAttendeeOpportunities = session.GetAttendeeOpportunities;
            GetFamilyMembers = session.GetFamilyMembers;
            SaveAttendance = session.SaveAttendance;
            ConfirmAttendance = session.ConfirmAttendance;
            SaveFamily = session.SaveFamily;

            // Area / Location Filtering
            AreaIds = session.AreaIds?.ToList();
            LocationIds = session.LocationIds?.ToList();

            // Confirm Screen Instructions
            ScreenTemplate = session.ScreenTemplate;
        }

        /// <summary>
        /// The current screen being displayed.
        /// </summary>
        public CheckInScreenType Screen { get; init; }

        /// <summary>
        /// The current family being checked in.
        /// </summary>
        public ListItemBag CurrentFamily { get; private set; }

        /// <summary>
        /// All attendances that are currently in check-in for the family.
        /// </summary>
        public List<AttendanceBag> CurrentlyCheckedIn { get; set; }

        /// <summary>
        /// People that are available for check-in.
        /// </summary>
        public List<AttendeeBag> Attendees { get; private set; }

        /// <summary>
        /// The people that have been selected for check-in.
        /// </summary>
        public List<string> SelectedAttendeeIds { get; private init; }

        /// <summary>
        /// The person that options are currently being selected for.
        /// </summary>
        public string CurrentAttendeeId { get; private set; }

        /// <summary>
        /// The person that options are currently being selected for.
        /// </summary>
        public AttendeeBag CurrentAttendee => Attendees?.FirstOrDefault( a => a.Person.Id == CurrentAttendeeId );

        /// <summary>
        /// All the opportunities that are available for the current attendee.
        /// </summary>
        public OpportunityCollectionBag AttendeeOpportunties { get; private init; }

        /// <summary>
        /// The currently selected ability level.
        /// </summary>
        public CheckInItemBag SelectedAbilityLevel { get; private init; }

        /// <summary>
        /// The currently selected area for the current attendee.
        /// </summary>
        public CheckInItemBag SelectedArea { get; private init; }

        /// <summary>
        /// The currently selected group.
        /// </summary>
        public CheckInItemBag SelectedGroup { get; private init; }

        /// <summary>
        /// The currently selected location for the current attendee.
        /// </summary>
        public CheckInItemBag SelectedLocation { get; private init; }

        /// <summary>
        /// The currently selected schedule for the current attendee.
        /// </summary>
        public List<CheckInItemBag> SelectedSchedules { get; private init; }

        /// <summary>
        /// The schedule currently being worked with to create a new attendance.
        /// </summary>
        public string CurrentFamilyScheduleId { get; private init; }

        /// <summary>
        /// The schedules that are available for check-in.
        /// </summary>
        public List<ScheduleOpportunityBag> PossibleSchedules { get; private init; }

        /// <summary>
        /// Indicates if the data source will not have multiple family members in a single session.
        /// </summary>
        public bool SelfCheckIn { get; set; }

        /// <summary>
        /// Additional areas and location to filter by in addition to the
        /// ones specified in the configuration template. This is optional.
        /// </summary>
        public List<string> AreaIds { get; init; }
        public List<string> LocationIds { get; init; }

        /// <summary>
        /// The optional instructions that was part of the current screen template.
        /// </summary>
        public string ScreenTemplate { get; private set; }

        /// <summary>
        /// The configuration template we are using.
        /// </summary>
        public ConfigurationTemplateBag Configuration { get; init; }

        /// <summary>
        /// The kiosk identifier.
        /// </summary>
        public string KioskId { get; init; }

        /// <summary>
        /// The template identifier we are using.
        /// </summary>
        public string ConfigurationTemplateId { get; init; }

        /// <summary>
        /// An error message that will be displayed to the user.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Indicates if the loading screen should be shown.
        /// </summary>
        public bool ShowLoadingScreen
        {
            get
            {
                return _isLoading;
            }

            set
            {
                _isLoading = value;
                LoadingStatusChanged?.Invoke( this, System.EventArgs.Empty );
            }
        }
        public System.EventHandler LoadingStatusChanged;
        bool _isLoading;

        /// <summary>
        /// Used to retrieve the family members from the server.
        /// </summary>
        internal Func<FamilyMembersOptionsBag, Task<FamilyMembersResponseBag>> GetFamilyMembers { get; init; }

        /// <summary>
        /// Used to retrieve the attendee opportunity details from the server.
        /// </summary>
        internal Func<AttendeeOpportunitiesOptionsBag, Task<AttendeeOpportunitiesResponseBag>> GetAttendeeOpportunities { get; init; }

        /// <summary>
        /// Used to save the attendance to the server.
        /// </summary>
        internal Func<SaveAttendanceOptionsBag, Task<SaveAttendanceResponseBag>> SaveAttendance { get; init; }

        /// <summary>
        /// Used to confirm attendance to the server.
        /// </summary>
        internal Func<ConfirmAttendanceOptionsBag, Task<ConfirmAttendanceResponseBag>> ConfirmAttendance { get; init; }

        /// <summary>
        /// Used to save the family.
        /// </summary>
        internal Func<SaveFamilyOptionsBag, Task<SaveFamilyResponseBag>> SaveFamily { get; init; }

        /// <summary>
        /// Creates a new session with the specified screen set.
        /// </summary>
        /// <param name="screen"></param>
        /// <returns></returns>
        private Task<CheckInSession> WithScreenAsync( CheckInScreenType screen )
        {
            var newSession = new CheckInSession( this )
            {
                Screen = screen,
            };

            return Task.FromResult( newSession );
        }

        private async Task<CheckInSession> WithSaveAttendanceAsync( bool isPending )
        {
            if ( ConfigurationTemplateId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "ConfigurationTemplateId is required." );
            }
            else if ( !SelectedAttendeeIds.Any() )
            {
                throw new InvalidCheckInStateException( "SelectedAttendeeIds is required." );
            }

            // Flattens every stashed selection into one request per person and schedule. For
            // example, two people with two selections each give four requests, but only those
            // whose person is still in SelectedAttendeeIds are sent.
            var allAttendances = AllAttendeeSelections.SelectMany( ( kvp ) =>
            {
                return kvp.Value.Select( ( selection ) =>
                {
                    return new AttendanceRequestBag
                    {
                        PersonId = kvp.Key,
                        Selection = new OpportunitySelectionBag
                        {
                            AbilityLevel = selection.AbilityLevel,
                            Area = selection.Area,
                            Group = selection.Group,
                            Location = selection.Location,
                            Schedule = selection.Schedule
                        }
                    };
                } );
            } )
            .Where( a => SelectedAttendeeIds.Any( aId => aId == a.PersonId ) )
            .ToList();

            if ( !allAttendances.Any() )
            {
                throw new InvalidCheckInStateException( "No attendance records to create." );
            }

            var request = new SaveAttendanceOptionsBag
            {
                KioskId = this.KioskId,
                TemplateId = ConfigurationTemplateId,
                Session = new AttendanceSessionRequestBag
                {
                    Guid = SessionGuid,
                    IsPending = isPending,
                    FamilyId = CurrentFamily.Value
                },
                Requests = allAttendances,
            };

            // The same SessionGuid is sent on every save so the server can group pending saves and
            // confirm them together later.
            var response = await SaveAttendance( request );

            // If we didn't get a response, something is wrong.
            if ( response == null )
            {
                throw new Exception( "Failed to save the attendance." );
            }

            // The API returns a list of attendances that were saved.
            var newSession = new CheckInSession( this )
            {
                Attendances = Attendances.Concat( response.Attendances ).ToList(),
                AllAttendeeSelections = new Dictionary<string, List<OpportunitySelectionBag>>(),
                ScreenTemplate = response.Template
            };

            return newSession;
        }

        private async Task<CheckInSession> WithConfirmAttendanceAsync()
        {
            if ( ConfigurationTemplateId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "Template configuration is missing" );
            }

            var request = new ConfirmAttendanceOptionsBag
            {
                TemplateId = ConfigurationTemplateId,
                KioskId = KioskId,
                SessionGuid = SessionGuid
            };

            ShowLoadingScreen = true;
            var response = await ConfirmAttendance( request );
            ShowLoadingScreen = false;

            if ( response == null )
            {
                throw new Exception( "Failed to confirm attendance" );
            }

            // The API returns a list of attendances that are confirmed.
            // These are previously saved attendances that are pending confirmation.
            // We need to filter out any duplicates and update the list of attendances.
            var mergedAttendances = Attendances.ToList();

            for ( int i = 0; i < response.Attendances.Count; i++ )
            {
                var attendanceItem = response.Attendances[i];

                // When both ids are null they compare equal, so an entry with no attendance id can
                // replace another one that also has none.
                var preexistingIndex = mergedAttendances.FindIndex( a => a.Attendance?.Id == attendanceItem.Attendance?.Id );
                if ( preexistingIndex != -1 )
                {
                    // If the attendance already exists in the list, update it.
                    mergedAttendances[preexistingIndex] = attendanceItem;
                }
                else
                {
                    // If the attendance does not exist in the list, add it.
                    mergedAttendances.Add( attendanceItem );
                }
            }

            return new CheckInSession( this )
            {
                Attendances = mergedAttendances,
                AllAttendeeSelections = new Dictionary<string, List<OpportunitySelectionBag>>(),
                ScreenTemplate = response.Template
            };
        }

        /// <summary>
        /// Creates a new check-in session by sending the family information to the server.
        /// </summary>
        /// <param name="options">The options to use when sending the family information to the server.</param>
        /// <returns>A new session or an error session.</returns>
        public async Task<CheckInSession> WithSaveFamily( SaveFamilyOptionsBag options )
        {
            var response = await SaveFamily( options );

            if ( response == null )
            {
                throw new Exception( "Failed to save family" );
            }

            var newSession = new CheckInSession( this );

            return newSession;
        }

        /// <summary>
        /// Creates a new check-in session with a valid list of attendees.
        /// This creates a new session by sending the kiosk guid and the
        /// selected location and group to the back end. The back end may
        /// return back a serious of error codes which we then have to work
        /// back with the person and try again.
        /// </summary>
        /// <returns>A new session or an error session.</returns>
        public async Task<CheckInSession> WithFamilyAsync()
        {
            if ( ConfigurationTemplateId.IsNullOrWhiteSpace() || KioskId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "No configuration template or kiosk" );
            }

            var options = new FamilyMembersOptionsBag
            {
                ConfigurationTemplateId = this.ConfigurationTemplateId,
                KioskId = this.KioskId,
                AreaIds = this.AreaIds,
                LocationIds = this.LocationIds
            };

            // On a null response this returns to the Error screen before the flag is reset, so
            // ShowLoadingScreen stays true on that path.
            ShowLoadingScreen = true;
            var response = await GetFamilyMembers( options );
            if ( response == null )
            {
                return await WithScreenAsync( CheckInScreenType.Error );
            }
            ShowLoadingScreen = false;

            // Configuration is replaced with the template returned by the server, so mode checks
            // after this point use the server's values.
            var newSession = new CheckInSession( this )
            {
                Attendees = response.People,
                PossibleSchedules = response.PossibleSchedules,
                CurrentFamily = response.PrimaryFamily,
                Configuration = response.ConfigurationTemplate,
                CurrentlyCheckedIn = response.CurrentlyCheckedInAttendances
            };

            return newSession;
        }

        /// <summary>
        /// Sets the selected attendees we will be checking in.
        /// </summary>
        /// <param name="attendeeIds">The identifier for the people we are checking in.</param>
        /// <returns>A new session or an error session.</returns>
        public Task<CheckInSession> WithSelectedAttendeesAsync( List<string> attendeeIds )
        {
            return Task.FromResult( new CheckInSession( this )
            {
                SelectedAttendeeIds = attendeeIds,
            } );
        }

        /// <summary>
        /// Creates a new check-in session by picking the next attendee to select
        /// options for. This will also handle state related to the last attendee
        /// who may have selected something that didn't fit.
        /// </summary>
        /// <returns>A new check-in session.</returns>
        public async Task<CheckInSession> WithNextAttendeeAsync()
        {
            if ( !SelectedAttendeeIds.Any() )
            {
                throw new InvalidCheckInStateException( "No selected attendees" );
            }

            if ( CurrentAttendeeId.IsNullOrWhiteSpace() )
            {
                return await WithAttendeeAsync( SelectedAttendeeIds[0] );
            }

            // Attendees are visited in the order they appear in SelectedAttendeeIds; after the
            // last one, WithAttendeeAsync(null) marks that there are no more.
            var currentIndex = SelectedAttendeeIds.FindIndex( a => a == CurrentAttendeeId );

            if ( currentIndex == -1 )
            {
                throw new InvalidCheckInStateException( "Current selected attendee was not found." );
            }
            else if ( ( currentIndex + 1 ) < SelectedAttendeeIds.Count )
            {
                return await WithAttendeeAsync( SelectedAttendeeIds[currentIndex + 1] );
            }

            return await WithAttendeeAsync( null );
        }

        /// <summary>
        /// Create a new check-in session for the specified attendee.
        /// </summary>
        /// <param name="attendeeId">The person to select options for, or null to indicate no more attendees.</param>
        /// <returns>A new check-in session for that attendee.</returns>
        public async Task<CheckInSession> WithAttendeeAsync( string attendeeId )
        {
            if ( ConfigurationTemplateId.IsNullOrWhiteSpace() || KioskId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "ConfigurationTemplateId and KioskId are required." );
            }

            // If we run out of attendees, return with them being set to null.
            if ( attendeeId.IsNullOrWhiteSpace() )
            {
                // A null CurrentAttendeeId is the signal callers check to know every selected
                // attendee has been handled.
                return new CheckInSession( this )
                {
                    CurrentAttendeeId = null,
                    AttendeeOpportunties = null,
                };
            }

            AttendeeOpportunitiesOptionsBag options = new AttendeeOpportunitiesOptionsBag
            {
                PersonId = attendeeId,
                KioskId = this.KioskId,
                ConfigurationTemplateId = this.ConfigurationTemplateId,
                AreaIds = this.AreaIds,
                LocationIds = this.LocationIds
            };

            ShowLoadingScreen = true;
            var response = await GetAttendeeOpportunities( options );
            ShowLoadingScreen = false;

            if ( response == null )
            {
                throw new Exception( "Failed to get attendee opportunities" );
            }

            // Configuration must be set here; a null Configuration throws NullReferenceException,
            // which is reported on the error screen.
            switch ( Configuration.KioskCheckInType )
            {
                case KioskCheckInMode.Family:
                    {
                        if ( PossibleSchedules == null || PossibleSchedules.Count == 0 )
                        {
                            throw new InvalidCheckInStateException( "No schedules were available for check-in" );
                        }

                        // Family mode keeps SelectedSchedules across attendees and restarts the
                        // schedule cursor at the first selected schedule for each new person. It
                        // reads SelectedSchedules[0], so the schedule selection must already have
                        // been made.
                        return new CheckInSession( this )
                        {
                            CurrentAttendeeId = attendeeId,
                            AttendeeOpportunties = response.Opportunities,
                            SelectedAbilityLevel = null,
                            SelectedArea = null,
                            SelectedGroup = null,
                            SelectedLocation = null,
                            CurrentFamilyScheduleId = SelectedSchedules[0].Id
                        };
                    }

                default:
                    {
                        // Individual mode clears schedules too, because each attendee picks
                        // schedules last for their own opportunities.
                        return new CheckInSession( this )
                        {
                            CurrentAttendeeId = attendeeId,
                            AttendeeOpportunties = response.Opportunities,
                            SelectedAbilityLevel = null,
                            SelectedArea = null,
                            SelectedGroup = null,
                            SelectedLocation = null,
                            SelectedSchedules = null
                        };
                    }
            }

        }

        /// <summary>
        /// Creates a new session by selecting an ability level. This is the first
        /// step of selecting options for an attendee.
        /// </summary>
        /// <param name="abilityLevelId">The identifier of the ability level the user has selected.</param>
        /// <returns>A new session or an error session is there was a problem.</returns>
        public Task<CheckInSession> WithSelectedAbilityLevelAsync( string abilityLevelId )
        {
            // Selections are copied into new CheckInItemBag objects holding only Id and Name, so
            // later steps depend only on those two fields.
            var abilityLevel = AttendeeOpportunties?.AbilityLevels
                ?.FirstOrDefault( al => al.Id == abilityLevelId );

            if ( abilityLevel == null )
            {
                throw new Exception( "Ability level not found" );
            }

            return Task.FromResult( new CheckInSession( this )
            {
                SelectedAbilityLevel = new CheckInItemBag
                {
                    Id = abilityLevel.Id,
                    Name = abilityLevel.Name
                }
            } );
        }

        /// <summary>
        /// Creates a new session by selecting an area. This is the second step
        /// of selecting options for an attendee.
        /// </summary>
        /// <param name="areaId">The identifier of the area the user has selected.</param>
        /// <returns>A new session or an error session is there was a problem.</returns>
        public Task<CheckInSession> WithSelectedAreaAsync( string areaId )
        {
            var area = AttendeeOpportunties?.Areas
                ?.FirstOrDefault( a => a.Id == areaId );

            if ( area == null )
            {
                throw new Exception( "That area is not valid." );
            }

            return Task.FromResult( new CheckInSession( this )
            {
                SelectedArea = new CheckInItemBag
                {
                    Id = area.Id,
                    Name = area.Name
                }
            } );
        }

        /// <summary>
        /// Creates a new session by selecting the group. This is the third step
        /// of selecting options for an attendee.
        /// </summary>
        /// <param name="groupId">The grpup identifier the user has selected.</param>
        /// <returns>A new session or an error session is there was a problem.</returns>
        public Task<CheckInSession> WithSelectedGroupAsync( string groupId )
        {
            var group = AttendeeOpportunties?.Groups
                ?.FirstOrDefault( g => g.Id == groupId );

            if ( group == null )
            {
                throw new Exception( "That group is not valid" );
            }

            return Task.FromResult( new CheckInSession( this )
            {
                SelectedGroup = new CheckInItemBag
                {
                    Name = group.Name,
                    Id = group.Id
                }
            } );
        }

        /// <summary>
        /// Creates a new session by selecting the location. This is the fourth step
        /// of selecting options for an attendee.
        /// </summary>
        /// <param name="locationId">The location identifier the user has selected.</param>
        /// <returns>A new session or an error session is there was a problem.</returns>
        public Task<CheckInSession> WithSelectedLocationAsync( string locationId )
        {
            var location = AttendeeOpportunties?.Locations
                ?.FirstOrDefault( l => l.Id == locationId );

            if ( location == null )
            {
                throw new Exception( "That location is not valid." );
            }

            return Task.FromResult( new CheckInSession( this )
            {
                SelectedLocation = new CheckInItemBag
                {
                    Id = location.Id,
                    Name = location.Name
                }
            } );
        }

        /// <summary>
        /// Creates a new session by selecting the schedule which is the last step
        /// of selecting options for an attendee.
        /// </summary>
        /// <param name="scheduleIds">The schedule identifier that was selected.</param>
        /// <returns>A new session or an error session.</returns>
        public Task<CheckInSession> WithSelectedSchedulesAsync( List<string> scheduleIds )
        {
            List<ScheduleOpportunityBag> filteredSchedules = [];

            // Individual mode validates against the attendee's own schedules; family mode
            // validates against the schedules shared by the family.
            if ( Configuration.KioskCheckInType == KioskCheckInMode.Individual )
            {
                filteredSchedules = AttendeeOpportunties?.Schedules
                    ?.Where( s => scheduleIds.Any( sId => sId == s.Id ) )
                    ?.ToList();
            }
            else
            {
                filteredSchedules = PossibleSchedules
                    ?.Where( s => scheduleIds.Any( sId => sId == s.Id ) )
                    ?.ToList();
            }

            // Each requested id must match exactly one schedule. For example, ids ["a","b"] with
            // only "a" available gives a count of 1 against 2 and throws. A duplicate id in the
            // request also fails this check.
            if ( filteredSchedules.Count == 0 || filteredSchedules.Count != scheduleIds.Count )
            {
                throw new Exception( "Those times are not valid." );
            }

            return Task.FromResult( new CheckInSession( this )
            {
                SelectedSchedules = filteredSchedules
                    .Select( s => new CheckInItemBag
                    {
                        Id = s.Id,
                        Name = s.Name
                    } )
                    .ToList()
            } );
        }

        /// <summary>
        /// Removes the stashed selections for a specific attendee.
        /// </summary>
        /// <param name="attendeeId">The attendee identifier to remove selections for.</param>
        /// <returns>A new <see cref="CheckInSession"/>.</returns>
        public Task<CheckInSession> WithUnstashedAttendeeSelections( string attendeeId )
        {
            // The dictionary and its lists are copied so the earlier session's selections stay
            // unchanged.
            var attendeeSelections = AllAttendeeSelections.ToDictionary( kvp => kvp.Key, kvp => kvp.Value.ToList() );

            if ( attendeeSelections.Keys.ToList().FindIndex( k => k == attendeeId ) != -1 )
            {
                attendeeSelections.Remove( attendeeId );
            }

            return Task.FromResult( new CheckInSession( this )
            {
                AllAttendeeSelections = attendeeSelections
            } );
        }

        /// <summary>
        /// Stash a completed attendee selections so this session is ready to build
        /// a new one for the next attendee. If replace is true, then any existing
        /// selections will be removed and replaced by this new list.
        /// </summary>
        /// <param name="selections">The final selections for the current attendee.</param>
        /// <param name="replace">Indicates if we should replace previous selections or append to them.</param>
        /// <returns></returns>
        /// <exception cref="InvalidCheckInStateException"></exception>
        public async Task<CheckInSession> WithStashedCurrentAttendeeSelectionsAsync( List<OpportunitySelectionBag> selections, bool replace )
        {
            if ( CurrentAttendeeId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "No current attendee" );
            }

            return await WithStashedAttendeeSelectionsAsync( CurrentAttendeeId, selections, replace );
        }

        /// <summary>
        /// Stash a completed attendee selections so this session is ready to build
        /// a new one for the next attendee. If replace is true, then any existing
        /// selections will be removed and replaced by this new list.
        /// </summary>
        /// <param name="attendeeId">The attendees identifier.</param>
        /// <param name="selections">The final selections for the current attendee.</param>
        /// <param name="replace">Indicates if we should replace previous selections or append to them.</param>
        /// <returns>A new <see cref="CheckInSession"/>.</returns>
        public Task<CheckInSession> WithStashedAttendeeSelectionsAsync( string attendeeId, List<OpportunitySelectionBag> selections, bool replace )
        {
            // Each list is copied before AddRange, so appending here never changes the previous
            // session's stash.
            var allSelections = AllAttendeeSelections?.ToDictionary( kvp => kvp.Key, kvp => kvp.Value.ToList() )
                ?? new Dictionary<string, List<OpportunitySelectionBag>>();

            if ( !allSelections.TryGetValue( attendeeId, out var existingSelections ) )
            {
                allSelections[attendeeId] = new List<OpportunitySelectionBag>( selections );
            }
            else
            {
                if ( replace )
                {
                    allSelections[attendeeId] = new List<OpportunitySelectionBag>( selections );
                }
                else
                {
                    // Without replace, selections accumulate; family mode appends one schedule's
                    // selection per pass.
                    existingSelections.AddRange( selections );
                    allSelections[attendeeId] = existingSelections;
                }
            }

            var newSession = new CheckInSession( this )
            {
                AllAttendeeSelections = allSelections,
            };

            return Task.FromResult( newSession );
        }

        /// <summary>
        /// Creates a new session by selecting the next schedule to use when
        /// creating attendances in family check-in mode.
        /// </summary>
        /// <returns>A new session or an error session is there was a problem.</returns>
        public Task<CheckInSession> WithNextFamilyScheduleAsync()
        {
            if ( SelectedSchedules == null || SelectedSchedules.Count == 0 )
            {
                throw new InvalidCheckInStateException( "No schedules selected" );
            }

            string nextScheduleId;

            if ( CurrentFamilyScheduleId.IsNullOrWhiteSpace() )
            {
                nextScheduleId = SelectedSchedules[0].Id;
            }
            else
            {
                // Steps through SelectedSchedules in order. After the last one the id becomes
                // null, which tells callers that every schedule has been handled.
                var currentScheduleIndex = SelectedSchedules.FindIndex( s => s.Id == CurrentFamilyScheduleId );

                if ( currentScheduleIndex == -1 )
                {
                    throw new InvalidCheckInStateException( "Current schedule not found" );
                }
                else if ( ( currentScheduleIndex + 1 ) < SelectedSchedules.Count )
                {
                    nextScheduleId = SelectedSchedules[currentScheduleIndex + 1].Id;
                }
                else
                {
                    nextScheduleId = null;
                }
            }

            // Choices made for one schedule are cleared so the next schedule starts from ability
            // level again.
            return Task.FromResult( new CheckInSession( this )
            {
                SelectedAbilityLevel = null,
                SelectedGroup = null,
                SelectedArea = null,
                SelectedLocation = null,
                CurrentFamilyScheduleId = nextScheduleId,
            } );
        }

        /// <summary>
        /// Appends the currently selected schedule name to the specified text. This only
        /// applies to Family check-in mode.
        /// </summary>
        /// <param name="text">The text to be appended to.</param>
        /// <returns>The text with the schedule name appended in a familiar way.</returns>
        public string AppendScheduleName( string text )
        {
            if ( Configuration.KioskCheckInType == KioskCheckInMode.Individual )
            {
                return text;
            }
            else if ( PossibleSchedules == null || PossibleSchedules.Count == 0 )
            {
                return text;
            }
            else if ( CurrentFamilyScheduleId.IsNullOrWhiteSpace() )
            {
                return text;
            }

            var schedule = PossibleSchedules.FirstOrDefault( s => s.Id == CurrentFamilyScheduleId );

            if ( schedule == null )
            {
                return text;
            }

            return $"{text} @ {schedule.Name}";
        }

        /// <summary>
        /// Gets the current attendee that has been selected for.
        /// </summary>
        /// <returns>The current attendee or <c>null</c> if it could not be determined.</returns>
        public AttendeeBag GetCurrentAttendee()
        {
            return Attendees?.FirstOrDefault( a => a.Person.Id == CurrentAttendeeId );
        }

        /// <summary>
        /// Gets the available ability level options from the current attendee opportunities.
        /// </summary>
        /// <returns>A list of <see cref="AbilityLevelOpportunityBag"/> objects that are available for check-in.</returns>
        public List<AbilityLevelOpportunityBag> GetAvailableAbilityLevels()
        {
            if ( AttendeeOpportunties == null || AttendeeOpportunties.AbilityLevels == null || AttendeeOpportunties.AbilityLevels.Count == 0 )
            {
                return new List<AbilityLevelOpportunityBag>();
            }

            return AttendeeOpportunties.AbilityLevels
                .Where( al => !al.IsDisabled )
                .ToList();
        }

        /// <summary>
        /// Gets the available area options from the current attendee opportunities.
        /// </summary>
        /// <returns>A list of <see cref="AreaOpportunityBag"/> that are currently available for check-in.</returns>
        public List<AreaOpportunityBag> GetAvailableAreas()
        {
            if ( AttendeeOpportunties == null || AttendeeOpportunties.Areas == null || AttendeeOpportunties.Areas.Count == 0 )
            {
                return new List<AreaOpportunityBag>();
            }

            if ( Configuration?.KioskCheckInType == KioskCheckInMode.Individual )
            {
                return AttendeeOpportunties.Areas;
            }

            // Family mode keeps only areas that have a group at a location open during one of the
            // selected schedules. SelectedSchedules must not be null here.
            var selectedScheduleIds = SelectedSchedules
                .Select( s => s.Id )
                .ToList();

            var validLocationIds = AttendeeOpportunties.Locations
                .Where( l => l.ScheduleIds.Any( scheduleId => selectedScheduleIds.Contains( scheduleId ) ) )
                .Select( l => l.Id )
                .ToList();

            var validAreaIds = AttendeeOpportunties.Groups
                .Where( g => g.LocationIds.Any( locationId => validLocationIds.Contains( locationId ) ) )
                .Select( g => g.AreaId )
                .ToList();

            return AttendeeOpportunties.Areas
                .Where( a => a.Id != null && validAreaIds.Contains( a.Id ) )
                .ToList();
        }

        /// <summary>
        /// Gets the available group options from the current attendee opportunities.
        /// </summary>
        /// <returns>A list of <see cref="GroupOpportunityBag"/> objects that are currently available for check-in.</returns>
        public List<GroupOpportunityBag> GetAvailableGroups()
        {
            // Not all opportunities may be shown once they are filtered using specific
            // fields. This is to show only what was configured. It does mean that if
            // the configuration did not include the ability level, for example, then
            // that option will not exist.
            //
            // For example, if all groups are configured to show the schedule/time
            // and the configuration did not include the "time" option, then we will
            // not show the group.

            if ( AttendeeOpportunties == null || AttendeeOpportunties.Groups == null || AttendeeOpportunties.Groups.Count == 0 )
            {
                return new List<GroupOpportunityBag>();
            }

            // Step 1: The group must support the current ability level that is selected.
            // Configurations that don't offer ability level selection will be fine.
            var step1Results = AttendeeOpportunties.Groups
                .Where( g => g.AbilityLevelId.IsNullOrWhiteSpace() || g.AbilityLevelId == SelectedAbilityLevel?.Id )
                .ToList();

            // If we are in individual mode then just continue filtering by area.
            if ( Configuration?.KioskCheckInType == KioskCheckInMode.Individual )
            {
                return step1Results
                    .Where( g => g.AreaId == SelectedArea?.Id )
                    .ToList();
            }

            // Step 2: If we are in family mode, then the group's locations
            // must include the current location selection filtered by the
            // selected schedules.
            var selectedScheduleIds = SelectedSchedules
                .Select( s => s.Id )
                .ToList();

            var validLocationIds = AttendeeOpportunties.Locations
                .Where( l => l.ScheduleIds.Any( scheduleId => selectedScheduleIds.Contains( scheduleId ) ) )
                .Select( l => l.Id )
                .ToList();

            // Apply the second filter to step 1 results.
            return step1Results
                .Where( g => g.LocationIds.Any( locationId => validLocationIds.Contains( locationId ) ) )
                .Where( g => g.AreaId == SelectedArea?.Id )
                .ToList();
        }

        /// <summary>
        /// Gets the available location options from the current attendee opportunities.
        /// </summary>
        /// <returns>A list of <see cref="LocationOpportunityBag"/> objects that are currently available for check-in.</returns>
        public List<LocationOpportunityBag> GetAvailableLocations()
        {
            if ( AttendeeOpportunties == null || AttendeeOpportunties.Locations == null || AttendeeOpportunties.Locations.Count == 0 )
            {
                return new List<LocationOpportunityBag>();
            }

            // Step 1: Apply the filter using the group selection.
            var group = AttendeeOpportunties.Groups
                ?.FirstOrDefault( g => g.Id == SelectedGroup?.Id );

            if ( group == null )
            {
                return new List<LocationOpportunityBag>();
            }

            // Step 2: If we are in individual mode then just make sure the location
            // is included as a valid option for the selected group. In individual
            // mode, groups are divided up by location.
            if ( Configuration?.KioskCheckInType == KioskCheckInMode.Individual )
            {
                return AttendeeOpportunties.Locations
                    .Where( l => group.LocationIds.Contains( l.Id ) )
                    .ToList();
            }

            // Step 3: If we are in family mode then we need to filter the
            // locations by the selected schedule. This is because in family
            // mode, all locations are shared among groups.
            var selectedScheduleIds = SelectedSchedules
                .Select( s => s.Id )
                .ToList();

            return AttendeeOpportunties.Locations
                .Where( l => group.LocationIds.Contains( l.Id ) )
                .Where( l => l.ScheduleIds.Any( scheduleId => selectedScheduleIds.Contains( scheduleId ) ) )
                .ToList();
        }

        /// <summary>
        /// Gets the available schedule options for selection. In family mode this will
        /// return all schedules, in individual mode this will return all schedules that
        /// apply to the selected location.
        /// </summary>
        /// <returns>A list of <see cref="ScheduleOpportunityBag"/> objects that are currently available for check-in.</returns>
        public List<ScheduleOpportunityBag> GetAvailableSchedules()
        {
            // Individual mode returns schedule options for the selected
            // location as each schedule may be different.
            if ( Configuration?.KioskCheckInType == KioskCheckInMode.Individual )
            {
                if ( AttendeeOpportunties == null || AttendeeOpportunties.Schedules == null || AttendeeOpportunties.Schedules.Count == 0 )
                {
                    return new List<ScheduleOpportunityBag>();
                }

                var location = AttendeeOpportunties.Locations
                     ?.FirstOrDefault( l => l.Id == SelectedLocation?.Id );

                if ( location == null )
                {
                    return new List<ScheduleOpportunityBag>();
                }

                return AttendeeOpportunties.Schedules
                    .Where( s => location.ScheduleIds.Contains( s.Id ) )
                    .ToList();
            }

            // Family mode is different. The kiosk will determine all the
            // schedules that the family would be present for and then
            // iterate over each schedule applying options to a copy of
            // the attendance.
            return PossibleSchedules ?? new List<ScheduleOpportunityBag>();
        }

        /// <summary>
        /// Gets all current selections for the specified attendee.
        /// </summary>
        /// <param name="attendeeId">The identifier of the person to get all selections for.</param>
        /// <returns>A list of <see cref="OpportunitySelectionBag"/> objects.</returns>
        public List<OpportunitySelectionBag> GetAttendeeSelections( string attendeeId )
        {
            if ( !AllAttendeeSelections.TryGetValue( attendeeId, out var existingSelections ) )
            {
                return new List<OpportunitySelectionBag>();
            }

            return new List<OpportunitySelectionBag>( existingSelections );
        }

        /// <summary>
        /// Gets the current selections that have been made by the user.
        /// </summary>
        /// <returns>A list of <see cref="OpportunitySelectionBag"/> objects.</returns>
        /// <exception cref="InvalidCheckInStateException"></exception>
        public List<OpportunitySelectionBag> GetCurrentSelections()
        {
            var list = new List<OpportunitySelectionBag>();

            // Verify we have enough information to make a valid selection.
            if ( SelectedArea == null )
            {
                throw new InvalidCheckInStateException( "No area selected." );
            }
            else if ( SelectedGroup == null )
            {
                throw new InvalidCheckInStateException( "No group selected." );
            }
            else if ( SelectedLocation == null )
            {
                throw new InvalidCheckInStateException( "No location selected." );
            }

            if ( Configuration.KioskCheckInType == KioskCheckInMode.Family )
            {
                // Family mode creates one selection, for the schedule currently being worked on;
                // individual mode creates one per selected schedule.
                var currentSchedule = PossibleSchedules
                    .FirstOrDefault( s => s.Id == CurrentFamilyScheduleId );

                if ( currentSchedule == null )
                {
                    throw new InvalidCheckInStateException( "No schedule selected." );
                }

                list.Add( new OpportunitySelectionBag
                {
                    AbilityLevel = SelectedAbilityLevel,
                    Area = SelectedArea,
                    Group = SelectedGroup,
                    Location = SelectedLocation,
                    Schedule = currentSchedule
                } );
            }
            else
            {
                if ( SelectedSchedules == null || SelectedSchedules.Count == 0 )
                {
                    throw new InvalidCheckInStateException( "No schedules selected." );
                }

                foreach ( var schedule in SelectedSchedules )
                {
                    list.Add( new OpportunitySelectionBag
                    {
                        AbilityLevel = SelectedAbilityLevel,
                        Area = SelectedArea,
                        Group = SelectedGroup,
                        Location = SelectedLocation,
                        Schedule = schedule
                    } );
                }
            }

            return list;
        }

        /// <summary>
        /// Determines if we are currently processing the first step of family check-in.
        /// </summary>
        /// <returns><c>true</c> of we are currently processing the first schedule in the family check-in.</returns>
        public bool IsProcessingFirstFamilySchedule()
        {
            if ( SelectedSchedules == null )
            {
                return false;
            }

            // Compares against SelectedSchedules, the schedules the family steps through, so this
            // is true when the current schedule is the first one selected.
            return SelectedSchedules.FindIndex( s => s.Id == CurrentFamilyScheduleId ) == 0;
        }

        /// <summary>
        /// Creates a new session by selecting the next screen to navigate to.
        /// </summary>
        /// <returns>A new session or an error session is there was a problem.</returns>
        public async Task<CheckInSession> WithNextScreenAsync()
        {
            try
            {
                switch ( Screen )
                {
                    case CheckInScreenType.None:
                        {
                            return await WithNextScreenFromNoneAsync();
                        }

                    case CheckInScreenType.Welcome:
                        {
                            return await WithNextScreenFromWelcomeAsync();
                        }

                    case CheckInScreenType.PersonSelect:
                        {
                            return await WithNextScreenFromPersonSelectAsync();
                        }

                    case CheckInScreenType.ScheduleSelect:
                        {
                            return await WithNextScreenFromScheduleSelectAsync();
                        }

                    case CheckInScreenType.AbilityLevelSelect:
                        {
                            return await WithNextScreenFromAbilitySelectAsync();
                        }

                    case CheckInScreenType.AreaSelect:
                        {
                            return await WithNextScreenFromAreaSelectAsync();
                        }

                    case CheckInScreenType.GroupSelect:
                        {
                            return await WithNextScreenFromGroupSelectAsync();
                        }

                    case CheckInScreenType.LocationSelect:
                        {
                            return await WithNextScreenFromLocationSelectAsync();
                        }
                }
            }
            catch ( InvalidCheckInStateException cex )
            {
                // Invalid-state errors show their own message; other exceptions fall through to
                // the next handler, which shows the innermost exception's message instead.
                return await new CheckInSession( this )
                {
                    ErrorMessage = cex.Message,
                }.WithScreenAsync( CheckInScreenType.Error );
            }
            catch ( Exception ex )
            {
                return await new CheckInSession( this )
                {
                    ErrorMessage = ex.InnerMostException().Message,
                }.WithScreenAsync( CheckInScreenType.Error );
            }

            // Screens with no case here, such as Error, Success or ScheduleSelect in a mode not
            // handled above, leave the session unchanged.
            return this;
        }

        /// <summary>
        /// Gets the next screen using the current session when on the none screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromNoneAsync()
        {
            var results = await WithFamilyAsync();

            return await results.WithNextScreenFromWelcomeAsync();
        }

        /// <summary>
        /// Gets the next screen using the current session when on the welcome screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromWelcomeAsync()
        {
            if ( Attendees == null || Attendees.Count == 0 )
            {
                return await WithScreenAsync( CheckInScreenType.Error );
            }

            if ( SelfCheckIn )
            {
                // Self check-in jumps straight to the signed-in person when they are present and
                // available; otherwise it falls back to the normal rules below.
                var currentUserAttendee = Attendees?.FirstOrDefault( a => a.Person.Id == AppState.Current.CurrentPerson.IdKey && !a.IsUnavailable );

                if ( currentUserAttendee != null )
                {
                    // Chains of With_ calls ensures builds requested state, provided all methods continue to return a new CheckInSession
                    var session = await WithSelectedAttendeesAsync( new List<string>( 1 )
                        {
                            currentUserAttendee.Person.Id
                        } );

                    return await session.WithNextScreenFromPersonSelectAsync();
                }
            }

            // A single attendee is selected automatically so the person-select screen is skipped.
            if ( Attendees.Count == 1 )
            {
                var session = await WithSelectedAttendeesAsync( new List<string>( 1 )
                {
                Attendees[0].Person.Id
                } );

                return await session.WithNextScreenFromPersonSelectAsync();
            }

            return await WithScreenAsync( CheckInScreenType.PersonSelect );
        }

        /// <summary>
        /// Gets the next screen using the current session when on the person select screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromPersonSelectAsync()
        {
            if ( Configuration.KioskCheckInType == KioskCheckInMode.Family )
            {
                if ( PossibleSchedules == null || PossibleSchedules.Count == 0 )
                {
                    throw new InvalidCheckInStateException( "No schedules available for check-in" );
                }
                else if ( PossibleSchedules.Count > 1 )
                {
                    // A single possible schedule is chosen automatically; with more than one, the
                    // user picks.
                    return await WithScreenAsync( CheckInScreenType.ScheduleSelect );
                }

                var session = await WithSelectedSchedulesAsync( new List<string>( 1 )
                {
                    PossibleSchedules[0].Id
                } );

                return await session.WithNextScreenFromScheduleSelectAsync();
            }

            // The person chosen becomes the current attendee, with their opportunities loaded.
            var individualSession = await WithNextAttendeeAsync();
            var abilityLevels = individualSession.GetAvailableAbilityLevels();

            if ( individualSession.CurrentAttendeeId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "No current attendee" );
            }

            // The choice is automatic only when there is exactly one option; with zero options,
            // flow continues with no selection made.
            if ( individualSession.SelectedAbilityLevel == null && abilityLevels.Count == 1 )
            {
                individualSession = await individualSession.WithSelectedAbilityLevelAsync( abilityLevels[0].Id );
            }

            if ( abilityLevels.Count > 1 )
            {
                return await individualSession.WithScreenAsync( CheckInScreenType.AbilityLevelSelect );
            }

            return await individualSession.WithNextScreenFromAbilitySelectAsync();
        }

        /// <summary>
        /// Gets the next screen using the current session when on the ability selection screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromAbilitySelectAsync()
        {
            var session = new CheckInSession( this );

            if ( session.CurrentAttendeeId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "No current attendee selected." );
            }

            var areas = session.GetAvailableAreas();

            // The same rule applies to each step: pick automatically when there is one option,
            // show the screen when there are several, and move on when there are none.
            if ( session.SelectedArea == null && areas.Count == 1 )
            {
                session = await session.WithSelectedAreaAsync( areas[0].Id );
            }

            if ( areas.Count > 1 )
            {
                return await session.WithScreenAsync( CheckInScreenType.AreaSelect );
            }

            return await session.WithNextScreenFromAreaSelectAsync();
        }

        /// <summary>
        /// Gets the next screen using the current session when on the area selection screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromAreaSelectAsync()
        {
            var session = new CheckInSession( this );

            if ( session.CurrentAttendeeId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "No current attendee selected." );
            }

            var groups = session.GetAvailableGroups();

            if ( session.SelectedGroup == null && groups.Count == 1 )
            {
                session = await session.WithSelectedGroupAsync( groups[0].Id );
            }

            if ( groups.Count > 1 )
            {
                return await session.WithScreenAsync( CheckInScreenType.GroupSelect );
            }

            return await session.WithNextScreenFromGroupSelectAsync();
        }

        /// <summary>
        /// Gets the next screen using the current session when on the group selection screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromGroupSelectAsync()
        {
            var session = new CheckInSession( this );

            if ( session.CurrentAttendeeId.IsNullOrWhiteSpace() )
            {
                throw new InvalidCheckInStateException( "No current attendee selected." );
            }

            var locations = session.GetAvailableLocations();

            // If there is only one location, select it automatically.
            if ( session.SelectedLocation == null && locations.Count == 1 )
            {
                session = await session.WithSelectedLocationAsync( locations[0].Id );
            }

            if ( locations.Count > 1 )
            {
                return await session.WithScreenAsync( CheckInScreenType.LocationSelect );
            }

            return await session.WithNextScreenFromLocationSelectAsync();
        }

        /// <summary>
        /// Gets the next screen using the current session when on the location selection screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromLocationSelectAsync()
        {
            // At the last step of selection options for the current attendee
            // in family mode. Individual mode still needs to pick the schedules.
            if ( Configuration.KioskCheckInType == KioskCheckInMode.Family )
            {
                var currentSelections = GetCurrentSelections();
                CheckInSession familySession = null;

                // With IsSameOptionUsed, one set of choices is copied to every remaining schedule.
                // For example, three schedules give three selections that all share the first
                // schedule's area, group and location.
                if ( Configuration.IsSameOptionUsed )
                {
                    if ( currentSelections.Count != 1 )
                    {
                        throw new InvalidCheckInStateException( "Only one opportunity selection is allowed." );
                    }

                    // Copy the same selection to each of the remaining schedules.
                    familySession = await WithNextFamilyScheduleAsync();

                    while ( familySession.CurrentFamilyScheduleId.IsNotNullOrWhiteSpace() )
                    {
                        var currentSchedule = familySession.PossibleSchedules?.FirstOrDefault( s => s.Id == familySession.CurrentFamilyScheduleId );

                        if ( currentSchedule == null )
                        {
                            throw new InvalidCheckInStateException( "Schedule was not found." );
                        }

                        currentSelections.Add( new OpportunitySelectionBag()
                        {
                            AbilityLevel = currentSelections[0].AbilityLevel,
                            Area = currentSelections[0].Area,
                            Group = currentSelections[0].Group,
                            Location = currentSelections[0].Location,
                            Schedule = currentSchedule
                        } );

                        familySession = await familySession.WithNextFamilyScheduleAsync();
                    }

                    // Replace the stashed selections with the selections for all schedules.
                    familySession = await familySession.WithStashedCurrentAttendeeSelectionsAsync( currentSelections, true );
                }
                else
                {
                    // Add the current selections to the selections stash and
                    // move on to the next schedule.
                    familySession = await WithStashedCurrentAttendeeSelectionsAsync( currentSelections, false );
                    familySession = await familySession.WithNextFamilyScheduleAsync();
                }

                // If all schedules have been handled, save the pending attendance
                // and get the next attendee.
                if ( familySession.CurrentFamilyScheduleId.IsNullOrWhiteSpace() )
                {
                    // Pending attendance is saved once per attendee, after every schedule has
                    // selections, and the flow then moves to the next attendee.
                    familySession = await familySession.WithSaveAttendanceAsync( true );
                    familySession = await familySession.WithNextAttendeeAsync();
                }

                // No current attendee means everyone is done, so all pending attendances in this
                // session are confirmed together.
                if ( familySession.CurrentAttendeeId.IsNullOrWhiteSpace() )
                {
                    // Confirm the pending attendance.
                    familySession = await familySession.WithConfirmAttendanceAsync();

                    // Show the success screen.
                    return await familySession.WithScreenAsync( CheckInScreenType.Success );
                }

                // If we are processing the first schedule then process the selection
                // material. Otherwise skip it because there is nothing new to pick
                // from and just repeat the steps.
                if ( familySession.IsProcessingFirstFamilySchedule() )
                {
                    // If there are no groups, then skip to the next screen.
                    var groups = familySession.AttendeeOpportunties?.Groups?.Where( g => g.AbilityLevelId.IsNotNullOrWhiteSpace() ).ToList();
                    if ( groups != null && groups.Count == 0 )
                    {
                        return await familySession.WithNextScreenFromAbilitySelectAsync();
                    }

                    // Move onto ability level selection.
                    return await familySession.WithScreenAsync( CheckInScreenType.AbilityLevelSelect );
                }
                else
                {
                    // Later schedules skip the ability screen and begin again at area, using the
                    // automatic selection rules.
                    return await familySession.WithNextScreenFromAbilitySelectAsync();
                }
            }

            if ( AttendeeOpportunties?.Schedules == null || AttendeeOpportunties.Schedules.Count == 0 )
            {
                throw new InvalidCheckInStateException( "No schedules available." );
            }
            else if ( AttendeeOpportunties.Schedules.Any( s => s.Id.IsNullOrWhiteSpace() ) )
            {
                throw new InvalidCheckInStateException( "Invalid schedule." );
            }

            // A single schedule is selected automatically; otherwise the user picks one or more.
            if ( AttendeeOpportunties.Schedules.Count > 1 )
            {
                return await WithScreenAsync( CheckInScreenType.ScheduleSelect );
            }

            var scheduleIds = AttendeeOpportunties.Schedules
                .Select( s => s.Id )
                .ToList();

            var session = await WithSelectedSchedulesAsync( scheduleIds );

            return await session.WithNextScreenFromScheduleSelectAsync();
        }

        /// <summary>
        /// Gets the next screen using the current session when on the schedule selection screen.
        /// </summary>
        /// <returns>The session with the next screen to display.</returns>
        private async Task<CheckInSession> WithNextScreenFromScheduleSelectAsync()
        {
            var session = this;

            if ( session.Configuration.KioskCheckInType == KioskCheckInMode.Family )
            {
                if ( session.SelectedAttendeeIds == null || session.SelectedAttendeeIds.Count == 0 )
                {
                    throw new InvalidCheckInStateException( "Nobody has been selected for check-in." );
                }

                // Get the first attendee to select options for.
                // Start over the whole "options" process.
                session = await session.WithAttendeeAsync( session.SelectedAttendeeIds[0] );

                if ( session.GetAvailableAbilityLevels().Count == 0 )
                {
                    return await session.WithNextScreenFromAbilitySelectAsync();
                }

                // If there are no groups, then skip to the next screen.
                var groups = session.AttendeeOpportunties?.Groups?.Where( g => g.AbilityLevelId.IsNotNullOrWhiteSpace() ).ToList();
                if ( groups != null && groups.Count == 0 )
                {
                    return await session.WithNextScreenFromAbilitySelectAsync();
                }

                return await session.WithScreenAsync( CheckInScreenType.AbilityLevelSelect );
            }
            else
            {
                var selections = session.GetCurrentSelections();
                session = await session.WithStashedCurrentAttendeeSelectionsAsync( selections, false );
                // Individual mode saves attendance that is not pending and goes straight to
                // Success without a confirm call.
                session = await session.WithSaveAttendanceAsync( false );

                return await session.WithScreenAsync( CheckInScreenType.Success );
            }
        }
    }
}
