// Stand-in for the AlohaKit.Animations library (not served here): the stock animations, the story
// board and the triggers and behaviors that start them, which the app re-exposes for server XAML.
// Each animation is a MAUI Animation of the target's own properties; the shapes (how far a jump
// goes, how a bounce overshoots) are written from the names, not taken from the library.

using AlohaKit.Animations.Helpers;

namespace AlohaKit.Animations
{
    /// <summary>Fades the target to <see cref="Opacity"/>.</summary>
    public class FadeToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final opacity.</summary>
        public double Opacity { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Opacity = v, Target.Opacity, Opacity ) );
    }

    /// <summary>Fades the target in from transparent.</summary>
    public class FadeInAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Opacity = v, 0, 1 ) );
    }

    /// <summary>Fades the target out to transparent.</summary>
    public class FadeOutAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Opacity = v, Target.Opacity, 0 ) );
    }

    /// <summary>Scales the target to <see cref="Scale"/>.</summary>
    public class ScaleToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final scale.</summary>
        public double Scale { get; set; } = 1;

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Scale = v, Target.Scale, Scale ) );
    }

    /// <summary>Scales the target by <see cref="Scale"/> more than it is now.</summary>
    public class RelScaleToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the scale added.</summary>
        public double Scale { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Scale = v, Target.Scale, Target.Scale + Scale ) );
    }

    /// <summary>Rotates the target to <see cref="Rotation"/> degrees, starting from 0 when it is already there.</summary>
    public class RotateToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final rotation in degrees.</summary>
        public double Rotation { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Rotation = v, Target.Rotation == Rotation ? 0 : Target.Rotation, Rotation ) );
    }

    /// <summary>Rotates the target by <see cref="Rotation"/> more degrees.</summary>
    public class RelRotateToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the degrees added.</summary>
        public double Rotation { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.Rotation = v, Target.Rotation, Target.Rotation + Rotation ) );
    }

    /// <summary>Rotates the target about its X axis to <see cref="Rotation"/> degrees.</summary>
    public class RotateXToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final rotation in degrees.</summary>
        public double Rotation { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.RotationX = v, Target.RotationX, Rotation ) );
    }

    /// <summary>Rotates the target about its Y axis to <see cref="Rotation"/> degrees.</summary>
    public class RotateYToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final rotation in degrees.</summary>
        public double Rotation { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.RotationY = v, Target.RotationY, Rotation ) );
    }

    /// <summary>Moves the target to <see cref="TranslateX"/>, <see cref="TranslateY"/>.</summary>
    public class TranslateToAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final horizontal offset.</summary>
        public double TranslateX { get; set; }

        /// <summary>Gets or sets the final vertical offset.</summary>
        public double TranslateY { get; set; }

        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 1, new Animation( v => Target.TranslationX = v, Target.TranslationX, TranslateX ) },
            { 0, 1, new Animation( v => Target.TranslationY = v, Target.TranslationY, TranslateY ) }
        } );
    }

    /// <summary>Blends the target's background color to <see cref="ToColor"/>.</summary>
    public class ColorAnimation : AnimationBase
    {
        /// <summary>Gets or sets the final background color.</summary>
        public Color ToColor { get; set; } = Colors.Transparent;

        /// <inheritdoc/>
        protected override Task BeginAnimation()
        {
            var from = Target.BackgroundColor ?? Colors.Transparent;

            return Run( new Animation( v => Target.BackgroundColor = AnimationHelper.GetColorValue( from, ToColor, v ) ) );
        }
    }

    /// <summary>Grows the target in from small and transparent, overshooting a little.</summary>
    public class BounceInAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 0.5, new Animation( v => Target.Opacity = v, 0, 1 ) },
            { 0, 0.6, new Animation( v => Target.Scale = v, 0.3, 1.1 ) },
            { 0.6, 1, new Animation( v => Target.Scale = v, 1.1, 1 ) }
        } );
    }

    /// <summary>Swells the target a little, then shrinks it out to transparent.</summary>
    public class BounceOutAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 0.4, new Animation( v => Target.Scale = v, 1, 1.1 ) },
            { 0.4, 1, new Animation( v => Target.Scale = v, 1.1, 0.3 ) },
            { 0.5, 1, new Animation( v => Target.Opacity = v, 1, 0 ) }
        } );
    }

    /// <summary>Turns the target once round its Y axis.</summary>
    public class FlipAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation( v => Target.RotationY = v, 0, 360 ) );
    }

    /// <summary>Beats the target twice, like a heart.</summary>
    public class HeartAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 0.25, new Animation( v => Target.Scale = v, 1, 1.3 ) },
            { 0.25, 0.5, new Animation( v => Target.Scale = v, 1.3, 1 ) },
            { 0.5, 0.75, new Animation( v => Target.Scale = v, 1, 1.3 ) },
            { 0.75, 1, new Animation( v => Target.Scale = v, 1.3, 1 ) }
        } );
    }

    /// <summary>Makes the target jump up and land.</summary>
    public class JumpAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 0.5, new Animation( v => Target.TranslationY = v, 0, -30, Microsoft.Maui.Easing.SinOut ) },
            { 0.5, 1, new Animation( v => Target.TranslationY = v, -30, 0, Microsoft.Maui.Easing.SinIn ) }
        } );
    }

    /// <summary>Shakes the target from side to side.</summary>
    public class ShakeAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 0.2, new Animation( v => Target.TranslationX = v, 0, -15 ) },
            { 0.2, 0.4, new Animation( v => Target.TranslationX = v, -15, 15 ) },
            { 0.4, 0.6, new Animation( v => Target.TranslationX = v, 15, -10 ) },
            { 0.6, 0.8, new Animation( v => Target.TranslationX = v, -10, 10 ) },
            { 0.8, 1, new Animation( v => Target.TranslationX = v, 10, 0 ) }
        } );
    }

    /// <summary>Swings the target in about its Y axis, like a turnstile.</summary>
    public class TurnstileInAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 1, new Animation( v => Target.RotationY = v, 80, 0 ) },
            { 0, 0.2, new Animation( v => Target.Opacity = v, 0, 1 ) }
        } );
    }

    /// <summary>Swings the target out about its Y axis, like a turnstile.</summary>
    public class TurnstileOutAnimation : AnimationBase
    {
        /// <inheritdoc/>
        protected override Task BeginAnimation() => Run( new Animation
        {
            { 0, 1, new Animation( v => Target.RotationY = v, 0, -80 ) },
            { 0.8, 1, new Animation( v => Target.Opacity = v, 1, 0 ) }
        } );
    }

    /// <summary>
    /// Runs its animations one after another; an animation without a target animates the story
    /// board's target.
    /// </summary>
    [ContentProperty( nameof( Animations ) )]
    public class StoryBoard : AnimationBase
    {
        /// <summary>Gets the animations, in the order they run.</summary>
        public IList<AnimationBase> Animations { get; } = new List<AnimationBase>();

        /// <inheritdoc/>
        protected override async Task BeginAnimation()
        {
            foreach ( var animation in Animations )
            {
                animation.Target ??= Target;
                await animation.Begin();
            }
        }
    }

    /// <summary>A trigger action that starts <see cref="Animation"/> on the element the trigger belongs to (unless the animation has a target).</summary>
    public class BeginAnimation : TriggerAction<VisualElement>
    {
        /// <summary>Gets or sets the animation to start.</summary>
        public AnimationBase Animation { get; set; }

        /// <inheritdoc/>
        protected override async void Invoke( VisualElement sender )
        {
            if ( Animation != null )
            {
                Animation.Target ??= sender;
                await Animation.Begin();
            }
        }
    }

    /// <summary>A trigger action that stops <see cref="Animation"/>.</summary>
    public class EndAnimation : TriggerAction<VisualElement>
    {
        /// <summary>Gets or sets the animation to stop.</summary>
        public AnimationBase Animation { get; set; }

        /// <inheritdoc/>
        protected override void Invoke( VisualElement sender )
        {
            Animation?.End();
        }
    }

    /// <summary>A behavior that starts <see cref="Animation"/> on its element as it is attached.</summary>
    public class BeginAnimationBehavior : Behavior<VisualElement>
    {
        /// <summary>Gets or sets the animation to start.</summary>
        public AnimationBase Animation { get; set; }

        /// <inheritdoc/>
        protected override async void OnAttachedTo( VisualElement bindable )
        {
            base.OnAttachedTo( bindable );

            if ( Animation != null )
            {
                Animation.Target ??= bindable;
                await Animation.Begin();
            }
        }
    }

    /// <summary>A behavior that stops <see cref="Animation"/> as it is attached.</summary>
    public class EndAnimationBehavior : Behavior<VisualElement>
    {
        /// <summary>Gets or sets the animation to stop.</summary>
        public AnimationBase Animation { get; set; }

        /// <inheritdoc/>
        protected override void OnAttachedTo( VisualElement bindable )
        {
            base.OnAttachedTo( bindable );
            Animation?.End();
        }
    }

    /// <summary>
    /// A content view whose content fades and slides up into place when the view is first given
    /// a parent.
    /// </summary>
    public class EntranceTransition : ContentView
    {
        private bool _shown;

        /// <summary>Gets or sets the length of the entrance in milliseconds.</summary>
        public string Duration { get; set; } = "500";

        /// <inheritdoc/>
        protected override async void OnParentSet()
        {
            base.OnParentSet();

            if ( _shown || Parent == null || Content == null )
            {
                return;
            }

            _shown = true;
            await new Entrance { Target = Content, Duration = Duration }.Begin();
        }

        /// <summary>The entrance: a fade in while sliding up 40 points.</summary>
        private class Entrance : AnimationBase
        {
            /// <inheritdoc/>
            protected override Task BeginAnimation() => Run( new Animation
            {
                { 0, 1, new Animation( v => Target.Opacity = v, 0, 1 ) },
                { 0, 1, new Animation( v => Target.TranslationY = v, 40, 0, Microsoft.Maui.Easing.CubicOut ) }
            } );
        }
    }

    /// <summary>
    /// A behavior that keeps the scroll position of its scroll view in <see cref="ScrollX"/> and
    /// <see cref="ScrollY"/>, so other views can bind their animation to it.
    /// </summary>
    public class ScrollViewScrollBehavior : Behavior<ScrollView>
    {
        /// <summary>Bindable property for <see cref="ScrollX"/>.</summary>
        public static readonly BindableProperty ScrollXProperty = BindableProperty.Create( nameof( ScrollX ), typeof( double ), typeof( ScrollViewScrollBehavior ), 0.0, BindingMode.OneWayToSource );

        /// <summary>Bindable property for <see cref="ScrollY"/>.</summary>
        public static readonly BindableProperty ScrollYProperty = BindableProperty.Create( nameof( ScrollY ), typeof( double ), typeof( ScrollViewScrollBehavior ), 0.0, BindingMode.OneWayToSource );

        /// <summary>Gets the horizontal scroll position.</summary>
        public double ScrollX
        {
            get => ( double ) GetValue( ScrollXProperty );
            set => SetValue( ScrollXProperty, value );
        }

        /// <summary>Gets the vertical scroll position.</summary>
        public double ScrollY
        {
            get => ( double ) GetValue( ScrollYProperty );
            set => SetValue( ScrollYProperty, value );
        }

        /// <inheritdoc/>
        protected override void OnAttachedTo( ScrollView bindable )
        {
            base.OnAttachedTo( bindable );
            bindable.Scrolled += OnScrolled;
        }

        /// <inheritdoc/>
        protected override void OnDetachingFrom( ScrollView bindable )
        {
            bindable.Scrolled -= OnScrolled;
            base.OnDetachingFrom( bindable );
        }

        /// <summary>
        /// Copies the scroll position.
        /// </summary>
        private void OnScrolled( object sender, ScrolledEventArgs e )
        {
            ScrollX = e.ScrollX;
            ScrollY = e.ScrollY;
        }
    }
}
