using System;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Profile header showing a photo and two lines of text. Its content is built again whenever it
    /// is attached to a parent or the signed-in person changes.
    /// </summary>
    public class LoginStatus : ContentView
    {
        /// <summary>
        /// Lists the ways a replacement photo can be obtained; Unknown is the default value.
        /// </summary>
        private enum PhotoMethod
        {
            Unknown,
            TakePhoto,
            UseLibrary
        }

        #region Bindable Properties

        /// <summary>
        /// Backing for the Welcome message of the loggedIn/welcome content..
        /// </summary>
        public static readonly BindableProperty WelcomeMessageProperty =
            BindableProperty.Create( nameof( WelcomeMessage ),
                typeof( string ),
                typeof( LoginStatus ),
                "Hello {{ CurrentPerson.FirstName }}!",
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the Welcome Message of the csontrol
        /// </summary>
        /// <value>
        /// The message displayed when a person is logged in.
        /// </value>
        public string WelcomeMessage
        {
            get { return ( string ) GetValue( WelcomeMessageProperty ); }
            set { SetValue( WelcomeMessageProperty, value ); }
        }

        /// <summary>
        /// Backing for the Login message of the loggedIn/welcome content.
        /// </summary>
        public static readonly BindableProperty LoginMessageProperty =
            BindableProperty.Create( nameof( LoginMessage ),
                typeof( string ),
                typeof( LoginStatus ),
                "Login",
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the Login Message of the csontrol
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string LoginMessage
        {
            get { return ( string ) GetValue( LoginMessageProperty ); }
            set { SetValue( LoginMessageProperty, value ); }
        }

        /// <summary>
        /// Backing for the Edit Profile label of the loggedIn content.
        /// </summary>
        public static readonly BindableProperty EditProfileLabelProperty =
            BindableProperty.Create( nameof( EditProfileLabel ),
                typeof( string ),
                typeof( LoginStatus ),
                "Edit Profile",
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the EditProfileLabel of the csontrol
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string EditProfileLabel
        {
            get { return ( string ) GetValue( EditProfileLabelProperty ); }
            set { SetValue( EditProfileLabelProperty, value ); }
        }

        /// <summary>
        /// Backing for the welcome message of the notLoggedIn/login control
        /// </summary>
        public static readonly BindableProperty LoginLabelProperty =
            BindableProperty.Create( nameof( LoginLabel ),
                typeof( string ),
                typeof( LoginStatus ),
                "Tap to Personalize",
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the Login message of the notLoggedIn/login control
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string LoginLabel
        {
            get { return ( string ) GetValue( LoginLabelProperty ); }
            set { SetValue( LoginLabelProperty, value ); }
        }

        /// <summary>
        /// Backing for the NoProfileIcon SVG URL content.
        /// </summary>
        public static readonly BindableProperty NoProfileIconProperty =
            BindableProperty.Create( nameof( NoProfileIcon ),
                typeof( string ),
                typeof( LoginStatus ),
                "resource://IxroVo.Resources.icon-person-no-photo.svg",
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the SVG URL for the NoProfileIcon
        /// </summary>
        /// <value>
        /// The SVG URL of the NoProfileIcon
        /// </value>
        public string NoProfileIcon
        {
            get { return ( string ) GetValue( NoProfileIconProperty ); }
            set { SetValue( NoProfileIconProperty, value ); }
        }

        /// <summary>
        /// Backing for the NotLoggedIn SVG URL content.
        /// </summary>
        public static readonly BindableProperty NotLoggedInIconProperty =
            BindableProperty.Create( nameof( NotLoggedInIcon ),
                typeof( string ),
                typeof( LoginStatus ),
                "resource://IxroVo.Resources.icon-person-not-logged-in.svg",
                BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the SVG URL for the NotLoggedIn
        /// </summary>
        /// <value>
        /// The SVG URL of the NotLoggedIn
        /// </value>
        public string NotLoggedInIcon
        {
            get { return ( string ) GetValue( NotLoggedInIconProperty ); }
            set { SetValue( NotLoggedInIconProperty, value ); }
        }

        /// <summary>
        /// The Guid of the page that will load when a person is logged in.
        /// </summary>
        public static readonly BindableProperty ProfilePageGuidProperty =
            BindableProperty.Create( nameof( ProfilePageGuid ),
                typeof( Guid? ),
                typeof( LoginStatus ),
                null );

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [System.ComponentModel.TypeConverter( typeof( NullableGuidTypeConverter ) )]
        public Guid? ProfilePageGuid
        {
            get { return ( Guid? ) GetValue( ProfilePageGuidProperty ); }
            set { SetValue( ProfilePageGuidProperty, value ); }
        }

        /// <summary>
        /// Backing for setting the image size
        /// </summary>
        public static readonly BindableProperty ImageSizeProperty =
            BindableProperty.Create( nameof( ImageSize ),
                typeof( double ),
                typeof( LoginStatus ),
                80.0 );

        /// <summary>
        /// Gets or sets the both the width and height of the person photo.
        /// </summary>
        /// <value>
        /// The size of the image.
        /// </value>
        public double ImageSize
        {
            get { return ( double ) GetValue( ImageSizeProperty ); }
            set { SetValue( ImageSizeProperty, value ); }
        }

        /// <summary>
        /// Backing for setting the image border size
        /// </summary>
        public static readonly BindableProperty ImageBorderSizeProperty =
            BindableProperty.Create( nameof( ImageBorderSize ),
                typeof( double ),
                typeof( LoginStatus ),
                0.0 );

        /// <summary>
        /// Gets or sets the image border size.
        /// </summary>
        /// <value>
        /// The size of the image border.
        /// </value>
        public double ImageBorderSize
        {
            get { return ( double ) GetValue( ImageBorderSizeProperty ); }
            set { SetValue( ImageBorderSizeProperty, value ); }
        }

        /// <summary>
        /// Backing for setting the image border color
        /// </summary>
        public static readonly BindableProperty ImageBorderColorProperty =
            BindableProperty.Create( nameof( ImageBorderColor ),
                typeof( Color ),
                typeof( LoginStatus ),
                Colors.White );

        /// <summary>
        /// Gets or sets the color of the image border.
        /// </summary>
        /// <value>
        /// The color of the image border.
        /// </value>
        public Color ImageBorderColor
        {
            get { return ( Color ) GetValue( ImageBorderColorProperty ); }
            set { SetValue( ImageBorderColorProperty, value ); }
        }

        /// <summary>
        /// Font of the Title Label
        /// </summary>
        public static readonly BindableProperty TitleFontProperty =
            BindableProperty.Create( nameof( TitleFont ),
                typeof( Microsoft.Maui.Font ),
                typeof( LoginStatus ),
                default( Microsoft.Maui.Font ) );

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public Microsoft.Maui.Font TitleFont
        {
            get { return ( Microsoft.Maui.Font ) GetValue( TitleFontProperty ); }
            set { SetValue( TitleFontProperty, value ); }
        }

        /// <summary>
        /// The font size of the Title Label
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create( nameof( TitleFontSize ),
                typeof( double ),
                typeof( LoginStatus ),
                20.0 );

        /// <summary>
        /// Gets or sets the size of the Title font
        /// </summary>
        /// <value>
        /// The size of the font
        /// </value>
        public double TitleFontSize
        {
            get { return ( double ) GetValue( TitleFontSizeProperty ); }
            set { SetValue( TitleFontSizeProperty, value ); }
        }

        /// <summary>
        /// Backing for the color of the Title text.
        /// </summary>
        public static readonly BindableProperty TitleTextColorProperty =
            BindableProperty.Create( nameof( TitleTextColor ),
                typeof( Color ),
                typeof( LoginStatus ),
                Colors.White );

        /// <summary>
        /// Gets or sets the color of the Title text.
        /// </summary>
        /// <value>
        /// The color of the Title text.
        /// </value>
        public Color TitleTextColor
        {
            get { return ( Color ) GetValue( TitleTextColorProperty ); }
            set { SetValue( TitleTextColorProperty, value ); }
        }

        /// <summary>
        /// Font of the SubTitle Label
        /// </summary>
        public static readonly BindableProperty SubTitleFontProperty =
            BindableProperty.Create( nameof( SubTitleFont ),
                typeof( Microsoft.Maui.Font ),
                typeof( LoginStatus ),
                default( Microsoft.Maui.Font ) );

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public Microsoft.Maui.Font SubTitleFont
        {
            get { return ( Microsoft.Maui.Font ) GetValue( SubTitleFontProperty ); }
            set { SetValue( SubTitleFontProperty, value ); }
        }

        /// <summary>
        /// The font size of the SubTitle Label
        /// </summary>
        public static readonly BindableProperty SubTitleFontSizeProperty =
            BindableProperty.Create( nameof( SubTitleFontSize ),
                typeof( double ),
                typeof( LoginStatus ),
                14.0 );

        /// <summary>
        /// Gets or sets the size of the SubTitle font
        /// </summary>
        /// <value>
        /// The size of the font
        /// </value>
        public double SubTitleFontSize
        {
            get { return ( double ) GetValue( SubTitleFontSizeProperty ); }
            set { SetValue( SubTitleFontSizeProperty, value ); }
        }

        /// <summary>
        /// Backing for the color of the SubTitle text.
        /// </summary>
        public static readonly BindableProperty SubTitleTextColorProperty =
            BindableProperty.Create( nameof( SubTitleTextColor ),
                typeof( Color ),
                typeof( LoginStatus ),
                Colors.White );

        /// <summary>
        /// Gets or sets the color of the SubTitle text.
        /// </summary>
        /// <value>
        /// The color of the SubTitle text.
        /// </value>
        public Color SubTitleTextColor
        {
            get { return ( Color ) GetValue( SubTitleTextColorProperty ); }
            set { SetValue( SubTitleTextColorProperty, value ); }
        }

        /// <summary>
        /// Backing for the color of the NotLoggedIn SVG icon.
        /// </summary>
        public static readonly BindableProperty NotLoggedInColorProperty =
            BindableProperty.Create( nameof( NotLoggedInColor ),
                typeof( Color ),
                typeof( LoginStatus ),
                null );

        /// <summary>
        /// Gets or sets the color of the NotLoggedIn SVG icon.
        /// </summary>
        public Color NotLoggedInColor
        {
            get { return ( Color ) GetValue( NotLoggedInColorProperty ); }
            set { SetValue( NotLoggedInColorProperty, value ); }
        }

        /// <summary>
        /// Backing for the color of the NoProfileIcon SVG icon.
        /// </summary>
        public static readonly BindableProperty NoProfileIconColorProperty =
            BindableProperty.Create( nameof( NoProfileIconColor ),
                typeof( Color ),
                typeof( LoginStatus ),
                null );

        /// <summary>
        /// Gets or sets the color NoProfileIcon SVG icon.
        /// </summary>
        public Color NoProfileIconColor
        {
            get { return ( Color ) GetValue( NoProfileIconColorProperty ); }
            set { SetValue( NoProfileIconColorProperty, value ); }
        }

        #endregion Bindable Properties

        #region Event Handlers

        /// <summary>
        /// Called when our parent is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // if we're being attached to a parent, then
            // hook us into the PropertyChanged event so we can
            // rebuild the view when the Person object changes
            if ( Parent != null )
            {
                // Subscribing to the app-wide AppState keeps this control reachable for as long as
                // AppState lives, so the handler must be removed when the parent is cleared, as
                // the else branch does.
                AppState.Current.PropertyChanged += AppState_PropertyChanged;
                // The content is built on attach, not in a constructor, so the bound property
                // values and the current person are read once the control is in the tree.
                SetupView();
            }
            else
            {
                // Removing a handler that was never added does nothing, so a detach without an
                // earlier attach is harmless.
                AppState.Current.PropertyChanged -= AppState_PropertyChanged;
                // Dropping the content on detach releases the child views and their bindings to
                // this control; the next attach builds them again.
                Content = null;
            }
        }

        /// <summary>
        /// Builds the photo, the title line and the subtitle line from the bindable properties.
        /// Texts, sizes and colors are bound to this control, so later property changes reach the
        /// views without a rebuild.
        /// </summary>
        protected void SetupView()
        {
            // Settings are read at build time, so a change to them shows only on the next rebuild.
            var localSettings = LocalSettingService.GetCurrentSettings();

            var personProfilePhoto = new StackLayout();

            // Bind the photo rendering.
            var personPhoto = new LoginStatusPhoto { ProfilePhotoCircle = true, HorizontalOptions = LayoutOptions.Center };
            // Width and height both follow ImageSize, so the photo stays square; with the default
            // of 80 it is 80 by 80.
            personPhoto.SetBinding( WidthRequestProperty, new Binding( nameof( ImageSize ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( HeightRequestProperty, new Binding( nameof( ImageSize ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( LoginStatusPhoto.NotLoggedInPhotoSourceProperty, new Binding( nameof( NotLoggedInIcon ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( LoginStatusPhoto.NotLoggedInPhotoFillColorProperty, new Binding( nameof( NotLoggedInColor ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( LoginStatusPhoto.LoggedInNoPhotoSourceProperty, new Binding( nameof( NoProfileIcon ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( LoginStatusPhoto.LoggedInNoPhotoFillColorProperty, new Binding( nameof( NoProfileIconColor ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( LoginStatusPhoto.ProfilePhotoStrokeColorProperty, new Binding( nameof( ImageBorderColor ), BindingMode.Default, source: this ) );
            personPhoto.SetBinding( LoginStatusPhoto.ProfilePhotoStrokeWidthProperty, new Binding( nameof( ImageBorderSize ), BindingMode.Default, source: this ) );

            // The photo control picks which command runs: a tap while signed out opens the login
            // page, and a tap while signed in starts replacing the photo.
            personPhoto.NotLoggedInCommand = new AsyncCommand( NavigateToLoginPage );
            personPhoto.LoggedInCommand = new AsyncCommand( UpdateProfilePhoto );

            // build the welcome message
            var welcomeLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center
            };
            welcomeLabel.SetBinding( Label.FontSizeProperty, new Binding( nameof( TitleFontSize ), BindingMode.Default, source: this ) );
            welcomeLabel.SetBinding( Label.TextColorProperty, new Binding( nameof( TitleTextColor ), BindingMode.Default, source: this ) );

            var profileLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,

            };
            profileLabel.SetBinding( Label.FontSizeProperty, new Binding( nameof( SubTitleFontSize ), BindingMode.Default, source: this ) );
            profileLabel.SetBinding( Label.TextColorProperty, new Binding( nameof( SubTitleTextColor ), BindingMode.Default, source: this ) );

            // The signed-in check is made once per build; the view only follows a sign-in or
            // sign-out because AppState_PropertyChanged calls SetupView again when CurrentPerson
            // changes.
            if ( AppState.Current.CurrentPerson != null )
            {
                // Text goes through LavaValueConverter, so the default welcome of "Hello {{
                // CurrentPerson.FirstName }}!" is turned into a greeting with the member's first
                // name.
                welcomeLabel.SetBinding( Label.TextProperty,
                    new Binding( nameof( WelcomeMessage ),
                        BindingMode.Default,
                        new LavaValueConverter(),
                        source: this ) );

                profileLabel.SetBinding( Label.TextProperty,
                    new Binding( nameof( EditProfileLabel ),
                        BindingMode.Default,
                        new LavaValueConverter(),
                        source: this ) );

                // The edit profile line shows only when a tap on it can lead somewhere, which
                // matches the two page choices ProfileGesture_Tapped tries. The value is read once
                // here, so a later change to ProfilePageGuid does not show or hide the label until
                // the view is rebuilt.
                profileLabel.IsVisible = ProfilePageGuid.HasValue || localSettings.ProfileDetailsPageGuid.HasValue;
            }
            else
            {
                // The signed-out texts also pass through the converter, so they may hold the same
                // kind of template markup as the welcome message.
                welcomeLabel.SetBinding( Label.TextProperty,
                    new Binding( nameof( LoginMessage ),
                        BindingMode.Default,
                        new LavaValueConverter(),
                        source: this ) );

                profileLabel.SetBinding( Label.TextProperty,
                    new Binding( nameof( LoginLabel ),
                        BindingMode.Default,
                        new LavaValueConverter(),
                        source: this ) );
            }

            // One recognizer is shared by both labels, so a tap on either line goes through the
            // same handler.
            var TapGesture = new TapGestureRecognizer();
            TapGesture.Tapped += ProfileGesture_Tapped;
            welcomeLabel.GestureRecognizers.Add( TapGesture );
            profileLabel.GestureRecognizers.Add( TapGesture );

            personProfilePhoto.Children.Add( personPhoto );
            personProfilePhoto.Children.Add( welcomeLabel );
            personProfilePhoto.Children.Add( profileLabel );

            Content = personProfilePhoto;
        }
        /// <summary>
        /// Rebuilds the whole view after the photo command finishes so the photo control shows the
        /// new image. The rebuild happens even when the member cancels.
        /// </summary>
        private async Task UpdateProfilePhoto()
        {
            await new UpdatePersonProfilePhotoCommand( this.GetXamPage() )
                .ExecuteAsync();

            // SetupView replaces Content, so a new photo control, new labels and a new tap
            // recognizer are made on every call.
            SetupView();
        }

        /// <summary>
        /// If no login page is set in the local settings, the tap has no effect.
        /// </summary>
        private async Task NavigateToLoginPage()
        {
            var localSettings = LocalSettingService.GetCurrentSettings();
            if ( localSettings.LoginPageGuid.HasValue )
            {
                await AppState.Current.NavigateToPage( this.GetXamPage(), localSettings.LoginPageGuid.Value, NavigateMode.Show );
            }
        }

        /// <summary>
        /// Only a CurrentPerson change triggers a rebuild; other AppState property changes are
        /// ignored so the view is not rebuilt needlessly.
        /// </summary>
        private void AppState_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( AppState.CurrentPerson ) )
            {
                SetupView();
            }
        }

        /// <summary>
        /// Async void because it is an event handler; an exception thrown while navigating is not
        /// returned to any caller.
        /// </summary>
        private async void ProfileGesture_Tapped( object sender, EventArgs e )
        {
            var localSettings = LocalSettingService.GetCurrentSettings();
            if ( AppState.Current.CurrentPerson != null )
            {
                // The control's own ProfilePageGuid wins over the app-wide ProfileDetailsPageGuid;
                // with neither set, a tap by a signed-in member does nothing.
                if ( ProfilePageGuid.HasValue )
                {
                    // if we loaded a profile page, then navigate to it
                    await AppState.Current.NavigateToPage( this.GetXamPage(), ProfilePageGuid.Value, NavigateMode.Show );
                }
                else if ( localSettings.ProfileDetailsPageGuid.HasValue )
                {
                    await AppState.Current.NavigateToPage( this.GetXamPage(), localSettings.ProfileDetailsPageGuid.Value, NavigateMode.Show );
                }
            }
            else
            {
                // When no one is signed in, the label tap goes the same way as a tap on the photo.
                await NavigateToLoginPage();
            }
        }
        #endregion Event Handlers
    }
}
