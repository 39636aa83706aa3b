/*
 * Shows one of two views in the same space and swaps them with a two-stage rotation. The front and
 * back views are added as children of an inner layout that places every child at the same bounds,
 * and each view's visibility follows IsFlipped. Changing IsFlipped, directly or through
 * FlipCommand, calls SetFlipped. SetFlipped turns the control edge-on, swaps visibility, then
 * turns it back. Each half takes half of Duration and follows its half of Easing. The rotation
 * only runs once a handler has been attached and when animate is true; otherwise only visibility
 * changes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Mopups.Animations.Base;

namespace IxroVo.Cms
{
    public class FlipView : ContentView
    {
        public enum FlipOrientation
        {
            Horizontal,
            Vertical
        }

        public static readonly BindableProperty FrontViewProperty = BindableProperty.Create(
            "FrontView",
            typeof(View),
            typeof(FlipView),
            null,
            BindingMode.OneWay,
            null,
            FrontViewPropertyChanged
        );

        public static readonly BindableProperty BackViewProperty = BindableProperty.Create(
            "BackView",
            typeof(View),
            typeof(FlipView),
            null,
            BindingMode.OneWay,
            null,
            BackViewPropertyChanged
        );

        public static readonly BindableProperty IsFlippedProperty = BindableProperty.Create(
            "IsFlipped",
            typeof(bool),
            typeof(FlipView),
            false,
            BindingMode.OneWay,
            null,
            IsFlippedPropertyChanged
        );

        /// <summary>
        /// The value is forwarded to the inner layout, so measuring can include hidden faces and
        /// keep the control the same size on both sides.
        /// </summary>
        public static readonly BindableProperty IsHeightNormalizedProperty = BindableProperty.Create(
            "IsHeightNormalized",
            typeof(bool),
            typeof(FlipView),
            true,
            BindingMode.OneWay,
            null,
            (bindable, oldValue, newValue) => ((FlipView)bindable)._contentLayout.IsHeightNormalized = (bool)newValue
        );

        /// <summary>
        /// This is the time for the whole flip. Each half receives Duration / 2 by integer
        /// division, so 401 gives 200 per half.
        /// </summary>
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(
            "Duration",
            typeof(uint),
            typeof(FlipView),
            400u,
            BindingMode.OneWay,
            null
        );

        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            "Orientation",
            typeof(FlipOrientation),
            typeof(FlipView),
            FlipOrientation.Horizontal,
            BindingMode.OneWay,
            null
        );

        public static readonly BindableProperty EasingProperty = BindableProperty.Create(
            "Easing",
            typeof(Easing),
            typeof(FlipView),
            Easing.Linear,
            BindingMode.OneWay,
            null
        );

        readonly OverlappingLayout _contentLayout;

        public View FrontView
        {
            get => (View)GetValue(FrontViewProperty);
            set => SetValue(FrontViewProperty, value);
        }

        public View BackView
        {
            get => (View)GetValue(BackViewProperty);
            set => SetValue(BackViewProperty, value);
        }

        public bool IsFlipped
        {
            get => (bool)GetValue(IsFlippedProperty);
            set => SetValue(IsFlippedProperty, value);
        }

        public bool IsHeightNormalized
        {
            get => (bool)GetValue(IsHeightNormalizedProperty);
            set => SetValue(IsHeightNormalizedProperty, value);
        }

        public uint Duration
        {
            get => (uint)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public FlipOrientation Orientation
        {
            get => (FlipOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        [TypeConverter(typeof(EasingTypeConverter))]
        public Easing Easing
        {
            get => (Easing)GetValue(EasingProperty);
            set => SetValue(EasingProperty, value);
        }

        public ICommand FlipCommand { get; }

        public FlipView()
        {
            // Toggling the property routes the flip through IsFlippedPropertyChanged, so commands
            // and bindings follow the same path.
            FlipCommand = new Command(() => IsFlipped = !IsFlipped);

            // The layout is seeded from the property's default of true, because the change
            // callback does not fire for a default value.
            _contentLayout = new OverlappingLayout
            {
                IsHeightNormalized = IsHeightNormalized
            };

            Content = _contentLayout;
        }

        static void FrontViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The old face is removed before the new one is added, so replacing a face leaves no
            // stale child in the layout.
            if (oldValue is View oldView && bindable is FlipView owner)
                owner._contentLayout.Children.Remove(oldView);
            if (newValue is View view && bindable is FlipView flipView)
            {
                flipView._contentLayout.Children.Add(view);
                // The front face starts visible only when the control is not flipped.
                view.IsVisible = !flipView.IsFlipped;
            }
        }

        static void BackViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue is View oldView && bindable is FlipView owner)
                owner._contentLayout.Children.Remove(oldView);
            if (newValue is View view && bindable is FlipView flipView)
            {
                flipView._contentLayout.Children.Add(view);
                // The back face mirrors the front: it is visible only when the control is flipped.
                view.IsVisible = flipView.IsFlipped;
            }
        }

        static void IsFlippedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var flipView = (FlipView)bindable;
            // The returned task is not awaited, so the callback returns while the animation is
            // still running.
            flipView.SetFlipped((bool)newValue);
        }

        public async Task SetFlipped(bool isFlipped, bool animate = true)
        {
            if (isFlipped)
                await FlipFromFrontToBackAsync(animate);
            else
                await FlipFromBackToFrontAsync(animate);

            // The property is written back only when it differs. A call coming from the property
            // callback already matches, so it ends here. A direct call updates the property, which
            // re-enters SetFlipped through the callback. With both faces set, that second call
            // returns at once because the faces are already in place.
            if (IsFlipped != isFlipped)
                IsFlipped = isFlipped;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        bool _isOnScreen;

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
            // Until a handler exists, the flip methods skip rotation and only swap visibility.
            _isOnScreen = true;
        }

        async Task FlipFromFrontToBackAsync(bool animate)
        {
            // This returns early when only the back face is showing. If a face is null, this check
            // cannot confirm the state, so the swap goes ahead.
            if (BackView?.IsVisible == true && FrontView?.IsVisible != true)
                return;

            if (_isOnScreen && animate)
                await RotateFirstHalfAsync();

            if (FrontView != null)
                FrontView.IsVisible = false;

            if (BackView != null)
                BackView.IsVisible = true;

            if (_isOnScreen && animate)
                await RotateSecondHalfAsync();
        }

        async Task FlipFromBackToFrontAsync(bool animate)
        {
            // This is the same early return as for the back-to-front case, here when only the
            // front face is showing.
            if (FrontView?.IsVisible == true && BackView?.IsVisible != true)
                return;

            if (_isOnScreen && animate)
                await RotateFirstHalfAsync();

            if (BackView != null)
                BackView.IsVisible = false;

            if (FrontView != null)
                FrontView.IsVisible = true;

            if (_isOnScreen && animate)
                await RotateSecondHalfAsync();
        }

        /// <summary>
        /// Wraps one half of a full curve so it runs over 0..1 on its own. For the first half, t
        /// becomes t/2 and the output is doubled. For the second half, t becomes t/2 + 0.5 and the
        /// output becomes (e - 0.5) * 2. With Linear and t = 0.5, the first half gives 0.25 → 0.5
        /// and the second gives 0.75 → 0.5. The clamp keeps curves that overshoot inside 0..1.
        /// </summary>
        Easing GetHalfEasing(Easing easing, bool secondHalf)
        {
            return new Easing(value =>
            {
                double curveInput = value / 2.0;
                if (secondHalf)
                    curveInput += 0.5;
                double eased = easing.Ease(curveInput);

                if (secondHalf)
                    eased = (eased - 0.5) * 2.0;
                else
                    eased *= 2.0;

                return Math.Max(0.0, Math.Min(1.0, eased));
            });
        }

        async Task RotateFirstHalfAsync()
        {
            // Any running animation on this view is cancelled first, so a quick second flip starts
            // from the angle set below and not from a half-finished rotation.
            this.CancelAnimations();
            if (Orientation == FlipOrientation.Horizontal)
            {
                // Setting 360 and turning to 270 is a quarter turn that leaves the control
                // edge-on. At that point the face swap cannot be seen.
                this.RotationY = 360.0;
                await this.RotateYTo(270.0, Duration / 2, GetHalfEasing(Easing, false));
            }
            else
            {
                this.RotationX = 360.0;
                await this.RotateXTo(270.0, Duration / 2, GetHalfEasing(Easing, false));
            }
        }

        async Task RotateSecondHalfAsync()
        {
            this.CancelAnimations();
            if (Orientation == FlipOrientation.Horizontal)
            {
                // The second quarter starts at the other edge-on angle, 90, and turns down to 0.
                // The angle keeps falling, so the flip reads as one continuous turn.
                this.RotationY = 90.0;
                await this.RotateYTo(0, Duration / 2, GetHalfEasing(Easing, true));
            }
            else
            {
                this.RotationX = 90.0;
                await this.RotateXTo(0, Duration / 2, GetHalfEasing(Easing, true));
            }
        }


        #region class FlipView.OverlappingLayout

        class OverlappingLayout : Microsoft.Maui.Controls.Compatibility.Layout<View>
        {
            public bool IsHeightNormalized { get; set; }

            /// <summary>
            /// Returns the largest width and the largest height found across the counted children.
            /// With IsHeightNormalized, every child counts; otherwise only visible ones do. For
            /// example, a hidden 100×50 front and a visible 80×120 back give 100×120 normalized and
            /// 80×120 otherwise. The minimum request is 20×20.
            /// </summary>
            protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            {
                var width = Microsoft.Maui.Graphics.Size.Zero;
                foreach (var child in Children)
                {
                    if (IsHeightNormalized || child.IsVisible)
                    {
                        var measure = child.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins);
                        width = new Microsoft.Maui.Graphics.Size(Math.Max(width.Width, measure.Request.Width), Math.Max(width.Height, measure.Request.Height));
                    }
                }

                return new SizeRequest(width, new Microsoft.Maui.Graphics.Size(20, 20));
            }

            protected override void LayoutChildren(double x, double y, double width, double height)
            {
                foreach (var child in Children)
                {
                    // Every child gets the full bounds, so the two faces overlap exactly and the
                    // swap does not shift the content.
                    child.Layout(new Microsoft.Maui.Graphics.Rect(x, y, width, height));
                }
            }
        }
        #endregion
    }
}
