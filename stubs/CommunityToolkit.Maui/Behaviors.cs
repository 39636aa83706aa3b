// Stand-in for CommunityToolkit.Maui's behaviors (not served here): UserStoppedTypingBehavior (runs
// a command once the user pauses typing) and TouchBehavior (runs a command on a tap, with a pressed
// effect), and the keyboard extension that hands on to MAUI's own soft input API.

using System.Windows.Input;

[assembly: XmlnsDefinition( "http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors" )]
[assembly: XmlnsDefinition( "http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views" )]

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Runs <see cref="Command"/> when the text of the input view has not changed for
    /// <see cref="StoppedTypingTimeThreshold"/> milliseconds.
    /// </summary>
    public class UserStoppedTypingBehavior : Behavior<InputView>
    {
        /// <summary>Bindable property for <see cref="Command"/>.</summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( UserStoppedTypingBehavior ) );

        /// <summary>Bindable property for <see cref="CommandParameter"/>.</summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( UserStoppedTypingBehavior ) );

        private InputView _view;

        private Timer _timer;

        /// <summary>
        /// Gets or sets the command to run; its parameter is <see cref="CommandParameter"/>, or
        /// the text when that is not set.
        /// </summary>
        public ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>
        /// Gets or sets the parameter passed to <see cref="Command"/>.
        /// </summary>
        public object CommandParameter
        {
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }

        /// <summary>
        /// Gets or sets the pause, in milliseconds, after which the command runs.
        /// </summary>
        public int StoppedTypingTimeThreshold { get; set; } = 1000;

        /// <summary>
        /// Gets or sets the fewest characters the text must have for the command to run.
        /// </summary>
        public int MinimumLengthThreshold { get; set; }

        /// <summary>
        /// Gets or sets whether the keyboard is dismissed when the command runs.
        /// </summary>
        public bool ShouldDismissKeyboardAutomatically { get; set; }

        /// <inheritdoc/>
        protected override void OnAttachedTo( InputView bindable )
        {
            base.OnAttachedTo( bindable );
            _view = bindable;
            _timer = new Timer( _ => _view?.Dispatcher.Dispatch( OnStoppedTyping ) );
            bindable.TextChanged += OnTextChanged;
        }

        /// <inheritdoc/>
        protected override void OnDetachingFrom( InputView bindable )
        {
            bindable.TextChanged -= OnTextChanged;
            _timer.Dispose();
            _view = null;
            base.OnDetachingFrom( bindable );
        }

        /// <summary>
        /// Restarts the wait on every change of the text.
        /// </summary>
        private void OnTextChanged( object sender, TextChangedEventArgs e )
        {
            _timer.Change( StoppedTypingTimeThreshold, Timeout.Infinite );
        }

        /// <summary>
        /// Runs the command once the wait is over.
        /// </summary>
        private void OnStoppedTyping()
        {
            var text = _view?.Text ?? string.Empty;
            var parameter = CommandParameter ?? text;

            if ( _view == null || text.Length < MinimumLengthThreshold || Command?.CanExecute( parameter ) != true )
            {
                return;
            }

            if ( ShouldDismissKeyboardAutomatically )
            {
                _view.Unfocus();
            }

            Command.Execute( parameter );
        }
    }

    /// <summary>
    /// Runs <see cref="Command"/> when the view is tapped, first shrinking and fading the view to
    /// <see cref="PressedScale"/> and <see cref="PressedOpacity"/> and back.
    /// </summary>
    public class TouchBehavior : Behavior<View>
    {
        /// <summary>Bindable property for <see cref="Command"/>.</summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( TouchBehavior ) );

        /// <summary>Bindable property for <see cref="CommandParameter"/>.</summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( TouchBehavior ) );

        /// <summary>Bindable property for <see cref="PressedScale"/>.</summary>
        public static readonly BindableProperty PressedScaleProperty = BindableProperty.Create( nameof( PressedScale ), typeof( double ), typeof( TouchBehavior ), 1.0 );

        /// <summary>Bindable property for <see cref="PressedOpacity"/>.</summary>
        public static readonly BindableProperty PressedOpacityProperty = BindableProperty.Create( nameof( PressedOpacity ), typeof( double ), typeof( TouchBehavior ), 1.0 );

        private readonly TapGestureRecognizer _tap;

        private View _view;

        /// <summary>
        /// Creates the behavior.
        /// </summary>
        public TouchBehavior()
        {
            _tap = new TapGestureRecognizer { Command = new Command( OnTapped ) };
        }

        /// <summary>Gets or sets the command run on a tap.</summary>
        public ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>Gets or sets the parameter passed to <see cref="Command"/>.</summary>
        public object CommandParameter
        {
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }

        /// <summary>Gets or sets the scale of the view while pressed.</summary>
        public double PressedScale
        {
            get => ( double ) GetValue( PressedScaleProperty );
            set => SetValue( PressedScaleProperty, value );
        }

        /// <summary>Gets or sets the opacity of the view while pressed.</summary>
        public double PressedOpacity
        {
            get => ( double ) GetValue( PressedOpacityProperty );
            set => SetValue( PressedOpacityProperty, value );
        }

        /// <inheritdoc/>
        protected override void OnAttachedTo( View bindable )
        {
            base.OnAttachedTo( bindable );
            _view = bindable;
            bindable.GestureRecognizers.Add( _tap );
        }

        /// <inheritdoc/>
        protected override void OnDetachingFrom( View bindable )
        {
            bindable.GestureRecognizers.Remove( _tap );
            _view = null;
            base.OnDetachingFrom( bindable );
        }

        /// <summary>
        /// Plays the pressed effect and runs the command.
        /// </summary>
        private async void OnTapped()
        {
            var view = _view;
            var scale = view.Scale;
            var opacity = view.Opacity;
            var press = new Animation
            {
                { 0, 0.5, new Animation( v => view.Scale = v, scale, scale * PressedScale ) },
                { 0, 0.5, new Animation( v => view.Opacity = v, opacity, opacity * PressedOpacity ) },
                { 0.5, 1, new Animation( v => view.Scale = v, scale * PressedScale, scale ) },
                { 0.5, 1, new Animation( v => view.Opacity = v, opacity * PressedOpacity, opacity ) }
            };

            await Animator.RunAsync( view, nameof( TouchBehavior ), press, 200 );

            if ( Command?.CanExecute( CommandParameter ) == true )
            {
                Command.Execute( CommandParameter );
            }
        }
    }

    /// <summary>
    /// Runs MAUI animations with the animation manager of the app's MAUI context, or with a
    /// ticker of its own when the view has no context.
    /// </summary>
    internal static class Animator
    {
        private static Microsoft.Maui.Animations.IAnimationManager _fallbackManager;

        /// <summary>
        /// Runs an animation on a view and completes when it ends.
        /// </summary>
        public static Task RunAsync( VisualElement view, string name, Animation animation, uint length )
        {
            var context = view.Handler?.MauiContext ?? Application.Current?.Handler?.MauiContext;
            var manager = context?.Services.GetService( typeof( Microsoft.Maui.Animations.IAnimationManager ) ) as Microsoft.Maui.Animations.IAnimationManager
                ?? ( _fallbackManager ??= new Microsoft.Maui.Animations.AnimationManager( new Microsoft.Maui.Animations.Ticker() ) );
            var done = new TaskCompletionSource<bool>();

            view.Animate( name, x => x, animation.GetCallback(), 16, length, Easing.Linear, ( v, cancelled ) => done.TrySetResult( cancelled ), null, manager );

            return done.Task;
        }
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    /// <summary>
    /// Keyboard helpers for text inputs.
    /// </summary>
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Asks the platform to show the soft keyboard for a text input. This device has no
        /// on-screen keyboard (MAUI's SoftInputExtensions has no platform here): the input takes
        /// the focus, which the keyboard would follow.
        /// </summary>
        /// <param name="textInput">The text input.</param>
        /// <param name="token">Cancels the request.</param>
        /// <returns><c>true</c> when the input has the focus.</returns>
        public static Task<bool> ShowKeyboardAsync( this ITextInput textInput, CancellationToken token = default )
        {
            if ( textInput is IView view && !token.IsCancellationRequested )
            {
                view.IsFocused = true;
            }

            return Task.FromResult( textInput is IView { IsFocused: true } );
        }
    }
}
