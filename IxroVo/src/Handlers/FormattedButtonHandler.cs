/*
 * Renders a FormattedButton's text on Android as a styled spannable string. The mapper extends the
 * base button mapper: FormattedText, Text and TextColor changes all rebuild the text in one place,
 * and background, padding, stroke and corner radius keep the base handler's mappings.
 */
using Android.Widget;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using IxroVo.UI.Views;

namespace IxroVo.Handlers
{
    /// <summary>
    /// Custom FormattedButtonHandler
    /// This is used for toggling between Text and FormattedText on a button
    /// </summary>
    public class FormattedButtonHandler : ButtonHandler
    {
        /// <summary>
        /// Custom PropertyMapper
        /// </summary>
        public static PropertyMapper<FormattedButton, FormattedButtonHandler> RockMapper = new PropertyMapper<FormattedButton, FormattedButtonHandler>(Mapper)
        {
            [nameof( FormattedButton.FormattedText )] = MapFormattedText,
            [nameof( IText.Text )] = MapFormattedText,
            [nameof( IView.Background )] = MapBackground,
            [nameof( IPadding.Padding )] = MapPadding,
            [nameof( IButtonStroke.StrokeThickness )] = MapStrokeThickness,
            [nameof( IButtonStroke.StrokeColor )] = MapStrokeColor,
            [nameof( IButtonStroke.CornerRadius )] = MapCornerRadius,
            [nameof( FormattedButton.TextColor )] = MapFormattedText
        };

        /// <summary>
        /// Typed view for this handler; it is null when the virtual view is not a FormattedButton.
        /// </summary>
        public FormattedButton FormattedButton => VirtualView as FormattedButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormattedButtonHandler"/> class.
        /// </summary>
        public FormattedButtonHandler() : base(RockMapper)
        {
        }

        /// <summary>
        /// Map Formatted Text
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="view"></param>
        public static void MapFormattedText( FormattedButtonHandler handler, FormattedButton view )
        {
            // Passes to an instance method, which needs this handler's MauiContext and
            // PlatformView.
            handler.PlatformMapFormattedText();
        }

        /// <summary>
        /// Updates Formatted Text
        /// </summary>
        private void PlatformMapFormattedText()
        {
            var button = ( VirtualView as FormattedButton );
            if ( button == null )
            {
                return;
            }

            // FormattedText wins when set; otherwise the plain Text is cast to a FormattedString
            // so both paths render the same way.
            var formattedString = button.FormattedText ?? ( FormattedString ) button.Text;

            // Span fonts are resolved through the registered font manager; GetRequiredService
            // throws if none is registered.
            var fontManager = MauiContext.Services.GetRequiredService<IFontManager>();
            var spannableString = formattedString.ToSpannableString( fontManager );
            PlatformView.SetText( spannableString, TextView.BufferType.Normal );

            // The colour is applied only when it is set and not the default, so otherwise the
            // platform's current text colour stays.
            if ( ( FormattedButton?.TextColor != null ) && FormattedButton.TextColor.IsNotDefault() )
            {
                PlatformView.SetTextColor( FormattedButton.TextColor.ToPlatform() );
            }

            // Requests a redraw so the new text and colour appear.
            PlatformView.Invalidate();
        }
    }
}
