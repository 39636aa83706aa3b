using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Humanizer;

using ActivityIndicator = IxroVo.Cms.ActivityIndicator;
using DatePicker = IxroVo.Cms.DatePicker;
using PersonPicker = IxroVo.Cms.PersonPicker;
using Picker = IxroVo.Cms.Picker;
using PickerItem = IxroVo.Cms.PickerItem;

using Rock;
using Rock.Common.Mobile.Blocks.Reminders;
using Rock.Common.Mobile.Blocks.Reminders.ReminderEdit;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.Lava;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels.Reminders;
using IxroVo.RestServices;

namespace IxroVo.Blocks.Reminders
{
    /// <summary>
    /// The block that allows a person to create or edit a reminder.
    /// </summary>
    [BlockTypeGuid( "BA26C29E-660C-470D-9FEA-5830DB15E935" )]
    public class ReminderEdit : BlockBase<Configuration, ReminderEditViewModel>, ICoverSheetAware, IAttachedListener
    {
        /// <summary>
        /// The internal view model.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// The validator component that ensures inputs comply to the requirements
        /// </summary>
        protected IxroVo.Cms.Validator Validator { get; private set; } = new IxroVo.Cms.Validator();

        /// <summary>
        /// Constructor
        /// </summary>
        public ReminderEdit()
        {
            _viewModel = new InternalViewModel();
            _viewModel.Reminder = new ReminderInfoBagBindable();
            _viewModel.ShowPersonSearch = new AsyncCommand( ShowPersonSearchAsync );
            // Held through a weak reference, so the internal view model never keeps the page's
            // binding context alive; Page reads null once that target has been collected.
            _viewModel.Page = base.BindingContext;
            // OnAttachedToWindow depends on this effect, and that callback is the only place
            // IsInCoverSheet is set, so the inline Save button's visibility follows from it.
            Effects.Add( new OnAttachedListenerEffect() );
        }

        /// <summary>
        /// Gets the reminder unique identifier from the query string.
        /// </summary>
        public Guid? ReminderGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.ReminderGuid ).AsGuidOrNull();

        /// <summary>
        /// Gets the entity type unique identifier from the query string.
        /// </summary>
        public Guid? EntityTypeGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.EntityTypeGuid ).AsGuidOrNull();

        /// <summary>
        /// Gets the entity unique identifier from the query string.
        /// </summary>
        public Guid? EntityGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.EntityGuid ).AsGuidOrNull();

        /// <summary>
        /// The text to use to describe the reminder
        /// </summary>
        public string ReminderText => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.ReminderText );

        /// <summary>
        /// Called when the view has been attached to the UI visually.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Start with an ActivityIndicator. Once we have data, we will configure our full content.
            Content = new ActivityIndicator();

            // Editing needs a ReminderGuid and creating needs at least an EntityTypeGuid. With
            // neither, the block shows a warning and never asks the server for data.
            if( !ReminderGuid.HasValue && !EntityTypeGuid.HasValue )
            {
                Content = new VerticalStackLayout
                {
                    new NotificationBox
                    {
                        Text = "There was an improper configuration for this block. Please contact an administrator.",
                        NotificationType = NotificationType.Warning
                    }
                };
                return;
            }

            // If we are creating a reminder, initialize with default type
            if( !ReminderGuid.HasValue && EntityTypeGuid.HasValue )
            {
                // Only a new reminder takes its entity type and note from the query string. An
                // edited reminder gets these values from the server bag loaded later.
                _viewModel.Reminder.EntityTypeGuid = EntityTypeGuid.Value;

                _viewModel.Reminder.Note = ReminderText;
            }

            // Get EntityGuid if it exists
            if( EntityGuid.HasValue )
            {
                // An EntityGuid in the query string is applied whether creating or editing. It is
                // also sent to the server so the returned reminder can be prefilled without the
                // person search.
                _viewModel.Reminder.EntityGuid = EntityGuid.Value;
            }

            // Bind ViewModel, ReminderGuid will be used to see
            // if we are editing or creating a reminder.
            await UpdateReminderData( ReminderGuid, EntityTypeGuid );

            // A failed or incomplete data load leaves ReminderTypes null, so a warning is shown
            // in place of the form, since GetFields enumerates it.
            if( _viewModel.ReminderTypes == null )
            {
                Content = new VerticalStackLayout
                {
                    new NotificationBox
                    {
                        Text = "There was an error loading this reminder. Please contact an administrator.",
                        NotificationType = NotificationType.Warning
                    }
                };
                return;
            }

            ConfigureContent();
        }

        /// <summary>
        /// Fetches new form data
        /// </summary>
        /// <param name="reminderGuid"></param>
        /// <param name="entityTypeGuid"></param>
        /// <returns></returns>
        private async Task UpdateReminderData( Guid? reminderGuid, Guid? entityTypeGuid )
        {
            // A null guid is still added under its key, so the server always receives both
            // ReminderGuid and EntityTypeGuid keys.
            var data = new Dictionary<string, object>
            {
                [PageParameterKey.ReminderGuid] = reminderGuid,
                [PageParameterKey.EntityTypeGuid] = entityTypeGuid
            };

            // If the entity guid is passed in from QueryString, use it. This is so we can add and personalize
            // reminder without user input.
            if( _viewModel.Reminder?.EntityGuid != null )
            {
                data.Add( PageParameterKey.EntityGuid, _viewModel.Reminder.EntityGuid );
            }

            var result = await InvokeBlockActionAsync<ResponseBag>( "GetReminderEditData", data );

            if( result.IsSuccess && result.Data != null )
            {
                // Without reminder types the required picker can never be satisfied, so the load
                // stops here and keeps the default reminder instead of copying the server's.
                if( result.Data.ReminderTypes == null || !result.Data.ReminderTypes.Any() )
                {
                    await ToastHelper.ShowToastAsync( "There was an error retrieving the reminder types for this reminder. Please contact an administrator." );
                    return;
                }

                _viewModel.ReminderTypes = result.Data.ReminderTypes;

                // If a person has selected a ReminderType, load the reminder.
                if( result.Data.Reminder != null )
                {
                    // This swaps in a new bindable instance rather than updating the existing one.
                    // Any binding that already points at the previous Reminder object stays
                    // attached to it, so the fields must be built after this call.
                    _viewModel.Reminder = ReminderInfoBagBindable.CopyFromBag( result.Data.Reminder );
                }
            }
        }

        /// <summary>
        /// Create and configure the entire view content of the viewport. This is the main
        /// view of the page and what all the user will see.
        /// </summary>
        private void ConfigureContent()
        {
            var stackLayout = new StackLayout()
                .AddCssClass( "spacing-24 reminder-edit-layout" );

            // The validator is added to the layout before the fields, so its messages render above
            // the form.
            stackLayout.Add( Validator );

            if( ViewModel.ConfigurationValues.HeaderTemplate.IsNotNullOrWhiteSpace() )
            {
                stackLayout.Add( GetHeaderContent() );
            }

            stackLayout.Add( GetFields() );

            // Create the save button
            var saveButton = new Button()
            {
                Text = "Save",
                Command = new AsyncCommand( CreateOrUpdateReminder )
            }.AddCssClass( "btn btn-primary" );
            // Inside a cover sheet, the sheet's fixed primary action button from
            // GetPrimaryActionButton saves instead, so the inline button is hidden there to avoid
            // two Save buttons.
            saveButton.SetBinding( IsVisibleProperty,
                new Binding( nameof( _viewModel.IsInCoverSheet ), BindingMode.Default, new InverseBooleanConverter(), source: _viewModel ) );

            stackLayout.Add( saveButton );

            Content = stackLayout;
        }

        /// <summary>
        /// Get the header content.
        /// </summary>
        /// <returns>The header content or an empty View instance.</returns>
        private View GetHeaderContent()
        {
            var contentView = new ContentView();

            // The header template binds against the internal view model, which lets XAML reach
            // Reminder, ReminderTypes and the ShowPersonSearch command.
            contentView.BindingContext = _viewModel;

            // Lava merge fields are resolved before the XAML is loaded, so merge output becomes
            // part of the markup that gets parsed.
            var xaml = ViewModel.ConfigurationValues.HeaderTemplate
                .ResolveMergeFields( LavaHelper.GetCommonMergeFields() )
                .WrapOuterXamlContent();

            contentView.LoadFromXaml( xaml );

            return contentView;
        }

        /// <summary>
        /// Creates or updates a reminder asynchronously.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task CreateOrUpdateReminder()
        {
            // Make sure all the required fields are filled out.
            var state = await Validator.ValidateAsync();
            // A failed validation returns without any toast; the validator itself displays the
            // errors.
            if( !state.IsValid )
            {
                return;
            }

            // Checked before ToBag, which reads EntityGuid.Value and would throw on null. No form
            // field sets the entity, so it must come from the query string, the server data, or
            // the header's person search.
            if( _viewModel.Reminder.EntityGuid == null )
            {
                await ToastHelper.ShowToastAsync( "There is no selected entity for this reminder." );
                return;
            }

            // The reminder guid sent on save comes from the query string, not from the bag; null
            // means the server should create a new reminder.
            var data = new Dictionary<string, object>
            {
                [PageParameterKey.ReminderGuid] = ReminderGuid,
                ["ReminderBag"] = _viewModel.Reminder.ToBag()
            };

            var result = await InvokeBlockActionAsync( "CreateOrUpdateReminder", data );

            if( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "There was an error processing this reminder." );
                return;
            }

            // If there is a navigation action, navigate and return.
            if( ViewModel.ConfigurationValues.SaveNavigationAction != null && !this.IsInCoverSheet() )
            {
                // The configured navigation action is used only outside a cover sheet. Inside one,
                // the sheet is dismissed instead, and outside one with no action configured,
                // nothing happens after a successful save.
                await AppState.Current.PerformNavigationAction( this.GetXamPage(), ViewModel.ConfigurationValues.SaveNavigationAction );
            }
            else if( this.IsInCoverSheet() )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( this );
            }
        }

        /// <summary>
        /// Shows the person search cover sheet that people can search and select a person from the
        /// list of results.
        /// </summary>
        /// <returns>A <see cref="Task"/> that represents when the cover sheet has been displayed.</returns>
        private async Task ShowPersonSearchAsync()
        {
            // AutoDismiss closes the sheet once a person is picked. SelectedPerson is read after
            // ShowCoverSheetAsync completes, which assumes that await lasts until the sheet has
            // been closed.
            var personSearchView = new PersonSearchView( 200, true )
            {
                AutoDismiss = true
            };

            // If we are in legacy mode the view automatically applies separation padding, so
            // only add this if we are in NextGen mode.
            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                personSearchView.AddCssClass( "p-16" );
            }

            var contentPage = new ContentPage()
            {
                Content = personSearchView,
                Title = "New Reminder"
            };

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), contentPage, waitUntilDismiss: true, pushUnsafely: true );

            // Check if a person was selected.
            var selectedPerson = personSearchView.SelectedPerson;
            if ( selectedPerson != null )
            {
                // The reminder stores the person's primary alias guid as the entity, which matches
                // the person alias entity type tested by IsPersonAliasEntityType.
                _viewModel.Reminder.EntityGuid = selectedPerson.PrimaryAliasGuid;
                _viewModel.Reminder.Name = selectedPerson.Name;
            }
        }

        /// <summary>
        /// Get the fields for the form.
        /// </summary>
        /// <returns>The fields for the form.</returns>
        private View GetFields()
        {
            var fieldContainer = new FieldContainer()
            {
                FieldLayout = FieldLayout.Individual
            };

            // Each field below also binds with an explicit source of this same Reminder instance,
            // so replacing Reminder later would not rebind them.
            fieldContainer.BindingContext = _viewModel.Reminder;

            // Reminder Date
            var reminderDatePicker = new DatePicker
            {
                Label = "Reminder Date",
                IsRequired = true,
                MinimumDate = DateTime.Today,
                DatePickerStyle = DatePickerStyle.Inline
            };

            // Each control is registered with the validator here, so a later ValidateAsync covers
            // them all.
            Validator.ControlsToValidate.Add( reminderDatePicker );
            
            // The picker works in DateTime while the bag stores DateTimeOffset. The converters map
            // a null or DateTimeOffset.MinValue bag value to an empty picker.
            reminderDatePicker.SetBinding( DatePicker.SelectedDateProperty,
                new Binding( nameof( ReminderInfoBagBindable.ReminderDate ), BindingMode.Default, 
                new CustomValueConverter<DateTimeOffset?, DateTime?>( 
                    ( dto ) => ReminderDateTimeConverter( dto ),  
                    ( dt ) => ReminderDateTimeConvertBack( dt ) ), 
                source: _viewModel.Reminder ) );

            fieldContainer.Fields.Add( reminderDatePicker );

            // Note
            var noteEditor = new TextEditor
            {
                Label = "Note",
                IsRequired = false
            };

            Validator.ControlsToValidate.Add( noteEditor );
            
            noteEditor.SetBinding( Editor.TextProperty,
                    new Binding( nameof( ReminderInfoBagBindable.Note ), BindingMode.Default, source: _viewModel.Reminder ) );

            // With a font size of 12 and 6 rows this gives 20 + 12 × 1.13 × 6 = 101.36, so the
            // editor grows from about 101 up to about 203.
            var minimumEditorHeight = CalculateMinimumEditorHeight( 12, 6 );

            noteEditor.AutoSize = EditorAutoSizeOption.TextChanges;
            noteEditor.AutoSizeMinimumHeight = minimumEditorHeight;
            noteEditor.AutoSizeMaximumHeight = ( minimumEditorHeight * 2 );

            fieldContainer.Fields.Add( noteEditor );

            // Reminder Type
            var reminderType = new Picker()
            {
                Label = "Reminder Type",
                IsRequired = true
            };

            Validator.ControlsToValidate.Add( reminderType );
            // The handler is attached before items are added and the saved selection is restored,
            // so restoring an existing type also fires it and writes the same guid back.
            reminderType.SelectedIndexChanged += ReminderType_SelectedIndexChanged;

            foreach( var reminderTypeBag in _viewModel.ReminderTypes )
            {
                reminderType.Items.Add( new PickerItem
                {
                    Text = reminderTypeBag.Name,
                    Value = reminderTypeBag.Guid.ToString()
                } );
            }

            // Guid.Empty means no type has been chosen yet, so the picker starts with nothing
            // selected and the required check applies.
            if( _viewModel.Reminder.ReminderTypeGuid != Guid.Empty )
            {
                reminderType.SetSelection( _viewModel.Reminder.ReminderTypeGuid.ToString() );
            }

            fieldContainer.Fields.Add( reminderType );

            // Assign reminder to person.
            if( ViewModel.ConfigurationValues.ShowAssignTo )
            {
                var personPicker = new PersonPicker
                {
                    Label = "Assign Reminder To",
                    IsRequired = true,
                };

                // The assignee defaults to the signed-in person, and the bag value is set directly
                // because the picker itself is not bound to Reminder.
                if ( AppState.Current.CurrentPerson != null )
                {
                    personPicker.SelectedPerson = new PersonPicker.PersonSearchResult
                    {
                        AvatarUrl = AppState.Current.CurrentPerson.PhotoUrl,
                        FullName = AppState.Current.CurrentPerson.FullName,
                        PrimaryAliasGuid = AppState.Current.CurrentPerson.PersonAliasGuid
                    };
                    _viewModel.Reminder.AssignedToPrimaryAliasGuid = AppState.Current.CurrentPerson.PersonAliasGuid;
                }

                Validator.ControlsToValidate.Add( personPicker );

                // Keeps AssignedToPrimaryAliasGuid in sync by hand, since the person picker is not
                // bound. Clearing the picker sets the assignee to null.
                personPicker.PropertyChanged += ( object sender, PropertyChangedEventArgs e ) =>
                {
                    if( e.PropertyName == nameof( personPicker.SelectedPerson ) )
                    {
                        _viewModel.Reminder.AssignedToPrimaryAliasGuid = ( sender as PersonPicker ).SelectedPerson?.PrimaryAliasGuid;
                    }
                };
                fieldContainer.Fields.Add( personPicker );
            }

            // Repeat Duration
            var renewPeriodDaysNumberBox = new NumberBox
            {
                Label = "Repeat Duration in Days",
            };
            Validator.ControlsToValidate.Add( renewPeriodDaysNumberBox );
            fieldContainer.Fields.Add( renewPeriodDaysNumberBox );

            // Entry text is bound straight to the nullable int with no converter, so text that
            // cannot convert leaves the model unchanged.
            renewPeriodDaysNumberBox.SetBinding( Entry.TextProperty,
                new Binding(
                    nameof( ReminderInfoBagBindable.RenewPeriodDays ),
                    BindingMode.Default,
                    source: _viewModel.Reminder ) );

            // Number of Times to Repeat
            var maxRenewalNumberBox = new NumberBox
            {
                Label = "Number of Times to Repeat"
            };
            Validator.ControlsToValidate.Add( maxRenewalNumberBox );
            fieldContainer.Fields.Add( maxRenewalNumberBox );

            maxRenewalNumberBox.SetBinding( Entry.TextProperty,
                new Binding(
                    nameof( ReminderInfoBagBindable.RenewMaxCount ),
                    BindingMode.Default,
                    source: _viewModel.Reminder ) );

            return fieldContainer;
        }

        /// <summary>
        /// Converts DateTimeOffset data to a nullable datetime
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private DateTime? ReminderDateTimeConverter( DateTimeOffset? dto )
        {
            if( dto == null)
            {
                return null;
            }

            // MinValue is treated as "no date", so a default offset from the server shows as an
            // empty picker rather than the year 1.
            if( dto == DateTimeOffset.MinValue )
            {
                return null;
            }             

            // The offset is dropped and the clock time is kept as shown.
            return dto.Value.DateTime;
        }

        /// <summary>
        /// Converts DateTime data to a nulable DateTimeOffset
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DateTimeOffset? ReminderDateTimeConvertBack( DateTime? dt )
        {
            if( dt == null )
            {
                return null;
            }

            // The cast takes its offset from the DateTime's Kind. An Unspecified or Local value
            // gets the device's local offset.
            return (DateTimeOffset)dt.Value;
        }

        /// <summary>
        /// Assigns the reminder guid to the item that's been selected in the picker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReminderType_SelectedIndexChanged( object sender, EventArgs e )
        {
            var picker = sender as Picker;
            if( picker != null )
            {
                // This assumes the selected item always has a guid value.
                // SelectedValueAsGuid.Value throws if the selection is cleared or holds no guid.
                _viewModel.Reminder.ReminderTypeGuid = picker.SelectedValueAsGuid.Value;
            }
        }        

        /// <summary>
        /// Calculates the minimum height of an editor / text box based on how many
        /// rows we want to show, and the font size.
        /// </summary>
        /// <param name="fontSize">The font size</param>
        /// <param name="numberOfRows">The number of rows to show</param>
        /// <returns>The minimum height (in px) of the editor</returns>
        public double CalculateMinimumEditorHeight( double fontSize, int numberOfRows )
        {
            /*
             * This correlates to the following table where:
             * 
             * - Font Size = 12 & # of Lines = 6; Trendline Height = 93
             * - Font Size = 14 & # of Lines = 6; Trendline Height = 105
             * - Font Size = 16 & # of Lines = 6; Trendline Height = 117
             * - Font Size = 18 & # of Lines = 6; Trendline Height = 128
             * - Font Size = 20 & # of Lines = 6; Trendline Height = 141
             * - Font Size = 12 & # of Lines = 7; Trendline Height = 107
             * - Font Size = 14 & # of Lines = 7; Trendline Height = 119
             * - Font Size = 16 & # of Lines = 7; Trendline Height = 133
             * - Font Size = 18 & # of Lines = 7; Trendline Height = 145
             * - Font Size = 20 & # of Lines = 7; Trendline Height = 158
             * 
             * Best Fit: y = x * 1.13 + 20
             *
             * This is close enough for now until there's a better, more elegant
             * approach to calculate this.
             */
            return 20 + ( fontSize * 1.13 * numberOfRows );
        }

        /// <summary>
        /// Gets the primary action button that represents the primary action for the cover sheet page.
        /// The button will be placed outside the scroll view so it appears fixed at the bottom of the
        /// screen.
        /// </summary>
        /// <returns>A <see cref="Button"/> instance or <c>null</c> if the cover sheet doesn't have a primary action button.</returns>
        public Button GetPrimaryActionButton()
        {
            // The cover sheet's fixed Save button runs the same validate-and-save path as the
            // inline button.
            return new Button
            {
                Text = "Save",
                Command = new AsyncCommand( CreateOrUpdateReminder )
            };
        }

        /// <summary>
        /// Gets the secondary action button that represents the secondary action for the cover sheet page.
        /// The button will be placed outside the scroll view so it appears fixed at the bottom of the
        /// screen below the primary action button.
        /// </summary>
        /// <returns>A <see cref="Button"/> instance or <c>null</c> if the cover sheet doesn't have a secondary action button.</returns>
        public Button GetSecondaryActionButton()
        {
            return null;
        }

        /// <summary>
        /// Indicates that the cover sheet has been closed and any interaction from this
        /// content should stop.
        /// </summary>
        public void OnCoverSheetDismissed()
        {
        }

        /// <summary>
        /// Called when this view has been attached to a window.
        /// </summary>
        public void OnAttachedToWindow()
        {
            // Runs on each attach, so the save button's visibility follows the current host.
            _viewModel.IsInCoverSheet = this.IsInCoverSheet();
        }

        /// <summary>
        /// Called when this view has been detached from a window.
        /// </summary>
        public void OnDetachedFromWindow()
        {
        }

        /// <summary>
        /// The internal ViewModel for this page. We don't use this directly because doing so
        /// would prohibit supporting sharing view models with Blazor. We nest it in here
        /// so it never leaks out and others try to share it.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// A weak reference to the page view model, may have been cleared by the garbage
            /// collector.
            /// </summary>
            private WeakReference<object> _pageViewModel;

            /// <summary>
            /// Gets or sets a value indicating whether this view is display in a cover sheet.
            /// </summary>
            public bool IsInCoverSheet
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the command that will display the person search cover sheet.
            /// </summary>
            public ICommand ShowPersonSearch { get; set; }

            /// <summary>
            /// Gets or sets the list of reminder types.
            /// </summary>
            public List<ReminderTypeInfoBag> ReminderTypes { get; set; }

            /// <summary>
            /// Gets or sets the reminder
            /// </summary>
            public ReminderInfoBagBindable Reminder { get; set; }

            /// <summary>
            /// Gets or sets the associated page view model. The getter will
            /// return <c>null</c> if the target has been cleared by the garbage
            /// collector.
            /// </summary>
            public object Page
            {
                get
                {
                    // Returns null both when Page was never set and when the target has been
                    // collected.
                    if ( _pageViewModel != null && _pageViewModel.TryGetTarget( out var viewModel ) )
                    {
                        return viewModel;
                    }

                    return null;
                }
                set => _pageViewModel = new WeakReference<object>( value );
            }
        }

        /// <summary>
        /// An Bindable Info Bag object for the Reminder module
        /// </summary>
        private class ReminderInfoBagBindable : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the unique identifier of the Reminder.
            /// </summary>
            public Guid Guid
            {
                get => GetValue<Guid>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the name of the selected item (e.g. person name).
            /// </summary>
            public string Name
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the name of the reminder type. This will always be defined
            /// when returned from a request, but is optional for performing an action.
            /// </summary>
            public string ReminderTypeName
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the unique identifier of the reminder type.
            /// </summary>
            public Guid ReminderTypeGuid
            {
                get => GetValue<Guid>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the assigned to.
            /// </summary>
            public Guid? AssignedToPrimaryAliasGuid
            {
                get => GetValue<Guid?>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the date and time the reminder should be triggered on.
            /// </summary>
            /// <value>
            /// The Reminder Date.
            /// </value>
            public DateTimeOffset? ReminderDate
            {
                get => GetValue<DateTimeOffset?>();
                set
                {
                    SetValue( value );
                    // IsReminderPastDue depends on ReminderDate, so bindings on it are told to
                    // refresh as well.
                    OnPropertyChanged( nameof( IsReminderPastDue ) );
                }
            }

            /// <summary>
            /// Gets or sets the Note.
            /// </summary>
            /// <value>
            /// The Note.
            /// </value>
            public string Note
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the URL of the reminder's photo. This is typically the
            /// looked up person's photo URL.
            /// </summary>
            public string PhotoUrl
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets a value indicating whether this is the last reminder in the
            /// current group.
            /// </summary>
            public bool IsLastInGroup
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets if the reminder is complete.
            /// </summary>
            /// <value>
            /// If the reminder is complete.
            /// </value>
            public bool IsComplete
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the unique identifier of the entity the reminder is about.
            /// </summary>
            public Guid? EntityGuid
            {
                get => GetValue<Guid?>();
                set
                {
                    SetValue( value );
                    // IsEntitySelected is derived from EntityGuid, so it must be refreshed
                    // whenever EntityGuid changes.
                    OnPropertyChanged( nameof( IsEntitySelected ) );
                }
            }

            /// <summary>
            /// Gets or sets the unique identifier of the entity type the reminder is tied to.
            /// </summary>
            public Guid EntityTypeGuid
            {
                get => GetValue<Guid>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( IsPersonEntityType ) );
                    // Both derived flags are raised, since the obsolete IsPersonEntityType only
                    // forwards to IsPersonAliasEntityType.
                    OnPropertyChanged( nameof( IsPersonAliasEntityType ) );
                }
            }

            /// <summary>
            /// Gets or sets the name of the entity type.
            /// </summary>
            public string EntityTypeName
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets a value indicating whether this reminder is past due.
            /// </summary>
            public bool IsReminderPastDue => ( DateTimeOffset ) RockDateTime.Now > ReminderDate;

            /// <summary>
            /// Gets or sets the RenewPeriodDays.
            /// </summary>
            /// <value>
            /// The RenewPeriodDays.
            /// </value>
            public int? RenewPeriodDays
            {
                get => GetValue<int?>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the RenewMaxCount.
            /// </summary>
            /// <value>
            /// The RenewMaxCount.
            /// </value>
            public int? RenewMaxCount
            {
                get => GetValue<int?>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets a value indicating whether this [is person alias entity type].
            /// </summary>
            [Obsolete( "Use IsPersonAliasEntityType instead" )]
            public bool IsPersonEntityType => IsPersonAliasEntityType;

            /// <summary>
            /// Gets a value indicating whether this [is person alias entity type].
            /// </summary>
            public bool IsPersonAliasEntityType => EntityTypeGuid == "90F5E87B-F0D5-4617-8AE9-EB57E673F36F".AsGuid();

            /// <summary>
            /// Gets a value indicating whether an entity has been selected.
            /// </summary>
            public bool IsEntitySelected => EntityGuid != null;

            /// <summary>
            /// Copies from bag.
            /// </summary>
            /// <param name="bag">The bag.</param>
            /// <returns>ReminderInfoBagBindable.</returns>
            public static ReminderInfoBagBindable CopyFromBag( ReminderInfoBag bag )
            {
                // Creates a new instance from the bag. Property setters run here, so their derived
                // change notifications fire during construction.
                return new ReminderInfoBagBindable
                {
                    Guid = bag.Guid,
                    Name = bag.Name,
                    ReminderTypeName = bag.ReminderTypeName,
                    ReminderTypeGuid = bag.ReminderTypeGuid,
                    ReminderDate = bag.ReminderDate,
                    EntityGuid = bag.EntityGuid,
                    EntityTypeGuid = bag.EntityTypeGuid,
                    EntityTypeName = bag.EntityTypeName,
                    IsComplete = bag.IsComplete,
                    Note = bag.Note,
                    PhotoUrl = bag.PhotoUrl,
                    RenewPeriodDays = bag.RenewPeriodDays,
                    RenewMaxCount = bag.RenewMaxCount,
                    AssignedToPrimaryAliasGuid = bag.AssignedToPrimaryAliasGuid
                };
            }

            /// <summary>
            /// Converts to bag.
            /// </summary>
            /// <returns>ReminderInfoBag.</returns>
            public ReminderInfoBag ToBag()
            {
                // ReminderDate.Value and EntityGuid.Value throw when null. The caller checks
                // EntityGuid, and the required date picker is expected to guarantee the date.
                return new ReminderInfoBag
                {
                    Guid = Guid,
                    Name = Name,
                    ReminderTypeName = ReminderTypeName,
                    ReminderTypeGuid = ReminderTypeGuid,
                    ReminderDate = ReminderDate.Value,
                    EntityGuid = EntityGuid.Value,
                    EntityTypeGuid = EntityTypeGuid,
                    EntityTypeName = EntityTypeName,
                    IsComplete = IsComplete,
                    Note = Note,
                    PhotoUrl = PhotoUrl,
                    RenewPeriodDays = RenewPeriodDays,
                    RenewMaxCount = RenewMaxCount,
                    AssignedToPrimaryAliasGuid = AssignedToPrimaryAliasGuid
                };
            }
        }

        /// <summary>
        /// The parameter keys that can be used in the query string.
        /// </summary>
        private static class PageParameterKey
        {
            /// <summary>
            /// The reminder unique identifier key
            /// </summary>
            public const string ReminderGuid = "ReminderGuid";

            /// <summary>
            /// The entity type unique identifier key
            /// </summary>
            public const string EntityTypeGuid = "EntityTypeGuid";

            /// <summary>
            /// The entity unique identifier key
            /// </summary>
            public const string EntityGuid = "EntityGuid";

            /// <summary>
            /// The text to describe the reminder
            /// </summary>
            public const string ReminderText = "ReminderText";
        }
    }
}
