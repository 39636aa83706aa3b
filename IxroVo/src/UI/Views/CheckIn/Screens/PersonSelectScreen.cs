using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Rock.Enums.CheckIn;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.Blocks.CheckIn;
using Rock.ViewModels.CheckIn;
using Rock.ViewModels.Utility;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    /// <summary>
    /// Lists the family's attendees as toggles. In family mode several can be picked before
    /// pressing Next; in any other mode a tap checks in that person at once.
    /// </summary>
    internal class PersonSelectScreen : CheckInScreen<PersonSelectViewModel>
    {
        /// <summary>
        /// Role ids sent as the new person's relationship: the first for immediate family, the
        /// second otherwise.
        /// </summary>
        public const string GROUPROLE_KNOWN_RELATIONSHIPS_CHILD = "F87DF00F-E86D-4771-A3AE-DBF79B78CF5D";
        public const string GROUPROLE_KNOWN_RELATIONSHIPS_CAN_CHECK_IN = "DC8E5C35-F37C-4B49-A5C6-DF3D94FC808F";

        public PersonSelectScreen( PersonSelectViewModel viewModel, CheckInSession session ) : base( viewModel, session )
        {
        }

        /// <inheritdoc/>
        public override IView GetScreenView()
        {
            // Set the initial selections.
            ViewModel.Selections = GetInitialSelections();

            // Get the list of attendees.
            ViewModel.Attendees = GetAttendees();

            // Content for the screen.
            var mainStack = new StackLayout()
                .AddCssClass( "spacing-4" );

            // The label and the icon share one command, so tapping either opens the add-person
            // sheet.
            var addButton = IconButton.GetDefaultAddButton();

            var addPersonCommand = new AsyncCommand( async () =>
            {
                await ShowAddPersonAsync( addButton.GetXamPage() );
            } );
            addButton.Command = addPersonCommand;

            var addPersonButtonLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    new Label
                    {
                        Text = "Add Person",
                        VerticalOptions = LayoutOptions.Center
                    }
                        .AddCssClass( "text-primary-strong body bold" ),

                    addButton
                }
            }
                .AddCssClass( "spacing-4" );
            addPersonButtonLayout.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = addPersonCommand
            } );

            mainStack.Add( addPersonButtonLayout );

            var buttonsStack = new StackLayout()
                .AddCssClass( "spacing-4 buttons-list" );

            // Create a collection of buttons that will represent the individuals.
            var baseUri = new Uri( AppState.Current.ApiUrl );
            var baseUrl = baseUri.GetLeftPart( UriPartial.Authority );
            foreach ( var attendee in ViewModel.Attendees )
            {
                var personPhotoUrl = baseUrl + attendee.Person.PhotoUrl;

                var personButton = new ToggleButton
                {
                    Text = attendee.Person.FullName,
                    PhotoUrl = personPhotoUrl,
                    CommandParameter = attendee,
                    IsChecked = IsAttendeeSelected( attendee )
                };

                // The toggle has already flipped by the time this runs, so IsChecked gives the new
                // state.
                personButton.Command = new AsyncCommand<AttendeeBag>( async ( a ) =>
                {
                    if ( personButton.IsChecked )
                    {
                        // A new list is assigned instead of changing the old one, so the setter
                        // runs and the Next button text and state refresh.
                        ViewModel.Selections = [.. ViewModel.Selections, a.Person.Id];
                    }
                    else
                    {
                        ViewModel.Selections = ViewModel.Selections.Where( x => x != a.Person.Id ).ToList();
                    }

                    await AttendeeSelectedCommand( a );
                } );

                buttonsStack.Add( personButton );
            }

            mainStack.Add( buttonsStack );

            // Left null outside family mode, so the layout draws no Next button there.
            ICommand nextCommand = null;

            // If we are in family mode, then we need to show the next button to allow them to select multiple.
            if ( Session.Configuration.KioskCheckInType == KioskCheckInMode.Family )
            {
                nextCommand = new AsyncCommand( ProcessNext );
            }

            // Assemble checkin screen layout with background and header.
            var layout = new CheckInScreenLayout(
                Session.CurrentFamily.Text ?? "",
                "Select the individuals to check-in",
                mainStack,
                null,
                null,
                nextCommand );
            // Binds the layout to the view model, and the layout passes these on to its own Next
            // button.
            layout.Bind( CheckInScreenLayout.NextButtonTextProperty, nameof( PersonSelectViewModel.NextButtonText ), source: ViewModel );
            layout.Bind( CheckInScreenLayout.IsNextButtonEnabledProperty, nameof( PersonSelectViewModel.IsNextButtonEnabled ), source: ViewModel );

            return layout;
        }

        /// <summary>
        /// Gets the ordered list of attendees.
        /// </summary>
        /// <returns>A new list of <see cref="AttendeeBag"/> items.</returns>
        private List<AttendeeBag> GetAttendees()
        {
            // A null attendee list gives an empty screen instead of an exception.
            if ( Session.Attendees == null )
            {
                return new List<AttendeeBag>();
            }

            var attendees = new List<AttendeeBag>();

            // Show available attendees first.
            attendees.AddRange( Session.Attendees.Where( a => !a.IsUnavailable ) );

            // Then show unavailable attendees.
            attendees.AddRange( Session.Attendees.Where( a => a.IsUnavailable ) );

            return attendees;
        }

        /// <summary>
        /// Handles the selection of an attendee.
        /// </summary>
        /// <param name="attendee">The attendee that was selected.</param>
        /// <returns>A task that indicates when the operation has completed.</returns>
        private async Task AttendeeSelectedCommand( AttendeeBag attendee )
        {
            // Handle single-person mode.
            if ( Session.Configuration.KioskCheckInType != KioskCheckInMode.Family )
            {
                // If we are in single-person mode, then we need to continue on to the next screen.
                if ( attendee.Person.Id.IsNotNullOrWhiteSpace())
                {
                    var session = await Session.WithSelectedAttendeesAsync( new List<string> { attendee.Person.Id } );
                    session = await session.WithNextScreenAsync();

                    ProcessNextScreen( session, true );
                }
            }
        }

        /// <summary>
        /// Shows the add person cover sheet.
        /// </summary>
        /// <param name="originatingPage">The page that initiated the request.</param>
        /// <returns>A task that indicates when the operation has completed.</returns>
        private async Task ShowAddPersonAsync( Page originatingPage )
        {
            var addPersonView = new AddPersonView
            {
                SuffixValues = ViewModel.SuffixValues,
                GradeValues = ViewModel.GradeValues
            }.AddCssClass( "p-16" );

            // The Done button stays disabled until the add-person form reports it is valid for
            // submission.
            await CoverSheetHelper.ShowCoverSheetAsync( originatingPage, addPersonView, new ShowCoverSheetParameters
            {
                SheetTitle = "Add Person",
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( async () =>
                    {
                        var session = await SavePersonAsync( addPersonView.ViewModel );

                        // Close the sheet.
                        ProcessNextScreen( session, false );
                        await CoverSheetHelper.DismissClosestCoverSheetAsync( addPersonView );
                    } )
                }.Bind( Button.IsEnabledProperty, $"{nameof( AddPersonView.AddPersonViewModel.IsValidForSubmission )}", source: addPersonView.ViewModel ),
            } );
        }

        /// <summary>
        /// Save the new person.
        /// </summary>
        /// <param name="viewModel">The view model that contains the information about the new person.</param>
        /// <returns>A task that indicates when the operation has completed.</returns>
        private async Task<CheckInSession> SavePersonAsync( AddPersonView.AddPersonViewModel viewModel )
        {
            var session = Session;

            var saveFamilyOptions = new SaveFamilyOptionsBag
            {
                Family = new ValidPropertiesBox<RegistrationFamilyBag>
                {
                    Bag = new RegistrationFamilyBag
                    {
                        Id = Session.CurrentFamily.Value,
                        FamilyName = Session.CurrentFamily.Text
                    },
                    ValidProperties = new List<string> { "id", "familyName" }
                },
                People = new List<ValidPropertiesBox<RegistrationPersonBag>>
                {
                    new ValidPropertiesBox<RegistrationPersonBag>
                    {
                        // An empty id marks a new person, and only the listed valid properties are
                        // applied.
                        Bag = new RegistrationPersonBag
                        {
                            BirthDate = viewModel.Birthdate,
                            NickName = viewModel.FirstName,
                            LastName = viewModel.LastName,
                            IsAdult = false,
                            RelationshipToAdult = new Rock.ViewModels.Utility.ListItemBag
                            {
                                Value = viewModel.ImmediateFamily ? GROUPROLE_KNOWN_RELATIONSHIPS_CHILD : GROUPROLE_KNOWN_RELATIONSHIPS_CAN_CHECK_IN
                            },
                            Id = string.Empty
                        },
                        ValidProperties = new List<string> { "isAdult", "relationshipToAdult", "nickName", "lastName", "birthDate", "id" }
                    }
                },
                KioskId = Session.KioskId,
                TemplateId = Session.ConfigurationTemplateId,
                RemovedPersonIds = new List<string>()
            };
            session = await session.WithSaveFamily( saveFamilyOptions );

            return await session.WithFamilyAsync();
        }

        /// <summary>
        /// Processes the client-side logic to go to the next screen of the session.
        /// </summary>
        /// <returns>A task that indicates when the operation has completed.</returns>
        private async Task ProcessNext()
        {
            // Set the selections.
            var session = await Session.WithSelectedAttendeesAsync( ViewModel.Selections );

            // Move to the next screen.
            session = await session.WithNextScreenAsync();

            ProcessNextScreen( session, true );
        }

        /// <summary>
        /// Gets a list of currently selected attendee identifiers from Session
        /// or based on the <see cref="AttendeeBag.IsPreSelected"/> property.
        /// </summary>
        /// <returns>A list of attendee identifiers.</returns>
        private List<string> GetInitialSelections()
        {
            // If there are already past selections, then use those.
            if ( Session.SelectedAttendeeIds != null && Session.SelectedAttendeeIds.Count > 0 )
            {
                // Returns the session's own list, not a copy.
                return Session.SelectedAttendeeIds;
            }

            // We have no attendees, so just return empty.
            if ( Session.Attendees == null || Session.Attendees.Count == 0 )
            {
                return new List<string>();
            }

            // Get the pre-selected attendees.
            return Session.Attendees
                .Where( a => a.IsPreSelected && a.Person.Id.IsNotNullOrWhiteSpace() )
                .Select( a => a.Person.Id )
                .ToList();
        }

        /// <summary>
        /// Gets the session selections for the attendee.
        /// </summary>
        /// <param name="attendee">The attendee.</param>
        /// <returns>The list of session selections.</returns>
        private List<OpportunitySelectionBag> GetAttendeeSelections( AttendeeBag attendee )
        {
            if ( attendee.Person == null || attendee.Person.Id.IsNullOrWhiteSpace() )
            {
                return new List<OpportunitySelectionBag>();
            }

            return Session.GetAttendeeSelections( attendee.Person.Id );
        }

        /// <summary>
        /// Determines whether the attendee was selected.
        /// </summary>
        /// <param name="attendee">The attendee.</param>
        /// <returns><c>true</c> indicates the attendee is selected, <c>false</c> otherwise.</returns>
        private bool IsAttendeeSelected( AttendeeBag attendee )
        {
            // Matched by person id, so a duplicate id in Selections still counts as a single
            // match.
            return ViewModel.Selections.Any( x => x == attendee.Person.Id );
        }
    }
}
