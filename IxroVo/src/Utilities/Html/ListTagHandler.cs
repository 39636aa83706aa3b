using System.Linq;

using AngleSharp.Dom;
using AngleSharp.Html.Dom;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using IxroVo.UI.Views;
using IxroVo.Utilities.Html;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// This <see cref="HtmlTagHandler"/> places the text of all child
    /// elements in an unordered or ordered list tag into a collection of 
    /// <see cref="View"/>s that display the text.
    /// </summary>
    public class ListTagHandler : HtmlTagHandler
    {
        /// <summary>
        /// Gets a value indicating whether the children should be parsed. This
        /// is helpful when building SafeHtmlHandlers that extract the inner text
        /// for custom processing.
        /// </summary>
        /// <value>
        /// <c>true</c> if [should parse children]; otherwise, <c>false</c>.
        /// </value>
        public override bool ShouldParseChildren => false;

        /// <summary>
        /// Determines whether this instance is valid for the given <see cref="T:AngleSharp.Html.Dom.IHtmlElement" />.
        /// </summary>
        /// <param name="element">The element that needs to be checked.</param>
        /// <returns>
        /// <c>true</c> if this instance can handle the given element; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidForElement(IHtmlElement element)
        {
            return element.TagName == "OL" || element.TagName == "UL";
        }

        /// <summary>
        /// Processes the given element before its children are parsed.
        /// </summary>
        /// <param name="element">The element being considered currently.</param>
        /// <param name="context">The context with information about this parsing.</param>
        public override void BeforeChildren(IHtmlElement element, ParserContext context)
        {
            base.BeforeChildren(element, context);

            // Views are only produced inside a block context; under any other context the list and
            // its contents produce nothing.
            if (context is BlockParserContext blockParserContext)
            {
                var list = GetViewForListElement(element, context);

                blockParserContext.AddView(list);
            }
        }

        /// <summary>
        /// Gets the nested ordered or unordered list element as a MAUI <see cref="View"/>.
        /// </summary>
        /// <param name="element">The element being considered.</param>
        /// <param name="context">The context with information about this parsing.</param>
        /// <returns>A new <see cref="View"/> that represents the list.</returns>
        private View GetViewForListElement( IHtmlElement element, ParserContext context )
        {
            // The first column is sized to the widest number or bullet and the second column takes
            // the remaining width, so wrapped item text stays aligned to the right of the marker.
            var gridLayout = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            gridLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(0, GridUnitType.Auto)
            });

            gridLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            gridLayout.AddCssClass(element.TagName == "OL" ? "ordered-list" : "unordered-list");

            var inlineParser = new InlineHtmlParser();
            // The inline parser is given the same user handlers, so custom tags inside list items
            // are handled just as they are elsewhere.
            inlineParser.RegisterUserHandlers(context.UserHandlers);
            // Only direct LI children become rows; text and other elements placed directly in the
            // list are dropped.
            var listElements = element.ChildNodes.Where(a => a is IHtmlElement && ((IHtmlElement)a).TagName == "LI").ToList();

            for (int i = 0; i < listElements.Count; i++)
            {
                var listItem = listElements[i];

                if (element.TagName == "OL")
                {
                    // Numbering always starts at 1 and counts LI items only, so a third item shows
                    // "3. ".
                    var listNumber = new Label()
                    {
                        Text = $"{i + 1}. "
                    }.AddCssClass("text");

                    gridLayout.Add(listNumber, 0, i);
                }
                else
                {
                    var listBullet = new Label()
                    {
                        Text = "• "
                    }.AddCssClass("text");

                    gridLayout.Add(listBullet, 0, i);
                }

                // Only the first OL or UL directly inside an item becomes a nested list; any later
                // ones are left out of both the nested view and the item text.
                var nestedList = listItem.ChildNodes.Where(a => a is IHtmlElement).Cast<IHtmlElement>()
                    .Where(a => a.TagName == "OL" || a.TagName == "UL").FirstOrDefault();
                // Every child except nested lists is kept here, so the item label shows the item
                // text without repeating the nested list's text.
                var itemContents = listItem.ChildNodes.Where(a => !(a is IHtmlElement && (((IHtmlElement)a).TagName == "OL" || ((IHtmlElement)a).TagName == "UL"))).ToList();
                var listItemLabel = new SpanLabel()
                {
                    FormattedText = inlineParser.Parse(itemContents)
                }.AddCssClass("list-item").AddCssClass("text");

                gridLayout.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(0, GridUnitType.Auto)
                });

                if (nestedList != null)
                {
                    // The label and the nested list are stacked in the text column, so the nested
                    // list is indented past the parent's marker.
                    var layout = new StackLayout() { Spacing = 0 };
                    layout.Children.Add( listItemLabel );
                    // Recursion uses the same context, so nested lists get the same user handlers;
                    // the depth follows the HTML nesting.
                    layout.Children.Add( GetViewForListElement( nestedList, context ) );

                    gridLayout.Add(layout, 1, i);
                }
                else
                {
                    gridLayout.Add(listItemLabel, 1, i);
                }
            }

            return gridLayout;
        }
    }
}
