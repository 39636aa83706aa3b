using System;
using System.ComponentModel;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.Cms
{
    /// <summary>
    /// A UI Control to handle user's images initials or just a default silhoette
    /// </summary>
    public class LoginStatusPhoto : ContentView
    {
        /// <summary>
        /// Which photo is being shown.
        /// </summary>
        private enum PhotoType
        {
            NotLoggedIn,
            LoggedInNoPhoto,
            ProfilePhoto
        }

        #region Bindable Properties

        /// <summary>
        /// The backing store for the <see cref="NotLoggedInPhotoSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty NotLoggedInPhotoSourceProperty =
            BindableProperty.Create( nameof( NotLoggedInPhotoSource ), typeof( string ), typeof( LoginStatusPhoto ), "resource://IxroVo.Resources.icon-person-not-logged-in.svg", BindingMode.OneWay, propertyChanged: InvalidateViewContents );

        /// <summary>
        /// The backing store for the <see cref="NotLoggedInPhotoFillColor"/> bindable property.
        /// </summary>
        public static readonly BindableProperty NotLoggedInPhotoFillColorProperty =
            BindableProperty.Create( nameof( NotLoggedInPhotoFillColor ), typeof( Color ), typeof( LoginStatusPhoto ), default( Color ), BindingMode.OneWay, propertyChanged: InvalidateViewContents );

        /// <summary>
        /// The backing store for the <see cref="LoggedInNoPhotoSource"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LoggedInNoPhotoSourceProperty =
            BindableProperty.Create( nameof( LoggedInNoPhotoSource ), typeof( string ), typeof( LoginStatusPhoto ), "resource://IxroVo.Resources.icon-person-no-photo.svg", BindingMode.OneWay, propertyChanged: InvalidateViewContents );

        /// <summary>
        /// The backing store for the <see cref="LoggedInNoPhotoFillColor"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LoggedInNoPhotoFillColorProperty =
            BindableProperty.Create( nameof( LoggedInNoPhotoFillColor ), typeof( Color ), typeof( LoginStatusPhoto ), default( Color ), BindingMode.OneWay, propertyChanged: InvalidateViewContents );

        /// <summary>
        /// The backing store for the <see cref="ProfilePhotoStrokeColor"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ProfilePhotoStrokeColorProperty =
            BindableProperty.Create( nameof( ProfilePhotoStrokeColor ), typeof( Color ), typeof( LoginStatusPhoto ), default( Color ), BindingMode.OneWay, propertyChanged: InvalidateViewContents );

        /// <summary>
        /// The backing store for the <see cref="ProfilePhotoStrokeWidth"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ProfilePhotoStrokeWidthProperty =
            BindableProperty.Create( nameof( ProfilePhotoStrokeWidth ), typeof( double ), typeof( LoginStatusPhoto ), 0.0, BindingMode.OneWay );

        /// <summary>
        /// The backing store for the <see cref="ProfilePhotoCircle"/> bindable property.
        /// </summary>
        public static readonly BindableProperty ProfilePhotoCircleProperty =
            BindableProperty.Create( nameof( ProfilePhotoCircle ), typeof( bool ), typeof( LoginStatusPhoto ), false, BindingMode.OneWay, propertyChanged: InvalidateViewContents );

        /// <summary>
        /// The backing store for the <see cref="NotLoggedInCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty NotLoggedInCommandProperty =
            BindableProperty.Create( nameof( NotLoggedInCommand ), typeof( ICommand ), typeof( LoginStatusPhoto ), default( ICommand ), BindingMode.OneWay );

        /// <summary>
        /// The backing store for the <see cref="NotLoggedInCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty NotLoggedInCommandParameterProperty =
            BindableProperty.Create( nameof( NotLoggedInCommandParameter ), typeof( object ), typeof( LoginStatusPhoto ), default( object ), BindingMode.OneWay );

        /// <summary>
        /// The backing store for the <see cref="LoggedInCommand"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LoggedInCommandProperty =
            BindableProperty.Create( nameof( LoggedInCommand ), typeof( ICommand ), typeof( LoginStatusPhoto ), default( ICommand ), BindingMode.OneWay );

        /// <summary>
        /// The backing store for the <see cref="LoggedInCommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty LoggedInCommandParameterProperty =
            BindableProperty.Create( nameof( LoggedInCommandParameter ), typeof( object ), typeof( LoginStatusPhoto ), default( object ), BindingMode.OneWay );

        /// <summary>
        /// The actual URL/Image source to use when not logged in.
        /// </summary>
        public string NotLoggedInPhotoSource
        {
            get => ( string ) GetValue( NotLoggedInPhotoSourceProperty );
            set => SetValue( NotLoggedInPhotoSourceProperty, value );
        }

        /// <summary>
        /// The fill color to apply to the image when not logged in.
        /// </summary>
        public Color NotLoggedInPhotoFillColor
        {
            get => ( Color ) GetValue( NotLoggedInPhotoFillColorProperty );
            set => SetValue( NotLoggedInPhotoFillColorProperty, value );
        }

        /// <summary>
        /// The actual URL/Image source to use when logged in but don't have a photo.
        /// </summary>
        public string LoggedInNoPhotoSource
        {
            get => ( string ) GetValue( LoggedInNoPhotoSourceProperty );
            set => SetValue( LoggedInNoPhotoSourceProperty, value );
        }

        /// <summary>
        /// The fill color to apply to the image when logged in but don't have a photo.
        /// </summary>
        public Color LoggedInNoPhotoFillColor
        {
            get => ( Color ) GetValue( LoggedInNoPhotoFillColorProperty );
            set => SetValue( LoggedInNoPhotoFillColorProperty, value );
        }

        /// <summary>
        /// The stroke color to draw around the profile photo.
        /// </summary>
        public Color ProfilePhotoStrokeColor
        {
            get => ( Color ) GetValue( ProfilePhotoStrokeColorProperty );
            set => SetValue( ProfilePhotoStrokeColorProperty, value );
        }

        /// <summary>
        /// The stroke width to draw around the profile photo.
        /// </summary>
        public double ProfilePhotoStrokeWidth
        {
            get => ( double ) GetValue( ProfilePhotoStrokeWidthProperty );
            set => SetValue( ProfilePhotoStrokeWidthProperty, value );
        }

        /// <summary>
        /// Whether the photo should be displayed as a circle.
        /// </summary>
        public bool ProfilePhotoCircle
        {
            get => ( bool ) GetValue( ProfilePhotoCircleProperty );
            set => SetValue( ProfilePhotoCircleProperty, value );
        }

        /// <summary>
        /// The command to execute when the user taps the photo when not logged in.
        /// </summary>
        public ICommand NotLoggedInCommand
        {
            get => ( ICommand ) GetValue( NotLoggedInCommandProperty );
            set => SetValue( NotLoggedInCommandProperty, value );
        }

        /// <summary>
        /// The command parameter to use when firing off the command.
        /// </summary>
        public object NotLoggedInCommandParameter
        {
            get => GetValue( NotLoggedInCommandParameterProperty );
            set => SetValue( NotLoggedInCommandParameterProperty, value );
        }

        /// <summary>
        /// The command to execute when the user taps the photo when logged in.
        /// </summary>
        public ICommand LoggedInCommand
        {
            get => ( ICommand ) GetValue( LoggedInCommandProperty );
            set => SetValue( LoggedInCommandProperty, value );
        }

        /// <summary>
        /// The command parameter to use when firing off the command.
        /// </summary>
        public object LoggedInCommandParameter
        {
            get => GetValue( LoggedInCommandParameterProperty );
            set => SetValue( LoggedInCommandParameterProperty, value );
        }

        #endregion

        /// <summary>
        /// The gesture recognizer used to detect photo taps
        /// </summary>
        private readonly TapGestureRecognizer _tapGestureRecognizer;

        /// <summary>
        /// Creates a new instance of the <see cref="LoginStatusPhoto"/> control.
        /// </summary>
        public LoginStatusPhoto()
        {
            _tapGestureRecognizer = new TapGestureRecognizer();
        }

        /// <summary>
        /// This is called every time a property is change, this forces the photo to be reloaded. This is because
        /// as a BindableProperty, we can handle it right in the view here. This is done for the sake of a simpler
        /// bindings on the front-end.
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        private static void InvalidateViewContents( BindableObject bindable, object oldValue, object newValue )
        {
            // Only this control registers this callback, so the cast holds for every property that
            // points here.
            var photo = ( LoginStatusPhoto ) bindable;

            // Skip until OnParentSet has built the first view; before that, setting several
            // properties in markup would rebuild the image once per property for nothing.
            if ( photo.Content != null )
            {
                photo.SetupView();
            }
        }

        /// <summary>
        ///  Called once this control's Parent is set. This is where we can plug into our MauiApp to allow
        ///  our control to manipulate it.
        /// </summary>
        protected override void OnParentSet()
        {
            // The base call comes first so Parent already holds its new value when the branches
            // below read it.
            base.OnParentSet();

            if ( Parent != null )
            {
                // The image and the tap binding are rebuilt on every attach, because the sign-in
                // state may have changed while the control was detached.
                SetupView();
                UpdateTapCommandBindings();
                // The recognizer is removed again on detach, so one instance is never added twice
                // when the control is moved to a new parent.
                GestureRecognizers.Add( _tapGestureRecognizer );

                // Subscribing to the long-lived AppState keeps this control alive, so the matching
                // unsubscribe on detach is needed to avoid a leak.
                AppState.Current.PropertyChanged += AppState_PropertyChanged;
            }
            else
            {
                GestureRecognizers.Remove( _tapGestureRecognizer );
                AppState.Current.PropertyChanged -= AppState_PropertyChanged;
            }
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            var size = base.MeasureOverride( widthConstraint, heightConstraint );

            // The control is kept square: with both bounds finite, the smaller one is used, so 120
            // x 80 gives 80 x 80.
            if ( !double.IsInfinity( widthConstraint ) && !double.IsInfinity( heightConstraint ) )
            {
                var minValue = Math.Min( widthConstraint, heightConstraint );
                size = new SizeRequest( new Size( minValue, minValue ) );
            }
            else if ( !double.IsInfinity( widthConstraint ) )
            {
                size = new SizeRequest( new Size( size.Width, size.Width ) );
            }
            else if ( !double.IsInfinity( heightConstraint ) )
            {
                size = new SizeRequest( new Size( size.Height, size.Height ) );
            }

            // DesiredSize is set by hand so layout sees the squared size and not the one the base
            // call returned.
            DesiredSize = size;

            return size;
        }

        /// <summary>
        /// Setup the view to display the correct graphics.
        /// </summary>
        protected void SetupView()
        {
            // A new Image is built every time, so no transformations from an earlier state are
            // carried over.
            var (source, photoType) = GetPersonImage();

            var image = new Image
            {
                Source = source
            };

            if ( ProfilePhotoCircle )
            {
                var circle = new CircleTransformation();

                // A border is drawn only around a real profile photo; placeholder icons are
                // clipped to a circle but get no border.
                if ( photoType == PhotoType.ProfilePhoto && ProfilePhotoStrokeWidth > 0 && ProfilePhotoStrokeColor != null )
                {
                    circle.BorderColor = ProfilePhotoStrokeColor;
                    circle.BorderSize = ( float ) ProfilePhotoStrokeWidth;
                }

                image.Transformations.Add( circle );
            }
            else if ( photoType == PhotoType.ProfilePhoto && ProfilePhotoStrokeWidth > 0 && ProfilePhotoStrokeColor != null )
            {
                var rct = new RoundedTransformation
                {
                    BorderColor = ProfilePhotoStrokeColor,
                    BorderSize = ( float ) ProfilePhotoStrokeWidth
                };

                image.Transformations.Add( rct );
            }

            // The fill colors tint only the placeholder icons and never the member's photo.
            if ( photoType == PhotoType.LoggedInNoPhoto && LoggedInNoPhotoFillColor != null )
            {
                var fillColor = new FillColorTransformation
                {
                    Color = LoggedInNoPhotoFillColor
                };

                image.Transformations.Add( fillColor );
            }

            if ( photoType == PhotoType.NotLoggedIn && NotLoggedInPhotoFillColor != null )
            {
                var fillColor = new FillColorTransformation
                {
                    Color = NotLoggedInPhotoFillColor
                };

                image.Transformations.Add( fillColor );
            }

            Content = image;

            // A new Content can change the measured size, so the layout is asked to measure again.
            InvalidateMeasure();
        }

        /// <summary>
        /// Gets the person's image source to be used. This takes the current image size into account.
        /// </summary>
        /// <returns></returns>
        private (string source, PhotoType photoType) GetPersonImage()
        {
            // Width and Height are -1 before the first layout, so the floor of 64 keeps the
            // requested size valid; a 100 x 80 view asks for 100.
            var size = Math.Max( Math.Max( Width, Height ), 64 );

            if ( AppState.Current.CurrentPerson != null )
            {
                // The null check is on the person's PhotoUrl, but the URL used is AppState's
                // CurrentPersonPhotoUrl.
                if ( AppState.Current.CurrentPerson.PhotoUrl != null )
                {
                    var photoUrl = AppState.Current.CurrentPersonPhotoUrl;

                    // Only this image handler gets the sizing query; any other photo URL is passed
                    // through unchanged.
                    if ( photoUrl.Contains( "GetImage.ashx" ) )
                    {
                        var density = AppState.Current.DeviceData.Density;
                        // The size is scaled to physical pixels; 64 at density 3 gives
                        // maxwidth=192&maxheight=192.
                        var imageSizeParameter = $"maxwidth={size * density}&maxheight={size * density}";

                        // Handles a bare trailing "?", an existing query string, and no query at
                        // all, so the separator is never doubled or missing.
                        if ( photoUrl.EndsWith( "?" ) )
                        {
                            photoUrl += imageSizeParameter;
                        }
                        else if ( photoUrl.Contains( "?" ) )
                        {
                            photoUrl = $"{photoUrl}&{imageSizeParameter}";
                        }
                        else
                        {
                            photoUrl = $"{photoUrl}?{imageSizeParameter}";
                        }
                    }

                    return (photoUrl, PhotoType.ProfilePhoto);
                }
                else
                {
                    return (LoggedInNoPhotoSource, PhotoType.LoggedInNoPhoto);
                }
            }
            else
            {
                return (NotLoggedInPhotoSource, PhotoType.NotLoggedIn);
            }
        }

        /// <summary>
        /// Updates the gesture detector to use the approproate command and parameters.
        /// </summary>
        private void UpdateTapCommandBindings()
        {
            if ( AppState.Current.CurrentPerson != null )
            {
                // Bindings are used instead of copied values, so later changes to the command
                // properties still reach the recognizer.
                _tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( nameof( LoggedInCommand ), source: this ) );
                _tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( nameof( LoggedInCommandParameter ), source: this ) );
            }
            else
            {
                _tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( nameof( NotLoggedInCommand ), source: this ) );
                _tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( nameof( NotLoggedInCommandParameter ), source: this ) );
            }
        }

        /// <summary>
        /// Someone, likely us, has changed a property on the application state. Update the display, if necessary.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppState_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Other AppState changes are ignored so the image is not reloaded for no reason.
            if ( e.PropertyName == nameof( AppState.CurrentPerson ) || e.PropertyName == nameof( AppState.CurrentPersonPhotoUrl ) )
            {
                // The view and the tap command both change when the sign-in state changes, so they
                // are updated together.
                SetupView();
                UpdateTapCommandBindings();
            }
        }
    }
}
