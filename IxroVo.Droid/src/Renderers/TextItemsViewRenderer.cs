/*
 * Renders a TextItemsView on Android as a list of rows, each a line of text followed by a
 * right-chevron glyph from the Material icon font. The renderer's only job is to supply its own
 * adapter. The adapter builds each row's views in OnCreateViewHolder from the view's font, padding
 * and color. OnBindViewHolder then fills in the item text before the base adapter applies
 * selection. The chevron glyph and its font family are looked up on first use and cached in the
 * adapter.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IxroVo.UI.Views;
using IxroVo.Fonts;

namespace IxroVo.Droid.Renderers
{
    public class TextItemsViewRenderer : SelectableItemsViewRenderer<TextItemsView, TextItemsViewRenderer.TextItemsViewAdapter, IItemsViewSource>
    {
        public TextItemsViewRenderer(Context context) : base(context)
        {
        }

        protected override TextItemsViewAdapter CreateAdapter()
        {
            return new TextItemsViewAdapter(ItemsView);
        }


        public class TextItemsViewAdapter : SelectableItemsViewAdapter<TextItemsView, IItemsViewSource>
        {
            /// <summary>
            /// Whichever property getter runs first fills both cached values together. If the
            /// lookup fails, both stay null and every later access tries again.
            /// </summary>
            string? _materialFontFamily;
            string? _materialChevronRight;

            protected string MaterialFontFamily
            {
                get
                {
                    if (_materialFontFamily == null)
                    {
                        if (FontHelper.TryGetFamilyAndText(Cms.IconFamily.Material, "chevron-right", out var fontFamily, out var fontText))
                        {
                            _materialFontFamily = fontFamily;
                            _materialChevronRight = fontText;
                        }
                    }
                    return _materialFontFamily;
                }
            }
            protected string? MaterialChevronRight
            {
                get
                {
                    if (_materialChevronRight == null)
                    {
                        if (FontHelper.TryGetFamilyAndText(Cms.IconFamily.Material, "chevron-right", out var fontFamily, out var fontText))
                        {
                            _materialFontFamily = fontFamily;
                            _materialChevronRight = fontText;
                        }
                    }
                    return _materialChevronRight;
                }
            }

            public TextItemsViewAdapter(TextItemsView textItemsView)
                : base(textItemsView)
            {
            }

            public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var context = parent.Context;
                // Fonts, padding and colors are applied when a row view is created, not when an
                // item is bound, so recycled rows keep the values they were built with.
                var font = Font.OfSize(ItemsView.FontFamily, ItemsView.FontSize);
                var linearLayout = new LinearLayout(context);
                // ItemPadding is given in device-independent units and is converted to pixels for
                // the platform layout.
                linearLayout.SetPadding(
                    (int)context.ToPixels(ItemsView.ItemPadding.Left),
                    (int)context.ToPixels(ItemsView.ItemPadding.Top),
                    (int)context.ToPixels(ItemsView.ItemPadding.Right),
                    (int)context.ToPixels(ItemsView.ItemPadding.Bottom));
                linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                linearLayout.Orientation = Orientation.Horizontal;

                var textView = new TextView(context);
                // A width of zero with weight 1 gives the text all the space the chevron leaves
                // over, so the chevron sits at the right edge at its natural width.
                textView.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                {
                    Weight = 1,
                    Gravity = GravityFlags.CenterVertical,
                };
                textView.Typeface = font.ToTypeface();
                textView.SetTextSize(ComplexUnitType.Sp, font.ToScaledPixel());

                linearLayout.AddView(textView);

                var chevronView = new TextView(context);
                chevronView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                {
                    Gravity = GravityFlags.CenterVertical,
                };
                chevronView.Text = MaterialChevronRight;
                // The chevron uses the icon font at the same size as the text, so the glyph and
                // the label scale together.
                chevronView.SetTypeface(
                                Font.OfSize(
                                    MaterialFontFamily,
                                    ItemsView.FontSize).ToTypeface(),
                                Android.Graphics.TypefaceStyle.Normal);
                chevronView.SetTextSize(ComplexUnitType.Sp, font.ToScaledPixel());

                linearLayout.AddView(chevronView);
                
                // With the default color neither view gets a color, so both keep the platform's
                // default text color.
                if (ItemsView.TextColor != Color.Default)
                {
                    textView.SetTextColor(ItemsView.TextColor.ToAndroid());
                    chevronView.SetTextColor(ItemsView.TextColor.ToAndroid());
                }

                // The holder keeps a reference to the text view, so binding can set the text
                // without searching the layout.
                return new TextItemViewHolder(linearLayout, textView);
            }

            public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
            {
                if (holder is TextItemViewHolder textItemViewHolder)
                {
                    // Each item is shown as its ToString result.
                    textItemViewHolder.TextView.Text = ItemsSource.GetItem(position).ToString();
                }

                // The base call comes after the text is set, and it applies the row's selection
                // state.
                base.OnBindViewHolder(holder, position);
            }
        }

        /// <summary>
        /// This holds one row, and selection is enabled unless the caller passes false.
        /// </summary>
        public class TextItemViewHolder : SelectableViewHolder
		{
			public TextView TextView { get; }

            public TextItemViewHolder(Android.Views.View view, TextView textView, bool isSelectionEnabled = true)
                : base(view, isSelectionEnabled)
            {
                TextView = textView;
            }
		}
	}
}
