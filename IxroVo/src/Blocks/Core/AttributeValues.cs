/*
 * Fetches attribute values from the server, shows them grouped into one panel per category, and
 * lets the user edit a value in a cover sheet. OnLoadAsync loads the list into the view model and
 * then builds the panels. Tapping an item opens ShowEditAsync, which builds the edit control and
 * stores the attribute, field type and control in _currentAttribute. The Save button runs
 * UpdateAttributeAsync, which reads that stored control, sends the value, closes the modal and
 * rebuilds the view. Because _currentAttribute is shared between the edit view and the save
 * command, the edit view must be built before Save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Core.AttributeValues;
using IxroVo;
using IxroVo.Blocks;
using IxroVo.Blocks.Core;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.FieldTypes;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Blocks.Core
{
    [BlockTypeGuid( "DF110543-C295-4DD9-B06E-82640AC63610" )]
    public class AttributeValues : BlockBase<Rock.Common.Mobile.Blocks.Core.AttributeValues.Configuration, ViewModels.Core.AttributeValuesViewModel>
    {
        /// <summary>
        /// Keyed by category name; Dictionary.Add throws on a duplicate key, so ReloadView clears
        /// it before ConfigureContent adds the panels again.
        /// </summary>
        private Dictionary<string, Panel> _panels = new Dictionary<string, Panel>();

        /// <summary>
        /// Set by GetEditView and read by UpdateAttributeAsync; null when no edit is open or the
        /// field type is unsupported, which makes Save do nothing.
        /// </summary>
        private CurrentAttributeBag _currentAttribute { get; set; }

        protected override async Task OnLoadAsync()
        {
            await GetAttributeDataAsync();

            ConfigureContent();
        }

        private async Task GetAttributeDataAsync()
        {
            var parameters = new Dictionary<string, object>();

            var result = await InvokeBlockActionAsync<List<Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField>>( "GetAttributeValueData", parameters );

            // On failure or null data the view model keeps its previous Attributes, so a failed
            // reload redraws the old values.
            if ( !result.IsSuccess || result.Data == null )
            {
                return;
            }

            ViewModel.Attributes = result.Data;
        }

        private void ConfigureContent()
        {
            // With no current person the existing Content is left as it is.
            if ( AppState.Current.CurrentPerson == null )
            {
                return;
            }

            var stackLayout = new StackLayout()
                .AddCssClass( "attribute-values-layout spacing-24" );

            // Flattens each attribute into one pair per category and groups by category name, so
            // an attribute in two categories appears in both panels. For example, A in "Personal"
            // and "Contact" plus B in "Contact" gives Personal [A] and Contact [A, B], in order of
            // first appearance. An attribute with no categories appears in no panel.
            foreach ( var attribute in ViewModel.Attributes.SelectMany( x => x.AttributeCategories.Select( category => ( category, attribute: x ) ) ).GroupBy( x => x.category.Name, x => x.attribute ) )
            {
                var panel = GetAttributeCategoryPanel( attribute.Key, attribute.ToList() );

                _panels.Add( attribute.Key, panel );
                stackLayout.Add( panel );
            }

            this.Content = stackLayout;
        }

        private Panel GetAttributeCategoryPanel( string categoryName, List<Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField> attributes )
        {
            var panel = new Panel
            {
                Title = categoryName
            };

            var panelItems = new List<PanelItem>();

            foreach ( var attributeField in attributes )
            {
                // Empty or whitespace formatted values are shown as "None".
                var value = attributeField.FormattedValue.IsNotNullOrWhiteSpace() ? attributeField.FormattedValue : "None";

                // Each item carries its own AttributeField as the command parameter, and its Key
                // is what UpdateAttributeAsync matches to find the items to refresh.
                panelItems.Add( new PanelItem
                {
                    Name = attributeField.Title,
                    Value = value,
                    CanEdit = attributeField.CanEdit,
                    ItemSelectedCommand = new AsyncCommand<Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField>( ShowEditAsync ),
                    ItemSelectedCommandParameter = attributeField,
                    Key = attributeField.Key
                } );
            }

            panel.Items = panelItems;

            return panel;
        }

        private async Task ReloadView()
        {
            _panels.Clear();
            await GetAttributeDataAsync();
            ConfigureContent();
        }

        private async Task ShowEditAsync( Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField attributeField )
        {
            // The edit view is built before the sheet opens, so _currentAttribute is already set
            // when Save can be tapped; the Save command receives the same attributeField.
            await CoverSheetHelper.ShowCoverSheetAsync(
                this.GetXamPage(),
                GetEditView( attributeField ),
                new ShowCoverSheetParameters
                {
                    PrimaryActionButton = new Button
                    {
                        Command = new AsyncCommand<Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField>( UpdateAttributeAsync ),
                        CommandParameter = attributeField,
                        Text = "Save"
                    }
                } );
        }

        private View GetEditView( Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField attributeField )
        {
            var fieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            }.AddCssClass( "attribute-values-field-container" );

            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                fieldContainer.AddCssClass( "m-16" );
            }

            var fieldType = FieldType.GetFieldType( attributeField.FieldTypeGuid.Value );

            // For an unsupported type only a warning is shown, and clearing _currentAttribute
            // turns Save into a no-op.
            if ( fieldType == null )
            {
                _currentAttribute = null;

                var notificationStackLayout = new StackLayout();

                notificationStackLayout.Add( new NotificationBox()
                {
                    Text = "This is an unsupported field type.",
                    NotificationType = NotificationType.Warning
                } );

                return notificationStackLayout;
            }

            var rockField = fieldType.GetEditView( attributeField.ConfigurationValues );
            rockField.Label = attributeField.Title;
            rockField.IsRequired = attributeField.IsRequired;

            // Loads the raw Value, not the formatted one, into the control.
            fieldType.SetEditValue( rockField, attributeField.ConfigurationValues, attributeField.Value );

            fieldContainer.Fields.Add( rockField );

            _currentAttribute = new CurrentAttributeBag
            {
                Attribute = attributeField,
                FieldType = fieldType,
                RockField = rockField
            };

            return fieldContainer;
        }

        private async Task UpdateAttributeAsync( Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField attributeField )
        {
            if ( _currentAttribute == null )
            {
                return;
            }

            // The value comes from the control stored by GetEditView, not from the attributeField
            // parameter.
            var value = _currentAttribute.FieldType.GetEditValue( _currentAttribute.RockField, _currentAttribute.Attribute.ConfigurationValues );

            var parameters = new Dictionary<string, object>
            {
                ["attributeGuid"] = attributeField.AttributeGuid,
                ["key"] = attributeField.Key,
                ["value"] = value
            };

            var result = await InvokeBlockActionAsync<UpdateAttributeResponseBag>( "UpdateAttributeValue", parameters );

            // On failure the sheet stays open and _currentAttribute is kept, so Save can be tapped
            // again.
            if ( !result.IsSuccess )
            {
                return;
            }

            // Collects the items with a matching Key from every panel whose category name is one
            // of the attribute's categories.
            var panelItems = _panels.Where( x => attributeField.AttributeCategories.Any( c => c.Name == x.Key ) )
                .SelectMany( x => x.Value.Items.Where( i => i.Key == attributeField.Key ) )
                .ToList();

            // Update the view items with the updated values
            foreach ( var panelItem in panelItems )
            {
                panelItem.Value = result.Data.FormattedValue;
            }

            // Closes the cover sheet before the reload replaces the whole content with newly built
            // panels.
            await Navigation.PopModalAsync();

            await ReloadView();

            // Cleared last, so a later Save without a new edit view does nothing.
            _currentAttribute = null;
        }

        /// <summary>
        /// Holds the field type together with its control so the edited value can be read back on
        /// save.
        /// </summary>
        private class CurrentAttributeBag
        {
            public FieldType FieldType { get; set; }

            public IRockField RockField { get; set; }

            public Rock.Common.Mobile.Blocks.Core.AttributeValues.AttributeField Attribute { get; set; }
        }
    }
}
