/*
 * Shows a workflow form sent by the server on a mobile page and sends the user's entries back to
 * get the next form. OnLoadAsync builds a fixed stack of placeholder views for the message, header
 * HTML, person entry, fields, footer HTML, validation summary and buttons. It then either waits
 * for a scanned code or asks the server for the first form through the "GetNextForm" block action.
 * UpdateForm turns each returned form into edit controls and buttons, and records which control
 * belongs to which field and which controls the validator checks. A button click validates the
 * form unless it is Cancel, collects the values and calls "GetNextForm" again with the button text
 * as the action, so the block moves forward form by form, with CurrentForm as the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Blocks.WorkflowEntry;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.FieldTypes;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.UI.Views.WorkflowEntry;
using IxroVo.Utilities;
using IconButton = IxroVo.UI.Views.IconButton;

namespace IxroVo.Blocks
{
    [BlockTypeGuid( "9116AAD8-CF16-4BCE-B0CF-5B4D565710ED" )]
    public class WorkflowEntry : BlockBase<Configuration, ViewModels.BlockViewModel<Configuration>>
    {
        #region Feature Keys

        /// <summary>
        /// Names of optional client features this block reports to the server; the list is sent as
        /// supportedFeatures on every GetNextForm call, from the first load and from each button
        /// click.
        /// </summary>
        private static class FeatureKey
        {
            public const string ClientValues = "clientValues";
        }

        #endregion

        #region Properties

        /// <summary>
        /// The form most recently received from the server, with change notifications raised around
        /// the set. Button_Clicked reads its Buttons, WorkflowGuid and PersonEntry, so UpdateForm
        /// assigns it before creating any button that could be clicked.
        /// </summary>
        protected WorkflowForm CurrentForm
        {
            get => _currentForm;
            set
            {
                OnPropertyChanging();
                _currentForm = value;
                OnPropertyChanged();
            }
        }
        private WorkflowForm _currentForm;

        /// <summary>
        /// Gets or sets the edit views for every form field.
        /// </summary>
        protected List<KeyValuePair<MobileField, IRockField>> MobileFieldViews { get; set; }

        /// <summary>
        /// Non-null only while the block is waiting for a scan; ProcessScannedCode reads its value
        /// and then clears it.
        /// </summary>
        protected ScanCode CodeScanner { get; set; }

        protected ContentView MessageView { get; set; }

        /// <summary>
        /// The person entry controls are rebuilt by CreatePersonEntryView for each form and set to
        /// null when the form has no person entry; GetPersonEntryValues reads them back when a
        /// button is pressed.
        /// </summary>
        protected CampusPicker PersonEntryCampusView { get; set; }

        protected ContentView PersonEntryContentView { get; set; }

        protected PersonBasicEntry PersonEntryPersonView { get; set; }

        protected PersonBasicEntry PersonEntrySpouseView { get; set; }

        protected MaritalStatusPicker PersonEntryMaritalStatusView { get; set; }

        protected Address PersonEntryAddressView { get; set; }

        protected Html PreFormView { get; set; }

        protected Html PostFormView { get; set; }

        /// <summary>
        /// Rebuilt on every form; holds one FieldContainer per displayed field, whether editable or
        /// a read-only literal.
        /// </summary>
        protected StackLayout FormFieldsLayout { get; set; }

        protected StackLayout FormButtonsLayout { get; set; }

        /// <summary>
        /// Holds the controls checked before a non-Cancel button is submitted; UpdateForm clears it
        /// and then refills it with field controls and visible person entry controls.
        /// </summary>
        protected Validator ValidationSummary { get; set; }

        #endregion

        /// <summary>
        /// The order of the Add calls below sets the on-screen order of the sections. Every section
        /// starts empty and is filled later by UpdateForm or UpdateFormMessage.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            var mainLayout = new StackLayout()
                .AddCssClass( "spacing-24" );

            MessageView = new ContentView();
            mainLayout.Add( MessageView );

            PreFormView = new Html();
            mainLayout.Add( PreFormView );

            PersonEntryContentView = new ContentView();
            mainLayout.Add( PersonEntryContentView );

            FormFieldsLayout = new StackLayout()
                .AddCssClass( "spacing-24" );
            mainLayout.Add( FormFieldsLayout );

            PostFormView = new Html();
            mainLayout.Add( PostFormView );

            ValidationSummary = new Validator();
            mainLayout.Add( ValidationSummary );

            FormButtonsLayout = new StackLayout()
                .AddCssClass( "spacing-24" );
            mainLayout.Add( FormButtonsLayout );

            // Content is assigned on the main thread because it changes the visible page.
            await MainThread.InvokeOnMainThreadAsync( () =>
            {
                var view = mainLayout;
                Content = view;
                return view;
            } );

            // If we have an input field to receive a scanned code then show the scanner.
            if ( ViewModel.ConfigurationValues.ScanAttribute.IsNotNullOrWhiteSpace() )
            {
                // The scanner is appended after the buttons, and no form is requested until a code
                // is read.
                await ShowScanner();
            }
            else
            {
                await LoadFirstForm();
            }
        }

        /// <summary>
        /// Load the first form based on which entry method was used.
        /// </summary>
        /// <param name="scannedCode">The optional scanned code to use.</param>
        protected async Task LoadFirstForm( string scannedCode = null )
        {
            // Stays null unless there is both a scanned code and a scan attribute. For example,
            // with ScanAttribute "Code" and a scan of "ABC123", the server receives one field with
            // Key "Code" and Value "ABC123".
            List<MobileField> formFields = null;

            if ( scannedCode.IsNotNullOrWhiteSpace() && ViewModel.ConfigurationValues.ScanAttribute.IsNotNullOrWhiteSpace() )
            {
                formFields = new List<MobileField>
                {
                    new MobileField
                    {
                        Key = ViewModel.ConfigurationValues.ScanAttribute,
                        Value = scannedCode
                    }
                };
            }

            // The workflow comes from the "WorkflowGuid" query string parameter; a missing key
            // falls back to an empty string before being converted to a nullable Guid. No
            // formAction or person entry values are sent on this first request.
            var form = await ExecuteBlockActionAsync<WorkflowForm>( "GetNextForm", new Dictionary<string, object>
            {
                ["workflowGuid"] = RockPageView.QueryStringParams.GetValueOrDefault( "WorkflowGuid", string.Empty ).AsGuidOrNull(),
                ["formFields"] = formFields,
                ["supportedFeatures"] = new string[]
                {
                    FeatureKey.ClientValues
                }
            } );

            // UpdateForm creates and changes views, so it runs on the main thread even when this
            // method was started from a background task.
            await MainThread.InvokeOnMainThreadAsync( async () =>
            {
                await UpdateForm( form );
            } );
        }

        /// <summary>
        /// Shows the scanner so the next code read will update the current form.
        /// </summary>
        protected async Task ShowScanner()
        {
            // The command fires when the camera reads a code, and ProcessScannedCode takes the
            // result from the scanner's Value.
            CodeScanner = new ScanCode
            {
                Command = new Command( ProcessScannedCode ),
                Mode = CameraMode.Automatic
            };

            // Relies on OnLoadAsync having already set Content to the main StackLayout; the cast
            // fails before that.
            await MainThread.InvokeOnMainThreadAsync( () =>
            {
                ( ( StackLayout ) Content ).Children.Add( CodeScanner );
            } );
        }

        /// <summary>
        /// Processes the code that was just scanned.
        /// </summary>
        private void ProcessScannedCode()
        {
            // The value is read before the scanner is removed and the reference cleared.
            string code = CodeScanner.Value;

            ( ( StackLayout ) Content ).Children.Remove( CodeScanner );
            CodeScanner = null;

            // The server call runs off the UI thread. Nothing awaits this task, so errors are
            // caught here: the error is shown in the message area and a new scanner is added so
            // the user can scan again.
            Task.Run( async () =>
            {
                try
                {
                    await LoadFirstForm( code );
                }
                catch ( Exception ex )
                {
                    await MainThread.InvokeOnMainThreadAsync( () =>
                    {
                        MessageView.Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
                        MessageView.IsVisible = true;
                    } );

                    await ShowScanner();
                }
            } );
        }

        /// <summary>
        /// Updates the form that is shown based on the form from the server.
        /// </summary>
        /// <param name="form">The form loaded from the server.</param>
        private async Task UpdateForm( WorkflowForm form )
        {
            // Store the new active form.
            CurrentForm = form;

            // Clear the form field layouts just in case.
            FormFieldsLayout.Children.Clear();
            FormButtonsLayout.Children.Clear();

            // Clear out any validations that we are monitoring.
            ValidationSummary.ControlsToValidate.Clear();

            // A fresh list replaces the previous field-to-control map, so controls from the old
            // form are never read when the next button is pressed.
            MobileFieldViews = new List<KeyValuePair<MobileField, IRockField>>();

            // Header and footer HTML are hidden when blank, so empty sections take no space.
            PreFormView.Text = form.HeaderHtml;
            PreFormView.IsVisible = PreFormView.Text.IsNotNullOrWhiteSpace();

            PostFormView.Text = form.FooterHtml;
            PostFormView.IsVisible = PostFormView.Text.IsNotNullOrWhiteSpace();

            // CreatePersonEntryView adds its own controls to the validator, so it has to run after
            // the validator list is cleared above.
            var personEntryView = CreatePersonEntryView( form.PersonEntry );
            PersonEntryContentView.IsVisible = personEntryView != null;
            PersonEntryContentView.Content = personEntryView;

            // Loop through all the form fields and create edit controls.
            foreach ( var formField in CurrentForm.Fields )
            {
                // An explicit field type GUID takes precedence over the Rock field type name.
                // Button_Clicked resolves types with the same rule, and the two must stay in step
                // so values are read back with the type that created the control.
                FieldType fieldType = null;

                if ( formField.FieldTypeGuid.HasValue )
                {
                    fieldType = FieldType.GetFieldType( formField.FieldTypeGuid.Value );
                }
                else
                {
                    fieldType = FieldType.GetMobileFieldTypeForRockFieldType( formField.RockFieldType );
                }

                if ( fieldType != null )
                {
                    // Special condition for memo field which uses an editor. Add the forced
                    // parameter to tell the field type to use autosize and speed up the UI.
                    if ( fieldType is MemoFieldType )
                    {
                        formField.ConfigurationValues.Add( "useautosize", "True" );
                    }

                    // When no edit view is returned, the field is neither shown nor submitted.
                    var editControl = fieldType.GetEditView( formField.ConfigurationValues );

                    if ( editControl != null )
                    {
                        editControl.Label = formField.Title;
                        editControl.IsRequired = formField.IsRequired;

                        // The server value is applied to the control after the label and required
                        // flag are set.
                        fieldType.SetEditValue( editControl, formField.ConfigurationValues, formField.Value );

                        var fieldContainer = new FieldContainer();
                        fieldContainer.Fields.Add( editControl );

                        // Add the edit control to the field layout.
                        FormFieldsLayout.Children.Add( fieldContainer );

                        // Only fields that got an edit control are recorded, and only these are
                        // sent back to the server and validated.
                        MobileFieldViews.Add( new KeyValuePair<MobileField, IRockField>( formField, editControl ) );

                        // Add it to our validation lists.
                        ValidationSummary.ControlsToValidate.Add( ( IRockValidation ) editControl );
                    }
                }
                else if ( !formField.FieldTypeGuid.HasValue && formField.RockFieldType.IsNullOrWhiteSpace() )
                {
                    // A field with neither a type GUID nor a type name is shown as a read-only
                    // literal. It is not recorded or validated, so its value is not sent back. A
                    // field whose type reference does not resolve is not shown at all.
                    var literal = new Literal
                    {
                        Label = formField.Title,
                        Text = formField.Value
                    };

                    var fieldContainer = new FieldContainer();
                    fieldContainer.Fields.Add( literal );

                    // Add the edit control to the field layout.
                    FormFieldsLayout.Children.Add( fieldContainer );
                }
            }

            // Add all the form buttons.
            foreach ( var formButton in form.Buttons )
            {
                // Maps the server button type to a style, and unknown types keep btn-default. For
                // example, "Approve" gives btn-success with a check icon, "Deny" gives btn-danger
                // with a ban icon, and "Cancel" gives btn-link.
                string cssClass = "btn-default";
                string iconClass = string.Empty;

                if ( formButton.Type == "Primary" )
                {
                    cssClass = "btn-primary";
                }
                else if ( formButton.Type == "Secondary" )
                {
                    cssClass = "btn-secondary";
                }
                else if ( formButton.Type == "Success" || formButton.Type == "Approve" )
                {
                    cssClass = "btn-success";
                }
                else if ( formButton.Type == "Info" )
                {
                    cssClass = "btn-info";
                }
                else if ( formButton.Type == "Warning" )
                {
                    cssClass = "btn-warning";
                }
                else if ( formButton.Type == "Danger" || formButton.Type == "Deny" )
                {
                    cssClass = "btn-danger";
                }
                else if ( formButton.Type == "Default" || formButton.Type == "Cancel" )
                {
                    cssClass = "btn-link";
                }

                if ( formButton.Type == "Deny" )
                {
                    iconClass = "ban";
                }
                else if ( formButton.Type == "Approve" )
                {
                    iconClass = "check";
                }

                // The final class string is "btn" plus the chosen style, for example "btn
                // btn-primary".
                var button = new IconButton
                {
                    IconClass = iconClass,
                    Text = formButton.Text
                }.AddCssClass( $"btn {cssClass}" );

                // All buttons share one handler, which tells them apart only by their Text; if two
                // buttons share a text, the first match in CurrentForm.Buttons decides whether
                // validation runs.
                button.Clicked += Button_Clicked;

                FormButtonsLayout.Children.Add( button );
            }

            // Finally update the form message
            await UpdateFormMessage( CurrentForm.Message );
        }

        /// <summary>
        /// Creates the person entry layout using the configuration from the server.
        /// </summary>
        /// <param name="personEntry">The configuration from the server.</param>
        /// <returns>A View.</returns>
        private View CreatePersonEntryView( WorkflowFormPersonEntry personEntry )
        {
            // With no person entry, all person entry references are cleared so nothing from an
            // earlier form stays around.
            if ( personEntry == null )
            {
                PersonEntryPersonView = null;
                PersonEntrySpouseView = null;
                PersonEntryCampusView = null;
                PersonEntryMaritalStatusView = null;
                PersonEntryAddressView = null;

                return null;
            }

            var layout = new StackLayout()
                .AddCssClass( "spacing-24" );

            if ( personEntry.PreHtml.IsNotNullOrWhiteSpace() )
            {
                layout.Children.Add( new Html
                {
                    Text = personEntry.PreHtml
                } );
            }

            // Campus is required whenever it is shown; it is validated only when visible.
            PersonEntryCampusView = new CampusPicker
            {
                Label = "Campus",
                IsRequired = true
            };

            if ( personEntry.Values.Person != null )
            {
                // A campus is preselected only when the server sent existing person values.
                PersonEntryCampusView.SelectedValue = personEntry.Values.Person?.CampusGuid?.ToString();
            }

            // Pickers always have 2 items automatically added; one to clear the selection and one for 'other'.
            var showCampus = personEntry.CampusIsVisible && PersonEntryCampusView.Items.Count > 2;
            // For example, a picker with only its 2 automatic items has no real campuses, so both
            // the picker and its container are hidden even when the server asks for campus.
            PersonEntryCampusView.IsVisible = showCampus;
            layout.Children.Add( new FieldContainer
            {
                Fields = { PersonEntryCampusView },
                IsVisible = showCampus
            } );

            // Only a visible campus picker is validated, so a hidden required picker does not
            // block submission.
            if ( PersonEntryCampusView.IsVisible )
            {
                ValidationSummary.ControlsToValidate.Add( PersonEntryCampusView );
            }

            // The primary person is always shown and required; each optional sub-field follows the
            // server's entry options.
            PersonEntryPersonView = new PersonBasicEntry
            {
                IsRequired = true,
                EmailVisible = personEntry.EmailEntryOption,
                BirthDateVisible = personEntry.BirthdateEntryOption,
                MobilePhoneVisible = personEntry.MobilePhoneEntryOption,
                GenderVisible = personEntry.GenderEntryOption
            };

            PersonEntryPersonView.SetFieldsFromPerson( personEntry.Values.Person );
            layout.Add( PersonEntryPersonView );

            foreach ( var control in PersonEntryPersonView.GetControlsToValidate() )
            {
                ValidationSummary.ControlsToValidate.Add( control );
            }

            // Hidden creates no spouse view. Optional adds a "Show Spouse" checkbox and starts
            // with the spouse hidden. Show displays the spouse without a checkbox.
            if ( personEntry.SpouseEntryOption != VisibilityTriState.Hidden )
            {
                if ( personEntry.SpouseEntryOption == VisibilityTriState.Optional )
                {
                    var cbShowSpouse = new CheckBoxWithTitle
                    {
                        Text = "Show Spouse",
                        Margin = new Thickness( 0, 0, 0, 10 )
                    };

                    // Toggling the checkbox also adds or removes the spouse controls from
                    // validation.
                    cbShowSpouse.CheckedChanged += ( s, e ) =>
                    {
                        SetSpouseEntryVisible( cbShowSpouse.IsChecked );
                    };

                    layout.Children.Add( cbShowSpouse );
                }

                PersonEntrySpouseView = new PersonBasicEntry
                {
                    LabelPrefix = personEntry.SpouseLabel,
                    IsRequired = true,
                    EmailVisible = personEntry.EmailEntryOption,
                    BirthDateVisible = personEntry.BirthdateEntryOption,
                    MobilePhoneVisible = personEntry.MobilePhoneEntryOption,
                    GenderVisible = personEntry.GenderEntryOption
                };

                PersonEntrySpouseView.SetFieldsFromPerson( personEntry.Values.Spouse );
                layout.Children.Add( PersonEntrySpouseView );

                // Called after the spouse view is created, because SetSpouseEntryVisible
                // dereferences it. With Optional this passes false, so the spouse is not validated
                // until the box is checked.
                SetSpouseEntryVisible( personEntry.SpouseEntryOption == VisibilityTriState.Show );
            }
            else
            {
                PersonEntrySpouseView = null;
            }

            // Optional shows the marital status picker without requiring it; Show shows it and
            // requires it.
            var isMaritalStatusVisible = personEntry.MaritalStatusEntryOption != VisibilityTriState.Hidden;
            PersonEntryMaritalStatusView = new MaritalStatusPicker
            {
                Label = "Marital Status",
                IsRequired = personEntry.MaritalStatusEntryOption == VisibilityTriState.Show,
                SelectedValue = personEntry.Values.MaritalStatusGuid?.ToString(),
                IsVisible = isMaritalStatusVisible
            };

            layout.Children.Add( new FieldContainer
            {
                Fields = { PersonEntryMaritalStatusView },
                IsVisible = isMaritalStatusVisible
            } );

            // Hidden pickers are left out of validation.
            if ( PersonEntryMaritalStatusView.IsVisible )
            {
                ValidationSummary.ControlsToValidate.Add( PersonEntryMaritalStatusView );
            }

            // Uses the same rule as marital status: Optional is visible and not required, Show is
            // visible and required, Hidden is neither shown nor validated.
            var isAddressVisible = personEntry.AddressEntryOption != VisibilityTriState.Hidden;
            PersonEntryAddressView = new Address
            {
                SelectedAddress = personEntry.Values.Address,
                Label = "Address",
                IsRequired = personEntry.AddressEntryOption == VisibilityTriState.Show,
                IsVisible = isAddressVisible
            };

            layout.Children.Add( new FieldContainer
            {
                Fields = { PersonEntryAddressView },
                IsVisible = isAddressVisible
            } );

            if ( PersonEntryAddressView.IsVisible )
            {
                ValidationSummary.ControlsToValidate.Add( PersonEntryAddressView );
            }

            if ( personEntry.PostHtml.IsNotNullOrWhiteSpace() )
            {
                layout.Children.Add( new Html
                {
                    Text = personEntry.PostHtml
                } );
            }

            return layout;
        }

        /// <summary>
        /// Gets the person entry values from the person entry fields.
        /// </summary>
        /// <returns></returns>
        private WorkflowFormPersonEntryValues GetPersonEntryValues()
        {
            // Returns null when the current form has no person entry; the result is sent as
            // personEntryValues.
            if ( CurrentForm.PersonEntry == null )
            {
                return null;
            }

            // No need to validate person entry here, the validation checker will have
            // already validated these controls.
            var person = new MobilePerson();
            // Assumes the person entry views were built for CurrentForm by CreatePersonEntryView
            // during the last UpdateForm.
            PersonEntryPersonView.UpdatePersonFromFields( person );

            MobilePerson spouse = null;

            // A hidden spouse, such as an Optional spouse left unchecked, is sent as null.
            if ( PersonEntrySpouseView != null && PersonEntrySpouseView.IsVisible )
            {
                spouse = new MobilePerson();
                PersonEntrySpouseView.UpdatePersonFromFields( spouse );
            }

            // When campus is hidden, neither person gets a CampusGuid from the picker; when shown,
            // the spouse gets the same campus as the person.
            if ( PersonEntryCampusView.IsVisible )
            {
                person.CampusGuid = PersonEntryCampusView.SelectedValueAsGuid;

                if ( spouse != null )
                {
                    spouse.CampusGuid = person.CampusGuid;
                }
            }

            // Marital status and address are read whether or not their controls are visible.
            var maritalStatusGuid = PersonEntryMaritalStatusView.SelectedValueAsGuid;

            return new WorkflowFormPersonEntryValues
            {
                Person = person,
                Spouse = spouse,
                MaritalStatusGuid = maritalStatusGuid,
                Address = PersonEntryAddressView.SelectedAddress
            };
        }

        /// <summary>
        /// Sets the visibility of the spouse fields and updates the validator.
        /// </summary>
        /// <param name="isVisible">If true then the spouse fields should be shown.</param>
        private void SetSpouseEntryVisible( bool isVisible )
        {
            // Requires PersonEntrySpouseView to exist. The Contains checks keep the validator list
            // free of duplicates, so repeated calls with the same value leave it unchanged.
            PersonEntrySpouseView.IsVisible = isVisible;

            foreach ( var control in PersonEntrySpouseView.GetControlsToValidate() )
            {
                if ( isVisible && !ValidationSummary.ControlsToValidate.Contains( control ) )
                {
                    ValidationSummary.ControlsToValidate.Add( control );
                }
                else if ( !isVisible && ValidationSummary.ControlsToValidate.Contains( control ) )
                {
                    ValidationSummary.ControlsToValidate.Remove( control );
                }
            }
        }

        /// <summary>
        /// Updates the form message using the provided values.
        /// </summary>
        /// <param name="message">The message to display.</param>
        private async Task UpdateFormMessage( WorkflowFormMessage message )
        {
            // Clears any earlier message first so an old notification never stays on the new form.
            MessageView.Content = null;

            if ( message == null )
            {
                MessageView.IsVisible = false;
                return;
            }

            MessageView.IsVisible = true;

            // Error, warning and information messages share one notification box, with only its
            // type changed.
            if ( message.Type == WorkflowFormMessageType.Error
                || message.Type == WorkflowFormMessageType.Warning
                || message.Type == WorkflowFormMessageType.Information )
            {
                var box = new NotificationBox
                {
                    HeaderText = message.Title,
                    Text = message.Content
                };

                if ( message.Type == WorkflowFormMessageType.Error )
                {
                    box.NotificationType = NotificationType.Error;
                }
                else if ( message.Type == WorkflowFormMessageType.Warning )
                {
                    box.NotificationType = NotificationType.Warning;
                }
                else
                {
                    box.NotificationType = NotificationType.Information;
                }

                MessageView.Content = box;
            }
            else if ( message.Type == WorkflowFormMessageType.Xaml )
            {
                try
                {
                    // The server content is wrapped in a ContentView root before loading. A parse
                    // failure is shown as an error notification instead of the message.
                    var innerXaml = message.Content.WrapOuterXamlContent( "ContentView" );
                    MessageView.LoadFromXaml( innerXaml );
                }
                catch ( Exception ex )
                {
                    MessageView.Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
                }
            }
            else if ( message.Type == WorkflowFormMessageType.Navigate )
            {
                // A Navigate message carries a page GUID in its content, and the user is taken to
                // that page in Show mode; the message area stays visible with no content.
                var workflowId = message.Content.AsGuid();
                await AppState.Current.NavigateToPage( this.GetXamPage(), workflowId, NavigateMode.Show );
            }
            else
            {
                // Any other message type hides the message area.
                MessageView.IsVisible = false;
            }
        }

        #region UI Events

        /// <summary>
        /// Handles the Clicked event of any Button objects found in the form.
        /// </summary>
        /// <param name="sender">The object requesting the event.</param>
        /// <param name="e">Event arguments describing the event.</param>
        private async void Button_Clicked( object sender, EventArgs e )
        {
            // This handler is async void and is awaited by nothing, so every failure must be
            // caught here and shown in the message area.
            try
            {
                // We are going to send the server a new message telling it the user
                // has just pressed a button on the form. So disable all the buttons.
                foreach ( View v in FormButtonsLayout.Children )
                {
                    // Disabling the buttons stops a second press from sending a duplicate request
                    // while this one is in flight.
                    v.IsEnabled = false;
                }

                // Gather up all the field values
                var fieldValues = new List<MobileField>();
                // The button text is both how the pressed button is found in CurrentForm and the
                // formAction sent to the server.
                var formAction = ( ( Button ) sender ).Text;

                // A Cancel button skips validation. Returning here still runs the finally block,
                // which enables the buttons again.
                if ( CurrentForm.Buttons.FirstOrDefault( b => b.Text == formAction ).Type != "Cancel" && !ValidationSummary.Validate().IsValid )
                {
                    // The validation will have displayed an error to the user explaining.
                    return;
                }

                // Reads the current value out of each recorded control, resolving the field type
                // by the same rule UpdateForm used to create it.
                foreach ( var kvp in MobileFieldViews )
                {
                    FieldType fieldType = null;

                    if ( kvp.Key.FieldTypeGuid.HasValue )
                    {
                        fieldType = FieldType.GetFieldType( kvp.Key.FieldTypeGuid.Value );
                    }
                    else
                    {
                        fieldType = FieldType.GetMobileFieldTypeForRockFieldType( kvp.Key.RockFieldType );
                    }

                    if ( fieldType != null )
                    {
                        fieldValues.Add( new MobileField
                        {
                            AttributeGuid = kvp.Key.AttributeGuid,
                            Key = kvp.Key.Key,
                            Value = fieldType.GetEditValue( kvp.Value, kvp.Key.ConfigurationValues )
                        } );
                    }
                }

                // Uses the workflow GUID from the form being answered rather than the query
                // string, so later forms continue the same workflow.
                var form = await ExecuteBlockActionAsync<WorkflowForm>( "GetNextForm", new Dictionary<string, object>
                {
                    ["workflowGuid"] = CurrentForm.WorkflowGuid,
                    ["formAction"] = formAction,
                    ["formFields"] = fieldValues,
                    ["personEntryValues"] = GetPersonEntryValues(),
                    ["supportedFeatures"] = new string[]
                    {
                        FeatureKey.ClientValues
                    }
                } );

                // UpdateForm replaces the buttons, so the finally block below enables the new
                // buttons rather than the ones that were pressed.
                await UpdateForm( form );
            }
            catch ( Exception ex )
            {
                // Errors from validation lookup, value collection or the server call are shown in
                // the message area, and the current form stays in place.
                MessageView.Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
                MessageView.IsVisible = true;
            }
            finally
            {
                foreach ( View v in FormButtonsLayout.Children )
                {
                    v.IsEnabled = true;
                }
            }
        }

        #endregion
    }
}
