/*
 * Shows a person's profile and lets permitted users edit it. Loading calls the
 * GetPersonProfileData block action and fills an internal bindable model. The layout is built from
 * optional XAML templates, action buttons and the demographics and contact panels. Each edit flow
 * copies part of that model, shows a cover sheet bound to the copy, and on Save sends a block
 * action. If that succeeds, it updates the matching panel row, swaps the copy in and closes the
 * sheet. A new photo is picked or captured, cropped into bytes held on the model, drawn by
 * ImageCanvasView, and uploaded before the person is saved, after which the whole view is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

using Rock.Common.Mobile.Blocks.Crm.PersonProfile;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using DevicePlatform = Microsoft.Maui.Devices.DevicePlatform;

using Button = Microsoft.Maui.Controls.Button;
using DatePicker = IxroVo.Cms.DatePicker;
using Entry = Microsoft.Maui.Controls.Entry;
using Label = Microsoft.Maui.Controls.Label;
using Picker = IxroVo.Cms.Picker;
using ScrollView = IxroVo.Cms.ScrollView;

namespace IxroVo.Blocks.Crm
{
    /// <summary>
    /// Displays the profile of the person whose key is referenced in the query string parameters.
    /// </summary>
    [BlockTypeGuid( "F97E2359-BB2D-4534-821D-870F853CA5CC" )]
    public partial class PersonProfile : BlockBase<Rock.Common.Mobile.Blocks.Crm.PersonProfile.Configuration, IxroVo.ViewModels.Crm.PersonProfileViewModel>
    {
        #region Private Fields

        /// <summary>
        /// Recreated on each reload. Bindings and event handlers made during ConfigureContent point
        /// at the instance that existed then.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// Kept so the Update methods can find a row by its Key and change its value without
        /// rebuilding the panel.
        /// </summary>
        private Panel _contactInformationPanel;

        /// <summary>
        /// Converts between Guid values and picker value strings. When AsGuidOrNull yields null on
        /// the way back, for example from a blank first item, Guid.Empty is written rather than
        /// null.
        /// </summary>
        private readonly IValueConverter _nullableGuidConverter;

        /// <summary>
        /// Compared with the edited RecordStatus to show the inactive reason and inactive note
        /// fields.
        /// </summary>
        private readonly Guid PERSON_RECORD_STATUS_INACTIVE = "1DAD99D5-41A9-4865-8366-F269902B80A4".AsGuid();

        /// <summary>
        /// Compared with the edited InactiveReason to show the deceased date field.
        /// </summary>
        private readonly Guid PERSON_RECORD_STATUS_REASON_DECEASED = "05D35BC4-5816-4210-965F-1BF44F35A16A".AsGuid();

        #endregion Private Fields

        #region Constructors

        public PersonProfile()
        {
            _nullableGuidConverter = new CustomValueConverter<Guid, string>( g => g.ToStringSafe(), s => s.AsGuidOrNull() ?? Guid.Empty );
            // Exposes the edit flow as a command on the block's view model, so anything bound to
            // ViewModel can open the edit sheet.
            ViewModel.ShowEdit = new AsyncCommand( async () => await ShowPersonEditAsync() );
        }

        #endregion

        #region Overrides

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // All content is built here, after the block has loaded, rather than in the
            // constructor.
            await ReloadViewAsync();
        }

        #endregion

        #region Private Methods

        private async Task ReloadViewAsync()
        {
            // A fresh model on each call, so anything left from a previous load, including an
            // unsaved uploaded photo, is dropped.
            _viewModel = new InternalViewModel();
            // The dictionary must exist before GetPersonProfileDataAsync adds numbers to it.
            // Assigning it through the property also hooks the IsSmsEnabled notification.
            _viewModel.PhoneNumbers = new ObservableDictionary<Guid, PhoneNumberBagBindable>();
            // An empty array rather than null, because UpdatePersonAsync reads its Length and the
            // edit sheet's visibility converters treat empty as "no new photo".
            _viewModel.UploadedPhoto = new PhotoBag { CroppedImageStream = new byte[] { } };

            // Get the data we need to display.
            await GetPersonProfileDataAsync();

            // GetPersonProfileDataAsync sets this only on success. When it is still null the fetch
            // failed after showing a toast, and the current content is left as it is.
            if ( _viewModel.PersonEditViewModel == null )
            {
                return;
            }

            ConfigureContent();
        }

        /// <summary>
        /// Builds the page top to bottom: header template, built-in action buttons, custom actions
        /// template, badge bar template, then the demographics and contact panels. Each template is
        /// added only when its XAML is non-blank, and each panel only when its configuration switch
        /// is on.
        /// </summary>
        private void ConfigureContent()
        {
            var viewLayout = new StackLayout()
                .AddCssClass( "person-profile-layout" );

            // Add the header template
            var headerTemplate = ViewModel.PersonProfileBag.HeaderTemplate;
            if ( headerTemplate.IsNotNullOrWhiteSpace() )
            {
                var headerTemplateView = WrapAndLoadFromXaml( headerTemplate );
                viewLayout.Children.Add( headerTemplateView );
            }

            // Add the action buttons
            var actionButtonsView = GetActionButtonsView();
            viewLayout.Add( actionButtonsView );

            // Add the custom action buttons template
            var customActionsTemplate = ViewModel.PersonProfileBag.CustomActionsTemplate;
            if ( customActionsTemplate.IsNotNullOrWhiteSpace() )
            {
                var customActionsTemplateView = WrapAndLoadFromXaml( customActionsTemplate );
                viewLayout.Add( customActionsTemplateView );
            }

            // Add the badge bar template
            var badgeBarTemplate = ViewModel.PersonProfileBag.BadgeBarTemplate;
            if ( badgeBarTemplate.IsNotNullOrWhiteSpace() )
            {
                var badgeBarTemplateView = WrapAndLoadFromXaml( badgeBarTemplate );
                viewLayout.Children.Add( badgeBarTemplateView );
            }

            if ( ViewModel.ConfigurationValues.ShowDemographicsPanel )
            {
                var demographicsPanel = GetDemographicsPanel();

                // The extra top margin class is added only when the app is not using its legacy
                // styles.
                if ( !ApplicationDetails.UseLegacyStyleMode() )
                {
                    demographicsPanel.AddCssClass( "mt-24" );
                }

                viewLayout.Add( demographicsPanel );
            }

            if ( ViewModel.ConfigurationValues.ShowContactInformationPanel )
            {
                var contactInformationPanel = GetContactInformationPanel();

                if ( !ApplicationDetails.UseLegacyStyleMode() )
                {
                    contactInformationPanel.AddCssClass( "mt-24" );
                }

                viewLayout.Add( contactInformationPanel );
            }

            Content = viewLayout;
        }

        private IxroVo.UI.Views.Panel GetContactInformationPanel()
        {
            // The panel is stored in the field before its items are built. The Update methods
            // later search _contactInformationPanel.Items for rows by key.
            _contactInformationPanel = new IxroVo.UI.Views.Panel
            {
                Padding = 0,
                Title = "Contact Information"
            };

            var panelItems = new List<PanelItem>();

            // Show phone numbers.
            foreach ( var phoneNumber in _viewModel.PhoneNumbers )
            {
                // Blank numbers display as "None". Unlisted takes precedence over both, so an
                // unlisted number set to 555-0100 still shows "Unlisted".
                var phoneNumberValue = phoneNumber.Value.PhoneNumber.IsNotNullOrWhiteSpace() ? phoneNumber.Value.PhoneNumber : "None";

                // The key is the type Guid as a string, which UpdatePhoneNumberAsync uses to find
                // this row again. Tapping the value dials this exact number type, while tapping
                // the row opens its edit sheet.
                var phoneNumberRow = new PanelItem
                {
                    Key = phoneNumber.Value.TypeGuid.ToString(),
                    Name = phoneNumber.Value.TypeValue,
                    Value = phoneNumber.Value.IsUnlisted ? "Unlisted" : phoneNumberValue,
                    ValueSelectedCommand = new AsyncCommand<Guid?>( CallPersonAsync, null ),
                    ValueSelectedCommandParameter = phoneNumber.Value.TypeGuid,
                    ItemSelectedCommand = new AsyncCommand<Guid>( ShowPhoneNumberEditAsync, null ),
                    ItemSelectedCommandParameter = phoneNumber.Value.TypeGuid,
                    CanEdit = ViewModel.PersonProfileBag.PersonInformation.CanEdit
                };

                panelItems.Add( phoneNumberRow );
            }

            // Email.
            var email = _viewModel.EmailInfo.Email.IsNotNullOrWhiteSpace() ? _viewModel.EmailInfo.Email : "None";

            // The fixed key "panel-email" is what UpdateEmailAsync searches for.
            var emailRow = new PanelItem
            {
                Key = "panel-email",
                Name = "Email",
                Value = email,
                ValueSelectedCommand = new AsyncCommand( async ( ) => await EmailPersonAsync() ),
                ItemSelectedCommand = new AsyncCommand( async () => await ShowEmailEditAsync() ),
                CanEdit = ViewModel.PersonProfileBag.PersonInformation.CanEdit
            };
            panelItems.Add( emailRow );

            // Communication type.
            var communicationPreferenceValue = _viewModel.CommunicationPreference.CommunicationType.GetDescription().IsNotNullOrWhiteSpace()
                ? _viewModel.CommunicationPreference.CommunicationType.GetDescription()
                : _viewModel.CommunicationPreference.CommunicationType.ToString();
            // This row has no value command, only the edit sheet on row tap. Its key is the one
            // UpdateCommunicationPreferenceAsync looks up.
            var communicationPreferenceRow = new PanelItem
            {
                Key = "panel-communication-preference",
                Name = "Communication Preference",
                Value = communicationPreferenceValue,
                ItemSelectedCommand = new AsyncCommand( async ( ) => await ShowCommunicationPreferenceEditAsync () ),
                CanEdit = ViewModel.PersonProfileBag.PersonInformation.CanEdit
            };
            panelItems.Add ( communicationPreferenceRow );

            _contactInformationPanel.Items = panelItems;

            return _contactInformationPanel;
        }

        private async Task ShowCommunicationPreferenceEditAsync()
        {
            // The sheet edits a copy, so closing it without saving leaves the shown preference
            // unchanged and needs no cancel handler.
            var communicationEditViewModel = _viewModel.CommunicationPreference.Copy();
            var content = GetCommunicationPreferenceEditView( communicationEditViewModel ).AddCssClass( "person-profile-communication-preference-edit-sheet" );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), content, new ShowCoverSheetParameters
            {
                PrimaryActionButton = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand<CommunicationPreferenceBagBindable>( UpdateCommunicationPreferenceAsync, null ),
                    CommandParameter = communicationEditViewModel,
                },
                SheetTitle = "Communication Preference"
            } );
        }

        /// <summary>
        /// Creates the view of the communication preference edit sheet.
        /// </summary>
        /// <param name="communicationEditViewModel">The communication preference view model.</param>
        /// <returns>View of the communication preference edit sheet.</returns>
        private View GetCommunicationPreferenceEditView( CommunicationPreferenceBagBindable communicationEditViewModel )
        {
            var fieldContainer = new FieldContainer().AddCssClass( "p-16" );

            var communicationTypePicker = new Picker();

            fieldContainer.Fields.Add( communicationTypePicker );

            // One item per enum member, valued as its integer in string form. For example, a
            // member with value 2 gets Value "2", and the binding converter below maps "2" back to
            // that member.
            foreach ( var value in Enum.GetValues( typeof( CommunicationType ) ) )
            {
                var description = ( ( CommunicationType ) value ).GetDescription();
                var text = description.IsNotNullOrWhiteSpace() ? description : Enum.GetName( typeof( CommunicationType ), value );
                communicationTypePicker.Items.Add( new PickerItem { Text = text, Value = ( ( int ) value ).ToString() } );
            }

            communicationTypePicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( CommunicationPreferenceBagBindable.CommunicationType ), source: communicationEditViewModel,
                converter: new CustomValueConverter<CommunicationType, string>( ct => ( ( int ) ct ).ToString(), s => s.ConvertToEnumOrNull<CommunicationType>() ?? default( CommunicationType ) ) ) );

            return fieldContainer;
        }

        private IxroVo.UI.Views.Panel GetDemographicsPanel()
        {
            var demographicsPanel = new IxroVo.UI.Views.Panel
            {
                Padding = 0,
                Title = "Demographics"
            };

            var panelItems = new List<PanelItem>();

            // Age and Birthdate.
            var bag = ViewModel.PersonProfileBag.DemographicInformation;
            // The Age row appears only when a birth date exists. The date is appended in the
            // current culture's short date format.
            if ( bag.BirthDate.HasValue )
            {
                panelItems.Add( new PanelItem { Name = "Age", Value = bag.FormattedAge, AppendText = $"{bag.BirthDate?.DateTime.ToString( "d" ) ?? ""}" } );    
            }

            // Gender.
            panelItems.Add( new PanelItem { Name = "Gender", Value = bag.Gender.ToStringSafe() } );

            // Marital status and anniversary date.
            if ( bag.MaritalStatus.IsNotNullOrWhiteSpace() && !bag.IsDeceased )
            {
                var panelItemMaritalStatus = new PanelItem { Name = "Marital Status" };

                // Combine the combo of married and anniversary date into one row to save vertical space.
                if ( bag.AnniversaryDate.HasValue )
                {
                    // With an anniversary date the row reads "Married N years" whatever the
                    // marital status text is. CalculateYearsSince supplies N in whole completed
                    // years.
                    panelItemMaritalStatus.Value = $"Married {CalculateYearsSince( bag.AnniversaryDate.Value.DateTime )} years";
                    panelItemMaritalStatus.AppendText = $"{bag.AnniversaryDate.Value.DateTime.ToString( "d" ) ?? ""}";
                }
                else
                {
                    panelItemMaritalStatus.Value = bag.MaritalStatus;
                }

                panelItems.Add( panelItemMaritalStatus );
            }

            // Add all panel items.
            demographicsPanel.Items = panelItems;

            return demographicsPanel;
        }

        /// <summary>
        /// Creates the view for the action buttons
        /// </summary>
        /// <returns>View of the action buttons</returns>
        private View GetActionButtonsView()
        {
            // The local function builds the buttons in display order. The Mobile, Message and Mail
            // buttons are always present, and Reminder and Follow are added under conditions, so
            // there are three to five buttons.
            IList<VerticalIconButton> GetActionButtons()
            {
                var mobileBtn = new VerticalIconButton
                {
                    IconClass = "phone",
                    Text = "Mobile",
                    Command = new AsyncCommand<Guid?>( CallPersonAsync, null ),
                    HeightRequest = -1,
                    WidthRequest = -1,
                    TextClass = "text-info-strong"
                };
                // Enabled only while some phone number has SMS enabled. The binding follows the
                // collection notifications raised by InternalViewModel.
                mobileBtn.SetBinding( IsEnabledProperty, new Binding( nameof( InternalViewModel.IsSmsEnabled ), source: _viewModel ) );

                var actionButtons = new List<VerticalIconButton>
                {
                    mobileBtn
                };

                var messageBtn = new VerticalIconButton
                {
                    IconClass = "comment",
                    Text = "Message",
                    Command = new AsyncCommand( MessagePersonAsync ),
                    HeightRequest = -1,
                    WidthRequest = -1,
                    TextClass = "text-info-strong"
                };
                messageBtn.SetBinding( IsEnabledProperty, new Binding( nameof( InternalViewModel.IsSmsEnabled ), source: _viewModel ) );

                actionButtons.Add( messageBtn );

                var emailCommandBtn = new VerticalIconButton
                {
                    IconClass = "envelope",
                    Text = "Mail",
                    Command = new AsyncCommand( EmailPersonAsync ),
                    HeightRequest = -1,
                    WidthRequest = -1,
                    TextClass = "text-info-strong"
                };

                // Both conditions must hold: the email is non-blank and marked active. The binding
                // source is the EmailInfo instance present when the buttons are built.
                emailCommandBtn.SetBinding( IsEnabledProperty, new MultiBinding
                {
                    Bindings = new Collection<BindingBase>
                    {
                        new Binding( nameof( EmailInfoBagBindable.Email ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: _viewModel.EmailInfo ),
                        new Binding( nameof( EmailInfoBagBindable.IsActive ), source: _viewModel.EmailInfo ),
                    },
                    Converter = new AllTrueMultiConverter()
                } );

                actionButtons.Add( emailCommandBtn );

                // Reminders need a logged-in person, a configured reminder page, and reminders
                // enabled in the configuration.
                if ( AppState.Current.CurrentPerson != null && ViewModel.ConfigurationValues.ReminderPageGuid.HasValue && ViewModel.ConfigurationValues.AreRemindersConfigured )
                {
                    var btn = new VerticalIconButton
                    {
                        IconClass = "bell",
                        Text = "Reminder",
                        Command = new AsyncCommand( AddReminderAsync ),
                        HeightRequest = -1,
                        WidthRequest = -1,
                        TextClass = "text-info-strong"
                    };

                    actionButtons.Add( btn );
                }

                // The "Follow" button is only displayed when someone is logged in.
                if ( AppState.Current.CurrentPerson != null )
                {
                    var followBtn = new VerticalIconButton
                    {
                        Command = new AsyncCommand( ToggleFollowAsync ),
                        HeightRequest = -1,
                        WidthRequest = -1,
                        TextClass = "text-info-strong"
                    };

                    // Re-styles the button whenever IsFollowed changes, such as after
                    // ToggleFollowAsync stores the server's answer. The handler stays attached to
                    // this model instance.
                    _viewModel.PropertyChanged += ( s, e ) =>
                    {
                        if ( e.PropertyName == nameof( InternalViewModel.IsFollowed ) )
                        {
                            UpdateFollowButtonState( followBtn );
                        }
                    };

                    // Sets the initial look, because the handler above fires only on later
                    // changes.
                    UpdateFollowButtonState( followBtn );

                    actionButtons.Add( followBtn );
                }

                return actionButtons;
            }

            var actionButtonsLayout = new Grid()
                .AddCssClass( "action-button-layout pt-8" );

            actionButtonsLayout.ColumnSpacing = 6;
            var actionButtons = GetActionButtons();

            // One equal-width column per button, each button in row 0 of its own column.
            for ( int i = 0; i < actionButtons.Count; i++ )
            {
                actionButtonsLayout.ColumnDefinitions.Add( new ColumnDefinition() );
                actionButtonsLayout.Add( actionButtons[i], i, 0 );
            }

            return actionButtonsLayout;
        }

        /// <summary>
        /// Switches the icon, text and styling between the followed and not-followed looks. The
        /// same class string is added and removed, so toggling repeatedly leaves no leftover
        /// classes.
        /// </summary>
        private void UpdateFollowButtonState( VerticalIconButton followBtn )
        {
            if ( _viewModel.IsFollowed)
            {
                followBtn.IconClass = "user-check";
                followBtn.Text = "Following";
                followBtn.AddCssClass( "is-followed bg-info-strong" );
                followBtn.TextClass = "text-info-soft";
            }
            else
            {
                followBtn.IconClass = "user";
                followBtn.Text = "Follow";
                followBtn.RemoveCssClass( "is-followed bg-info-strong" );
                followBtn.TextClass = "text-info-strong";
            }
        }

        /// <summary>
        /// Builds the full person edit sheet in a non-bouncing scroll view that pads for the
        /// device's safe area. The sections are the photo, Name, Status and Demographics, in that
        /// order, each bound to the given edit copy.
        /// </summary>
        private View GetEditView( PersonEditViewModel editViewModel )
        {
            var scrollView = new ScrollView
            {
                IsBounceEnabled = false
            }.AddCssClass( "person-edit-scroll" );
            scrollView.Behaviors.Add( new SafeAreaPaddingBehavior() );

            var stackLayout = new StackLayout().AddCssClass( "person-edit-layout spacing-24 p-16" );

            scrollView.Content = stackLayout;

            // Add individual sections.
            stackLayout.Add( GetPersonEditPhotoView( editViewModel ) );

            var fieldContainer = new FieldContainer { Title = "Name" }.AddCssClass( "name-field-container" );
            GetNameFields( editViewModel ).ForEach( fieldContainer.Fields.Add );
            stackLayout.Add( fieldContainer );

            fieldContainer = new FieldContainer { Title = "Status" }.AddCssClass( "status-field-container" );
            GetRecordStatusFields( editViewModel ).ForEach( fieldContainer.Fields.Add );
            stackLayout.Add( fieldContainer );

            var fieldContainerDemographics = new FieldContainer { Title = "Demographics" };
            GetDemographicFields( editViewModel ).ForEach( fieldContainerDemographics.Fields.Add );
            stackLayout.Add( fieldContainerDemographics );

            return scrollView;
        }

        /// <summary>
        /// Creates the view that gives the user the ability to manipulate the profile photo.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns></returns>
        private View GetPersonEditPhotoView( PersonEditViewModel viewModel )
        {
            var stackLayout = new StackLayout().AddCssClass( "spacing-4" );

            // Shows the stored photo from PhotoUrl. It is visible only while no new photo bytes
            // are held, because the converter returns true only for a non-null empty array.
            var image = new IxroVo.Cms.Image
            {
                Source = viewModel.PhotoUrl,
                WidthRequest = 128,
                HeightRequest = 128,
            }.AddCssClass( "profile-image" );

            image.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( PhotoBag.CroppedImageStream ), source: _viewModel.UploadedPhoto,
                converter: new CustomValueConverter<byte[], bool>( o => o != null && o.Length == 0 ) )
            {
                TargetNullValue = true
            } );

            // Clips the stored photo to a circle, matching the circular clip the canvas applies to
            // a new photo.
            image.Transformations.Add( new CircleTransformation() );

            stackLayout.Children.Add( image );

            var imageCanvasView = new ImageCanvasView()
                .AddCssClass( "profile-image" );

            var circleFrame = new Frame
            {
                HeightRequest = 128,
                WidthRequest = 128,
                HasShadow = false,
                Padding = 0,
                Content = imageCanvasView
            };

            // The canvas frame uses the opposite test, non-empty bytes. So only one of the two
            // pictures shows at a time, and picking a new photo switches from the stored image to
            // the canvas.
            circleFrame.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( PhotoBag.CroppedImageStream ), source: _viewModel.UploadedPhoto,
                converter: new CustomValueConverter<byte[], bool>( o => o != null && o.Length != 0 ) )
            {
                TargetNullValue = false
            } );

            // Feeds the new bytes to the canvas, which redraws when they change.
            imageCanvasView.SetBinding( ImageCanvasView.ImageDataProperty, new Binding( nameof( PhotoBag.CroppedImageStream ), source: _viewModel.UploadedPhoto )
            {
                TargetNullValue = new byte[] { }
            } );

            stackLayout.Children.Add( circleFrame );

            var label = new Label
            {
                Text = "Edit",
                HorizontalOptions = LayoutOptions.Center,
            }.AddCssClass( "profile-picture-edit-label text-primary" );

            stackLayout.Children.Add( label );

            // A tap anywhere in the photo area, including the image and the "Edit" label, starts
            // the pick-and-crop flow.
            stackLayout.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = new AsyncCommand( async () =>
                {
                    await GetPhotoAsync();
                } )
            } );

            return stackLayout;
        }

        private List<IRockField> GetDemographicFields( PersonEditViewModel viewModel )
        {
            var demographicFields = new List<IRockField> ();

            var genderPicker = new Picker
            {
                Label = "Gender",
            };

            // Gender items use the plain enum names, unlike the other enum pickers, which prefer
            // descriptions. Values are the integers as strings.
            foreach ( var value in Enum.GetValues( typeof( Gender ) ) )
            {
                var description = Enum.GetName( typeof( Gender ), value );
                genderPicker.Items.Add ( new PickerItem { Text = description, Value = ( ( int ) value ).ToString() } );
            }

            genderPicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( PersonEditViewModel.Gender ), source: viewModel,
                converter: new CustomValueConverter<Gender, string> ( g => ( ( int ) g ).ToString(), s =>  s.ConvertToEnumOrNull<Gender>() ?? default( Gender ) ) )
            );

            demographicFields.Add ( genderPicker );

            var birthdayPicker = new DatePicker
            {
                Label = "Birth Date"
            };
            // The date pickers bind DateTimeOffset? model values through
            // DateTimeOffsetToDateTimeConverter.
            birthdayPicker.SetBinding( DatePicker.SelectedDateProperty, new Binding( nameof( PersonEditViewModel.BirthDate ), source: viewModel, converter: new DateTimeOffsetToDateTimeConverter() ) );

            demographicFields.Add( birthdayPicker );

            var maritalStatus = new Picker
            {
                Label = "Marital Status"
            };
            // A blank first item lets the user choose no marital status. That item has a null
            // value, which the Guid converter writes back as Guid.Empty.
            maritalStatus.Items.Add( new PickerItem { Text = null, Value = null } );
            foreach ( var ms in ViewModel.ConfigurationValues.MaritalStatusValues )
            {
                maritalStatus.Items.Add( new PickerItem { Text = ms.Text, Value = ms.Value } );
            }
            maritalStatus.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( PersonEditViewModel.MaritalStatus ), source: viewModel, converter: _nullableGuidConverter ) );

            demographicFields.Add( maritalStatus );

            var anniversaryDate = new DatePicker
            {
                Label = "Anniversary Date"
            };
            anniversaryDate.SetBinding( DatePicker.SelectedDateProperty, new Binding( nameof( PersonEditViewModel.AnniversaryDate ), source: viewModel, converter: new DateTimeOffsetToDateTimeConverter() ) );

            demographicFields.Add( anniversaryDate );

            return demographicFields;
        }

        private List<IRockField> GetNameFields( PersonEditViewModel viewModel )
        {
            var nameFields = new List<IRockField> ();

            var firstName = new TextBox
            {
                Label = "First Name"
            }.AddCssClass( "first-name" );
            firstName.SetBinding( TextBox.TextProperty, new Binding( nameof( PersonEditViewModel.FirstName ), source: viewModel ) );

            nameFields.Add( firstName );

            var nickName = new TextBox
            {
                Label = "Nick Name"
            }
                .AddCssClass( "nick-name" );
            // Shows an empty box when the nickname equals the first name. For example, with
            // FirstName "Ted" and NickName "Ted" the box is blank, while NickName "Teddy" is
            // shown. Text typed by the user is written back unchanged.
            nickName.SetBinding( TextBox.TextProperty, new Binding( nameof( PersonEditViewModel.NickName ), source: viewModel, converter: new CustomValueConverter<string, string>( s => s != viewModel.FirstName ? s : "", s => s) ) );

            nameFields.Add ( nickName );

            var lastName = new TextBox
            {
                Label = "Last Name"
            }.AddCssClass( "last-name" );
            lastName.SetBinding( TextBox.TextProperty, new Binding( nameof ( PersonEditViewModel.LastName ), source: viewModel ) );

            nameFields.Add ( lastName );

            var suffix = new Picker
            {
                Label = "Suffix"
            }.AddCssClass( "suffix" );

            // The blank first item allows no suffix.
            suffix.Items.Add( new PickerItem { Text = null, Value = null } );
            foreach ( var s in ViewModel.ConfigurationValues.SuffixValues )
            {
                suffix.Items.Add( new PickerItem { Text = s.Text, Value = s.Value } );
            }

            suffix.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( PersonEditViewModel.Suffix ), source: viewModel, converter: _nullableGuidConverter ) );

            nameFields.Add ( suffix );

            return nameFields;
        }

        private List<IRockField> GetRecordStatusFields( PersonEditViewModel viewModel)
        {
            var recordStatusFields = new List<IRockField> ();

            var connectionStatus = new Picker
            {
                Label = "Connection Status"
            }.AddCssClass( "connection-status" );

            // Connection status and record status get no blank item, so they offer only the
            // configured values.
            foreach ( var cs in ViewModel.ConfigurationValues.ConnectionStatusValues )
            {
                connectionStatus.Items.Add( new PickerItem { Text = cs.Text, Value = cs.Value } );
            }

            connectionStatus.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( PersonEditViewModel.ConnectionStatus ), source: viewModel, converter: _nullableGuidConverter ) );

            recordStatusFields.Add( connectionStatus );

            var recordStatus = new Picker
            {
                Label = "Record Status"
            }.AddCssClass( "record-status" );

            foreach ( var rs in ViewModel.ConfigurationValues.RecordStatusValues )
            {
                recordStatus.Items.Add( new PickerItem { Text = rs.Text, Value = rs.Value } );
            }

            recordStatus.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( PersonEditViewModel.RecordStatus ), source: viewModel, converter: _nullableGuidConverter ) );

            recordStatusFields.Add( recordStatus );

            var inactiveReason = new Picker
            {
                Label = "Inactive Reason"
            }.AddCssClass( "inactive-reason" );

            inactiveReason.Items.Add( new PickerItem { Text = null, Value = null } );
            foreach ( var ir in ViewModel.ConfigurationValues.InactiveReasonValues )
            {
                inactiveReason.Items.Add( new PickerItem { Text = ir.Text, Value = ir.Value } );
            }

            // The inactive reason picker is visible only while RecordStatus equals the inactive
            // status value, and updates as the user changes the record status.
            var visibilityBinding = new Binding( nameof( PersonEditViewModel.RecordStatus ), converter: new CustomValueConverter<Guid?, bool>( g => g == PERSON_RECORD_STATUS_INACTIVE ), source: viewModel );
            inactiveReason.SetBinding( VisualElement.IsVisibleProperty, visibilityBinding );

            inactiveReason.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( PersonEditViewModel.InactiveReason ), source: viewModel, converter: _nullableGuidConverter ) );

            recordStatusFields.Add( inactiveReason );

            var deceasedDate = new DatePicker
            {
                Label = "Deceased Date"
            }
            .AddCssClass( "deceased-date" );
            deceasedDate.SetBinding( DatePicker.SelectedDateProperty, new Binding( nameof( PersonEditViewModel.DeceasedDate ), source: viewModel, converter: new DateTimeOffsetToDateTimeConverter() ) );
            // Visibility depends only on InactiveReason matching the deceased reason value, not on
            // RecordStatus.
            deceasedDate.SetBinding( IsVisibleProperty, new Binding( nameof( PersonEditViewModel.InactiveReason ), source: viewModel, converter: new CustomValueConverter<Guid?, bool>( g => g == PERSON_RECORD_STATUS_REASON_DECEASED ) ) );

            recordStatusFields.Add( deceasedDate );

            var inactiveNote = new TextBox
            {
                Label = "Inactive Note"
            };
            inactiveNote.SetBinding( TextBox.TextProperty, new Binding( nameof( PersonEditViewModel.InactiveNote ), source: viewModel ) );
            // The inactive note shares the inactive reason picker's rule: visible only while
            // RecordStatus is the inactive status value.
            inactiveNote.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( PersonEditViewModel.RecordStatus ), source: viewModel, converter: new CustomValueConverter<Guid?, bool>( g => g == PERSON_RECORD_STATUS_INACTIVE ) ) );

            recordStatusFields.Add( inactiveNote );

            return recordStatusFields;
        }

        /// <summary>
        /// Creates the view of the email edit sheet.
        /// </summary>
        /// <param name="emailEditViewModel">The Email View Model.</param>
        /// <returns>View of the Email edit sheet.</returns>
        private View GetEmailEditView( EmailInfoBagBindable emailEditViewModel )
        {
            // The binding context is the edit copy. The bindings below name it as their source,
            // as each field of the container gets itself as binding context.
            var emailFieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual,
                BindingContext = emailEditViewModel
            }.AddCssClass( "email-field-container p-16" );


            var emailField = new EmailBox();
            emailField.SetBinding( Entry.TextProperty, new Binding( nameof( EmailInfoBagBindable.Email ), source: emailEditViewModel ) );

            emailFieldContainer.Fields.Add( emailField );

            var emailIsActiveSwitch = new SwitchList();

            emailFieldContainer.Fields.Add( emailIsActiveSwitch );

            var emailSwitch = new Parameter
            {
                Name = "Active",
                Value = "email-is-active"
            };

            emailIsActiveSwitch.Options.Add( emailSwitch );

            // A one-option switch list stands in for a toggle. true maps to ["email-is-active"]
            // and false to [""], and on the way back IsActive is true only if the selected values
            // contain "email-is-active".
            emailIsActiveSwitch.SetBinding( SwitchList.SelectedValuesProperty, new Binding( nameof( EmailInfoBagBindable.IsActive ), source: emailEditViewModel,
                converter: new CustomValueConverter<bool, IEnumerable<string>>(
                    b => b ? new List<string> { "email-is-active" } : new List<string> {""},
                    s => s.Any( a => a == "email-is-active" ) ) ) );

            var emailPreferencePicker = new Picker
            {
                Label = "Email Preference"
            };

            emailFieldContainer.Fields.Add( emailPreferencePicker );

            // Each item is labelled with the enum's description, or its name when there is none,
            // and valued as its integer in string form.
            foreach ( var value in Enum.GetValues( typeof( EmailPreference ) ) )
            {
                var description = ( ( EmailPreference ) value ).GetDescription();
                var description2 = ( description.IsNotNullOrWhiteSpace() ) ? description : Enum.GetName( typeof( EmailPreference ), value );
                emailPreferencePicker.Items.Add( new PickerItem { Text = description2, Value = ( ( int ) value ).ToString() } );
            }

            emailPreferencePicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( EmailInfoBagBindable.EmailPreference ), source: emailEditViewModel, converter: new CustomValueConverter<EmailPreference, string>( ep => ( ( int ) ep ).ToString(), s => s.ConvertToEnumOrNull<EmailPreference>() ?? default( EmailPreference ) ) ) );

            return emailFieldContainer;
        }

        /// <summary>
        /// Creates the view of the phone number edit sheet.
        /// </summary>
        /// <param name="phoneNumberEditViewModel">The PhoneNumber view model.</param>
        /// <returns>View of the Phone number edit sheet.</returns>
        private View GetPhoneNumberEditView( PhoneNumberBagBindable phoneNumberEditViewModel )
        {
            // Individual field layout, as in the email sheet. No binding context is set on the
            // container, because every binding names the edit copy as its source.
            var fieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual,
            }.AddCssClass( "phone-number-field-container p-16" );

            var phoneNumberBox = new PhoneNumberBox();

            fieldContainer.Fields.Add ( phoneNumberBox );

            phoneNumberBox.SetBinding( PhoneNumberBox.PhoneNumberProperty, new Binding( nameof ( PhoneNumberBagBindable.PhoneNumber ), source: phoneNumberEditViewModel ) );

            var options = new SwitchList();

            fieldContainer.Fields.Add( options );

            var smsEnabledSwitch = new Parameter
            {
                Name = "SMS Enabled",
                Value = "is-sms-enabled"
            };

            options.Options.Add( smsEnabledSwitch );

            // Same toggle pattern as the email sheet: true maps to ["is-sms-enabled"], and the
            // value reads back true only when that string is selected.
            options.SetBinding( SwitchList.SelectedValuesProperty, new Binding( nameof( PhoneNumberBagBindable.IsSmsEnabled ), source: phoneNumberEditViewModel,
                converter: new CustomValueConverter<bool, IEnumerable<string>>( 
                    b => b ? new List<string> { "is-sms-enabled" } : new List<string> {""}, 
                    s => s.Any( a => a == "is-sms-enabled" ) ) ) );

            // A separate switch list, so the unlisted flag is bound independently of the SMS flag.
            var unlistedOption = new SwitchList();

            fieldContainer.Fields.Add( unlistedOption );

            var isUnlistedSwitch = new Parameter
            {
                Name = "Is Unlisted",
                Value = "is-unlisted"
            };

            unlistedOption.Options.Add( isUnlistedSwitch );

            unlistedOption.SetBinding( SwitchList.SelectedValuesProperty, new Binding( nameof( PhoneNumberBagBindable.IsUnlisted ), source: phoneNumberEditViewModel, 
                converter: new CustomValueConverter<bool, IEnumerable<string>>( 
                    b => b ? new List<string> { "is-unlisted" } : new List<string> {""}, 
                    s => s.Any( a => a == "is-unlisted" ) ) ) );

            return fieldContainer;
        }

        /// <summary>
        /// Toggles whether the current person follows the displayed person.
        /// </summary>
        private async Task ToggleFollowAsync()
        {
            // Sends the current state. The server's response, not a local toggle, decides the new
            // IsFollowed value.
            var parameters = new Dictionary<string, object>
            {
                ["Follow"] = _viewModel.IsFollowed
            };

            var result = await InvokeBlockActionAsync<FollowResponseBag>( "ToggleFollow", parameters );

            // On failure, or when no data comes back, the state is left as it was and the user
            // sees a toast.
            if ( !result.IsSuccess || result.Data == null )
            {
                await ToastHelper.ShowToastAsync( "There was an error following this person.", ToastHelper.ToastDuration.Short, 0 );
                return;
            }

            // Storing the value raises IsFollowed, which re-styles the follow button through its
            // handler.
            _viewModel.IsFollowed = result.Data.IsFollowed;
            await new PerformHapticFeedbackCommand().ExecuteAsync( null );
        }

        /// <summary>
        /// Shows the sheet to edit the person.
        /// </summary>
        private async Task ShowPersonEditAsync()
        {
            // Checked again here because the edit command can be invoked from bound templates, not
            // only from rows that honour CanEdit.
            if ( !ViewModel.PersonProfileBag.PersonInformation.CanEdit )
            {
                await ToastHelper.ShowToastAsync( "You don't have permission to edit this person.", ToastHelper.ToastDuration.Short, 0 );
                return;
            }

            // Keeps the reference that Cancel puts back. Edits only touch the copy, so the current
            // model is unchanged while the sheet is open.
            var oldViewModel = _viewModel.PersonEditViewModel;
            var editViewModel = _viewModel.PersonEditViewModel.Copy();

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), GetEditView( editViewModel ), new ShowCoverSheetParameters
            {
                PrimaryActionButton = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand<PersonEditViewModel>( UpdatePersonAsync, null ),
                    CommandParameter = editViewModel
                },
                SecondaryActionButton = new Button
                {
                    Text = "Cancel",
                    Command = new Microsoft.Maui.Controls.Command( () =>
                    {
                        _viewModel.PersonEditViewModel = oldViewModel;
                        Navigation.PopModalAsync();
                    } )
                }
            } );
        }

        /// <summary>
        /// Shows the sheet to edit a phone number.
        /// </summary>
        /// <param name="typeGuid">The phone number type guid.</param>
        private async Task ShowPhoneNumberEditAsync( Guid typeGuid )
        {
            // The indexer expects the key to be present. Rows are created only from dictionary
            // entries, so a row's type Guid always has one when the panel is built.
            var phoneNumberEditViewModel = _viewModel.PhoneNumbers[typeGuid].Copy();

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), GetPhoneNumberEditView( phoneNumberEditViewModel ), new ShowCoverSheetParameters
            {
                PrimaryActionButton = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand<PhoneNumberBagBindable>( UpdatePhoneNumberAsync, null ),
                    CommandParameter = phoneNumberEditViewModel
                },
                SheetTitle = phoneNumberEditViewModel.TypeValue
            } );
        }

        /// <summary>
        /// Shows the sheet to edit the email.
        /// </summary>
        private async Task ShowEmailEditAsync()
        {
            // The sheet edits a copy. EmailInfo is replaced only after UpdateEmailAsync succeeds.
            var emailEditViewModel = _viewModel.EmailInfo.Copy();
            var content = GetEmailEditView( emailEditViewModel ).AddCssClass( "person-profile-email-edit-sheet" );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), content, new ShowCoverSheetParameters
            {
                PrimaryActionButton = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand<EmailInfoBagBindable>( UpdateEmailAsync, null ),
                    CommandParameter = emailEditViewModel
                },
                SheetTitle = "Email"
            } );
        }

        private async Task UpdateEmailAsync( EmailInfoBagBindable emailEditViewModel )
        {
            var parameters = new Dictionary<string, object>
            {
                ["EmailInfoBag"] = emailEditViewModel.ConvertToBag()
            };

            var result = await InvokeBlockActionAsync( "UpdatePersonEmail", parameters );

            // On failure the sheet stays open with the user's edits, so they can retry or dismiss
            // it.
            if ( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "There was an error updating your email.", ToastHelper.ToastDuration.Short, 0 );
                return;
            }

            // Finds the row by its fixed key and updates only its value, with blank shown as
            // "None", matching the panel's initial rule.
            var emailItem = _contactInformationPanel.Items.FirstOrDefault( i => i.Key == "panel-email" );

            if ( emailItem != null )
            {
                emailItem.Value = emailEditViewModel.Email.IsNotNullOrWhiteSpace() ? emailEditViewModel.Email : "None";
            }

            // The edited copy becomes the current email info before the sheet closes.
            _viewModel.EmailInfo = emailEditViewModel;
            await Navigation.PopModalAsync();
        }

        private async Task UpdateCommunicationPreferenceAsync( CommunicationPreferenceBagBindable communicationType )
        {
            var parameters = new Dictionary<string, object>
            {
                ["CommunicationType"] = communicationType.CommunicationType
            };

            var result = await InvokeBlockActionAsync( "UpdatePersonCommunicationPreference", parameters );

            if ( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "There was an error updating the communication preference.", ToastHelper.ToastDuration.Short, 0 );
                return;
            }

            var communicationPreferenceItem = _contactInformationPanel.Items.FirstOrDefault( i => i.Key == "panel-communication-preference" );

            if ( communicationPreferenceItem != null )
            {
                var value = communicationType.CommunicationType.GetDescription().IsNotNullOrWhiteSpace()
                    ? communicationType.CommunicationType.GetDescription()
                    : communicationType.CommunicationType.ToString();
                communicationPreferenceItem.Value = value;
            }

            _viewModel.CommunicationPreference = communicationType;
            await Navigation.PopModalAsync();
        }

        private async Task UpdatePhoneNumberAsync( PhoneNumberBagBindable phoneNumberEditViewModel )
        {
            var parameters = new Dictionary<string, object>
            {
                ["PhoneNumberBag"] = phoneNumberEditViewModel.ConvertToBag()
            };

            // Read before the call so the row lookup and the dictionary replacement use the edited
            // entry's type.
            var phoneNumberTypeGuid = phoneNumberEditViewModel.TypeGuid;

            var result = await InvokeBlockActionAsync( "UpdatePersonPhoneNumber", parameters );

            if ( !result.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "There was an error updating your phone number.", ToastHelper.ToastDuration.Short, 0 );
                return;
            }

            var phoneNumberItem = _contactInformationPanel.Items.FirstOrDefault( i => i.Key == phoneNumberTypeGuid.ToString() );

            if ( phoneNumberItem != null )
            {
                var value = "None";

                // Same precedence as the panel: "Unlisted" first, then the number, and "None" when
                // blank.
                if ( phoneNumberEditViewModel.IsUnlisted )
                {
                    value = "Unlisted";
                }
                else if ( phoneNumberEditViewModel.PhoneNumber.IsNotNullOrWhiteSpace() )
                {
                    value = phoneNumberEditViewModel.PhoneNumber;
                }

                phoneNumberItem.Value = value;
            }

            // Removing and re-adding the entry, rather than replacing it in place, makes the
            // dictionary raise its collection change. IsSmsEnabled then re-evaluates, and the
            // Mobile and Message buttons pick up the new SMS flag.
            _viewModel.PhoneNumbers.Remove( phoneNumberTypeGuid );
            _viewModel.PhoneNumbers.Add( phoneNumberTypeGuid, phoneNumberEditViewModel );
            await Navigation.PopModalAsync();
        }

        private async Task UpdatePersonAsync( PersonEditViewModel editViewModel )
        {
            // A non-empty byte array means a new cropped photo is waiting. It is uploaded first,
            // keyed by the person's Guid, before the UpdatePerson action is sent.
            if ( _viewModel.UploadedPhoto != null && _viewModel.UploadedPhoto.CroppedImageStream.Length != 0 )
            {
                await UploadPhotoAsync( _viewModel.UploadedPhoto.FileName, _viewModel.PersonEditViewModel.Guid, _viewModel.UploadedPhoto.CroppedImageStream );
            }

            var parameters = new Dictionary<string, object>
            {
                ["PersonBag"] = editViewModel.ConvertToBag()
            };

            var result = await InvokeBlockActionAsync( "UpdatePerson", parameters );

            if ( !result.IsSuccess )
            {
                // The server's error message is shown when there is one, otherwise a generic
                // message. Either way the sheet stays open.
                if ( result.ErrorMessage != null )
                {
                    await ToastHelper.ShowToastAsync( result.ErrorMessage, ToastHelper.ToastDuration.Short, 0 );
                }
                else
                {
                    await ToastHelper.ShowToastAsync( "There was an error updating the person profile.", ToastHelper.ToastDuration.Short, 0 );
                }

                return;
            }

            _viewModel.PersonEditViewModel = editViewModel;
            await Navigation.PopModalAsync();
            // Rebuilds the whole view from fresh server data after the sheet closes. This also
            // resets UploadedPhoto to empty.
            await ReloadViewAsync();
        }

        private async Task GetPersonProfileDataAsync()
        {
            // The action takes no parameters. The server identifies the person from the page's
            // query string context.
            var result = await InvokeBlockActionAsync<Rock.Common.Mobile.Blocks.Crm.PersonProfile.ResponseBag>( "GetPersonProfileData", null );

            if ( !result.IsSuccess || result.Data == null )
            {
                await ToastHelper.ShowToastAsync( "There was an error when getting the profile details.", ToastHelper.ToastDuration.Short, 0 );
                // Returning before any assignment leaves PersonEditViewModel null, which
                // ReloadViewAsync checks.
                return;
            }

            ViewModel.PersonProfileBag = result.Data;

            // Each number is added under its TypeGuid. The dictionary was just created by
            // ReloadViewAsync, so it starts empty.
            foreach ( var phoneNumber in result.Data.ContactInformation.PhoneNumbers )
            {
                _viewModel.PhoneNumbers.Add( phoneNumber.TypeGuid, PhoneNumberBagBindable.CopyFromBag( phoneNumber ) );
            }

            _viewModel.EmailInfo = EmailInfoBagBindable.CopyFromBag( result.Data.ContactInformation.Email );
            _viewModel.PersonEditViewModel = PersonEditViewModel.CopyFromBag( result.Data.PersonInformation );
            _viewModel.IsFollowed = result.Data.PersonInformation.IsFollowed;
            _viewModel.CommunicationPreference = new CommunicationPreferenceBagBindable
            {
                CommunicationType = result.Data.PersonInformation.CommunicationPreference
            };
        }

        /// <summary>
        /// Attempts to call the Person's mobile phone number.
        /// </summary>
        private Task CallPersonAsync( Guid? phoneNumberTypeGuid )
        {
            // A given type Guid selects that exact number. With null, the first SMS-enabled entry
            // is used, and if there is none, FirstOrDefault yields a default pair whose Value is
            // null.
            var phoneNumber = phoneNumberTypeGuid.HasValue ? _viewModel.PhoneNumbers[phoneNumberTypeGuid.Value] : _viewModel.PhoneNumbers.FirstOrDefault( pn => pn.Value.IsSmsEnabled ).Value;

            if ( phoneNumber != null && phoneNumber.PhoneNumber.IsNotNullOrWhiteSpace() )
            {
                // Opening the dialer is synchronous here, so the method returns a completed task.
                PhoneDialer.Open( phoneNumber.PhoneNumber );
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Attempts to send a SMS message to the Person's mobile phone number.
        /// </summary>
        private async Task MessagePersonAsync()
        {
            var phoneNumber = _viewModel.PhoneNumbers.FirstOrDefault( pn => pn.Value.IsSmsEnabled );

            // The default pair from FirstOrDefault has a null Value when no number allows SMS. In
            // that case nothing is composed.
            if ( phoneNumber.Value != null )
            {
                await Sms.ComposeAsync( new SmsMessage( string.Empty, phoneNumber.Value.PhoneNumber ) );
            }
        }

        /// <summary>
        /// Attempts to send an email message to the person.
        /// </summary>
        private async Task EmailPersonAsync()
        {
            var email = _viewModel.EmailInfo.Email;

            // A blank address opens no composer.
            if ( email.IsNotNullOrWhiteSpace() )
            {
                await Email.ComposeAsync( new EmailMessage { To = new List<string> { email } } );
            }
        }

        private ContentView WrapAndLoadFromXaml( string xaml )
        {
            var content = new ContentView();

            // The template content gets the block's binding context before it loads, so the
            // template XAML binds to the same data as the block.
            content.BindingContext = BindingContext;

            return content.WrapAndLoadFromXaml( xaml );
        }

        /// <summary>
        /// Get the number of years since we got a date.
        /// </summary>
        /// <param name="specifiedDate"></param>
        /// <returns></returns>
        public static int CalculateYearsSince( DateTime specifiedDate )
        {
            // Counts whole years. It starts from the difference in calendar years and subtracts
            // one when the anniversary of the date has not yet come this year. For a date five
            // calendar years back but later in the year than today, it gives 5 − 1 = 4.
            DateTime now = DateTime.Now;
            int age = now.Year - specifiedDate.Year;

            if ( specifiedDate > now.AddYears( -age ) )
            {
                age--;
            }

            return age;
        }

        private async Task AddReminderAsync()
        {
            var reminderPageGuid = ViewModel.ConfigurationValues.ReminderPageGuid;

            if ( reminderPageGuid.HasValue )
            {
                // Opens the configured reminder page as a cover sheet. It passes the person's
                // primary alias Guid as EntityGuid and a fixed entity type Guid.
                await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), reminderPageGuid.Value, new ShowCoverSheetParameters
                {
                    SheetTitle = $"Add Reminder",
                    Parameters =
                    {
                        new Parameter
                        {
                            Name = "EntityGuid",
                            Value = ViewModel.PersonProfileBag.PersonInformation.PrimaryAliasGuid
                        },
                        new Parameter
                        {
                            Name = "EntityTypeGuid",
                            Value = "90F5E87B-F0D5-4617-8AE9-EB57E673F36F".AsGuid()
                        }
                    }
                } );
            }
        }

        private async Task UploadPhotoAsync( string filename, Guid personGuid, byte[] imageStream )
        {
            var client = ApplicationApi.GetClient();
            // The body is the raw cropped image bytes, and the file name and person Guid go in the
            // query string.
            var request = new RestSharp.RestRequest( $"People/UpdatePersonProfilePhoto", RestSharp.Method.POST );

            request.AddQueryParameter( "filename", filename );
            request.AddQueryParameter( "personGuid", personGuid.ToString() );
            request.AddParameter( "octet/stream", imageStream, RestSharp.ParameterType.RequestBody );

            var uploadTask = client.ExecutePostAsync<string>( request );

            // Get the result.
            var result = await uploadTask;

            // Spin up a task completion source.
            var completionSource = new TaskCompletionSource<bool>();

            // Wait for either upload task to finish, or the completion source task to finish.
            await Task.WhenAny( uploadTask, completionSource.Task );


            // If the person whose photo was updated is the logged in user, use the new url.
            if ( personGuid == AppState.Current.CurrentPerson.Guid )
            {
                AppState.Current.CurrentPersonPhotoUrl = result.Data;
                LocalPersonService.Save( AppState.Current.CurrentPerson );
            }
        }

        private async Task GetPhotoAsync()
        {
            // Changing a profile picture requires a logged-in person. This also keeps
            // UploadPhotoAsync from reading a null CurrentPerson later.
            if ( AppState.Current.CurrentPerson == null )
            {
                await ToastHelper.ShowToastAsync( "You must be logged in to update a profile picture.", ToastHelper.ToastDuration.Short, 0 );
                return;
            }
            
            var photo = await GetPhotoFromLibraryOrCaptureAsync();

            // canceled
            if ( photo == null )
            {
                return;
            }

            // The picked file's stream is disposed in the finally block below on every path,
            // including a cancelled crop.
            var fileStream = await photo.OpenReadAsync();

            try
            {
                // Give the native file picker a little extra time to fully dismiss or else there can be visual issues.
                await Task.Delay( 50 );

                // Ask the user to crop the photo.
                using ( var croppedPhotoStream = await AskUserToCropPhoto( fileStream, this.GetXamPage() ) )
                {
                    // A null stream means the crop sheet was closed without Save, so no photo is
                    // stored.
                    if ( croppedPhotoStream == null )
                    {
                        return;
                    }
                    // Storing the bytes makes the edit sheet switch from the stored image to the
                    // canvas and redraw it. The upload waits until the person is saved.
                    _viewModel.UploadedPhoto.FileName = photo.FileName;
                    _viewModel.UploadedPhoto.CroppedImageStream = croppedPhotoStream.ReadBytesToEnd();

                    return;
                }
            }
            finally
            {
                if ( fileStream != null )
                {
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Prompts the user to load a photo from the photo library, or camera.
        /// </summary>
        /// <returns></returns>
        private async Task<FileResult> GetPhotoFromLibraryOrCaptureAsync()
        {
            // Any result other than the two option labels, such as "Cancel", falls through and
            // returns null.
            var result = await this.GetXamPage().DisplayActionSheet( "Upload Photo", "Cancel", null, "Photo Library", "Camera" );

            switch ( result )
            {
                case "Camera":
                    {
                        return await GetPhotoFromCaptureAsync();
                    }

                case "Photo Library":
                    {
                        return await GetPhotoFromLibraryAsync();
                    }
            }

            return null;
        }

        /// <summary>
        /// Ask the user to crop the specified photo.
        /// </summary>
        /// <param name="imageStream">The photo stream to be cropped.</param>
        /// <param name="originatingPage">The originating page. This is required, instead of guessing with GetCurrentPage() because on Android the activity is all janky if the page we open the 'ImageCrop' view on isn't when it thinks the current page is.</param>
        /// <returns></returns>
        private async Task<Stream> AskUserToCropPhoto( Stream imageStream, Microsoft.Maui.Controls.Page originatingPage )
        {
            // The cropper reads the image from the given stream. The stream stays owned and
            // disposed by the caller.
            var cropper = new IxroVo.UI.Views.ImageCrop();

            // Starts as the input stream so it can be told apart afterwards. Only the Save command
            // replaces it with the cropper's output.
            var croppedImage = imageStream;
            cropper.SetImageData( imageStream );

            var page = new ContentPage
            {
                Padding = 0,
                Content = cropper,
            };

            await CoverSheetHelper.ShowCoverSheetAsync( originatingPage, page, new ShowCoverSheetParameters
            {
                SheetTitle = "Crop Profile Photo",
                PrimaryActionButton = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand( async () =>
                    {
                        // Store the cropped photo, and close the dialog.
                        croppedImage = cropper.GetCroppedImageData( 1500 );
                        // Closing the sheet here lets the awaited ShowCoverSheetAsync call below
                        // return.
                        await CoverSheetHelper.DismissClosestCoverSheetAsync( cropper );
                    } )
                },
                ModalPresentationStyle = Enums.ModalPresentationStyle.FullScreen
            }, true, true );

            // Determine if the crop action was saved or not.
            return croppedImage != imageStream ? croppedImage : null;
        }

        /// <summary>
        /// Gets a photo from the device's camera.
        /// </summary>
        /// <returns></returns>
        private async Task<FileResult> GetPhotoFromCaptureAsync()
        {
            // Capture needs both the camera permission and the storage-write permission, requested
            // in that order.
            if ( !await EnsureCameraPermissions( this.GetXamPage() ) )
            {
                return null;
            }

            if ( !MediaPicker.IsCaptureSupported )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = $"Capturing a photo is unsupported on this device."
                } );
                return null;
            }

            try
            {
                // Permission errors from the capture call show a toast and are rethrown to the
                // caller.
                return await PlatformUtils.Current.CapturePhotoAsync();
            }
            catch ( Microsoft.Maui.ApplicationModel.PermissionException ex )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = $"You have not given this application permission to capture a photo."
                } );

                throw ex;
            }
        }

        /// <summary>
        /// Gets a photo from the user's photo library.
        /// </summary>
        /// <returns></returns>
        private async Task<FileResult> GetPhotoFromLibraryAsync()
        {
            try
            {
                // On Android the photo permission is StorageRead, elsewhere it is Photos.
                if ( !await EnsurePhotoPermissions( this.GetXamPage() ) )
                {
                    return null;
                }

                return await MediaPicker.PickPhotoAsync();
            }
            catch ( Microsoft.Maui.ApplicationModel.PermissionException ex )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = $"You have not given this application permission to capture a photo."
                } );

                throw ex;
            }
            catch ( Microsoft.Maui.ApplicationModel.FeatureNotSupportedException ex )
            {
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = $"Capturing a photo is unsupported on this device."
                } );
                throw ex;
            }
        }

        /// <summary>
        /// Ensures the device has photo read permissions.
        /// </summary>
        /// <returns></returns>
        private Task<bool> EnsurePhotoPermissions( Microsoft.Maui.Controls.Page page )
        {
            // Android reads photos through the storage-read permission, and other platforms use
            // the Photos permission. Both report "photos" as the label in any denial message.
            if ( DeviceInfo.Platform == DevicePlatform.Android )
            {
                return EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>( page, "photos" );
            }
            else
            {
                return EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.Photos>( page, "photos" );
            }
        }

        /// <summary>
        /// Ensures the device has photo read write and camera permissions.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> EnsureCameraPermissions( Microsoft.Maui.Controls.Page page )
        {
            // Stops at the first permission that is not granted.
            if ( !await EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.Camera>( page, "camera" ) )
            {
                return false;
            }

            return await EnsurePermissions<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>( page, "camera" );
        }

        private async Task<bool> EnsurePermissions<TPermission>( Microsoft.Maui.Controls.Page page, string permissionType ) where TPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePermission, new()
        {
            // Flow: Granted returns true at once. Denied on iOS offers to open Settings and
            // returns false without asking again. Denied on other platforms, or Unknown, asks the
            // user with RequestAsync. Any other status, or a request that isn't granted, ends with
            // the denial alert.
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<TPermission>();

            if ( status == PermissionStatus.Granted )
            {
                return true;
            }

            if ( status == PermissionStatus.Denied || status == PermissionStatus.Unknown )
            {
                // On iOS a denied permission can only be changed in Settings, so the app offers to
                // open them when the platform allows it and otherwise just explains.
                if ( status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS )
                {
                    var platformService = PlatformUtils.Current;

                    if ( platformService.CanOpenApplicationSettings )
                    {
                        if ( await page.DisplayAlert( "Permission Required", "You need to grant permissions from the Settings application. Would you like to go there now?", "Yes", "No" ) )
                        {
                            await platformService.OpenApplicationSettingsAsync();
                        }
                    }
                    else
                    {
                        await page.DisplayAlert( "Permission Required", "You need to grant permissions from the Settings application.", "OK" );
                    }
                    return false;
                }

                status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<TPermission>();
            }

            if ( status == PermissionStatus.Granted )
            {
                return true;
            }

            // permissionType fills in the message. For example, "camera" yields "You need to grant
            // access to your camera in order to update your profile picture."
            await page.DisplayAlert( "Permission denied", $"You need to grant access to your {permissionType} in order to update your profile picture.", "OK" );
            return false;
        }

        #endregion Private Methods
    }
}
