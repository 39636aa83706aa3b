using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// This object defines the parameters to be used by the ScrollToVisible action.
    /// </summary>
    public class ScrollToVisibleParameters : BindableObject, IMarkupExtension<ScrollToVisibleParameters>
    {
        /// <summary>
        /// BindableProperty for the <see cref="Anchor"/>.
        /// </summary>
        public static readonly BindableProperty AnchorProperty =
            BindableProperty.Create(
                nameof( Anchor ),
                typeof( VisualElement ),
                typeof( ScrollToVisibleParameters ),
                null,
                BindingMode.TwoWay );

        /// <summary>
        /// The anchor that should be visible on the page. The page must be wrapped
        /// in a ScrollView via a ScrollToVisibleWrapper for this to properly work.
        /// </summary>
        public VisualElement Anchor
        {
            // Defaults to null, so no element is named until markup sets one.
            get => ( VisualElement ) GetValue( AnchorProperty );
            set => SetValue( AnchorProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="Animated"/>.
        /// </summary>
        public static readonly BindableProperty AnimatedProperty =
            BindableProperty.Create(
                nameof( Animated ),
                typeof( bool ),
                typeof( ScrollToVisibleParameters ),
                true,
                BindingMode.TwoWay );

        /// <summary>
        /// True if the scroll operation should be animated.
        /// </summary>
        public bool Animated
        {
            // Defaults to true; set False to jump without animation.
            get => ( bool ) GetValue( AnimatedProperty );
            set => SetValue( AnimatedProperty, value );
        }

        /// <summary>
        /// BindableProperty for the <see cref="Delay"/>.
        /// </summary>
        public static readonly BindableProperty DelayProperty =
            BindableProperty.Create(
                nameof( Delay ),
                typeof( int ),
                typeof( ScrollToVisibleParameters ),
                0,
                BindingMode.TwoWay );

        /// <summary>
        /// The number of milliseconds to wait until scrolling. If the anchor has
        /// just changed visibility then the scroller may not have recalculated its
        /// position yet. This delay allows that to occur before scrolling to the
        /// anchor.
        /// </summary>
        public int Delay
        {
            // Defaults to 0, meaning the scroll is not held back. A value such as 250 waits a
            // quarter second, giving a just-shown anchor time to take its place.
            get => ( int ) GetValue( DelayProperty );
            set => SetValue( DelayProperty, value );
        }

        /// <summary>
        /// The position to scroll the anchor to.
        /// </summary>
        public ScrollToPosition Position { get; set; } = ScrollToPosition.MakeVisible;

        /// <summary>
        /// Provides a value to be used as the binding source.
        /// </summary>
        /// <param name="serviceProvider">Provides services for markup extensions.</param>
        public ScrollToVisibleParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Position, unlike the other values, is a plain property, so markup can give it only a
            // literal value, not a binding; it defaults to MakeVisible.
            return this;
        }

        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ProvideValue( serviceProvider );
        }
    }
}
