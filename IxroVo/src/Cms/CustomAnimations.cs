using AlohaKit.Animations;
using Microsoft.Maui.Animations;
using System;
using System.Reflection;
using System.Threading.Tasks;
using AlohaKit.Animations.Helpers;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Animation = Microsoft.Maui.Controls.Animation;

namespace IxroVo.Cms
{
    /// <summary>
    ///  Animates conditionally progress only a double property
    /// </summary>
    public class AnimateProgressDouble : AnimateProgress<double>
    {
        /// <summary>
        ///  Bindable property for Multiply
        /// </summary>
        public static readonly BindableProperty MultiplyProperty =
            BindableProperty.Create(nameof(Multiply), typeof(double), typeof(AnimateProgressDouble), 1.0d, BindingMode.OneWay);
        
        /// <summary>
        ///  Gets or sets a multiplier value
        /// </summary>
        public double Multiply
        {
            get { return (double)GetValue(MultiplyProperty); }
            set { SetValue(MultiplyProperty, value); }
        }

        /// <summary>
        ///  Animates progress value and update property if it is a double property
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override double GetAnimationValue(double progress)
        {
            // Linear interpolation, then scaling. For example, From 0, To 10, progress 0.5 and
            // Multiply 2 gives 10.
            return (progress * (To - From) + From) * Multiply;
        }     
    }

    /// <summary>
    ///  Animates conditionally progress only an int property
    /// </summary>
    public class AnimateProgressInt : AnimateProgress<int>
    {
        /// <summary>
        ///  Bindable property for Multiply
        /// </summary>
        public static readonly BindableProperty MultiplyProperty =
            BindableProperty.Create(nameof(Multiply), typeof(double), typeof(AnimateProgressDouble), 1.0d, BindingMode.OneWay);

        /// <summary>
        ///  Gets or sets a multiplier value
        /// </summary>
        public double Multiply
        {
            get { return (double)GetValue(MultiplyProperty); }
            set { SetValue(MultiplyProperty, value); }
        }

        /// <summary>
        ///  Animates progress value and update property if it is a int property
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override int GetAnimationValue(double progress)
        {
            // To - From is computed in int, and the cast truncates toward zero. For example, From
            // 0, To 5 and progress 0.5 gives 2.
            return (int)((progress * (To - From) + From) * Multiply);
        }
    }

    /// <summary>
    ///  Animates conditionally progress only a CornerRadius property
    /// </summary>
    public class AnimateProgressCornerRadius : AnimateProgress<CornerRadius>
    {
        /// <summary>
        ///  Animates progress value and update property if it is a CornerRadius property
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override CornerRadius GetAnimationValue(double progress)
        {
            // Each corner is interpolated on its own. A progress of 0 yields From and 1 yields To.
            double topLeft = progress * (To.TopLeft - From.TopLeft) + From.TopLeft;
            double topRight = progress * (To.TopRight - From.TopRight) + From.TopRight;
            double bottomLeft = progress * (To.BottomLeft - From.BottomLeft) + From.BottomLeft;
            double bottomRight = progress * (To.BottomRight - From.BottomRight) + From.BottomRight;

            return new CornerRadius(topLeft, topRight, bottomLeft, bottomRight);
        }
    }

    /// <summary>
    ///  Animates conditionally progress only a Thickness property
    /// </summary>
    public class AnimateProgressThickness : AnimateProgress<Thickness>
    {
        /// <summary>
        ///  Animates progress value and update property if it is a Thickness property
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override Thickness GetAnimationValue(double progress)
        {
            // Each side is interpolated independently, in the same way as the corner radius.
            double Left = progress * (To.Left - From.Left) + From.Left;
            double Top = progress * (To.Top - From.Top) + From.Top;
            double Right = progress * (To.Right - From.Right) + From.Right;
            double Bottom = progress * (To.Bottom - From.Bottom) + From.Bottom;

            return new Thickness(Left, Top, Right, Bottom);
        }
    }

    /// <summary>
    ///  Animates conditionally progress only a Color property
    /// </summary>
    public class AnimateProgressColor : AnimateProgress<Color>
    {
        /// <summary>
        ///  Animates progress value and update property if it is a Color property
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override Color GetAnimationValue(double progress)
        {
            // If only one color is set, that color is returned for every progress, so no blending
            // happens.
            if (From == null)
            {
                return To;
            }

            if (To == null)
            {
                return From;
            }

            // Only red, green and blue are interpolated. The three-component Color constructor
            // gives a fully opaque result, so From and To alpha is ignored.
            double r = (To.Red - From.Red) * progress;
            double g = (To.Green - From.Green) * progress;
            double b = (To.Blue - From.Blue) * progress;

            double red = From.Red + r;
            double green = From.Green + g;
            double blue = From.Blue + b;

            return new Color((float)red, (float)green, (float)blue);
        }
    }

    /// <summary>
    /// Abstract animation for animations related to modifying the values of properties
    /// </summary>
    /// <typeparam name="T">Property data type</typeparam>
    public abstract class AnimateProperty<T> : AnimationBase
    {
        /// <summary>
        /// Bindable porperty for Property
        /// </summary>
        public static readonly BindableProperty PropertyProperty =
            BindableProperty.Create(nameof(Property), typeof(string), typeof(AnimateProperty<T>), string.Empty);

        /// <summary>
        /// Gets or sets the initial value of a target animation property
        /// </summary>
        public T From { get; set; }

        /// <summary>
        /// Gets or sets the final value of an animated property
        /// </summary>
        public T To { get; set; }

        /// <summary>
        /// Gets or sets the name of the target animation property
        /// </summary>
        public string Property
        {
            get { return (string)GetValue(PropertyProperty); }
            set { SetValue(PropertyProperty, value); }
        }
        private PropertyInfo _propertyInfo;
        /// <summary>
        /// Gets animated property information
        /// </summary>
        protected PropertyInfo PropertyInfo
        {
            get
            {
                if (_propertyInfo == null && Target != null)
                {
                    _propertyInfo = Target.GetType().GetProperty(Property, BindingFlags.Instance | BindingFlags.Public);
                }

                return _propertyInfo;
            }
        }

        /// <summary>
        /// Gets the value of the property based on an animation progress range between From and To
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected abstract T GetAnimationValue(double progress);

        /// <summary>
        /// Initiates animation if we have a valid IAnimatable target
        /// </summary>
        protected override Task BeginAnimation()
        {
            // Without a target or a resolvable property, the animation completes at once with no
            // effect.
            if (Target == null || PropertyInfo == null)
            {
                return Task.CompletedTask;
            }

            // The start value is resolved before scheduling, while the target's current value
            // still reflects the state before the animation.
            SetDefaultFrom();
            return Task.Run(() =>
            {
                // Animate and the property setter must run on the UI thread. The returned task
                // completes once the work is queued, not when the animation ends.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Captured so the callback keeps using this target and property for every
                    // frame.
                    var target = Target;
                    var pi = PropertyInfo;

                    var anim = new Animation(progress => pi.SetValue(target, GetAnimationValue(progress)), 0, 1);

                    // The handle name includes the property, so starting another animation on the
                    // same property of the same view replaces the running one. Frames are 16 ms
                    // apart.
                    Target.Animate($"Property_{Property}", anim, 16, Convert.ToUInt32(Duration), EasingHelper.GetEasing(Easing));
                });
            });
        }

        protected void SetDefaultFrom()
        {
            if (From is not null)
            {
                // A From left at its default value means "start from the current property value".
                // For value types the null check always passes. For Color, a null From skips this
                // step.
                this.From = this.From.Equals(default(T)) ? (T)PropertyInfo.GetValue(Target) : this.From;
            }
        }
    }

    /// <summary>
    /// Represents an animation targeting an integer property
    /// </summary>
    public class IntAnimation : AnimateProperty<int>
    {
        /// <summary>
        /// Get a value for an animated property between From and To at a progress point
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override int GetAnimationValue(double progress)
        {
            return AnimationHelper.GetIntValue(From, To, progress);
        }
    }

    /// <summary>
    /// Represents an animation targeting a double property
    /// </summary>
    public class DoubleAnimation : AnimateProperty<double>
    {
        /// <summary>
        /// Get a value for an animated property between From and To at a progress point
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override double GetAnimationValue(double progress)
        {
            return AnimationHelper.GetDoubleValue(From, To, progress);
        }
    }

    /// <summary>
    /// Represents an animation targeting a color property
    /// </summary>
    public class ColorAnimation : AnimateProperty<Color>
    {
        /// <summary>
        /// Get a value for an animated property between From and To at a progress point
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override Color GetAnimationValue(double progress)
        {
            if (From is null)
            {
                // A missing start color fades in from transparent. This assignment persists for
                // later frames and runs.
                From = Colors.Transparent;
            }

            return AnimationHelper.GetColorValue(From, To, progress);
        }
    }

    /// <summary>
    /// Represents an animation targeting a CornerRadius property
    /// </summary>
    public class CornerRadiusAnimation : AnimateProperty<CornerRadius>
    {
        /// <summary>
        /// Get a value for an animated property between From and To at a progress point
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override CornerRadius GetAnimationValue(double progress)
        {
            return AnimationHelper.GetCornerRadiusValue(From, To, progress);
        }
    }

    /// <summary>
    /// Represents an animation targeting a Thickness property
    /// </summary>
    public class ThicknessAnimation : AnimateProperty<Thickness>
    {
        /// <summary>
        /// Get a value for an animated property between From and To at a progress point
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        protected override Thickness GetAnimationValue(double progress)
        {
            return AnimationHelper.GetThicknessValue(From, To, progress);
        }
    }

    /// <summary>
    /// Empty subclasses expose the library's stock animations under this namespace, so page markup
    /// can reference them from one namespace.
    /// </summary>
    public class BounceInAnimation : AlohaKit.Animations.BounceInAnimation { }
    public class BounceOutAnimation : AlohaKit.Animations.BounceOutAnimation { }
    public class BackgroundColorAnimation : AlohaKit.Animations.ColorAnimation { }
    public class FadeInAnimation : AlohaKit.Animations.FadeInAnimation { }
    public class FadeOutAnimation : AlohaKit.Animations.FadeOutAnimation { }
    public class FadeToAnimation : AlohaKit.Animations.FadeToAnimation { }
    public class FlipAnimation : AlohaKit.Animations.FlipAnimation { }
    public class HeartAnimation : AlohaKit.Animations.HeartAnimation { }
    public class JumpAnimation : AlohaKit.Animations.JumpAnimation { }
    public class RelRotateToAnimation : AlohaKit.Animations.RelRotateToAnimation { }
    public class RelScaleToAnimation : AlohaKit.Animations.RelScaleToAnimation { }
    public class RotateToAnimation : AlohaKit.Animations.RotateToAnimation { }
    public class RotateXToAnimation : AlohaKit.Animations.RotateXToAnimation { }
    public class RotateYToAnimation : AlohaKit.Animations.RotateYToAnimation { }
    public class ScaleToAnimation : AlohaKit.Animations.ScaleToAnimation { }
    public class ShakeAnimation : AlohaKit.Animations.ShakeAnimation { }
    public class GroupAnimation : AlohaKit.Animations.StoryBoard { }
    public class TranslateToAnimation : AlohaKit.Animations.TranslateToAnimation { }
    public class TurnstileInAnimation : AlohaKit.Animations.TurnstileInAnimation { }
    public class TurnstileOutAnimation : AlohaKit.Animations.TurnstileOutAnimation { }

    /// <summary>
    /// Triggers and behaviors from the library, re-exposed in the same way as the animations above.
    /// </summary>
    public class BeginAnimationBehavior : AlohaKit.Animations.BeginAnimationBehavior { }
    public class EndAnimationBehavior : AlohaKit.Animations.EndAnimationBehavior { }
    public class EntranceTransition : AlohaKit.Animations.EntranceTransition { }
    public class ScrollViewScrollBehavior : AlohaKit.Animations.ScrollViewScrollBehavior { }

    public class BeginAnimation : AlohaKit.Animations.BeginAnimation { }
    public class EndAnimation : AlohaKit.Animations.EndAnimation { }
}
