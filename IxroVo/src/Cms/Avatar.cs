using System;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.ExtensionMethods;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Represents a circular avatar view where the view can be bound to a specific person
    /// and have an automatically fetched avatar image.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.ContentView" />
    public class Avatar : ContentView
    {
        #region BindableProperties

        /// <summary>
        /// The person unique identifier bindable property.
        /// </summary>
        public static readonly BindableProperty PersonGuidProperty = BindableProperty.Create( nameof( PersonGuid ),
            typeof( Guid? ),
            typeof( Avatar ),
            default( Guid? ),
            BindingMode.OneWay );

        /// <summary>
        /// The rounded bindable property.
        /// </summary>
        public static readonly BindableProperty RoundedProperty = BindableProperty.Create( nameof( Rounded ),
            typeof( bool ),
            typeof( Avatar ),
            true );

        /// <summary>
        /// The show stroke bindable property.
        /// </summary>
        public static readonly BindableProperty ShowStrokeProperty = BindableProperty.Create( nameof( ShowStroke ),
            typeof( bool ),
            typeof( Avatar ),
            true );

        /// <summary>
        /// The avatar background color bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarBackgroundColorProperty = BindableProperty.Create( nameof( AvatarBackgroundColor ),
            typeof( Color ),
            typeof( Avatar ),
            default( Color ),
            BindingMode.OneWay );

        /// <summary>
        /// The avatar foreground color bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarForegroundColorProperty = BindableProperty.Create( nameof( AvatarForegroundColor ),
            typeof( Color ),
            typeof( Avatar ),
            default( Color ),
            BindingMode.OneWay );

        /// <summary>
        /// The avatar age classification bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarAgeClassificationProperty = BindableProperty.Create( nameof( AvatarAgeClassification ),
            typeof( string ),
            typeof( Avatar ),
            default( string ),
            BindingMode.OneWay );

        /// <summary>
        /// The avatar gender bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarGenderProperty = BindableProperty.Create( nameof( AvatarGender ),
            typeof( string ),
            typeof( Avatar ),
            default( string ),
            BindingMode.OneWay );

        /// <summary>
        /// The avatar bold bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarBoldProperty = BindableProperty.Create( nameof( AvatarBold ),
            typeof( bool ),
            typeof( Avatar ),
            default( bool ),
            BindingMode.OneWay );

        /// <summary>
        /// The avatar style bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarStyleProperty = BindableProperty.Create( nameof( AvatarStyle ),
            typeof( string ),
            typeof( Avatar ),
            default( string ),
            BindingMode.OneWay );

        /// <summary>
        /// The avatar text bindable property.
        /// </summary>
        public static readonly BindableProperty AvatarTextProperty = BindableProperty.Create( nameof( AvatarText ),
            typeof( string ),
            typeof( Avatar ),
            default( string ),
            BindingMode.OneWay );

        /// <summary>
        /// The source bindable property.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create( nameof( Source ),
            typeof( string ),
            typeof( Avatar ),
            default( string ),
            BindingMode.OneWay,
            propertyChanged: ( b, ov, nv ) => ( b as Avatar ).UpdateAvatarSource() );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the person unique identifier.
        /// </summary>
        /// <value>
        /// The person unique identifier.
        /// </value>
        [TypeConverter( typeof( Utilities.NullableGuidTypeConverter ) )]
        public Guid? PersonGuid
        {
            // The nullable Guid type converter lets XAML supply the value as text; null means no
            // person parameter is sent.
            get => ( Guid? ) GetValue( PersonGuidProperty );
            set => SetValue( PersonGuidProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the avatar should be displayed in a circle.
        /// </summary>
        /// <value>
        /// <c>true</c> if the avatar should be displayed in a circle; otherwise, <c>false</c>.
        /// </value>
        public bool Rounded
        {
            get => ( bool ) GetValue( RoundedProperty );
            set => SetValue( RoundedProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether a stroke should be applied to the image.
        /// </summary>
        /// <value>
        ///   <c>true</c> if show stroke; otherwise, <c>false</c>.
        /// </value>
        public bool ShowStroke
        {
            get => ( bool ) GetValue( ShowStrokeProperty );
            set => SetValue( ShowStrokeProperty, value );
        }

        /// <summary>
        /// Gets or sets the color of the avatar background.
        /// </summary>
        /// <value>
        /// The color of the avatar background.
        /// </value>
        public Color AvatarBackgroundColor
        {
            get => ( Color ) GetValue( AvatarBackgroundColorProperty );
            set => SetValue( AvatarBackgroundColorProperty, value );
        }

        /// <summary>
        /// Gets or sets the color of the avatar foreground such as the initials.
        /// </summary>
        /// <value>
        /// The color of the avatar foreground.
        /// </value>
        public Color AvatarForegroundColor
        {
            get => ( Color ) GetValue( AvatarForegroundColorProperty );
            set => SetValue( AvatarForegroundColorProperty, value );
        }

        /// <summary>
        /// Gets or sets the age classification. This can be one of `Adult`, `Child`, or
        /// `Infant`.
        /// </summary>
        /// <value>
        /// The age classification.
        /// </value>
        public string AvatarAgeClassification
        {
            get => ( string ) GetValue( AvatarAgeClassificationProperty );
            set => SetValue( AvatarAgeClassificationProperty, value );
        }

        /// <summary>
        /// Gets or sets the gender. This can be one of `Female` or `Male`.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public string AvatarGender
        {
            get => ( string ) GetValue( AvatarGenderProperty );
            set => SetValue( AvatarGenderProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the avatar text should be displayed in bold.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the avatar text text should be displayed in bold; otherwise, <c>false</c>.
        /// </value>
        public bool AvatarBold
        {
            get => ( bool ) GetValue( AvatarBoldProperty );
            set => SetValue( AvatarBoldProperty, value );
        }

        /// <summary>
        /// Gets or sets the avatar style. This controls how the text is displayed. Valid
        /// values are `Initials` or `FirstName`.
        /// </summary>
        /// <value>
        /// The avatar style.
        /// </value>
        public string AvatarStyle
        {
            get => ( string ) GetValue( AvatarStyleProperty );
            set => SetValue( AvatarStyleProperty, value );
        }

        /// <summary>
        /// Gets or sets the avatar text.
        /// </summary>
        /// <value>
        /// The avatar text.
        /// </value>
        public string AvatarText
        {
            get => ( string ) GetValue( AvatarTextProperty );
            set => SetValue( AvatarTextProperty, value );
        }

        /// <summary>
        /// Gets or sets the source that should be used for the avatar image.
        /// If this is set then <see cref="PersonGuid"/>, <see cref="AvatarBackgroundColor"/>,
        /// <see cref="AvatarForegroundColor"/>, <see cref="AvatarAgeClassification"/>, <see cref="AvatarGender"/>,
        /// <see cref="AvatarBold"/>, <see cref="AvatarStyle"/>, and <see cref="AvatarText"/> are ignored.
        /// </summary>
        /// <value>
        /// The source URL to use for the avatar image.
        /// </value>
        public string Source
        {
            // A non-blank Source wins over every other avatar property, which are then not used to
            // build the URL.
            get => ( string ) GetValue( SourceProperty );
            set => SetValue( SourceProperty, value );
        }

        #endregion

        /// <summary>
        /// The image binds to this private model so the URL can change without rebuilding the
        /// content.
        /// </summary>
        private readonly InternalViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="Avatar"/> class.
        /// </summary>
        public Avatar()
        {
            _viewModel = new InternalViewModel();
        }

        /// <summary>
        /// Invoked whenever the parent of the View is set.
        /// </summary>
        protected override void OnParentSet()
        {
            // Content is rebuilt on every reparenting, reading Rounded and ShowStroke at that
            // time; changing them later has no effect until the view is attached again.
            if ( Parent != null )
            {
                UpdateAvatarSource();
                Content = GetContent();
            }

            base.OnParentSet();
        }

        /// <summary>
        /// Raises the <see cref="BindableObject.PropertyChanged" /> event and calls <see cref="BindableObject.OnPropertyChanged(string)" />.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            // Only properties that feed the server URL trigger a rebuild here; Source has its own
            // change callback.
            if ( propertyName == nameof( PersonGuid )
                || propertyName == nameof( AvatarBackgroundColor )
                || propertyName == nameof( AvatarForegroundColor )
                || propertyName == nameof( AvatarAgeClassification )
                || propertyName == nameof( AvatarGender )
                || propertyName == nameof( AvatarBold )
                || propertyName == nameof( AvatarStyle )
                || propertyName == nameof( AvatarText ) )
            {
                UpdateAvatarSource();
            }

            base.OnPropertyChanged( propertyName );
        }

        /// <summary>
        /// Updates the source URI of the avatar.
        /// </summary>
        private void UpdateAvatarSource()
        {
            if ( Source.IsNotNullOrWhiteSpace() )
            {
                _viewModel.AvatarUrl = Source;
                return;
            }

            // Each parameter is added only when it has a value, so the server falls back to its
            // own defaults for the rest.
            string avatarUrl = AppState.Current.BaseUrl + "/GetAvatar.ashx";
            var parameters = new Dictionary<string, string>();

            if ( AvatarBackgroundColor != null )
            {
                // The hash is trimmed so the color goes as bare hex, for example "#FF0000" is sent
                // as "FF0000".
                parameters.Add( "BackgroundColor", AvatarBackgroundColor.ToWebHex().TrimStart( '#' ) );
            }

            if ( AvatarForegroundColor != null )
            {
                parameters.Add( "ForegroundColor", AvatarForegroundColor.ToWebHex().TrimStart( '#' ) );
            }

            if ( AvatarAgeClassification.IsNotNullOrWhiteSpace() )
            {
                parameters.Add( "AgeClassification", AvatarAgeClassification );
            }

            if ( AvatarGender.IsNotNullOrWhiteSpace() )
            {
                parameters.Add( "Gender", AvatarGender );
            }

            // Bold is sent only when true, as the text "True"; false is left out.
            if ( AvatarBold )
            {
                parameters.Add( "Bold", AvatarBold.ToString() );
            }

            if ( PersonGuid.HasValue )
            {
                parameters.Add( "PersonGuid", PersonGuid.Value.ToString() );
            }

            if ( AvatarText.IsNotNullOrWhiteSpace() )
            {
                parameters.Add( "Text", AvatarText );
            }

            if ( AvatarStyle.IsNotNullOrWhiteSpace() )
            {
                parameters.Add( "Style", AvatarStyle );
            }

            // With no options at all, the signed-in person's photo is reused when it is itself an
            // avatar URL; otherwise the bare handler URL is requested.
            if ( parameters.Count == 0 )
            {
                var currentPersonPhotoUrl = AppState.Current.CurrentPersonPhotoUrl;

                if ( currentPersonPhotoUrl.IsNotNullOrWhiteSpace() && currentPersonPhotoUrl.Contains( "Avatar" ) )
                {
                    _viewModel.AvatarUrl = AppState.Current.CurrentPersonPhotoUrl;
                    return;
                }
            }

            // Assumes ConvertToQueryString supplies its own leading separator, since the handler
            // path has no query part.
            avatarUrl += parameters.ConvertToQueryString();

            _viewModel.AvatarUrl = avatarUrl;
        }

        /// <summary>
        /// Gets the content to display.
        /// </summary>
        /// <returns></returns>
        private View GetContent()
        {
            var img = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Ratio = "1:1"
            };

            // Binding to the model keeps the image current when UpdateAvatarSource runs after the
            // content exists.
            img.SetBinding( Image.SourceProperty, new Binding( nameof( InternalViewModel.AvatarUrl ), source: _viewModel ) );

            var roundedFrame = new RoundedFrame
            {
                Content = img
            };

            if ( Rounded )
            {
                roundedFrame.PerfectlyRound = true;
                // Both the frame shape and the image are made circular so image corners do not
                // show past the rounded border.
                img.Transformations.Add( new CircleTransformation() );
            }

            if ( ShowStroke )
            {
                // The second argument is passed as true; the stroke is applied through the app's
                // CSS classes.
                roundedFrame.AddCssClass( "border-2 border-interface-medium", true );
            }

            return roundedFrame;
        }

        /// <summary>
        /// View model used for data-binding.
        /// </summary>
        /// <seealso cref="ViewModelBindableObject" />
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the avatar URL.
            /// </summary>
            /// <value>
            /// The avatar URL.
            /// </value>
            public string AvatarUrl
            {
                get => GetValue<string>();
                set => SetValue( value );
            }
        }

        /// <summary>
        /// A specialized frame that is capable of being perfect rounded. This
        /// means it will keep the frame shape with an exactly equal width and height.
        /// </summary>
        /// <seealso cref="StyledBorderView" />
        private class RoundedFrame : StyledBorderView
        {
            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="RoundedFrame"/> is perfectly round.
            /// </summary>
            /// <value>
            ///   <c>true</c> if perfectly round; otherwise, <c>false</c>.
            /// </value>
            public bool PerfectlyRound { get; set; }

            /// <inheritdoc/>
            protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
            {
                // The measured size is used as the starting point and only altered when a perfect
                // circle is requested.
                var size = base.MeasureOverride( widthConstraint, heightConstraint );

                if ( PerfectlyRound )
                {
                    if ( size.Width != size.Height )
                    {
                        // Squaring to the smaller side keeps the circle inside the space, for
                        // example 80 by 60 becomes 60 by 60.
                        double min = Math.Min( size.Width, size.Height );

                        size.Width = min;
                        size.Height = min;
                    }

                    // A corner radius of half the side turns the square into a circle, for example
                    // side 60 gives radius 30.
                    base.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = new Microsoft.Maui.CornerRadius( size.Width / 2.0 )
                    };
                }

                // DesiredSize is set directly so layout uses the squared size rather than the one
                // the base measure returned.
                DesiredSize = size;

                return size;
            }
        }
    }
}
