/*
 * Builds the row templates for a list whose items show a bold one-line title above a smaller
 * one-line detail, each text bound by name to a property of the item. The constructor registers
 * two lazy factories that both call BuildTemplate, and they differ only in whether a divider row
 * is added. The base selector holds these factories as ItemTemplate and LastItemTemplate. The
 * factories run only when rows are created, so ItemCommand and the two property names are read at
 * that time and must be set before the list renders its items.
 */
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Markup;

using IxroVo.Utilities;
using IxroVo.Commands;

namespace IxroVo.UI.DataTemplates
{
    internal class TitleDetailTemplate : IndexTemplateSelector
    {
        /// <summary>
        /// The command that should be executed when the item is selected.
        /// </summary>
        public ICommand ItemCommand { get; set; }

        /// <summary>
        /// The view model property to use for the Title of the item.
        /// </summary>
        public string TitlePropertyName = "Title";

        /// <summary>
        /// The view model property to use for the Detail of the item.
        /// </summary>
        public string DetailPropertyName = "Detail";

        public TitleDetailTemplate()
        {
            ItemTemplate = new DataTemplate( () =>
            {
                return BuildTemplate( false );
            } );

            LastItemTemplate = new DataTemplate( () =>
            {
                return BuildTemplate( true );
            } );
        }

        /// <summary>
        /// With isLast false, the grid gets a third row 13 units tall holding a divider pinned to
        /// its bottom. With top padding of 12 and zero bottom padding, that row supplies the gap
        /// between items, and the last item ends flush after its detail line.
        /// </summary>
        private View BuildTemplate( bool isLast )
        {
            var layout = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness( 12, 12, 12, 0 )
            };

            layout.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            layout.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            layout.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Star } );

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            titleLabel.Bind( Label.TextProperty, TitlePropertyName );

            layout.Add( titleLabel, 0, 0 );

            var detailLabel = new Label
            {
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            detailLabel.Bind( Label.TextProperty, DetailPropertyName );

            layout.Add( detailLabel, 0, 1 );

            if ( !isLast )
            {
                layout.RowDefinitions.Add( new RowDefinition { Height = 13 } );

                var divider = new BoxView
                {
                    VerticalOptions = LayoutOptions.End
                }.AddCssClass( "divider" );

                layout.Add( divider, 0, 2 );
            }

            if ( ItemCommand != null )
            {
                var tapGestureRecognizer = new TapGestureRecognizer()
                {
                    Command = ItemCommand
                };

                // The "." path binds the parameter to the row's whole binding context, so
                // ItemCommand receives the item itself rather than one of its properties.
                tapGestureRecognizer.Bind( TapGestureRecognizer.CommandParameterProperty, "." );
                layout.GestureRecognizers.Add( tapGestureRecognizer );
            }

            return layout;
        }
    }
}
