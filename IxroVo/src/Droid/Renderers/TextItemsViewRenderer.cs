/*
 * Shows a TextItemsView on Android as a RecyclerView list. Each row is a horizontal layout holding
 * the item's text and a right-pointing chevron icon. The renderer only supplies the adapter. The
 * adapter builds each row from the TextItemsView's font, size, padding and color settings, then
 * fills in the text on bind from ItemsSource. The icon's family name and glyph text come from one
 * lookup, cached in two adapter fields that either property can fill.
 */
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Platform;
using IxroVo.Cms;
using IxroVo.Droid.Widgets;
using IxroVo.Fonts;
using IxroVo.UI.Views;
using AAppCompat = Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;

[assembly: Microsoft.Maui.Controls.ExportRenderer( typeof( TextItemsView ), typeof( TextItemsViewRenderer ) )]

namespace IxroVo.Droid.Renderers
{
    /// <summary>
    /// Ties TextItemsView to this adapter and row holder; everything else, selection included,
    /// comes from the selectable items base renderer.
    /// </summary>
    public class TextItemsViewRenderer : SelectableItemsViewRenderer<TextItemsView, TextItemsViewRenderer.TextItemsViewAdapter, IItemsViewSource>
    {
        public TextItemsViewRenderer( global::Android.Content.Context context )
            : base( context )
        {
        }

        protected override TextItemsViewAdapter CreateAdapter()
        {
            // The adapter keeps ItemsView and reads its settings each time a holder is created, so
            // rows made after a setting changes pick up the new value.
            return new TextItemsViewAdapter( ItemsView );
        }

        public class TextItemsViewAdapter : SelectableItemsViewAdapter<TextItemsView, IItemsViewSource>
        {
            /// <summary>
            /// Stays null until a FontHelper lookup succeeds, so a null value means the lookup
            /// should be tried again.
            /// </summary>
            private string _materialFontFamily = null;

            /// <summary>
            /// The family name and the chevron text are cached together on the first successful
            /// lookup; if the lookup fails, both stay null and the lookup is retried on the next
            /// access.
            /// </summary>
            protected string MaterialFontFamily
            {
                get
                {
                    if ( _materialFontFamily == null )
                    {
                        if ( FontHelper.TryGetFamilyAndText( IconFamily.MaterialDesignIcons, "chevron-right", out var fontFamilyName, out var text ) )
                        {
                            _materialFontFamily = fontFamilyName;
                            _materialChevronRight = text;
                        }
                    }

                    return _materialFontFamily;
                }
            }
            
            /// <summary>
            /// Filled by the same lookup as _materialFontFamily, so the two fields are set together
            /// or not at all.
            /// </summary>
            private string _materialChevronRight = null;

            /// <summary>
            /// Uses the same lookup as MaterialFontFamily, so whichever property is read first
            /// fills both fields and the other getter skips the lookup.
            /// </summary>
            protected string MaterialChevronRight
            {
                get
                {
                    if ( _materialChevronRight == null )
                    {
                        if ( FontHelper.TryGetFamilyAndText( IconFamily.MaterialDesignIcons, "chevron-right", out var fontFamilyName, out var text ) )
                        {
                            _materialFontFamily = fontFamilyName;
                            _materialChevronRight = text;
                        }
                    }

                    return _materialChevronRight;
                }
            }

            public TextItemsViewAdapter( TextItemsView textItemsView )
                : base( textItemsView, null )
            {
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder( global::Android.Views.ViewGroup parent, int viewType )
            {
                var context = parent.Context;

                // A single font is computed per holder from the view's settings and applied to the
                // item text view.
                var font = Font.OfSize( ItemsView.FontFamily, ItemsView.FontSize );
                // The font manager from the app's MAUI services turns each Font into an Android
                // Typeface for both the text and the chevron.
                var fontManager = ( IFontManager ) Microsoft.Maui.Controls.Application.Current.Handler.MauiContext.Services.GetService( typeof( IFontManager ) );

                var linearLayout = new global::Android.Widget.LinearLayout( context );

                // ItemPadding is in device-independent units. ToPixels scales each side by the
                // display density and the cast truncates, so a left padding of 10.5 at density
                // 2.75 gives 28.875, stored as 28 pixels.
                linearLayout.SetPadding( ( int ) context.ToPixels( ItemsView.ItemPadding.Left ), ( int ) context.ToPixels( ItemsView.ItemPadding.Top ), ( int ) context.ToPixels( ItemsView.ItemPadding.Right ), ( int ) context.ToPixels( ItemsView.ItemPadding.Bottom ) );
                linearLayout.LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent );
                linearLayout.Orientation = global::Android.Widget.Orientation.Horizontal;

                var textView = new global::Android.Widget.TextView( context );

                // Zero width with weight 1 lets the text take whatever space is left, which keeps
                // the chevron pinned to the right edge.
                textView.LayoutParameters = new LinearLayout.LayoutParams( 0, ViewGroup.LayoutParams.WrapContent ) { Weight = 1, Gravity = global::Android.Views.GravityFlags.CenterVertical };
                textView.Typeface = Microsoft.Maui.Controls.Platform.FontExtensions.ToTypeface( font, fontManager );
                textView.SetTextSize( ComplexUnitType.Sp, ( float ) font.Size );

                linearLayout.AddView( textView );

                var chevronView = new global::Android.Widget.TextView( context );

                chevronView.LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent )
                {
                    Gravity = global::Android.Views.GravityFlags.CenterVertical
                };
                // If the icon lookup fails, this is null and the chevron is blank.
                chevronView.Text = MaterialChevronRight;
                chevronView.Typeface = Microsoft.Maui.Controls.Platform.FontExtensions.ToTypeface( Font.OfSize( MaterialFontFamily, ItemsView.FontSize ), fontManager );
                chevronView.SetTextSize( ComplexUnitType.Sp, ( float ) font.Size );

                linearLayout.AddView( chevronView );

                // With no TextColor set, both views keep the platform default colors.
                if ( ItemsView.TextColor != null)
                {
                    textView.SetTextColor( ItemsView.TextColor.ToAndroid() );
                    chevronView.SetTextColor( ItemsView.TextColor.ToAndroid() );
                }

                // Passing true keeps selection enabled, so the base adapter can mark tapped rows.
                return new TextItemViewHolder( linearLayout, textView, true );
            }

            public override void OnBindViewHolder( RecyclerView.ViewHolder holder, int position )
            {
                // Holders of another type get no text, but they still reach the base bind below.
                if ( holder is TextItemViewHolder textItemViewHolder )
                {
                    // Shows each item through ToString; the base call afterwards applies the
                    // selection state to the holder.
                    textItemViewHolder.TextView.Text = ItemsSource.GetItem( position ).ToString();
                }

                base.OnBindViewHolder( holder, position );
            }
        }

        /// <summary>
        /// Keeps a direct reference to the inner text view so binding can set the text without
        /// searching the row layout.
        /// </summary>
        public class TextItemViewHolder : SelectableViewHolder
        {
            /// <summary>
            /// Set once in the constructor to the weighted text view, not the chevron.
            /// </summary>
            public global::Android.Widget.TextView TextView { get; }

            public TextItemViewHolder( global::Android.Views.View view, global::Android.Widget.TextView textView, bool isSelectionEnabled = true )
                : base( view, isSelectionEnabled )
            {
                TextView = textView;
            }
        }
    }
}
