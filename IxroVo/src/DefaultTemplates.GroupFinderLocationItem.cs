/*
 * Builds in code the view for one selectable row of a location list: a vertical stack holding a
 * three-column grid and a divider beneath it. The grid holds a bound type icon, a title and text
 * column, and a check icon. Every binding is created without a source, so all values and the tap
 * command come from the row's binding context.
 */
using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using IxroVo.Cms;

namespace IxroVo {
    public partial class DefaultTemplates : ResourceDictionary {
        /// <summary>
        /// Builds a single selectable row of the location list.
        /// </summary>
        private sealed class LocationItemTemplate {
            /// <summary>
            /// Each call builds a fresh set of controls, so every row gets its own tree rather than
            /// sharing one.
            /// </summary>
            internal object LoadDataTemplate() {
                var tapGestureRecognizer = new TapGestureRecognizer();
                var typeIcon = new IxroVo.Cms.Icon();
                var titleLabel = new Label();
                var textLabel = new Label();
                var textStack = new StackLayout();
                var selectedIcon = new IxroVo.Cms.Icon();
                var grid = new Grid();
                var divider = new Divider();
                var stackLayout = new StackLayout();

                // Zero spacing keeps the divider flush against the bottom of the grid.
                stackLayout.SetValue( StackBase.SpacingProperty, 0D );

                // The two outer columns are fixed at 35 and the middle one takes the rest. For
                // example, a 300-wide row gives the text column 230.
                grid.SetValue( Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection( new[] {
                    new ColumnDefinition( new GridLength( 35D ) ),
                    new ColumnDefinition( new GridLength( 1.0D, GridUnitType.Star ) ),
                    new ColumnDefinition( new GridLength( 35D ) )
                } ) );
                grid.SetValue( View.MarginProperty, new Thickness( 0D, 5D ) );
                grid.StyleClass = new List<string>( 1 ) { "location-row" };
                // A tap runs the bound SelectLocation command and passes the row's Guid value as
                // its parameter.
                tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( "SelectLocation" ) );
                tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( "Guid" ) );
                grid.GestureRecognizers.Add( tapGestureRecognizer );

                typeIcon.SetBinding( IxroVo.Cms.Icon.IconClassProperty, new Binding( "IconClass" ) );
                typeIcon.StyleClass = new List<string>( 1 ) { "location-icon-type" };
                typeIcon.SetValue( View.MarginProperty, new Thickness( 0D, 6D ) );
                typeIcon.SetValue( Label.TextColorProperty, new Color( 0.4627451f, 0.4627451f, 0.4627451f, 1f ) );
                typeIcon.SetValue( View.VerticalOptionsProperty, LayoutOptions.Center );
                // No Grid.Column is set on the type icon, so it falls into column 0 by default.
                grid.Children.Add( typeIcon );

                textStack.SetValue( StackBase.SpacingProperty, 0D );
                textStack.SetValue( Grid.ColumnProperty, 1 );
                textStack.SetValue( View.VerticalOptionsProperty, LayoutOptions.Center );

                titleLabel.SetBinding( Label.TextProperty, new Binding( "Title" ) );
                titleLabel.StyleClass = new List<string>( 1 ) { "location-title" };
                titleLabel.SetValue( Label.FontAttributesProperty, FontAttributes.Bold );
                titleLabel.SetValue( Label.TextColorProperty, new Color( 0.28235295f, 0.28235295f, 0.28235295f, 1f ) );
                textStack.Children.Add( titleLabel );

                textLabel.SetBinding( Label.TextProperty, new Binding( "Text" ) );
                textLabel.StyleClass = new List<string>( 1 ) { "location-text" };
                textLabel.SetValue( Label.TextColorProperty, new Color( 0.4627451f, 0.4627451f, 0.4627451f, 1f ) );
                // ProvideValue is called directly with a null service provider to get the
                // converter instance that the visibility binding below uses.
                var valueConverter = ( ( IMarkupExtension<IValueConverter> ) new Conversion.StringIsNotNullOrWhiteSpaceConverterExtension() ).ProvideValue( null );
                // The label's visibility follows the same Text value, passed through that
                // converter.
                textLabel.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Text", converter: valueConverter ) );
                textStack.Children.Add( textLabel );
                grid.Children.Add( textStack );

                selectedIcon.SetValue( Grid.ColumnProperty, 2 );
                // The check glyph is fixed. Only its visibility changes, through the IsSelected
                // binding below.
                selectedIcon.SetValue( IxroVo.Cms.Icon.IconClassProperty, "check" );
                selectedIcon.StyleClass = new List<string>( 1 ) { "location-icon-selected" };
                selectedIcon.SetValue( Label.TextColorProperty, new Color( 0f, 0.6117647f, 0.8901961f, 1f ) );
                selectedIcon.SetValue( View.VerticalOptionsProperty, LayoutOptions.Center );
                selectedIcon.SetBinding( VisualElement.IsVisibleProperty, new Binding( "IsSelected" ) );
                grid.Children.Add( selectedIcon );

                // Adding the grid before the divider places the divider below the row content.
                stackLayout.Children.Add( grid );
                stackLayout.Children.Add( divider );
                return stackLayout;
            }
        }
    }
}
