using System;
using System.Text.RegularExpressions;
using AngleSharp.Html.Dom;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using IxroVo.Cms;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Handles an image tag ("IMG").
    /// </summary>
    public class ImageTagHandler : HtmlTagHandler
    {
        /// <summary>
        /// View object that can constrain layout and measurement based on
        /// width and height attributes.
        /// </summary>
        private class ConstrainedContentView : ContentView
        {
            /// <summary>
            /// Gets or sets the width constraint. Values less than zero are treated
            /// as a percentage of the original width, values greater than zero are
            /// treated as an absolute pixel value.
            /// </summary>
            public double WidthConstraint { get; set; }

            /// <summary>
            /// Gets or sets the height constraint. Values less than zero are
            /// treated as a percentage of the original height, values greater than
            /// zero are treated as an absolute pixel value.
            /// </summary>
            public double HeightConstraint { get; set; }

            /// <inheritdoc/>
            protected override SizeRequest OnMeasure( double widthConstraint, double heightConstraint )
            {
                // Positive values replace the offered size outright, even when it exceeds the
                // space available.
                if ( WidthConstraint > 0 )
                {
                    widthConstraint = WidthConstraint;
                }
                else if ( WidthConstraint < 0 && !double.IsInfinity( widthConstraint ) )
                {
                    // Negative values are percentages: -50 with 300 offered measures at 150.
                    // Infinite offers stay unbounded, and zero leaves the offer untouched.
                    widthConstraint *= -WidthConstraint / 100;
                }

                if ( HeightConstraint > 0 )
                {
                    heightConstraint = HeightConstraint;
                }
                else if ( HeightConstraint < 0 && !double.IsInfinity( heightConstraint ) )
                {
                    heightConstraint *= -HeightConstraint / 100;
                }

                return base.OnMeasure( widthConstraint, heightConstraint );
            }
        }

        /// <inheritdoc/>
        public override bool ShouldParseChildren => false;

        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "IMG";
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            var src = element.GetAttribute( "src" );

            if ( src.IsNullOrWhiteSpace() )
            {
                return;
            }

            // The prefix test also matches https. Anything else is appended to the API URL's
            // scheme, host and port, so /a.png resolves at that server's root.
            if ( !src.StartsWith( "http", StringComparison.OrdinalIgnoreCase ) )
            {
                var uri = new Uri( AppState.Current.ApiUrl );

                src = uri.GetLeftPart( UriPartial.Authority ) + src;
            }

            View image = new Cms.Image
            {
                Source = src
            }.AddCssClass( "image" );

            //
            // Check for width and height declarations.
            //
            ExtractWidthAndHeight( element, out var width, out var height );

            // The wrapper is added only when a size is given, so unsized images measure as plain
            // images.
            if ( width.IsNotNullOrWhiteSpace() || height.IsNotNullOrWhiteSpace() )
            {
                image = new ConstrainedContentView
                {
                    Content = image,
                    WidthConstraint = GetConstraint( width ),
                    HeightConstraint = GetConstraint( height )
                };
            }

            if ( context is BlockParserContext blockContext )
            {
                blockContext.AddView( image );
            }
            else if ( context is InlineParserContext inlineContext )
            {
                // Inline contexts can't hold views, so the image travels as a placeholder span
                // carrying the view and its alt text.
                var span = new ImageSpan( image, element.GetAttribute( "alt" ) ?? string.Empty );

                inlineContext.PrepareSpan( span );
                inlineContext.AppendSpan( span );
            }
        }

        /// <summary>
        /// Converts a constraint value to the proper floating point double.
        /// </summary>
        /// <param name="value">The value that needs to be decoded.</param>
        /// <returns>A value that represents pixels or a percent.</returns>
        private static double GetConstraint( string value )
        {
            try
            {
                // 120px gives 120, a bare 120 also means pixels, and 50% gives -50, the negative
                // sign marking a percentage for OnMeasure.
                if ( value.EndsWith( "px" ) )
                {
                    return value.Replace( "px", string.Empty ).AsDouble();
                }

                if ( value.EndsWith( "%" ) )
                {
                    return -value.Replace( "%", string.Empty ).AsDouble();
                }

                return value.AsDouble();
            }
            catch
            {
                // An exception while converting yields 0, which OnMeasure treats as unconstrained.
                return 0;
            }
        }

        /// <summary>
        /// Extracts the width and height values from the element. These can be
        /// from width=x, height=y attributes, or inside a style="..." attribute.
        /// </summary>
        /// <param name="element">The element to be parsed.</param>
        /// <param name="width">The width that was extracted from the element.</param>
        /// <param name="height">The height that was extracted from the element.</param>
        private static void ExtractWidthAndHeight( IHtmlElement element, out string width, out string height )
        {
            width = string.Empty;
            height = string.Empty;

            if ( element.HasAttribute( "style" ) )
            {
                // Each match is one name and value pair from the style. Names are compared
                // exactly, so max-width does not count as width.
                foreach ( Match match in Regex.Matches( element.GetAttribute( "style" ), @"([^:\s]*)\s*:\s*([^;]+)(?:\s*;*\s*)" ) )
                {
                    if ( match.Groups[1].Value == "width" )
                    {
                        width = match.Groups[2].Value.Trim();
                    }
                    else if ( match.Groups[1].Value == "height" )
                    {
                        height = match.Groups[2].Value.Trim();
                    }
                }
            }

            // Width and height attributes are read after the style, so they win when both are
            // present.
            if ( element.HasAttribute( "width" ) )
            {
                width = element.GetAttribute( "width" ).Trim();
            }

            if ( element.HasAttribute( "height" ) )
            {
                height = element.GetAttribute( "height" ).Trim();
            }
        }
    }
}
