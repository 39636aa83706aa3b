/*
 * Builds a mobile screen that sends an email or SMS message to the people in a server-side entity
 * set. OnLoadAsync first checks for a signed-in person. GetInitialDataAsync then fetches the
 * recipients and, when SMS is on, the sender phone numbers through block actions, and
 * ConfigureContent assembles the form from helper views. Most options come from page query
 * parameters, with the block configuration as fallback. Every field binds to one private
 * InternalViewModel, and SendCommunicationAsync validates the active medium, packs those values
 * into a request bag and swaps Content between the form, a spinner, and a success or error view.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Rock.Common.Mobile.Blocks.Communication.CommunicationEntry;
using Rock.Common.Mobile.Enums;
using IxroVo;
using IxroVo.Commands;
using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ActivityIndicator = Microsoft.Maui.Controls.ActivityIndicator;
using FilePicker = IxroVo.Cms.FilePicker;
using ItemsView = Microsoft.Maui.Controls.ItemsView;

namespace IxroVo.Blocks.Communication
{
    /// <summary>
    /// A block that sends an email or SMS communication to a set of recipients.
    /// </summary>
    [BlockTypeGuid("B0182DA2-82F7-4798-A48E-88EBE61F2109")]
    public class CommunicationEntry : BlockBase<Rock.Common.Mobile.Blocks.Communication.CommunicationEntry.Configuration, IxroVo.ViewModels.BlockViewModel<Rock.Common.Mobile.Blocks.Communication.CommunicationEntry.Configuration>>
    {
        #region Private member variables

        /// <summary>
        /// The main content container that is displayed
        /// </summary>
        private Microsoft.Maui.Controls.StackLayout _mainLayout;

        /// <summary>
        /// Holds every value the form fields bind to. It is created in the constructor so that
        /// GetInitialDataAsync can store phone numbers in it before any view exists.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// The email attachment picker control.
        /// </summary>
        private IxroVo.Cms.FilePicker _emailAttachmentPicker;

        /// <summary>
        /// The photo attachment picker control.
        /// </summary>
        private IxroVo.Cms.PhotoPicker _photoAttachmentPicker;

        /// <summary>
        /// The recipients to send the communication to.
        /// </summary>
        public ObservableCollection<CommunicationRecipientResponseBag> Recipients { get; set; }
        /// <summary>
        /// Validator for the email fields. It is only assigned in ConfigureContent when email is
        /// enabled, so it stays null otherwise and is read with null-conditional calls when the
        /// medium switches.
        /// </summary>
        protected Validator EmailValidationSummaryView { get; private set; }

        /// <summary>
        /// Validator for the SMS fields. It is only assigned when SMS is enabled, under the same
        /// null rule as the email validator.
        /// </summary>
        protected Validator SmsValidationSummaryView { get; private set; }

        /// <summary>
        /// Each option property reads the page query string first. It falls back to the block
        /// configuration when the parameter is absent or converts to null. The properties are
        /// evaluated on every read, not cached.
        /// </summary>
        private bool EnableSms => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.EnableSms)?.AsBooleanOrNull() ?? ViewModel.ConfigurationValues.EnableSms;

        private bool EnableEmail => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.EnableEmail)?.AsBooleanOrNull() ?? ViewModel.ConfigurationValues.EnableEmail;

        /// <summary>
        /// Unlike the other flags, this one has no configuration fallback and defaults to false.
        /// </summary>
        private bool ForceSendToParents => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.ForceSendToParents)?.AsBooleanOrNull() ?? false;

        /// <summary>
        /// Bound by the recipients card and refreshed through Recipients_CollectionChanged. With 3
        /// recipients the condition is true and the word is pluralized. With 1, or with 0, the
        /// condition is false and the word is passed through unchanged.
        /// </summary>
        public string RecipientsLabelText => $"{Recipients.Count} {"Recipient".PluralizeIf(Recipients.Count > 1)}";

        /// <summary>
        /// Falls back from the page parameter to the signed-in person's email, then to an empty
        /// string, so it is never null. ConfigureContent treats a blank value here as an error.
        /// </summary>
        private string FromEmail => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.FromEmail) ?? AppState.Current.CurrentPerson?.Email ?? string.Empty;

        /// <summary>
        /// Required: GetInitialDataAsync stops with an error view when this is null, and that is
        /// what lets SendCommunicationAsync read .Value later.
        /// </summary>
        private Guid? EntitySetGuid => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.EntitySetGuid)?.AsGuidOrNull();

        private bool ShowFromName => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.ShowFromName)?.AsBooleanOrNull() ?? ViewModel.ConfigurationValues.ShowFromName;

        private bool ShowReplyTo => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.ShowReplyTo)?.AsBooleanOrNull() ?? ViewModel.ConfigurationValues.ShowReplyTo;

        private bool ShowSendToParents => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.ShowSendToParents)?.AsBooleanOrNull() ?? ViewModel.ConfigurationValues.ShowSendToParents;

        private bool IsBulk => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.IsBulk)?.AsBooleanOrNull() ?? ViewModel.ConfigurationValues.IsBulk;

        /// <summary>
        /// Applied as the SMS message editor's MaxCharacters.
        /// </summary>
        public int SmsCharacterLimit => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.SmsCharacterLimit)?.AsIntegerOrNull() ?? ViewModel.ConfigurationValues.SmsCharacterLimit;

        /// <summary>
        /// Null when the parameter is absent. It is passed to the server unchanged and has no
        /// configuration fallback.
        /// </summary>
        private int? MaxRecipients => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.MaxRecipients)?.AsIntegerOrNull();

        /// <summary>
        /// Used only to preselect a sender number in GetSmsFieldsView.
        /// </summary>
        private Guid? FromNumberGuid => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.FromNumberGuid).AsGuidOrNull();

        /// <summary>
        /// When this is non-blank and ShowReplyTo is on, the reply-to address is shown read-only
        /// instead of in an editable box.
        /// </summary>
        public string ReplyTo => RockPageView.QueryStringParams.GetValueOrNull(PageParameterKey.ReplyTo);

        /// <summary>
        /// SwipeViews whose swipe has ended and that may still be open. CloseSwipes empties this
        /// list each time a new swipe starts.
        /// </summary>
        private readonly List<SwipeView> _openSwipeViews = new List<SwipeView>();

        #endregion

        #region Life Cycle

        public CommunicationEntry()
        {
            _viewModel = new InternalViewModel();
        }

        /// <summary>
        /// Called when the displayed block needs to be initialized or refreshed.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Make sure we have a current person before running the block.
            if ( AppState.Current.CurrentPerson == null )
            {
                // Without a signed-in person the block stops here and shows only this notice,
                // before any block action is called.
                Content = new NotificationBox
                {
                    Text = "You must be logged in to send a communication."
                };

                return;
            }

            // GetInitialDataAsync has already put an error view in Content when it returns false,
            // so returning here keeps that view visible.
            if ( await GetInitialDataAsync() == false )
            {
                return;
            }

            ConfigureContent();
        }

        /// <summary>
        /// Requests the block to go out and query the remote service to hold any
        /// dyanmic content that is required for this block.
        /// </summary>
        private async Task<bool> GetInitialDataAsync()
        {
            // At least one medium must be enabled. For example, query parameters EnableSms=false
            // and EnableEmail=false override the configuration and lead to this error.
            if ( EntitySetGuid == null || ( !EnableSms && !EnableEmail ) )
            {
                Content = GetErrorView( "Invalid block configuration." );

                return false;
            }

            var recipients = await GetRecipientsAsync();

            // A null list and an empty list are both treated as a load failure, so the form is
            // never shown without recipients.
            if ( recipients == null || recipients.Count == 0)
            {
                Content = GetErrorView( "There was an error trying to load the recipients." );

                return false;
            }

            Recipients = new ObservableCollection<CommunicationRecipientResponseBag>( recipients );

            // Swipe deletions remove items from this collection, which raises this event. The
            // handler re-raises RecipientsLabelText so the count label updates.
            Recipients.CollectionChanged += Recipients_CollectionChanged;

            // Phone numbers are fetched only for SMS. GetSmsFieldsView and FormatFromNumber read
            // PhoneNumbers and are only reached when SMS is enabled. The non-empty check lets
            // GetSmsFieldsView take phoneNumbers[0] without meeting an empty list.
            if ( EnableSms )
            {
                var smsPhoneNumbers = await GetSmsPhoneNumbersAsync();

                if ( smsPhoneNumbers == null || smsPhoneNumbers.Count == 0)
                {
                    Content = GetErrorView( "There was an error trying to load the phone numbers." );

                    return false;
                }

                _viewModel.PhoneNumbers = smsPhoneNumbers;
            }

            return true;
        }

        /// <summary>
        /// Runs from the Send button. Only the validator of the selected medium is checked, so the
        /// hidden fields of the other medium cannot block sending.
        /// </summary>
        private async Task SendCommunicationAsync()
        {
            // Validate the view before continuing.
            if ( _viewModel.CommunicationType == CommunicationType.Email )
            {
                var validationResult = await EmailValidationSummaryView.ValidateAsync();

                if ( !validationResult.IsValid )
                {
                    return;
                }
            }
            else if ( _viewModel.CommunicationType == CommunicationType.Sms )
            {
                var validationResult = await SmsValidationSummaryView.ValidateAsync();

                if ( !validationResult.IsValid )
                {
                    return;
                }
            }

            // The additional recipients text is parsed whichever medium is selected.
            string additionalEmailRecipients = _viewModel.AdditionalEmailRecipients;
            List<string> emailAddresses = new List<string>();

            if ( additionalEmailRecipients.IsNotNullOrWhiteSpace() )
            {
                if ( additionalEmailRecipients.Contains(',') )
                {
                    emailAddresses = additionalEmailRecipients
                        .Split( ',' )
                        .Select( email => email.Trim() )
                        .Where( email => email.IsNotNullOrWhiteSpace() )
                        .ToList();
                }
                else
                {
                    emailAddresses = additionalEmailRecipients
                        .Split( new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries )
                        .Select( email => email.Trim() )
                        .Where( email => email.IsNotNullOrWhiteSpace() )
                        .ToList();
                }
            }

            // Every address is tested and all failures are collected, so the toast lists each bad
            // entry at once. Any failure cancels the send before the request bag is built.
            var invalidEmails = new List<string>();
            var emailRegex = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

            foreach (var email in emailAddresses)
            {
                if (!Regex.IsMatch(email, emailRegex))
                {
                    invalidEmails.Add(email);
                }
            }

            if (invalidEmails.Any())
            {
                await ShowToastAsync("Some email addresses are invalid: " + string.Join(", ", invalidEmails), ToastHelper.ToastDuration.Short);

                return;
            }

            // EntitySetGuid has a value here because the form only exists after
            // GetInitialDataAsync confirmed it. Each attachment Guid is null when its picker was
            // never created (medium disabled) or holds nothing.
            var sendCommunicationBag = new SendCommunicationRequestBag
            {
                CommunicationType = _viewModel.CommunicationType,
                EntitySetGuid = EntitySetGuid.Value,
                FileAttachmentGuid = _emailAttachmentPicker?.UploadedFile?.StoredFileGuid,
                ImageAttachmentGuid = _photoAttachmentPicker?.StoredImageGuid,
                FromEmail = FromEmail,
                FromName = _viewModel.FromName,
                FromNumberGuid = _viewModel.FromNumberGuid,
                Message = _viewModel.Message,
                ReplyTo = _viewModel.ReplyTo,
                SendToParents = _viewModel.SendToParents,
                IsBulk = IsBulk,
                Subject = _viewModel.Subject,
                MaxRecipients = MaxRecipients,
                AdditionalEmailRecipients = emailAddresses
            };

            // Sent as the single named parameter of the SendCommunication action.
            var parameters = new Dictionary<string, object>
            {
                [ "SendCommunicationBag" ] = sendCommunicationBag,
            };

            // Request the block to go and save the recipients.
            Content = new StackLayout { Children = { new ActivityIndicator() } };

            // While the call runs, Content shows only a spinner, which also takes the Send button
            // off screen so it cannot be tapped again.
            var result = await InvokeBlockActionAsync<string>( "SendCommunication", parameters );

            if ( !result.IsSuccess )
            {
                // Restoring the saved _mainLayout brings back the same form with its bound input
                // intact, since the view model was never reset.
                Content = _mainLayout;

                await ShowToastAsync( "Unable to send your communication.", ToastHelper.ToastDuration.Short );

                return;
            }

            // result.Data is the server's message string, shown beneath the fixed headline of the
            // success view.
            Content = GetSuccessView( result.Data );
        }

        /// <summary>
        /// Gets the recipients from the block action.
        /// </summary>
        private async Task<List<CommunicationRecipientResponseBag>> GetRecipientsAsync()
        {
            // EntitySetGuid is sent as a nullable Guid. GetInitialDataAsync returns before this
            // call when it is null.
            var parameters = new Dictionary<string, object>
            {
                [ "EntitySetGuid" ] = EntitySetGuid,
            };

            // Returns only Data and drops the success flag. The caller treats a null or empty list
            // as failure.
            return ( await InvokeBlockActionAsync<List<CommunicationRecipientResponseBag>>( "GetRecipients", parameters ) ).Data;
        }

        /// <summary>
        /// Gets the authorized sms phone numbers from the block action.
        /// </summary>
        private async Task<List<PhoneNumberBag>> GetSmsPhoneNumbersAsync()
        {
            // Data is returned as it arrives and is checked for null or empty by
            // GetInitialDataAsync.
            return ( await InvokeBlockActionAsync<List<PhoneNumberBag>>( "GetPhoneNumbers" ) ).Data;
        }

        #endregion

        #region Edit Mode
        /// <summary>
        /// Builds the form top to bottom: recipients card, medium picker when both media are on,
        /// send-to-parents configuration, email fields, SMS fields, then the Send button. The
        /// result is kept in _mainLayout so a failed send can restore it.
        /// </summary>
        private void ConfigureContent()
        {
            var stackLayout = new StackLayout();
            stackLayout.AddCssClass( "communication-entry-layout spacing-24" );
            
            stackLayout.Add( GetSelectRecipientsView() );

            // Email is the starting medium whenever email is enabled; SMS is chosen only when
            // email is off. This is set before the field views bind their visibility to it.
            _viewModel.CommunicationType = EnableEmail && EnableSms
                ? CommunicationType.Email
                : EnableEmail ? CommunicationType.Email : CommunicationType.Sms;

            if ( EnableEmail && EnableSms )
            {
                // Shown only when both media are enabled. Segment 0 maps to Email and segment 1 to
                // SMS.
                var segmentPicker = new SegmentPicker
                {
                    Options = new List<PickerItem>
                    {
                        new PickerItem( "Email" ),
                        new PickerItem( "Text" )
                    },
                }.AddCssClass( "communication-medium-picker" );

                segmentPicker.SegmentSelectedCommand = new Command( () =>
                {
                    _viewModel.CommunicationType = segmentPicker.SelectedIndex == 0 ? CommunicationType.Email : CommunicationType.Sms;

                    // Errors from the previous medium are cleared so they do not linger under the
                    // newly shown fields.
                    EmailValidationSummaryView?.ClearDisplayedErrors();
                    SmsValidationSummaryView?.ClearDisplayedErrors();
                } );

                stackLayout.Add( segmentPicker );
            }

            if ( ShowSendToParents )
            {
                stackLayout.Add( GetConfigurationView() );
            }

            if ( EnableEmail )
            {
                // The validator must exist before GetEmailFieldsView runs, because that method
                // adds its controls to it. Reversing the order would dereference a null Validator.
                EmailValidationSummaryView = new Validator();

                if ( FromEmail.IsNullOrWhiteSpace() )
                {
                    Content = GetErrorView( "There is not a valid email for you to use." );
                }

                var emailFieldsView = GetEmailFieldsView();
                // Both field containers stay in the layout. This binding hides the email container
                // whenever CommunicationType is not Email, so switching segments only toggles
                // visibility.
                emailFieldsView.SetBinding( IsVisibleProperty, new Binding( nameof( InternalViewModel.CommunicationType ),
                    converter: new CustomValueConverter<CommunicationType, bool>( ( si ) =>
                    {
                        return si == CommunicationType.Email;
                    } ),
                    source: _viewModel ) );
                stackLayout.Add( emailFieldsView );

                stackLayout.Add( EmailValidationSummaryView );
            }

            if ( EnableSms )
            {
                // Created before GetSmsFieldsView for the same reason as the email validator: that
                // method adds the SMS controls to it.
                SmsValidationSummaryView = new Validator();
                var smsFieldsView = GetSmsFieldsView();
                smsFieldsView.SetBinding( IsVisibleProperty, new Binding( nameof( InternalViewModel.CommunicationType ),
                    converter: new CustomValueConverter<CommunicationType, bool>( ( si ) =>
                    {
                        return si == CommunicationType.Sms;
                    } ),
                    source: _viewModel ) );
                stackLayout.Add( smsFieldsView );

                stackLayout.Add( SmsValidationSummaryView );
            }

            stackLayout.Add( GetButtonsView() );

            Content = stackLayout;

            _mainLayout = stackLayout;
        }

        /// <summary>
        /// The AsyncCommand wraps SendCommunicationAsync, which controls the rest of the send flow.
        /// </summary>
        private View GetButtonsView()
        {
            var button = new Microsoft.Maui.Controls.Button
            {
                Text = "Send",
                Command = new AsyncCommand( SendCommunicationAsync )
            }.AddCssClass( "btn btn-primary" );

            return new StackLayout
            {
                Children =
                {
                    button
                }
            }.AddCssClass( $"button-layout" );
        }

        /// <summary>
        /// Gets the email fields view.
        /// </summary>
        /// <returns></returns>
        private View GetEmailFieldsView()
        {
            var fieldContainer = new FieldContainer
            {
                Title = "",
                FieldLayout = FieldLayout.Individual,
            };

            // The sender address is display-only. The request takes FromEmail itself, resolved
            // again at send time, rather than a view model value.
            var fromEmailField = new Literal
            {
                Label = "From",
                Text = FromEmail
            };

            fieldContainer.Fields.Add( fromEmailField );
            EmailValidationSummaryView.ControlsToValidate.Add( fromEmailField );

            // From Name is optional input. When the field is hidden, FromName stays null in the
            // request.
            if ( ShowFromName )
            {
                var fromNameField = new TextBox
                {
                    Label = "From Name"
                };
                fieldContainer.Fields.Add( fromNameField );
                EmailValidationSummaryView.ControlsToValidate.Add( fromNameField );

                fromNameField.SetBinding( Entry.TextProperty, new Binding(
                nameof( InternalViewModel.FromName ),
                mode: BindingMode.Default,
                source: _viewModel ) );
            }

            if ( ShowReplyTo )
            {
                // A reply-to address supplied by the page is copied into the view model directly,
                // because the read-only Literal has no binding to write it back. Otherwise the
                // user types it into a bound TextBox.
                if ( ReplyTo.IsNotNullOrWhiteSpace() )
                {
                    _viewModel.ReplyTo = ReplyTo;

                    var replyToField = new Literal
                    {
                        Label = "Reply To",
                        Text = ReplyTo
                    };
                    fieldContainer.Fields.Add( replyToField );
                }
                else
                {
                    var replyToTextBox = new TextBox
                    {
                        Label = "Reply To",
                    };
                    fieldContainer.Fields.Add( replyToTextBox );
                    EmailValidationSummaryView.ControlsToValidate.Add( replyToTextBox );

                    replyToTextBox.SetBinding( Entry.TextProperty, new Binding( 
                    nameof( InternalViewModel.ReplyTo ), 
                    mode: BindingMode.Default, 
                    source: _viewModel ) );
                }
            }

            // Subject is required, so the email validator rejects an empty subject before anything
            // is sent.
            var emailSubject = new TextBox
            {
                Label = "Subject",
                IsRequired = true
            };
            fieldContainer.Fields.Add( emailSubject );
            EmailValidationSummaryView.ControlsToValidate.Add( emailSubject );

            emailSubject.SetBinding( Entry.TextProperty, new Binding( 
                nameof( InternalViewModel.Subject ), 
                mode: BindingMode.Default, 
                source: _viewModel ) );

            // Extra addresses, comma-separated or one per line, are parsed in
            // SendCommunicationAsync. The editor is shown only when the configuration allows it.
            if ( ViewModel.ConfigurationValues.AreAdditionalEmailRecipientsAllowed )
            {
                var additionalEmailRecipientsTextEditor = new TextEditor
                {
                    Label = "Additional Email Recipients",
                    AutoSize = EditorAutoSizeOption.TextChanges,
                    AutoSizeMaximumHeight = TextEditor.CalculateEditorHeight( 14D, 6 ),
                    VerticalTextAlignment = TextAlignment.Center
                }.AddCssClass( "additional-recipients-picker" );

                additionalEmailRecipientsTextEditor.SetBinding( Editor.TextProperty,
                new Microsoft.Maui.Controls.Binding(
                    nameof( InternalViewModel.AdditionalEmailRecipients ),
                    mode: BindingMode.Default,
                    source: _viewModel ) );

                fieldContainer.Fields.Add( additionalEmailRecipientsTextEditor );
                EmailValidationSummaryView.ControlsToValidate.Add( additionalEmailRecipientsTextEditor );
            }
            
            // The email and SMS message editors bind to the same Message property, so text typed
            // under one medium is still there after switching to the other.
            var emailMessage = new TextEditor
            {
                Label = "Message",
                IsRequired = true
            };
            emailMessage.SetBinding( Entry.TextProperty, new Binding(
                nameof( InternalViewModel.Message ),
                mode: BindingMode.Default,
                source: _viewModel ) );
            // The editor grows with its text between the minimum and maximum heights given by
            // TextEditor.CalculateEditorHeight.
            emailMessage.AutoSize = EditorAutoSizeOption.TextChanges;
            emailMessage.AutoSizeMinimumHeight = TextEditor.CalculateEditorHeight( 14, 3 );
            emailMessage.AutoSizeMaximumHeight = TextEditor.CalculateEditorHeight( 16D, 6 );
            fieldContainer.Fields.Add( emailMessage );
            EmailValidationSummaryView.ControlsToValidate.Add( emailMessage );

            // Kept in a field so SendCommunicationAsync can read the uploaded file's
            // StoredFileGuid.
            _emailAttachmentPicker = new FilePicker
            {
                Label = "File Attachment",
            }.AddCssClass( "email-attachment-picker" );
            fieldContainer.Fields.Add( _emailAttachmentPicker );
            EmailValidationSummaryView.ControlsToValidate.Add( _emailAttachmentPicker );

            return fieldContainer;
        }

        /// <summary>
        /// Gets the Sms fields view.
        /// </summary>
        private View GetSmsFieldsView()
        {
            // PhoneNumbers was filled in GetInitialDataAsync and is non-empty by this point.
            var phoneNumbers = _viewModel.PhoneNumbers;
            var fieldContainer = new FieldContainer
            {
                Title = "",
                FieldLayout = FieldLayout.Individual
            };

            // If a from number was provided, select it when it is one of
            // the available numbers.

            var selectedNumber = phoneNumbers.FirstOrDefault( pn => pn.Guid == FromNumberGuid );

            // If there is only one number we don't want to show
            // the user a picker.
            if ( phoneNumbers.Count == 1 || selectedNumber != null)
            {
                // Reached when there is exactly one number or when FromNumberGuid matched one.
                // With numbers A and B and FromNumberGuid equal to B's Guid, B is shown as fixed
                // text. With no parameter, nothing matches the null Guid, so two numbers fall
                // through to the picker while a single number A is used directly.
                selectedNumber = selectedNumber ?? phoneNumbers[0];

                // The initial text is just the formatted number. The binding below then replaces
                // it with FormatFromNumber's description-plus-number text.
                var smsFromNumberField = new Literal
                {
                    Label = "From",
                    Text = FormatPhoneNumber( selectedNumber.PhoneNumber )
                };
                fieldContainer.Fields.Add( smsFromNumberField );
                SmsValidationSummaryView.ControlsToValidate.Add( smsFromNumberField );

                // FromNumberGuid must be set before the binding, because FormatFromNumber looks
                // the Guid up in PhoneNumbers with First and would throw on a Guid not in the
                // list.
                _viewModel.FromNumberGuid = selectedNumber.Guid;
                smsFromNumberField.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding(
                nameof( InternalViewModel.FromNumberGuid ),
                converter: new CustomValueConverter<Guid, string>( FormatFromNumber ),
                mode: BindingMode.Default,
                source: _viewModel ) );
            }
            else
            {
                // With several numbers and no preselection the user must choose one. IsRequired
                // makes the SMS validator reject an unset picker.
                var smsFromNumberField = new IxroVo.Cms.Picker
                {
                    Label = "From",
                    IsRequired = true
                };

                foreach ( var item in phoneNumbers )
                {
                    // Item values are Guid strings, which GuidValueConverter converts to and from
                    // the view model's Guid.
                    smsFromNumberField.Items.Add( new PickerItem
                    {
                        Text = FormatFromNumber( item.Guid ),
                        Value = item.Guid.ToStringSafe()
                    } );
                }

                fieldContainer.Fields.Add( smsFromNumberField );
                SmsValidationSummaryView.ControlsToValidate.Add( smsFromNumberField );

                smsFromNumberField.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, new Binding(
                    nameof( InternalViewModel.FromNumberGuid ),
                    converter: new GuidValueConverter(),
                    mode: BindingMode.Default,
                    source: _viewModel ) );
            }

            var smsMessage = new TextEditor
            {
                Label = "Message",
                IsRequired = true
            };
            SmsValidationSummaryView.ControlsToValidate.Add( smsMessage );

            smsMessage.SetBinding( Entry.TextProperty, new Binding( 
                nameof( InternalViewModel.Message ), 
                mode: BindingMode.Default, 
                source: _viewModel ) );
            // Caps the SMS message at SmsCharacterLimit characters.
            smsMessage.MaxCharacters = SmsCharacterLimit;
            smsMessage.AutoSize = EditorAutoSizeOption.TextChanges;
            smsMessage.AutoSizeMinimumHeight = TextEditor.CalculateEditorHeight( 14D, 3 );
            smsMessage.AutoSizeMaximumHeight = TextEditor.CalculateEditorHeight( 14D, 6 );
            fieldContainer.Fields.Add( smsMessage );

            // Kept in a field so SendCommunicationAsync can read StoredImageGuid. This picker is
            // not added to the SMS validator.
            _photoAttachmentPicker = new PhotoPicker
            {
                Label = "Image Attachment",
            }.AddCssClass( "sms-attachment-picker" );
            fieldContainer.Fields.Add( _photoAttachmentPicker );

            return fieldContainer;
        }

        /// <summary>
        /// Gets the add additional recipients view.
        /// </summary>
        private View GetConfigurationView()
        {
            // button is the FlexLayout row that spreads the Configuration header and the
            // send-to-parents switch to opposite ends.
            var button = new Microsoft.Maui.Controls.FlexLayout
            {
                JustifyContent = FlexJustify.SpaceBetween,
                AlignContent = FlexAlignContent.Center,
                VerticalOptions = LayoutOptions.Fill
            }.AddCssClass( "configuration-layout" );

            var header = new Microsoft.Maui.Controls.Label
            {
                Text = "Configuration",
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( $"h4 configuration-text" );

            var sendToParentsLabel = new Microsoft.Maui.Controls.Label
            {
                Text = "Send to parents",
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( $"text-sm text-gray-700 send-to-parents-text" );

            var sendToParentsCheckbox = new Microsoft.Maui.Controls.Switch
            {
                OnColor = default( Microsoft.Maui.Graphics.Color )
            };
            // Binds the switch to SendToParents, which is sent with the request.
            sendToParentsCheckbox.SetBinding( Microsoft.Maui.Controls.Switch.IsToggledProperty,
                new Microsoft.Maui.Controls.Binding( nameof( InternalViewModel.SendToParents ), source: _viewModel ) );

            // When forced, the switch is turned on and disabled. Setting IsToggled after the
            // binding exists pushes true into SendToParents through the Switch's two-way binding.
            if ( ForceSendToParents )
            {
                sendToParentsCheckbox.IsToggled = true;
                sendToParentsCheckbox.IsEnabled = false;
                sendToParentsCheckbox.AddCssClass( "disabled" );
            }

            var sendToParentsLayout = new StackLayout
            {
                Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal,
                Children =
                {
                    sendToParentsLabel,
                    sendToParentsCheckbox
                },
                Spacing = 6
            };

            button.Children.Add( header );
            button.Children.Add( sendToParentsLayout );

            return button;
        }

        /// <summary>
        /// Gets the select recipients view.
        /// </summary>
        /// <returns></returns>
        private View GetSelectRecipientsView()
        {
            var peopleIcon = new Icon
            {
                IconClass = "user-friends",
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( "recipients-icon text-primary-strong" );

            var recipientsCountLabel = new Microsoft.Maui.Controls.Label
            {
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( "h4 caption1 text-interface-strongest bold" );
            // Bound to this block rather than the view model, so the label follows the
            // OnPropertyChanged call in Recipients_CollectionChanged.
            recipientsCountLabel.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding(
                nameof( CommunicationEntry.RecipientsLabelText ),
                source: this ) );

            var selectRecipientIconAndCountLayout = new StackLayout
            {
                Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal,
                Children =
                {
                    peopleIcon,
                    recipientsCountLabel
                }
            }.AddCssClass( "icon-and-recipient-count spacing-8" );

            var chevronIcon = new Icon
            {
                IconClass = "chevron-right",
                VerticalTextAlignment = TextAlignment.Center
            }.AddCssClass( "recipients-chevron text-interface-medium" );

            var infoLayoutGrid = new Microsoft.Maui.Controls.FlexLayout
            {
                Children = { selectRecipientIconAndCountLayout, chevronIcon },
                JustifyContent = FlexJustify.SpaceBetween,
                AlignContent = FlexAlignContent.Center,
            }.AddCssClass( "select-recipients-layout" );

            var frame = new StyledBorderView
            {
                Content = infoLayoutGrid,
                HasShadow = false,
            }.AddCssClass( "bg-light select-recipients-frame p-16" )
            .StyleDefaultCard( false );

            // Each tap builds a fresh recipients view and shows it in a cover sheet. The sheet's
            // Close button pops the modal page through Navigation.
            frame.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = new AsyncCommand( async () =>
                {
                    var content = GetRecipientsView();

                    await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), content, new ShowCoverSheetParameters
                    {
                        SheetTitle = "Recipients",
                        PrimaryActionButton = new Microsoft.Maui.Controls.Button
                        {
                            Text = "Close",
                            Command = new AsyncCommand( async () =>
                            {
                                await this.Navigation.PopModalAsync();
                            } )
                        },
                        SecondaryActionButton = null
                    } );
                } )
            } );

            return frame;
        }

        /// <summary>
        /// The collection of recipients has changed.
        /// </summary>
        private void Recipients_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
        {
            // Re-raises only the label text. The list itself updates from the
            // ObservableCollection.
            OnPropertyChanged( nameof( RecipientsLabelText ) );
        }

        /// <summary>
        /// Gets the recipients view.
        /// </summary>
        private View GetRecipientsView()
        {
            // A layout to wrap the recipients in is needed to set the background.
            var gridLayout = new Microsoft.Maui.Controls.Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition()
                },
            }.AddCssClass( "gap-row-8 p-16" );

            // IndexTemplateSelector picks a template by item position. Only the first-item
            // template passes isFirst true, and the single and last templates pass isLast true,
            // which leaves out the trailing divider.
            var swipeInstructions = new CollectionView
            {
                ItemTemplate = new IndexTemplateSelector
                {
                    ItemTemplate = new DataTemplate( () =>
                    {
                        return GetRecipientItemView( false, false );
                    } ),
                    SingleItemTemplate = new DataTemplate( () =>
                    {
                        return GetRecipientItemView( false, true );
                    } ),
                    FirstItemTemplate = new DataTemplate( () =>
                    {
                        return GetRecipientItemView( true, false );
                    } ),
                    LastItemTemplate = new DataTemplate( () =>
                    {
                        return GetRecipientItemView( false, true );
                    } ),
                },
                SelectionMode = SelectionMode.None,
                VerticalOptions = LayoutOptions.Fill,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems
            }.AddCssClass( "recipients-collection" );
            // Binding to the Recipients collection itself, not a copy, makes a swipe deletion
            // disappear from the list as soon as RemoveRecipientAsync removes it.
            swipeInstructions.SetBinding( ItemsView.ItemsSourceProperty, new Microsoft.Maui.Controls.Binding( nameof( Recipients ), source: this ) );

            // A card containing the recipients.
            var recipientsCard = new StyledBorderView
            {
                Content = swipeInstructions,
            }.StyleDefaultCard( false );

            // In non-legacy style mode the card drops its padding, because each row adds its own
            // p-16 class.
            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                recipientsCard.Padding = 0D;
            }

            var swipeLabel = new Microsoft.Maui.Controls.Label
            {
                Text = "Swipe left on an individual to remove them.",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            }.AddCssClass( "text-interface-strongest body bold swipe-to-remove-detail" );

            gridLayout.Add( swipeLabel, 0, 0 );

            gridLayout.Add( recipientsCard, 0, 1 );

            var contentView = new ContentView
            {
                Content = gridLayout
            };
            contentView.Behaviors.Add( new SafeAreaPaddingBehavior() );

            return contentView;
        }

        /// <summary>
        /// Gets the recipient item view.
        /// </summary>
        /// <returns></returns>
        private View GetRecipientItemView( bool isFirst, bool isLast )
        {
            // Builds one row for the template. Bindings without a source resolve against the row's
            // recipient bag.
            var isLegacy = ApplicationDetails.UseLegacyStyleMode();

            var swipeView = new SwipeView();

            var deleteButton = IconSwipeItem.NewDeleteItem();

            // The command receives the row's PersonGuid through the binding below and passes it to
            // RemoveRecipientAsync.
            deleteButton.Command = new AsyncCommand<Guid>( async ( Guid guid ) =>
                {
                    await RemoveRecipientAsync( guid );
                }, null );

            deleteButton.SetBinding( SwipeItemView.CommandParameterProperty, new Binding( 
                nameof( CommunicationRecipientResponseBag.PersonGuid ) ) );

            var swipeItems = new SwipeItems
            {
                deleteButton
            };

            // RightItems are revealed by swiping left, which matches the instruction label above
            // the list.
            swipeView.RightItems = swipeItems;

            var contentContainer = new StackLayout
            {
                Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal,
            }.AddCssClass( "recipient-container spacing-8" );

            if ( !isLegacy )
            {
                contentContainer.AddCssClass( "p-16" );
            }

            var recipientImage = new Avatar
            {
                Rounded = true,
                ShowStroke = false,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "recipient-image h-48" );

            recipientImage.SetBinding( Avatar.SourceProperty, new Binding( 
                nameof( CommunicationRecipientResponseBag.PhotoUrl ), 
                converter: new CustomValueConverter<string, string>( ConvertPhotoUrl ) ) );

            recipientImage.SetBinding( Avatar.AvatarTextProperty, new Binding( 
                nameof( CommunicationRecipientResponseBag.NickName ) ) );
            contentContainer.Add( recipientImage );
            Microsoft.Maui.Controls.Grid.SetRowSpan( recipientImage, 2 );

            var recipientName = new Microsoft.Maui.Controls.Label().AddCssClass( "title body text-interface-stronger bold recipient-name" );
            // The name is NickName and LastName joined by one space through the format string.
            recipientName.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new MultiBinding
            {
                StringFormat = "{0} {1}",
                Bindings = new List<BindingBase>
                {
                    new Microsoft.Maui.Controls.Binding(nameof(CommunicationRecipientResponseBag.NickName)),
                    new Microsoft.Maui.Controls.Binding(nameof(CommunicationRecipientResponseBag.LastName))
                }
            } );

            var recipientEmailOrPhoneNumber = new Microsoft.Maui.Controls.Label
            {
                LineBreakMode = LineBreakMode.TailTruncation
            }.AddCssClass( "recipient-communication footnote text-interface-strong" );

            var noEmailOrSmsBehavior = new AddCssClassWhenTrue
            {
                ClassName = "text-danger-strong no-communication-text",
            };

            // The medium is read when the row is built, not bound. The contact line and its
            // warning style therefore reflect the medium in effect when the recipients sheet was
            // opened.
            if ( _viewModel.CommunicationType == CommunicationType.Email )
            {
                recipientEmailOrPhoneNumber.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding(
                    nameof( CommunicationRecipientResponseBag.Email ),
                    converter: new CustomValueConverter<string, string>( FormatEmail ) ) );

                // StringIsNullOrWhiteSpaceConverter turns a missing email into true, which makes
                // the behavior add the danger classes to the contact text.
                noEmailOrSmsBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty, 
                    new Microsoft.Maui.Controls.Binding( nameof( CommunicationRecipientResponseBag.Email ), 
                        converter: new StringIsNullOrWhiteSpaceConverter()
                    ) 
                );

                recipientEmailOrPhoneNumber.Behaviors.Add( noEmailOrSmsBehavior );
            }
            else if ( _viewModel.CommunicationType == CommunicationType.Sms )
            {
                recipientEmailOrPhoneNumber.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding(
                    nameof( CommunicationRecipientResponseBag.SmsNumber ),
                    converter: new CustomValueConverter<string, string>( FormatPhoneNumber ) ) );

                noEmailOrSmsBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty,
                   new Microsoft.Maui.Controls.Binding( nameof( CommunicationRecipientResponseBag.SmsNumber ),
                       converter: new StringIsNullOrWhiteSpaceConverter()
                   )
               );
                recipientEmailOrPhoneNumber.Behaviors.Add( noEmailOrSmsBehavior );
            }

            var stackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    recipientName,
                    recipientEmailOrPhoneNumber,
                }
            }.AddCssClass( "recipient-name-and-communication" );
            contentContainer.Add( stackLayout );

            // Track opened rows so they can be closed when another
            // swipe starts.
            swipeView.SwipeEnded += ( s, e ) =>
            {
                // A view is added each time its swipe ends, so the list may hold the same view
                // more than once. CloseSwipes simply closes each entry.
                _openSwipeViews.Add( ( SwipeView ) s );
            };

            swipeView.SwipeStarted += ( s, e ) =>
            {
                // Starting any swipe first closes every row recorded as opened, so earlier rows
                // close before the new one opens.
                CloseSwipes();
            };

            swipeView.Content = contentContainer;

            var stackLayout2 = new StackLayout
            {
                Children =
                {
                    swipeView,
                },
                Spacing = 0
            };

            // Rows built with isLast true get no divider.
            if ( !isLast )
            {
                var divider = new Divider();

                if ( !isLegacy )
                {
                    divider.AddCssClass( "px-16" );
                }

                stackLayout2.Add( divider );
            }

            return stackLayout2;
        }

        /// <summary>
        /// Removes the specified recipient.
        /// </summary>
        /// <param name="personGuid">The person identifier.</param>
        private async Task RemoveRecipientAsync( Guid personGuid )
        {
            // Matches by PersonGuid, so with duplicate entries only the first is removed. An
            // unknown Guid returns without calling the server.
            var recipient = Recipients.FirstOrDefault( r => r.PersonGuid == personGuid );

            if ( recipient == null )
            {
                return;
            }

            // Ask the block to remove the recipient from the entity set.
            var result = await InvokeBlockActionAsync( "DeleteRecipientFromEntitySet", new Dictionary<string, object>
            {
                [ "EntitySetGuid" ] = EntitySetGuid,
                [ "EntitySetItemGuid" ] = recipient.EntitySetItemGuid
            } );

            // The local list changes only after the server confirms removal from the entity set. A
            // failed call leaves both unchanged and shows a toast.
            if ( result.IsSuccess )
            {
                Recipients.Remove( recipient );
            }
            else
            {
                await ShowToastAsync( "Unable to remove the recipient.", ToastHelper.ToastDuration.Short );
            }
        }

        /// <summary>
        /// Closes all the open swipe views.
        /// </summary>
        private void CloseSwipes()
        {
            // Closes and removes index 0 until the list is empty.
            while ( _openSwipeViews.Count > 0 )
            {
                _openSwipeViews[ 0 ].Close();
                _openSwipeViews.RemoveAt( 0 );
            }
        }

        /// <summary>
        /// Used for configuration and load failures; the error view replaces the whole block
        /// content.
        /// </summary>
        private View GetErrorView( string errorMessage )
        {
            return new NotificationBox
            {
                NotificationType = NotificationType.Error,
                Text = errorMessage
            };
        }

        /// <summary>
        /// Gets the success view.
        /// </summary>
        private View GetSuccessView( string successMessage )
        {
            var successIcon = new Microsoft.Maui.Controls.Label
            {
                Text = "The communication has been sent."
            }.AddCssClass( "h3" );

            var titleLayout = new StackLayout
            {
                Children =
                {
                    successIcon,
                    new Microsoft.Maui.Controls.Label
                    {
                        Text = successMessage
                    }.AddCssClass( "text" )
                }
            }.AddCssClass( "success-title-and-text" );

            // A recipient counts as undeliverable when the contact field for the sent medium is
            // blank: SmsNumber for SMS, Email otherwise. The query is lazy and is evaluated again
            // by Any, Count and the loop below.
            var nonDeliverables = _viewModel.CommunicationType == CommunicationType.Sms
                ? Recipients.Where( r => r.SmsNumber.IsNullOrWhiteSpace() )
                : Recipients.Where( r => r.Email.IsNullOrWhiteSpace() );

            var bodyLayout = new StackLayout
            {
                Children =
                {
                    titleLayout
                }
            }.AddCssClass( "success-layout" );

            // For example, with 2 recipients lacking an email on an email send, the text reads
            // "The following 2 individuals will not receive this communication…".
            if ( nonDeliverables.Any() )
            {
                bodyLayout.Add( new Microsoft.Maui.Controls.Label
                {
                    Text = $"The following {nonDeliverables.Count()} individuals will not receive this communication due to the state of their contact information."
                }.AddCssClass( "text-sm text-danger failed-to-deliver-text" ) );
            }

            // The list starts with a divider, and each name row is followed by another.
            var failedDeliveryRecipients = new StackLayout
            {
            }.AddCssClass( "failed-recipient-layout" );
            failedDeliveryRecipients.Children.Add( new Divider() );

            foreach ( var recipient in nonDeliverables )
            {
                var recipientLayout = new Microsoft.Maui.Controls.FlexLayout
                {
                    Children = {
                            new Microsoft.Maui.Controls.Label
                            {
                                Text = recipient.NickName + " " + recipient.LastName,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                VerticalTextAlignment = TextAlignment.Center
                            }.AddCssClass( "text failed-recipient-name" )
                        },
                    VerticalOptions = LayoutOptions.Center,
                    JustifyContent = FlexJustify.SpaceBetween
                }.AddCssClass( "failed-recipient-item" );

                // Rows link to a profile page only when one is configured. The parameter handed to
                // ViewModel.PushPage is the page Guid followed by a query string built from the
                // recipient's PersonGuid.
                if ( ViewModel.ConfigurationValues.PersonProfilePageGuid.HasValue )
                {
                    recipientLayout.Children.Add(new Icon
                    {
                        IconClass = "chevron-right",
                        VerticalTextAlignment = TextAlignment.Center
                    }.AddCssClass( $"failed-recipient-chevron" ));

                    recipientLayout.GestureRecognizers.Add( new TapGestureRecognizer
                    {
                        Command = ViewModel.PushPage,
                        CommandParameter = $"{ViewModel.ConfigurationValues.PersonProfilePageGuid.Value}?PersonGuid={recipient.PersonGuid}&GroupMemberGuid={recipient.PersonGuid}"
                    } );
                }

                failedDeliveryRecipients.Children.Add( recipientLayout );
                failedDeliveryRecipients.Children.Add( new Divider() );
            }

            bodyLayout.Add( failedDeliveryRecipients );

            return bodyLayout;
        }

        #endregion

        #region Values Formatters / Converters

        /// <summary>
        /// Used in recipient rows; a blank address becomes a placeholder text.
        /// </summary>
        private string FormatEmail( string email )
        {
            return email.IsNullOrWhiteSpace() ? "No Email" : email;
        }

        /// <summary>
        /// Blank numbers become a placeholder; other numbers are formatted with the app's phone
        /// formats.
        /// </summary>
        private string FormatPhoneNumber( string phoneNum )
        {
            if ( phoneNum.IsNullOrWhiteSpace() )
            {
                return "No SMS number";
            }

            return MobilePhoneFormatExtensions.FormatNumber( AppState.Current.PhoneFormats, phoneNum );
        }

        private string ConvertPhotoUrl( string photoUrl )
        {
            // A blank photo URL falls back to a bundled placeholder image resource.
            return photoUrl.IsNullOrWhiteSpace() ? "resource://IxroVo.Resources.person-no-photo-unknown.svg" : photoUrl;
        }

        /// <summary>
        /// Precondition: the Guid must be in PhoneNumbers, or First throws. The callers pass Guids
        /// taken from that list. The output is the number's Description, a space, then the
        /// formatted number.
        /// </summary>
        private string FormatFromNumber(Guid phoneNumberGuid )
        {
            var number = _viewModel.PhoneNumbers.First( n => n.Guid == phoneNumberGuid );
            return number.Description + " " + FormatPhoneNumber( number.PhoneNumber );
        }

        #endregion

        #region Classes

        /// <summary>
        /// Bindable state for the form. Its properties go through the base class's GetValue and
        /// SetValue, which the field bindings in this block read and write.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Decides which field container is visible and which validator SendCommunicationAsync
            /// runs.
            /// </summary>
            public CommunicationType CommunicationType
            {
                get { return GetValue<CommunicationType>(); }
                set { SetValue( value ); }
            }

            public string Subject
            {
                get { return GetValue<string>(); }
                set { SetValue( value ); }
            }

            public string Message
            {
                get { return GetValue<string>(); }
                set { SetValue( value ); }
            }

            public bool SendToParents
            {
                get { return GetValue<bool>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// Guid.Empty until a number is preselected or picked.
            /// </summary>
            public Guid FromNumberGuid
            {
                get { return GetValue<Guid>(); }
                set { SetValue( value ); }
            }

            public string FromName
            {
                get { return GetValue<string>(); }
                set { SetValue( value ); }
            }

            public string FromEmail
            {
                get { return GetValue<string>(); }
                set { SetValue( value ); }
            }

            public string ReplyTo
            {
                get { return GetValue<string>(); }
                set { SetValue( value ); }
            }

            public string AdditionalEmailRecipients
            {
                get { return GetValue<string>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// A plain property without change notification. It is assigned once in
            /// GetInitialDataAsync, before any view reads it.
            /// </summary>
            public List<PhoneNumberBag> PhoneNumbers { get; set; }
        }

        /// <summary>
        /// Defines the keys for page parameters that will be provided when pushing
        /// the view. This must match the keys defined in the output of the
        /// GetMobileConfigurationValues method.
        /// </summary>
        private static class PageParameterKey
        {
            /// <summary>
            /// Each key names a page query parameter read by the option properties above. Where a
            /// property has a configuration fallback, a present, convertible parameter overrides
            /// it.
            /// </summary>
            public const string EntitySetGuid = "EntitySetGuid";

            public const string EnableSms = "EnableSms";

            public const string EnableEmail = "EnableEmail";

            public const string FromEmail = "FromEmail";

            public const string FromNumberGuid = "FromNumberGuid";

            public const string ForceSendToParents = "ForceSendToParents";

            public const string ShowSendToParents = "ShowSendToParents";

            public const string ShowFromName = "ShowFromName";

            public const string ShowReplyTo = "ShowReplyTo";

            public const string IsBulk = "IsBulk";

            public const string SmsCharacterLimit = "SmsCharacterLimit";

            public const string MaxRecipients = "MaxRecipients";

            public const string ReplyTo = "ReplyTo";
        }

        #endregion
    }
}
