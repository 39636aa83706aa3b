using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.Fonts;

namespace IxroVo.Cms
{
    /// <summary>
    /// Used to display the following status of an item. User can tap
    /// the icon to toggle following the item.
    /// </summary>
    public class FollowingIcon : Label
    {
        #region Fields

        /// <summary>
        /// True if we are currently running a tap gesture. This will prevent
        /// multiple clicks from running at the same time.
        /// </summary>
        private bool _isGestureRunning = false;

        #endregion

        #region Bindable Properties

        /// <summary>
        /// The bindable Entity Id Property.
        /// </summary>
        public static readonly BindableProperty EntityIdProperty = BindableProperty.Create(nameof( EntityId ), typeof( int ), typeof( FollowingIcon ), 0, BindingMode.OneWay );

        /// <summary>
        /// The bindable Entity Type Id Property.
        /// </summary>
        public static readonly BindableProperty EntityTypeIdProperty = BindableProperty.Create(nameof( EntityTypeId ), typeof( int ), typeof( FollowingIcon ), 0, BindingMode.OneWay );

        /// <summary>
        /// The bindable Purpose Key Property.
        /// </summary>
        public static readonly BindableProperty PurposeKeyProperty = BindableProperty.Create(nameof( PurposeKey ), typeof( string ), typeof( FollowingIcon ), string.Empty, BindingMode.OneWay );

        /// <summary>
        /// The bindable Is Followed Property.
        /// </summary>
        public static readonly BindableProperty IsFollowedProperty = BindableProperty.Create(nameof( IsFollowed ), typeof( string ), typeof( FollowingIcon ), "false", BindingMode.TwoWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Following Icon Class Property.
        /// </summary>
        public static readonly BindableProperty FollowingIconClassProperty = BindableProperty.Create(nameof( FollowingIconClass ), typeof( string ), typeof( FollowingIcon ), "star", BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Following Icon Family Property.
        /// </summary>
        public static readonly BindableProperty FollowingIconFamilyProperty = BindableProperty.Create(nameof( FollowingIconFamily ), typeof( IconFamily ), typeof( FollowingIcon ), IconFamily.FontAwesomeSolid, BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Following Icon Color Property.
        /// </summary>
        public static readonly BindableProperty FollowingIconColorProperty = BindableProperty.Create(nameof( FollowingIconColor ), typeof( Color ), typeof( FollowingIcon ), null, BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Following Text Property.
        /// </summary>
        public static readonly BindableProperty FollowingTextProperty = BindableProperty.Create(nameof( FollowingText ), typeof( string ), typeof( FollowingIcon ), string.Empty, BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Not Following Icon Class Property.
        /// </summary>
        public static readonly BindableProperty NotFollowingIconClassProperty = BindableProperty.Create(nameof( NotFollowingIconClass ), typeof( string ), typeof( FollowingIcon ), "star", BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Not Following Icon Family Property.
        /// </summary>
        public static readonly BindableProperty NotFollowingIconFamilyProperty = BindableProperty.Create(nameof( NotFollowingIconFamily ), typeof( IconFamily ), typeof( FollowingIcon ), IconFamily.FontAwesomeRegular, BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Not Following Icon Color Property.
        /// </summary>
        public static readonly BindableProperty NotFollowingIconColorProperty = BindableProperty.Create(nameof( NotFollowingIconColor ), typeof( Color ), typeof( FollowingIcon ), null, BindingMode.OneWay, propertyChanged: UpdateIcon );

        /// <summary>
        /// The bindable Not Logged In Text Property.
        /// </summary>
        public static readonly BindableProperty NotLoggedInTextProperty = BindableProperty.Create(nameof( NotLoggedInText ), typeof( string ), typeof( FollowingIcon ), "You must be logged in to follow this item.", BindingMode.OneWay );

        /// <summary>
        /// The bindable Not Following Text Property.
        /// </summary>
        public static readonly BindableProperty NotFollowingTextProperty = BindableProperty.Create(nameof( NotFollowingText ), typeof( string ), typeof( FollowingIcon ), string.Empty, BindingMode.OneWay, propertyChanged: UpdateIcon );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        public int EntityId
        {
            get => ( int ) GetValue( EntityIdProperty );
            set => SetValue( EntityIdProperty, value );
        }

        /// <summary>
        /// Gets or sets the entity type identifier.
        /// </summary>
        public int EntityTypeId
        {
            get => ( int ) GetValue( EntityTypeIdProperty );
            set => SetValue( EntityTypeIdProperty, value );
        }

        /// <summary>
        /// Gets or sets the purpose key.
        /// </summary>
        public string PurposeKey
        {
            get => ( string ) GetValue( PurposeKeyProperty );
            set => SetValue( PurposeKeyProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is followed.
        /// </summary>
        public bool IsFollowed
        {
            // The value is stored as a string so bindings can supply text such as "true" or
            // "false"; the default "false" makes an unbound icon start in the not-followed state.
            get => ( ( string ) GetValue( IsFollowedProperty ) ).AsBoolean();
            // Writing goes back through the string property, which raises UpdateIcon and pushes
            // the new value out through the TwoWay binding.
            set => SetValue( IsFollowedProperty, value.ToStringSafe() );
        }

        /// <summary>
        /// Gets or sets the following icon CSS class.
        /// </summary>
        public string FollowingIconClass
        {
            get => ( string ) GetValue( FollowingIconClassProperty );
            set => SetValue( FollowingIconClassProperty, value );
        }

        /// <summary>
        /// Gets or sets the following icon font family.
        /// </summary>
        public IconFamily FollowingIconFamily
        {
            get => ( IconFamily ) GetValue( FollowingIconFamilyProperty );
            set => SetValue( FollowingIconFamilyProperty, value );
        }

        /// <summary>
        /// Gets or sets the color of the following icon.
        /// </summary>
        /// <value>The color of the following icon.</value>
        public Color FollowingIconColor
        {
            get => ( Color ) GetValue( FollowingIconColorProperty );
            set => SetValue( FollowingIconColorProperty, value );
        }

        /// <summary>
        /// Gets or sets the following text.
        /// </summary>
        public string FollowingText
        {
            get => ( string ) GetValue( FollowingTextProperty );
            set => SetValue( FollowingTextProperty, value );
        }

        /// <summary>
        /// Gets or sets the not following icon CSS class.
        /// </summary>
        public string NotFollowingIconClass
        {
            get => ( string ) GetValue( NotFollowingIconClassProperty );
            set => SetValue( NotFollowingIconClassProperty, value );
        }

        /// <summary>
        /// Gets or sets the not following icon font family.
        /// </summary>
        public IconFamily NotFollowingIconFamily
        {
            get => ( IconFamily ) GetValue( NotFollowingIconFamilyProperty );
            set => SetValue( NotFollowingIconFamilyProperty, value );
        }

        /// <summary>
        /// Gets or sets the color of the not following icon.
        /// </summary>
        public Color NotFollowingIconColor
        {
            get => ( Color ) GetValue( NotFollowingIconColorProperty );
            set => SetValue( NotFollowingIconColorProperty, value );
        }

        /// <summary>
        /// Gets or sets the not following text.
        /// </summary>
        public string NotFollowingText
        {
            get => ( string ) GetValue( NotFollowingTextProperty );
            set => SetValue( NotFollowingTextProperty, value );
        }

        /// <summary>
        /// Gets or sets the message to display if the user is not following and they
        /// are not logged in.
        /// </summary>
        public string NotLoggedInText
        {
            get => ( string ) GetValue( NotLoggedInTextProperty );
            set => SetValue( NotLoggedInTextProperty, value );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="FollowingIcon"/> class.
        /// </summary>
        public FollowingIcon()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += TapGesture_Tapped;

            // The recognizer is attached once in the constructor, so every tap anywhere on the
            // label, icon or caption, runs the toggle.
            GestureRecognizers.Add( tap );
        }

        /// <summary>
        /// Called when one of the icon related bindable properties changes.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void UpdateIcon( BindableObject bindable, object oldValue, object newValue )
        {
            // The property-changed callback is static, so it forwards to the instance; any other
            // bindable type is ignored.
            if ( bindable is FollowingIcon followingIcon )
            {
                followingIcon.UpdateIcon();
            }
        }

        /// <summary>
        /// Update the icon on parent changed. This allows us to access 
        /// the parent Binding Context and resolve the values if they were
        /// passed as binding strings.
        /// </summary>
        protected override void OnParentSet()
        {
            // Updating after the parent is set lets values that come from the parent binding
            // context be applied once they can be resolved.
            base.OnParentSet();

            UpdateIcon();
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // The glyph span copies FontSize when it is built, so a size change has to rebuild the
            // spans or the icon would keep the old size.
            if ( propertyName == nameof( Label.FontSize ) )
            {
                UpdateIcon();
            }
        }

        /// <summary>
        /// Updates the icon based on the current parameters.
        /// </summary>
        protected void UpdateIcon()
        {
            if ( IsFollowed )
            {
                // TextColor is bound to this control rather than copied, so a later change to the
                // followed color applies without another UpdateIcon call.
                SetBinding( Label.TextColorProperty, new Binding( nameof( FollowingIconColor ), source: this ) );

                UpdateIconText( FollowingIconFamily, FollowingIconClass, FollowingText );
            }
            else
            {
                // Binding to the not-followed color replaces the followed-color binding, since
                // SetBinding on the same property swaps the earlier one.
                SetBinding( Label.TextColorProperty, new Binding( nameof( NotFollowingIconColor ), source: this ) );

                UpdateIconText( NotFollowingIconFamily, NotFollowingIconClass, NotFollowingText );
            }
        }

        /// <summary>
        /// Updates the icon text based on the supplied parameters.
        /// </summary>
        /// <param name="iconFamily">The icon family.</param>
        /// <param name="iconClass">The icon class.</param>
        /// <param name="text">The text.</param>
        private void UpdateIconText( IconFamily iconFamily, string iconClass, string text )
        {
            var formattedString = new FormattedString();

            // The glyph span is added only when the class is non-blank and the font helper
            // resolves it; otherwise only the caption is shown.
            if ( iconClass.IsNotNullOrWhiteSpace() && FontHelper.TryGetFamilyAndText( iconFamily, iconClass, out var family, out var glyph ) )
            {
                formattedString.Spans.Add( new Span
                {
                    FontFamily = family,
                    FontSize = FontSize,
                    Text = glyph
                } );
            }

            if ( text.IsNotNullOrWhiteSpace() )
            {
                formattedString.Spans.Add( new Span
                {
                    Text = ( formattedString.Spans.Count > 0 ? " " : "" ) + text
                } );
            }

            // When neither a glyph nor a caption is available, an empty formatted string is
            // assigned and the label shows nothing.
            FormattedText = formattedString;
        }

        /// <summary>
        /// Handles when the tap gesture is invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TappedEventArgs"/> instance containing the event data.</param>
        private async void TapGesture_Tapped( object sender, System.EventArgs e )
        {
            // Signed-out users only see the alert; the followed state is not changed and no
            // request is sent.
            if ( AppState.Current.CurrentPerson == null )
            {
                await this.GetXamPage().DisplayAlert( "Please Login", NotLoggedInText, "Ok" );

                return;
            }

            // A zero entity type or entity id means there is nothing to address on the server, so
            // the tap is ignored silently without an alert or any change of state.
            if ( EntityTypeId == 0 || EntityId == 0 )
            {
                return;
            }

            // The flag is checked and set under one lock so a second tap arriving while a request
            // is in flight returns without sending a duplicate POST or DELETE.
            lock ( this )
            {
                if ( _isGestureRunning )
                {
                    return;
                }

                _isGestureRunning = true;
            }

            try
            {
                // The prior state is captured before the optimistic flip so the request can choose
                // POST or DELETE from it and the failure path can restore it exactly.
                var currentFollowed = IsFollowed;
                // Flipping first updates the icon through the IsFollowed property-changed callback
                // before the network round trip, so the tap gives immediate feedback.
                IsFollowed = !IsFollowed;

                var client = IxroVo.RestServices.ApplicationApi.GetClient();
                RestSharp.RestRequest request;

                // Following when the item was not followed posts a new following; otherwise the
                // existing one is deleted at the same route.
                if ( !currentFollowed )
                {
                    request = new RestSharp.RestRequest( $"Followings/{EntityTypeId}/{EntityId}", RestSharp.Method.POST );
                }
                else
                {
                    request = new RestSharp.RestRequest( $"Followings/{EntityTypeId}/{EntityId}", RestSharp.Method.DELETE );
                }

                // A null PurposeKey is sent as an empty query value so the parameter is always
                // present.
                request.AddParameter( "PurposeKey", PurposeKey ?? string.Empty, RestSharp.ParameterType.QueryString );

                // Make the request
                var response = await client.ExecuteAsync( request );

                if ( !response.IsSuccessful )
                {
                    // Any unsuccessful response restores the captured value, which redraws the
                    // icon back to its state before the tap.
                    IsFollowed = currentFollowed;
                }
            }
            finally
            {
                // Clearing the flag in finally keeps the icon tappable even if building or sending
                // the request throws.
                lock ( this )
                {
                    _isGestureRunning = false;
                }
            }
        }

        #endregion
    }
}
