using System.Runtime.CompilerServices;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using IxroVo.Cms;
using IxroVo.Fonts;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// An enriched Mobile Shell Button that displays both an icon and text. 
    /// </summary>
    public class IconButton : FormattedButton
    {

        #region Implementation

        private void UpdateIsEnabled()
        {
            if ( !IsEnabled )
            {
                // The enabled and disabled classes are always swapped as a pair, so the button
                // carries exactly one of them and style sheets can target either state.
                this.AddCssClass( "disabled" )
                    .RemoveCssClass( "enabled" );
                return;
            }
            this.AddCssClass( "enabled" )
                .RemoveCssClass( "disabled" );
        }

        /// <summary>
        /// Update the FormattedText property based on the Icon, Text
        /// </summary>
        private void UpdateFormattedText()
        {
            // A new FormattedString is built on every call rather than edited in place, so spans
            // from an earlier icon or text never linger.
            var formattedString = new FormattedString();

            // The icon is looked up in the family that IconFamily holds; if the class
            // is empty or cannot be resolved, no icon span is added and only the text shows.
            if ( IconClass.IsNotNullOrWhiteSpace() && FontHelper.TryGetFamilyAndText( IconFamily, IconClass, out string family, out string text ) )
            {
                var iconSpan = new Span()
                {
                    FontFamily = family,
                    FontSize = FontSize > 0 ? FontSize : 16,
                    Text = text
                };

                formattedString.Spans.Add( iconSpan );
            }

            if ( Text.IsNotNullOrWhiteSpace() )
            {
                var textSpan = new Span()
                {
                    Text = $" {TextTransformUtilites.GetTransformedText( Text, TextTransform )}"
                };

                formattedString.Spans.Add( textSpan );
            }

            // Assigning FormattedText replaces whatever the base button showed from Text, so the
            // icon and text spans become the whole visible label.
            FormattedText = formattedString;
        }

        /// <summary>
        /// Updates the layout to represent the <see cref="IsActive"/> state.
        /// </summary>
        private void UpdateIsActive()
        {
            // Without an active class there is nothing to toggle, so the inactive class is never
            // applied either, even if it is set.
            if ( IsActiveCssClass.IsNullOrWhiteSpace() )
            {
                return;
            }

            if ( IsActive )
            {
                // Removing the old state class before adding the new one keeps the two classes
                // from being applied together.
                if ( InactiveCssClass.IsNotNullOrWhiteSpace() )
                {
                    this.RemoveCssClass( InactiveCssClass );
                }

                if ( IsActiveCssClass.IsNotNullOrWhiteSpace() )
                {
                    this.AddCssClass( IsActiveCssClass );
                }
            }
            else
            {
                if ( InactiveCssClass.IsNotNullOrWhiteSpace() )
                {
                    this.AddCssClass( InactiveCssClass );
                }

                if ( IsActiveCssClass.IsNotNullOrWhiteSpace() )
                {
                    this.RemoveCssClass( IsActiveCssClass );
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The IconClass Property
        /// </summary>
        public static readonly BindableProperty IconClassProperty =
            BindableProperty.Create( nameof( IconClass ), typeof( string ), typeof( IconButton ), default( string ) );

        /// <summary>
        /// Gets or sets the icon class value.
        /// </summary>
        /// <value>
        /// The icon class value.
        /// </value>
        public string IconClass
        {
            get => ( string ) GetValue( IconClassProperty );
            set => SetValue( IconClassProperty, value );
        }

        /// <summary>
        /// The IconFamily Property
        /// </summary>
        public static readonly BindableProperty IconFamilyProperty =
            BindableProperty.Create( nameof( IconFamily ), typeof( IconFamily ), typeof( IconButton ), IconFamily.FontAwesome );

        /// <summary>
        /// Gets or sets the icon family.
        /// </summary>
        /// <value>
        /// The icon family.
        /// </value>
        public IconFamily IconFamily
        {
            get => ( IconFamily ) GetValue( IconFamilyProperty );
            set => SetValue( IconFamilyProperty, value );
        }

        /// <summary>
        /// The IsActive Property
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create( nameof( IsActive ), typeof( bool ), typeof( IconButton ), false );

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get => ( bool ) GetValue( IsActiveProperty );
            set => SetValue( IsActiveProperty, value );
        }

        /// <summary>
        /// The IsActiveCssClass Property
        /// </summary>
        public static readonly BindableProperty IsActiveCssClassProperty =
            BindableProperty.Create( nameof( IsActiveCssClass ), typeof( string ), typeof( IconButton ), default( string ) );

        /// <summary>
        /// Gets or sets the css class that will be applied when <see cref="IsActive"/> is <c>true</c>.
        /// </summary>
        /// <value>
        /// The Css class that will be set when <see cref="IsActive"/> is <c>true</c>.
        /// </value>
        public string IsActiveCssClass
        {
            get => ( string ) GetValue( IsActiveCssClassProperty );
            set => SetValue( IsActiveCssClassProperty, value );
        }

        /// <summary>
        /// The InactiveCssClass Property
        /// </summary>
        public static readonly BindableProperty InactiveCssClassProperty =
            BindableProperty.Create( nameof( InactiveCssClass ), typeof( string ), typeof( IconButton ), default( string ) );

        /// <summary>
        /// Gets or sets the css class that will be applied when <see cref="IsActive"/> is <c>false</c>.
        /// </summary>
        /// <value>
        /// The Css class that will be applied when <see cref="IsActive"/> is <c>false</c>.
        /// </value>
        public string InactiveCssClass
        {
            get => ( string ) GetValue( InactiveCssClassProperty );
            set => SetValue( InactiveCssClassProperty, value );
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base call runs first so that the new property value is already stored before the
        /// label or classes are rebuilt from it.
        /// </summary>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Changes to the icon, the text or the font settings all rebuild the whole formatted
            // label, because each span takes its values from these properties.
            if ( propertyName == nameof( IconClass ) || propertyName == nameof( IconFamily ) )
            {
                UpdateFormattedText();
            }
            else if ( propertyName == nameof( Text ) )
            {
                UpdateFormattedText();
            }
            else if ( propertyName == nameof( FontAttributes ) || propertyName == nameof( FontSize ) || propertyName == nameof( FontFamily ) )
            {
                UpdateFormattedText();
            }
            else if ( propertyName == nameof( IsEnabled ) )
            {
                // Only changes are handled here, so the enabled or disabled class is not applied
                // until IsEnabled or IsActive changes for the first time.
                UpdateIsEnabled();
            }
            else if ( propertyName == nameof( IsActive ) )
            {
                UpdateIsActive();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the default add button style.
        /// </summary>
        /// <returns></returns>
        public static IconButton GetDefaultAddButton()
        {
            // These factory buttons are 28 by 28 with a corner radius of 14, half the size, so
            // they draw as circles.
            return new IconButton()
            {
                IconClass = "fa fa-plus",
                IconFamily = IconFamily.FontAwesome,
                FontSize = 14,
                HeightRequest = 28,
                WidthRequest = 28,
                CornerRadius = 14,
                IsActiveCssClass = "bg-primary-strong text-primary-soft"
            }
            .AddCssClass( "btn btn-outline-primary bg-interface-softer border-2 p-0" );
        }

        /// <summary>
        /// Gets the default context menu button style.
        /// </summary>
        /// <returns></returns>
        public static IconButton GetDefaultContextMenuButton()
        {
            return new IconButton()
            {
                IconClass = "fa fa-ellipsis-h",
                IconFamily = IconFamily.FontAwesome,
                FontSize = 14,
                HeightRequest = 28,
                WidthRequest = 28,
                CornerRadius = 14,
                Padding = ( Thickness ) 0,
                IsActiveCssClass = "bg-primary-strong text-primary-soft"
            }
            .AddCssClass( "btn btn-outline-primary bg-interface-softer border-2 p-0" );
        }


        /// <summary>
        /// Gets the default filter menu button style.
        /// </summary>
        /// <returns></returns>
        public static IconButton GetDefaultFilterMenuButton()
        {
            // This icon class has no "fa" prefix, unlike the other factory buttons; it is passed
            // to the font lookup exactly as written.
            return new IconButton()
            {
                IconClass = "sliders-h",
                IconFamily = IconFamily.FontAwesome,
                FontSize = 14,
                HeightRequest = 28,
                WidthRequest = 28,
                CornerRadius = 14,
                Padding = ( Thickness ) 0,
                IsActiveCssClass = "bg-primary-strong text-primary-soft"
            }
            .AddCssClass( "btn btn-outline-primary border-2 p-0" );
        }

        #endregion
    }
}
