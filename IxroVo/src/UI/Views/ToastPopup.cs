/*
 * Shows a popup with one bold message in a grey box near the bottom centre of the screen, over a
 * transparent background that does not block input. The constructor stores the message and font
 * size, then SetupView builds the content from them.
 */
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Mopups.Animations.Base;
using Mopups.Pages;
using Mopups.Services;
using System.Runtime.CompilerServices;

namespace IxroVo.UI.Views
{
    public class ToastPopup : PopupPage
    {
        string _toastMessage;
        double _fontSize;

        public ToastPopup( string message, double fontSize = 0 )
        {
            BackgroundColor = Colors.Transparent;
            // Taps pass through to the page underneath, and background clicks never close the
            // popup.
            BackgroundInputTransparent = true;
            CloseWhenBackgroundIsClicked = false;
            Padding = new Thickness( 16 );
            _toastMessage = message;
            // Both fields must be set before SetupView runs, because it reads them.
            _fontSize = fontSize;

            Animation = new MoveAnimation();
                
            SetupView();
        }

        protected void SetupView()
        {
            Frame frame = new Frame()
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromArgb( "d3d3d3" ),
                Margin = new Thickness( 0, 0, 0, 32 ),
                Padding = new Thickness( 16 )
            }.AddCssClass( "toast" );

            var label = new Label
            {
                Text = _toastMessage,
                TextColor = Colors.Black,
                FontAttributes = FontAttributes.Bold
            };

            // Zero, the default, keeps the label's own font size. For example, ToastPopup("Saved")
            // keeps the default size, while ToastPopup("Saved", 18) sets the size to 18.
            if (_fontSize != 0)
            {
                label.FontSize = _fontSize;
            }

            frame.Content = label;

            Content = frame;
        }
    }
}
