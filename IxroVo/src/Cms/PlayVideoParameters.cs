using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;
using System;

namespace IxroVo.Cms
{
    /// <summary>
    /// This object is used to define parameters for the PlayVideo action.
    /// </summary>
    public class PlayVideoParameters : BindableObject, IMarkupExtension<PlayVideoParameters>
    {
        /// <summary>
        /// BindableProperty for the <see cref="Source"/>.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(
                nameof( Source ),
                typeof( string ),
                typeof( PlayVideoParameters ),
                string.Empty,
                BindingMode.TwoWay );

        /// <summary>
        /// The URI to the video source that should be loaded and played by the <see cref="VideoPlayerPopup"/>.
        /// </summary>
        public string Source
        {
            // Source defaults to string.Empty, so an unset source reads as empty, not null.
            get => ( string ) GetValue( SourceProperty );
            set => SetValue( SourceProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="BackgroundColor"/>.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(
                nameof( BackgroundColor ),
                typeof( Microsoft.Maui.Graphics.Color ),
                typeof( PlayVideoParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// The color to use as the video player background. This will match the
        /// video edges.
        /// </summary>
        public Microsoft.Maui.Graphics.Color BackgroundColor
        {
            // No default color is given, so this reads null until markup sets it.
            get => ( Microsoft.Maui.Graphics.Color ) GetValue( BackgroundColorProperty );
            set => SetValue( BackgroundColorProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="Title"/>.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                nameof( Title ),
                typeof( string ),
                typeof( PlayVideoParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// The text that will be used for the video title.
        /// </summary>
        public string Title
        {
            // Title and Subtitle default to null, unlike Source, so checks for "no title" must
            // handle null.
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="Subtitle"/>.
        /// </summary>
        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create(
                nameof( Subtitle ),
                typeof( string ),
                typeof( PlayVideoParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// The text that will be used for the video subtitle.
        /// </summary>
        public string Subtitle
        {
            get => ( string ) GetValue( SubtitleProperty );
            set => SetValue( SubtitleProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="OverlayContent"/>.
        /// </summary>
        public static readonly BindableProperty OverlayContentProperty =
            BindableProperty.Create(
                nameof( OverlayContent ),
                typeof( View ),
                typeof( PlayVideoParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// The content to use as an overlay above the video. This will be visible
        /// before, during and after the video has played or is buffering but not
        /// present when the iOS native video controls are visible. On Android, this
        /// content will always be visible behind the video controls.
        /// </summary>
        public View OverlayContent
        {
            // OverlayContent and ControlsContent hold View instances and default to null, meaning
            // no overlay or custom controls were given.
            get => ( View ) GetValue( OverlayContentProperty );
            set => SetValue( OverlayContentProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="ControlsContent"/>.
        /// </summary>
        public static readonly BindableProperty ControlsContentProperty =
            BindableProperty.Create(
                nameof( ControlsContent ),
                typeof( View ),
                typeof( PlayVideoParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// The content to use as the player controls. If specified the native
        /// iOS controls will never be displayed. Instead it is required that
        /// you provide everything to interact with the video.
        /// </summary>
        public View ControlsContent
        {
            get => ( View ) GetValue( ControlsContentProperty );
            set => SetValue( ControlsContentProperty, value );
        }

        /// <summary>
        /// Provides a value to be used as the binding source.
        /// </summary>
        /// <param name="serviceProvider">Provides services for markup extensions.</param>
        public PlayVideoParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // The instance itself is returned rather than a copy, so bindings set on these
            // properties in markup stay attached to the object the action receives.
            return this;
        }

        /// <summary>
        /// The non-generic interface member forwards to the typed overload so both markup paths
        /// yield the same instance.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ProvideValue( serviceProvider );
        }
    }
}
