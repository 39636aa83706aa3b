/*
 * Builds, in code, the view tree for one person's search result card: a bordered grid with an
 * avatar, a name and email stack, a stretching spacer and a chevron. Every binding resolves
 * against the binding context of the item the card shows, so the method itself holds no data.
 * Tapping anywhere on the border runs the item's PushPage command, passing a query-style string
 * built from three item values.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using IxroVo.Cms;

namespace IxroVo
{
    public partial class SearchTemplates : ResourceDictionary
    {
        /// <summary>
        /// Builds the search result card for a single person.
        /// </summary>
        private static object LoadPersonResultTemplate()
        {
            var border = new Border
            {
                StyleClass = new List<string> { "p-8" }
            };

            var tapGesture = new TapGestureRecognizer();
            // The command comes from the item's binding context, so each result can supply its own
            // navigation behaviour.
            tapGesture.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( "PushPage" ) );

            // For example, DetailPage "PersonDetail", DetailKey "id" and Guid "a1b2" format to
            // "PersonDetail?id=a1b2".
            var detailParameter = new MultiBinding
            {
                StringFormat = "{0}?{1}={2}"
            };
            detailParameter.Bindings.Add( new Binding( "DetailPage" ) );
            detailParameter.Bindings.Add( new Binding( "DetailKey" ) );
            detailParameter.Bindings.Add( new Binding( "Guid" ) );
            tapGesture.SetBinding( TapGestureRecognizer.CommandParameterProperty, detailParameter );
            border.GestureRecognizers.Add( tapGesture );

            // The four columns hold the avatar, the text stack, a star-sized spacer and the
            // chevron; the star column takes all leftover width, which pushes the chevron to the
            // right edge.
            var layoutGrid = new Grid
            {
                StyleClass = new List<string> { "gap-column-8" },
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto ) ),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition( GridLength.Auto ),
                    new ColumnDefinition( GridLength.Auto ),
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto ) )
            };

            var avatar = new Avatar();
            Grid.SetColumn( avatar, 0 );
            // The avatar reads the same Guid that goes into the tap parameter.
            avatar.SetBinding( Avatar.PersonGuidProperty, new Binding( "Guid" ) );
            layoutGrid.Children.Add( avatar );

            var textGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto ) )
            };
            Grid.SetColumn( textGrid, 1 );
            textGrid.SetValue( ExpanderViewCell.UpdateExpandedOnTappedProperty, true );

            var nameLabel = new Label
            {
                StyleClass = new List<string> { "body", "bold", "text-interface-stronger" },
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow( nameLabel, 0 );

            // For example, NickName "Sam" and LastName "Lee" show as "Sam Lee".
            var nameBinding = new MultiBinding
            {
                StringFormat = "{0} {1}"
            };
            nameBinding.Bindings.Add( new Binding( "NickName" ) );
            nameBinding.Bindings.Add( new Binding( "LastName" ) );
            nameLabel.SetBinding( Label.TextProperty, nameBinding );
            textGrid.Children.Add( nameLabel );

            var emailLabel = new Label();
            emailLabel.SetBinding( Label.TextProperty, new Binding( "Email" ) );
            emailLabel.StyleClass = new List<string> { "footnote", "text-interface-medium" };
            Grid.SetRow( emailLabel, 1 );

            // ProvideValue is called directly with no service provider to get the converter object
            // outside XAML.
            var emailVisibleConverter = new Conversion.StringIsNotNullOrWhiteSpaceConverterExtension().ProvideValue( null );
            // The email row is hidden when Email is null, empty or whitespace, so the card shrinks
            // to the name alone.
            emailLabel.SetBinding( VisualElement.IsVisibleProperty, new Binding( "Email", converter: emailVisibleConverter ) );
            textGrid.Children.Add( emailLabel );

            layoutGrid.Children.Add( textGrid );

            // The empty view only fills the star column.
            var spacer = new ContentView();
            Grid.SetColumn( spacer, 2 );
            layoutGrid.Children.Add( spacer );

            var chevron = new Icon
            {
                IconClass = "chevron-right",
                StyleClass = new List<string> { "text-interface-medium" },
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn( chevron, 3 );
            layoutGrid.Children.Add( chevron );

            // The border is the root, so its tap gesture covers the whole card.
            border.Content = layoutGrid;

            return border;
        }
    }
}
