/*
 * Builds, in code, the view tree for one group search result. It is a two-row, two-column grid.
 * The left column shows the group's name and an optional parent structure line above a colored
 * type pill and a row of data view icons. A chevron fills the right column. Every displayed value
 * is bound to the item's binding context, so one tree shape serves any result. Tapping the grid
 * runs the context's PushPage command with a route string built from three bound values.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Cms;
using IxroVo.UI.Views;

namespace IxroVo
{
    public partial class SearchTemplates : ResourceDictionary
    {
        /// <summary>
        /// Builds the layout of a single group search result.
        /// </summary>
        private object LoadGroupResultTemplate()
        {
            // Column 0 takes all leftover width (Star) and column 1 shrinks to fit the chevron.
            // Both rows size to their content.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                },
                StyleClass = new List<string> { "p-16", "gap-row-8" }
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( "PushPage" ) );
            // The three values fill "{0}?{1}={2}". For example, DetailPage "Detail", DetailKey
            // "Id" and Guid "abc" give "Detail?Id=abc". That string becomes the PushPage
            // parameter.
            tapGesture.SetBinding( TapGestureRecognizer.CommandParameterProperty, new MultiBinding
            {
                StringFormat = "{0}?{1}={2}",
                Bindings =
                {
                    new Binding( "DetailPage" ),
                    new Binding( "DetailKey" ),
                    new Binding( "Guid" )
                }
            } );
            // The recognizer sits on the grid itself, so a tap anywhere in the padded row triggers
            // navigation, not just a tap on the text.
            grid.GestureRecognizers.Add( tapGesture );

            var nameStack = new StackLayout();
            Grid.SetRow( nameStack, 0 );
            Grid.SetColumn( nameStack, 0 );

            var nameLabel = new Label
            {
                StyleClass = new List<string> { "text-interface-stronger", "body", "bold" }
            };
            nameLabel.SetBinding( Label.TextProperty, new Binding( "Name" ) );
            nameStack.Children.Add( nameLabel );

            var structureLabel = new Label
            {
                StyleClass = new List<string> { "text-interface-strong", "footnote" }
            };
            structureLabel.SetBinding( Label.TextProperty, new Binding( "ParentGroupStructure" ) );
            // The XAML markup extension is called directly through ProvideValue with a null
            // service provider to get its converter in code.
            var notBlankConverter = ( ( IMarkupExtension<IValueConverter> ) new Conversion.StringIsNotNullOrWhiteSpaceConverterExtension() ).ProvideValue( null );
            // Hides the structure label when ParentGroupStructure is null, empty or whitespace, so
            // no blank footnote line takes up space.
            structureLabel.SetBinding( VisualElement.IsVisibleProperty, new Binding( "ParentGroupStructure", converter: notBlankConverter ) );
            nameStack.Children.Add( structureLabel );

            grid.Children.Add( nameStack );

            var typeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                StyleClass = new List<string> { "spacing-8" }
            };
            // No column is set, so the stack stays in the default column 0 beside the chevron.
            Grid.SetRow( typeStack, 1 );

            var typePill = new Pill
            {
                StyleClass = new List<string> { "px-8", "py-4" },
                HorizontalOptions = LayoutOptions.Start
            };
            typePill.SetBinding( VisualElement.BackgroundColorProperty, new Binding( "GroupTypeBackgroundColor" ) );

            var typeLabel = new Label
            {
                StyleClass = new List<string> { "footnote", "text-info-strong" },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            typeLabel.SetBinding( Label.TextProperty, new Binding( "GroupTypeName" ) );
            typeLabel.SetBinding( Label.TextColorProperty, new Binding( "GroupTypeForegroundColor" ) );

            typePill.Content = typeLabel;
            typeStack.Children.Add( typePill );

            var iconStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                StyleClass = new List<string> { "spacing-8" },
                VerticalOptions = LayoutOptions.Center
            };
            // DataViewIcons is the bound item source. One child is generated per item, and none
            // when the collection is empty.
            iconStack.SetBinding( BindableLayout.ItemsSourceProperty, new Binding( "DataViewIcons" ) );
            // The DataTemplate calls LoadDataViewIconTemplate once per icon item to build its
            // view.
            BindableLayout.SetItemTemplate( iconStack, new DataTemplate( LoadDataViewIconTemplate ) );
            typeStack.Children.Add( iconStack );

            grid.Children.Add( typeStack );

            var chevronIcon = new Icon
            {
                StyleClass = new List<string> { "text-interface-medium" },
                VerticalOptions = LayoutOptions.Center
            };
            chevronIcon.SetValue( Icon.IconClassProperty, "chevron-right" );
            Grid.SetColumn( chevronIcon, 1 );
            Grid.SetRow( chevronIcon, 0 );
            // Spanning both rows, together with center alignment, keeps the chevron vertically
            // centered on the whole result rather than on the name row.
            Grid.SetRowSpan( chevronIcon, 2 );
            grid.Children.Add( chevronIcon );

            // The return type is object, which fits the Func<object> loader that a DataTemplate
            // constructor takes.
            return grid;
        }
    }
}
