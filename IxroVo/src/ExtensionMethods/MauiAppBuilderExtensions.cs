#if ANDROID
using System.Linq;
using AndroidX.AppCompat.Widget;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Platform;

using IxroVo.Cms;
using IxroVo.Cms.ContextMenuEffect;
using IxroVo.Droid.Effects;
using IxroVo.Droid.Handlers;
using IxroVo.Droid.Renderers;
using IxroVo.Handlers;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.UI.Effects.SimpleRoundedCornerEffect;
using IxroVo.UI.Shells;
using IxroVo.UI.Views;
using IxroVo.Utilities.CompatibilityLayoutManager;

namespace IxroVo.ExtensionMethods
{
    /// <summary>
    /// Rock specific .NET MAUI extensions for the <see cref="MauiAppBuilder"/>
    /// </summary>
    public static class MauiAppBuilderExtensions
    {
        /// <summary>
        /// Register the IxroVo Compatibility LayoutManagerFactory. This is needed to fix a bug on Android
        /// where an incorrect margin is subtracted from Entry fields.
        /// <para>
        /// See https://github.com/dotnet/maui/issues/26887 and https://github.com/dotnet/maui/pull/27075/files
        /// </para>
        /// </summary>
        /// <param name="builder">The <see cref="MauiAppBuilder"/> instance to update</param>
        /// <returns>The <see cref="MauiAppBuilder"/></returns>
        public static MauiAppBuilder RegisterRockCompatLayoutManagerFactory( this MauiAppBuilder builder )
        {
            // This registers one shared instance. When the container holds several
            // ILayoutManagerFactory registrations, resolving one returns the last added, so where
            // this call sits among the other registrations matters.
            builder.Services.Add( new Microsoft.Extensions.DependencyInjection.ServiceDescriptor( typeof( Microsoft.Maui.Controls.ILayoutManagerFactory ),
                new CompatibilityLayoutManagerFactory() ) );

            return builder;
        }

        /// <summary>
        /// Configures the IxroVo Application to use the custom effects.
        /// </summary>
        /// <param name="builder">The <see cref="MauiAppBuilder"/> instance to update</param>
        /// <returns>The <see cref="MauiAppBuilder"/></returns>
        public static MauiAppBuilder ConfigureRockEffects ( this MauiAppBuilder builder )
        {
            // Each shared routing effect is paired with its Android implementation. An effect
            // missing from this list has no platform side on Android.
            builder.ConfigureEffects( e =>
            {
                e.Add<ContextMenuRoutingEffect, PlatformContextMenuEffect>();
                e.Add<IxroVo.UI.Effects.OnAttachedListenerEffect, IxroVo.Droid.Effects.OnAttachedListenerEffect>();
                e.Add<IxroVo.Cms.SafeAreaPaddingEffect, IxroVo.Droid.Effects.SafeAreaPaddingEffect>();
                e.Add<IxroVo.UI.Effects.AdminOverlayEffect, IxroVo.Droid.Effects.AdminOverlayEffect>();
                e.Add<ShadowEffect, PlatformShadowEffect>();
                e.Add<RoundedCornerRoutingEffect, PlatformRoundedCornerEffect>();
                e.Add<OnKeyboardListenerEffect, PlatformOnKeyboardListenerEffect>();
            } );

            // Platform effects are added after the shared list so they can build on it.
            builder.ConfigurePlatformEffects();

            return builder;
        }

        /// <summary>
        /// Configures the IxroVo Application to use the appropriate mapped handler
        /// </summary>
        /// <param name="builder">The <see cref="MauiAppBuilder"/> instance to update</param>
        /// <returns>The <see cref="MauiAppBuilder"/></returns>
        public static MauiAppBuilder ConfigureRockHandlers( this MauiAppBuilder builder )
        {
            builder.ConfigureMauiHandlers( c =>
            {
                c.AddHandler<Microsoft.Maui.Controls.Page, PageHandler>();
                c.AddHandler<TabbedShell, TabbedShellHandler>();
                c.AddHandler<NoteEditor, NoteEditorHandler>();
                c.AddHandler<MediaPlayer, MediaPlayerHandler>();
                c.AddHandler<IxroVo.Cms.ViewCell, IxroVo.Droid.Renderers.ViewCellRenderer>();
                c.AddHandler<MediaCastButton, CastButtonHandler>();
                c.AddHandler<FormattedButton, FormattedButtonHandler>();
                c.AddHandler<FieldStack, FieldStackHandler>();
                c.AddHandler<BorderlessPicker, BorderlessPickerHandler>();
                c.AddHandler<BorderlessDatePicker, BorderlessDatePickerHandler>();
                c.AddHandler<IxroVo.Cms.Picker, RockPickerHandler>();
                c.AddHandler<PersonPicker, PersonPickerHandler>();
                c.AddHandler<IxroVo.Cms.DatePicker, DatePickerHandler>();
                c.AddHandler<Microsoft.Maui.Controls.Editor, EditorHandler>();
                c.AddHandler<Microsoft.Maui.Controls.CollectionView, CollectionViewHandler>();
                c.AddHandler<Microsoft.Maui.Controls.Border, BorderHandler>();
                c.AddHandler<ContextMenuButton, ContextMenuButtonHandler>();
                c.AddHandler<CameraView, CameraViewHandler>();
            } );

            // Platform handlers and mapper changes are applied after the shared registrations
            // above.
            builder.ConfigurePlatformHandlers();

            // Remap the handler for Pickers after the platform handlers.
            Handlers.RockPickerHandler.Remap();

            return builder;
        }

        /// <summary>
        /// Configures platform specific effects.
        /// </summary>
        /// <param name="builder">The <see cref="MauiAppBuilder"/> instance to update</param>
        private static void ConfigurePlatformEffects( this MauiAppBuilder builder )
        {
        }

        /// <summary>
        /// Configures platform specific handlers.
        /// </summary>
        /// <param name="builder">The <see cref="MauiAppBuilder"/> instance to update</param>
        private static void ConfigurePlatformHandlers( this MauiAppBuilder builder )
        {
            builder.ConfigureMauiHandlers( c =>
            {
                c.AddHandler( typeof( Microsoft.Maui.Controls.Toolbar ), typeof( ToolbarHandler ) );
                c.AddHandler<FormattedButton, FormattedButtonHandler>();
                c.AddHandler<Microsoft.Maui.Controls.NavigationPage, NavigationPageHandler>();
                // TextItemsView still uses a legacy renderer, so it goes through the compatibility
                // registration instead of a handler.
                c.AddCompatibilityRenderer<TextItemsView, TextItemsViewRenderer>();
            } );

            // Each call below appends a keyed mapping to the global MAUI mappers. These mappings
            // therefore affect every Editor, Label, Entry or ListView in the app, and calling them
            // twice would append them twice.
            ConfigureEditorNoPadding();
            ConfigureAndroidNoFontPadding();
            ConfigureBorderlessEntry();
            ConfigureTextEditor();
            AllowMultiLineTruncation();
            FixListViewSelectionModeHighlightColor();
        }

        /// <summary>
        /// Configures the Editor handler to remove the padding.
        /// </summary>
        private static void ConfigureEditorNoPadding()
        {
            Microsoft.Maui.Handlers.EditorHandler.Mapper.AppendToMapping( "NoPadding", ( handler, editor ) =>
            {
                // This applies to every Editor, including TextEditor, so no editor keeps Android's
                // default inner padding.
                handler.PlatformView.SetPadding( 0, 0, 0, 0 );
            } );
        }

        /// <summary>
        /// Configures Labels NoFontPadding inside the handler on Android only
        /// </summary>
        private static void ConfigureAndroidNoFontPadding()
        {
            Microsoft.Maui.Handlers.LabelHandler.Mapper.AppendToMapping( "NoFontPadding", ( handler, label ) =>
            {
                // Android adds extra space above and below text for tall glyphs. Turning it off
                // for every Label makes label heights match the font's line height.
                handler.PlatformView.SetIncludeFontPadding( false );
            } );
        }

        /// <summary>
        /// Configures the Borderless Entry to be borderless.
        /// </summary>
        private static void ConfigureBorderlessEntry()
        {
            Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping( "BorderlessEntry", ( handler, entry ) =>
            {
                // Only BorderlessEntry is changed. Other entries keep their stock padding and
                // underline.
                if ( entry is BorderlessEntry )
                {
                    handler.PlatformView.SetPadding( 0, 0, 0, 0 );
                    // The using releases only the managed wrapper when the lambda ends. The view
                    // keeps its own reference to the native drawable assigned below.
                    using var gd = new Android.Graphics.Drawables.GradientDrawable();
                    gd.SetColor( ( int ) Android.Graphics.Color.Transparent );
                    handler.PlatformView.Background = gd;
                    // Both the background and its tint are transparent, so the field draws no box
                    // or underline.
                    handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf( Microsoft.Maui.Controls.Compatibility.Platform.Android.ColorExtensions.ToAndroid( Microsoft.Maui.Graphics.Colors.Transparent ) );
                }
            } );
        }

        /// <summary>
        /// Configures the Text Editor to remove the border.
        /// </summary>
        private static void ConfigureTextEditor()
        {
            Microsoft.Maui.Handlers.EditorHandler.Mapper.AppendToMapping( "RockTextEditor", ( handler, editor ) =>
            {
                // Padding for this editor was already zeroed by the NoPadding mapping. Here only
                // the background is cleared.
                if ( editor is IxroVo.Cms.TextEditor )
                {
                    using var gd = new Android.Graphics.Drawables.GradientDrawable();
                    gd.SetColor( ( int ) Android.Graphics.Color.Transparent );
                    handler.PlatformView.Background = gd;
                    handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf( Microsoft.Maui.Controls.Compatibility.Platform.Android.ColorExtensions.ToAndroid( Microsoft.Maui.Graphics.Colors.Transparent ) );
                }
            } );
        }

        /// <summary>
        /// Allows <see cref="TruncationMode"/> to respond when there are more then one line
        /// of text in a <see cref="Label"/>.
        /// </summary>
        /// <remarks>
        /// When there is more than one line of text, mobile apps will not display a truncation
        /// (ellipsis) when the app enforces the <see cref="TruncationMode.End"/>
        /// </remarks>
        /// <seealso href="https://github.com/dotnet/maui/pull/7737"/>
        private static void AllowMultiLineTruncation()
        {
            // One function serves both keys so that a change to either LineBreakMode or MaxLines
            // reapplies the line limit.
            void UpdateMaxLines( Microsoft.Maui.Handlers.ILabelHandler handler, Microsoft.Maui.ILabel label )
            {
                var textView = handler.PlatformView;

                // MaxLines of -1 means no limit was set, so Android's own value is left alone.
                if ( label is Microsoft.Maui.Controls.Label mLabel
                    // Only update maxlines when EndAt truncation mode is on.
                    && textView.Ellipsize == Android.Text.TextUtils.TruncateAt.End
                    && mLabel.MaxLines != -1 )
                {
                    // Appended mappings run after the stock one for the same key, so this value
                    // replaces whatever the stock mapping set.
                    textView.SetMaxLines( mLabel.MaxLines );
                }
            }

            Microsoft.Maui.Handlers.LabelHandler.Mapper.AppendToMapping( "LineBreakMode", UpdateMaxLines );
            // A MaxLines change alone would not rerun the LineBreakMode mapping, so the same fix
            // is needed under this key too.
            Microsoft.Maui.Handlers.LabelHandler.Mapper.AppendToMapping( "MaxLines", UpdateMaxLines );
        }

        /// <summary>
        /// If the ListView has no <see cref="ListViewSelectionMode"/> set, ensure the selection color
        /// is always the color <see cref="Colors.Transparent"/>.
        /// </summary>
        /// <seealso href="https://github.com/dotnet/maui/pull/8284"/>
        private static void FixListViewSelectionModeHighlightColor()
        {
            // renderer.Control is the native Android ListView.
            void UpdateListViewHighlightColor( ListViewRenderer renderer, Microsoft.Maui.Controls.ListView listView )
            {
                // When setting SelectionMode to None, set highlight color to Transparent.
                if ( listView.SelectionMode == Microsoft.Maui.Controls.ListViewSelectionMode.None )
                {
                    // The native selector drawable is replaced with a transparent one, so tapping
                    // a row shows no highlight.
                    renderer.Control.Selector = new Android.Graphics.Drawables.ColorDrawable( Microsoft.Maui.Graphics.Colors.Transparent.ToPlatform() );
                }
            }

            // This is appended under SelectionMode so it runs after the stock mapping for that
            // property.
            Microsoft.Maui.Controls.Handlers.Compatibility.ListViewRenderer.Mapper.AppendToMapping( "SelectionMode", UpdateListViewHighlightColor );
        }
    }
}
#endif
