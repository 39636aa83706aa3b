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
