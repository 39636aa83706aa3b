using System.Collections.Generic;

using Microsoft.Maui.Controls.Shapes;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Cms;
using IxroVo.UI.Behaviors;

namespace IxroVo
{
    public partial class SearchTemplates : ResourceDictionary
    {
        /// <summary>
        /// Creates the icon shown for a search result. The icon takes the
        /// item's highlight color when the item asks to be highlighted.
        /// </summary>
        private Cms.Icon CreateHighlightIcon()
        {
            var icon = new Cms.Icon();

            icon.SetBinding( Cms.Icon.IconClassProperty, new Binding( "IconCssClass" ) );
            icon.StyleClass = new List<string> { "text-interface-strong" };
            icon.SetValue( Label.VerticalTextAlignmentProperty, TextAlignment.Center );

            // The trigger compares against the string "True", so it relies on the binding
            // converting the bound HighlightIcon value to that text; any other value leaves the
            // default text color.
            var highlightTrigger = new DataTrigger( typeof( Cms.Icon ) )
            {
                Binding = new Binding( "HighlightIcon" ),
                Value = "True"
            };

            // The setter's value is itself a binding, so the highlight color follows each item's
            // HighlightColor rather than being fixed when the style is built.
            highlightTrigger.Setters.Add( new Setter
            {
                Property = Label.TextColorProperty,
                Value = new Binding( "HighlightColor" )
            } );

            // The trigger is attached through a style because icon.Style replaces any earlier
            // style on the icon.
            var style = new Style( typeof( Cms.Icon ) );
            style.Triggers.Add( highlightTrigger );

            icon.Style = style;

            return icon;
        }

        /// <summary>
        /// Creates the cell that displays a single group search result.
        /// </summary>
        private Cms.ViewCell CreateGroupSearchResultCell()
        {
            // Indexing the dictionary throws if GroupSearchResultItemTemplate is not defined, so
            // this must run after InitializeComponent has loaded the XAML resources.
            var content = new ContentView
            {
                ControlTemplate = ( ControlTemplate ) this["GroupSearchResultItemTemplate"]
            };

            var grid = new Grid();
            grid.RowDefinitions.Add( new RowDefinition( GridLength.Star ) );
            grid.Children.Add( content );

            return new Cms.ViewCell
            {
                View = grid
            };
        }
    }
}
