/*
 * Shows an editable form for one group member and sends the user's changes back to the server.
 * When the server lists "ClientLogic" among its supported features, OnLoadAsync calls the
 * "GetMemberData" block action with the GroupMemberGuid page parameter and builds the form on the
 * UI thread. Otherwise the base content loading is used. Configuration flags decide whether each
 * standard field is an editable control or a read-only literal, and attribute fields get editors
 * from their mobile field type. The picker, editor and attribute-view fields set while building
 * are read again by SaveAsync, so the form must be built before any button command runs. Save and
 * Cancel then navigate away, while Delete/Archive confirms first and then runs the configured
 * navigation action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Blocks.Content;
using Rock.Common.Mobile.Blocks.Groups.GroupMemberEdit;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.FieldTypes;
using IxroVo.UI;
using IxroVo.Utilities;
using Picker = IxroVo.Cms.Picker;
using Configuration = Rock.Common.Mobile.Blocks.Groups.GroupMemberEdit.Configuration;

namespace IxroVo.Blocks.Groups
{
    /// <summary>
    /// Displays the group member details in a form that allows the user to make changes.
    /// </summary>
    [BlockTypeGuid( "514B533A-8970-4628-A4C8-35388CD869BC" )]
    public class GroupMemberEdit : ContentBase<Configuration, CallbackResponse>
    {
        /// <summary>
        /// The parameter keys used by this block.
        /// </summary>
        public static class PageParameterKeys
        {
            /// <summary>
            /// The key for the parameter that identifies the group member to edit.
            /// </summary>
            public const string GroupMemberGuid = "GroupMemberGuid";
        }

        /// <summary>
        /// Display name of the member, kept for the delete and archive confirmation prompts.
        /// </summary>
        private string _memberName;
        /// <summary>
        /// The editor fields stay null when the matching configuration flag turns editing off; the
        /// role picker also stays null when there is only one role.
        /// </summary>
        private Picker _roleView;
        private Picker _memberStatusView;
        private TextEditor _noteView;
        private Picker _preferenceView;
        private Validator _validator;
        private Dictionary<MobileField, IRockField> _mobileFieldViews;
        /// <summary>
        /// Communication preference as loaded, stored as an integer so the change-warning converter
        /// can compare the picker's selected value against it.
        /// </summary>
        private int _originalCommunicationPreference;

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // Without the "ClientLogic" feature this block falls back to the base content loading
            // and never builds the form below.
            if ( ViewModel.ConfigurationValues.SupportedFeatures == null || !ViewModel.ConfigurationValues.SupportedFeatures.Contains( "ClientLogic" ) )
            {
                await base.OnLoadAsync();
                return;
            }

            // The value is read with the indexer before the try block, so a failure to read it is
            // not turned into the notification box below.
            var parameters = new Dictionary<string, object> {
                { "groupMemberGuid", RockPageView.QueryStringParams["GroupMemberGuid"] }
            };

            try
            {
                var result = await this.ExecuteBlockActionAsync<GetMemberDataResult>( "GetMemberData", parameters );

                _memberName = result.Name;
                // Must be set before BuildContent runs, because the warning converter captures
                // this field when it evaluates.
                _originalCommunicationPreference = result.CommunicationPreference.ConvertToInt();

                // The await may resume off the UI thread, so view construction is dispatched back
                // to it.
                await Dispatcher.DispatchAsync( () => BuildContent( result ) );
            }
            catch ( Exception ex )
            {
                // Any failure in the action call or while building replaces the whole block with
                // an error box instead of a half-built form.
                await Dispatcher.DispatchAsync( () => Content = ex.GetNotificationBox( "An error occurred trying to display this content." ) );
            }
        }

        /// <summary>
        /// Builds the content that will be displayed in this block based on the
        /// data returned by the block action.
        /// </summary>
        /// <param name="result">The block action result.</param>
        private void BuildContent( GetMemberDataResult result )
        {
            var mainStack = new StackLayout()
                .AddCssClass( "group-member-edit-layout spacing-24" );

            // A new validator is created for each build; SaveAsync validates only the controls
            // registered with this instance.
            _validator = new Validator();

            if ( result.HeaderContent.IsNotNullOrWhiteSpace() )
            {
                try
                {
                    // The header XAML is wrapped in a ContentView element so LoadFromXaml gets a
                    // single root. A parse error only replaces the header with an error box and
                    // the rest of the form still builds.
                    var xaml = result.HeaderContent.WrapOuterXamlContent( "ContentView" );
                    mainStack.Add( new ContentView().LoadFromXaml( xaml ) );
                }
                catch ( Exception ex )
                {
                    mainStack.Add( ex.GetNotificationBox( "An error occurred trying to display this content." ) );
                }
            }

            var fieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            };

            mainStack.Add( fieldContainer );

            fieldContainer.Fields.Add( new Literal
            {
                Label = "Name",
                Text = result.Name
            } );

            // Must run before the warning check below, because this call is what sets
            // _preferenceView when preference editing is allowed.
            AddMemberFieldsToContainer( result, fieldContainer, _validator );

            // Only show the preference change warning if the member has
            // multiple roles and the preference can be changed.
            if ( _preferenceView != null && result.HasMultipleRoles )
            {
                var changeWarning = new NotificationBox
                {
                    Text = "Modifying the communication preference will update the value for all of this member's roles.",
                    AutoHide = false
                };

                // The warning is visible only while the selected value parses to an integer that
                // differs from the original. For example, if the loaded preference was Email and
                // the user picks SMS it appears, and picking Email again hides it. An unparseable
                // or empty selection yields null, which also differs and shows the warning.
                changeWarning.SetBinding( IsVisibleProperty, new Binding( nameof( _preferenceView.SelectedValue ), mode: BindingMode.OneWay, source: _preferenceView, converter: new Utilities.CustomValueConverter<string, bool>( s => s.AsIntegerOrNull() != _originalCommunicationPreference ) ) );

                mainStack.Add( changeWarning );
            }

            // Attributes go after the standard fields and the warning, but before the validator
            // output and buttons.
            AddMemberAttributesToLayout( result.Fields, mainStack, _validator );

            mainStack.Add( _validator );
            mainStack.Add( GetButtonsView( result ) );

            Content = mainStack;
        }

        /// <summary>
        /// Adds the member fields appropriate for the current roles of this group.
        /// These are static fields that do not get added to the _mobileFieldViews
        /// collection.
        /// </summary>
        /// <param name="result">The result of the block action.</param>
        /// <param name="fieldContainer">The container to add the fields to.</param>
        /// <param name="validator">The validator to use.</param>
        private void AddMemberFieldsToContainer( GetMemberDataResult result, FieldContainer fieldContainer, Validator validator )
        {
            // Role Picker
            if ( ViewModel.ConfigurationValues.AllowRoleChange && result.Roles.Count > 1 )
            {
                _roleView = new Picker
                {
                    Label = "Role",
                    IsRequired = true
                };

                foreach ( var r in result.Roles )
                {
                    _roleView.Items.Add( new PickerItem( r.Text, r.Value ) );
                }

                // The picker's values are the role Values, so the current role is selected by its
                // GUID.
                _roleView.SetSelection( result.RoleGuid );
                fieldContainer.Fields.Add( _roleView );
                validator.ControlsToValidate.Add( _roleView );
            }
            else
            {
                fieldContainer.Fields.Add( new Literal
                {
                    Label = "Role",
                    Text = result.Roles.FirstOrDefault( r => r.Value == result.RoleGuid.ToString() )?.Text
                } );
            }

            // Member Status Picker.
            if ( ViewModel.ConfigurationValues.AllowMemberStatusChange )
            {
                // Item values are the enum's integer forms as strings, which is what SaveAsync
                // casts back through SelectedValueAsInt.
                _memberStatusView = new Picker
                {
                    Label = "Member Status",
                    IsRequired = true,
                    Items = {
                        new PickerItem( GroupMemberStatus.Inactive.ConvertToString(), GroupMemberStatus.Inactive.ConvertToInt().ToString() ),
                        new PickerItem( GroupMemberStatus.Active.ConvertToString(), GroupMemberStatus.Active.ConvertToInt().ToString() ),
                        new PickerItem( GroupMemberStatus.Pending.ConvertToString(), GroupMemberStatus.Pending.ConvertToInt().ToString() )
                    }
                };

                _memberStatusView.SetSelection( result.MemberStatus.ConvertToInt().ToString() );

                fieldContainer.Fields.Add( _memberStatusView );
                validator.ControlsToValidate.Add( _memberStatusView );
            }
            else
            {
                fieldContainer.Fields.Add( new Literal
                {
                    Label = "Member Status",
                    Text = result.MemberStatus.ConvertToString()
                } );
            }

            // Note View.
            if ( ViewModel.ConfigurationValues.AllowNoteEdit )
            {
                _noteView = new TextEditor
                {
                    Label = "Note",
                    Text = result.Note,
                    MinimumHeightRequest = 80,
                    AutoSize = EditorAutoSizeOption.TextChanges
                };

                fieldContainer.Fields.Add( _noteView );
                validator.ControlsToValidate.Add( _noteView );
            }
            else if ( result.Note.IsNotNullOrWhiteSpace() )
            {
                fieldContainer.Fields.Add( new Literal
                {
                    Label = "Note",
                    Text = result.Note
                } );
            }

            // Communication Preference.
            if ( ViewModel.ConfigurationValues.AllowCommunicationPreferenceChange )
            {
                // Not required, so clearing the selection passes validation. The "No Preference"
                // item maps to CommunicationType.RecipientPreference.
                _preferenceView = new Picker
                {
                    Label = "Communication Preference",
                    IsRequired = false,
                    Items = {
                        new PickerItem( "No Preference", CommunicationType.RecipientPreference.ConvertToInt().ToString() ),
                        new PickerItem( CommunicationType.Email.ConvertToString(), CommunicationType.Email.ConvertToInt().ToString() ),
                        new PickerItem( CommunicationType.SMS.ConvertToString(), CommunicationType.SMS.ConvertToInt().ToString() )
                    }
                }
                .AddCssClass( "communication-preference-picker" );

                _preferenceView.SetSelection( result.CommunicationPreference.ConvertToInt().ToString() );

                fieldContainer.Fields.Add( _preferenceView );
                validator.ControlsToValidate.Add( _preferenceView );
            }
            else
            {
                fieldContainer.Fields.Add( new Literal
                {
                    Label = "Communication Preference",
                    Text = result.CommunicationPreference.ConvertToString()
                } );
            }
        }

        /// <summary>
        /// Adds the member attribute fields to the layout.
        /// </summary>
        /// <param name="attributeFields">The attribute fields to render.</param>
        /// <param name="layout">The layout to add the elements to.</param>
        /// <param name="validator">The validator to use.</param>
        private void AddMemberAttributesToLayout( List<MobileField> attributeFields, Layout layout, Validator validator )
        {
            // Reset before the empty check so SaveAsync always has a dictionary to iterate, even
            // when no attributes exist.
            _mobileFieldViews = new Dictionary<MobileField, IRockField>();

            if ( attributeFields == null || !attributeFields.Any() )
            {
                return;
            }

            // The heading and divider are only added when at least one attribute field was sent.
            layout.Children.Add( new Microsoft.Maui.Controls.Label
            {
                Text = "Attributes"
            }.AddCssClass( "h1 attributes" ) );

            layout.Children.Add( new Microsoft.Maui.Controls.BoxView
            {
                Color = Microsoft.Maui.Graphics.Color.FromArgb( "#888" ),
                HeightRequest = 1,
                Margin = new Microsoft.Maui.Thickness( 0, 0, 0, 12 )
            } );

            var fieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            };

            layout.Children.Add( fieldContainer );

            foreach ( var f in attributeFields )
            {
                // Attributes whose field type has no mobile editor are skipped, so they are
                // neither displayed nor sent back on save.
                var fieldType = FieldType.GetMobileFieldTypeForRockFieldType( f.RockFieldType );
                if ( fieldType == null )
                {
                    continue;
                }

                var fieldView = fieldType.GetEditView( f.ConfigurationValues );
                fieldView.Label = f.Title;
                fieldView.IsRequired = f.IsRequired;

                // The edit value is set after the view is created because SetEditValue needs both
                // the view and the field's configuration.
                fieldType.SetEditValue( fieldView, f.ConfigurationValues, f.Value );

                fieldContainer.Fields.Add( fieldView );
                // Keyed by the MobileField itself so SaveAsync can reach its Key, RockFieldType
                // and configuration again when reading the edited value back.
                _mobileFieldViews.Add( f, fieldView );
                validator.ControlsToValidate.Add( fieldView );
            }
        }

        /// <summary>
        /// Gets the action buttons view that will be displayed below the member group edit.
        /// </summary>
        /// <param name="result">The result of the block action.</param>
        private View GetButtonsView( GetMemberDataResult result )
        {
            var stackLayout = new VerticalStackLayout();

            var saveButton = new Button
            {
                Text = "Save",
                Command = new AsyncCommand( SaveAsync )
            }
                .AddCssClass( "btn btn-primary save-button" );

            stackLayout.Add( saveButton );

            // One button covers both removal modes. If CanDelete is true the label is "Delete" and
            // the parameter is false. If only CanArchive is true the label is "Archive" and the
            // parameter is true, which DeleteAsync uses to pick the archive wording.
            if ( result.CanDelete || result.CanArchive )
            {
                var deleteButton = new Button
                {
                    Text = result.CanDelete ? "Delete" : "Archive",
                    Command = new AsyncCommand( DeleteAsync ),
                    CommandParameter = !result.CanDelete
                }
                    .AddCssClass( "btn btn-link-danger delete-button" );

                stackLayout.Add( deleteButton );
            }

            var cancelButton = new Button
            {
                Text = "Cancel",
                Command = new AsyncCommand( CancelAsync )
            }
                .AddCssClass( "btn btn-link cancel-button" );

            stackLayout.Add( cancelButton );

            return stackLayout;
        }

        /// <summary>
        /// Executes the navigation action by performing the required action and/or
        /// displaying the required data.
        /// </summary>
        /// <param name="navigationAction">The navigation action.</param>
        private async Task ExecuteNavigationAction( MobileNavigationActionViewModel navigationAction )
        {
            // Hands the server-configured action to the app's navigation handling, using the page
            // that hosts this block.
            await AppState.Current.PerformNavigationAction( this.GetXamPage(), navigationAction );
        }

        /// <summary>
        /// Saves the member value changes.
        /// </summary>
        private async Task SaveAsync()
        {
            // Validation failures stop the save; the validator view added to the layout is what
            // shows the messages.
            if ( !_validator.Validate().IsValid )
            {
                return;
            }

            var memberData = new MemberDataViewModel
            {
                FieldValues = new Dictionary<string, string>()
            };

            // The null check matters because the role picker is not built when only one role
            // exists, even if role changes are allowed.
            if ( ViewModel.ConfigurationValues.AllowRoleChange && _roleView != null )
            {
                memberData.RoleGuid = _roleView.SelectedValueAsGuid;
            }

            if ( ViewModel.ConfigurationValues.AllowMemberStatusChange )
            {
                // A picker with no valid integer selection sends a null status rather than a
                // default value.
                memberData.MemberStatus = _memberStatusView.SelectedValueAsInt.HasValue
                    ? ( GroupMemberStatus ) _memberStatusView.SelectedValueAsInt.Value
                    : ( GroupMemberStatus? ) null;
            }

            if ( ViewModel.ConfigurationValues.AllowNoteEdit )
            {
                // A null editor text is sent as an empty string.
                memberData.Note = _noteView.Text ?? string.Empty;
            }

            if ( ViewModel.ConfigurationValues.AllowCommunicationPreferenceChange )
            {
                memberData.CommunicationPreference = _preferenceView.SelectedValue.ConvertToEnum<CommunicationType>();
            }

            // Each edited attribute value is read back through the same field type that built its
            // view and is stored under the attribute's Key.
            foreach ( var field in _mobileFieldViews )
            {
                var fieldType = FieldType.GetMobileFieldTypeForRockFieldType( field.Key.RockFieldType );
                memberData.FieldValues.Add( field.Key.Key, fieldType.GetEditValue( field.Value, field.Key.ConfigurationValues ) );
            }

            var parameters = new Dictionary<string, object>
            {
                { "groupMemberGuid", RockPageView.QueryStringParams["GroupMemberGuid"] },
                { "groupMemberData", memberData }
            };

            try
            {
                var result = await this.InvokeBlockActionAsync( "SaveMember", parameters );

                // A failed save keeps the user on the form and shows the server's message when it
                // has one, or a generic message otherwise.
                if ( !result.IsSuccess )
                {
                    if ( result.ErrorMessage.IsNotNullOrWhiteSpace() )
                    {
                        await ToastHelper.ShowToastAsync( result.ErrorMessage );
                    }
                    else
                    {
                        await ToastHelper.ShowToastAsync( "Failed to save group member changes." );
                    }

                    return;
                }

                // After a successful save, the same navigation as Cancel leaves the form.
                await CancelAsync();
            }
            catch
            {
                // Exceptions from the action call end in an alert rather than a toast, unlike the
                // failed-result path above.
                await this.GetXamPage().DisplayAlert( "Error", "Failed to save group member changes.", "OK" );
            }
        }

        /// <summary>
        /// Cancel and go back.
        /// </summary>
        private async Task CancelAsync()
        {
            // With a member detail page configured, it is opened in Replace mode and given the
            // same GroupMemberGuid, or an empty string if the parameter is missing; otherwise the
            // current page is popped.
            if ( ViewModel.ConfigurationValues.MemberDetailPage.HasValue )
            {
                await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.MemberDetailPage.Value, IxroVo.Enums.NavigateMode.Replace, new Dictionary<string, string>
                {
                    ["GroupMemberGuid"] = RockPageView.QueryStringParams.GetValueOrDefault( "GroupMemberGuid", string.Empty )
                } );
            }
            else
            {
                await AppState.Current.PopPageAsync( this.GetXamPage() );
            }
        }

        /// <summary>
        /// Deletes this member.
        /// </summary>
        /// <param name="parameter">A 'bool' value indicating if this is an archive or a permanent delete.</param>
        private async Task DeleteAsync( object parameter )
        {
            // Only a boxed true selects the archive prompt. False, null or any non-bool parameter
            // gets the remove prompt.
            var isConfirmed = ( parameter as bool? ) == true
                ? await this.GetXamPage().DisplayAlert( "Archive Member", $"Are you sure you want to archive {_memberName}?", "Yes", "No" )
                : await this.GetXamPage().DisplayAlert( "Remove Member", $"Are you sure you want to remove {_memberName} from the group?", "Yes", "No" );

            if ( !isConfirmed )
            {
                return;
            }

            // The request carries only the member GUID; archive and delete differ here only in the
            // confirmation text.
            var parameters = new Dictionary<string, object>
            {
                { "groupMemberGuid", RockPageView.QueryStringParams["GroupMemberGuid"] }
            };

            try
            {
                var result = await this.ExecuteBlockActionAsync( "RemoveMember", parameters );

                if ( !result.IsSuccessful )
                {
                    await this.GetXamPage().DisplayAlert( "Error", "Failed to remove group member.", "OK" );
                    return;
                }

                // On success, navigation follows the configured delete action rather than
                // CancelAsync, so it can go somewhere other than the member detail page.
                await ExecuteNavigationAction( ViewModel.ConfigurationValues.DeleteNavigationAction );
            }
            catch
            {
                await this.GetXamPage().DisplayAlert( "Error", "Failed to remove group member.", "OK" );
            }
        }
    }
}
