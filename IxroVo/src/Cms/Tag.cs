using System;
using System.Runtime.CompilerServices;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides a formatted tag that can be used to convey additional information.
    /// </summary>
    public class Tag : UI.Views.StyledBorderView
    {
        #region Fields

        /// <summary>
        /// The label that will contain the tag text.
        /// </summary>
        private readonly Label _label;

        #endregion

        #region BindableProperties

        /// <summary>
        /// The backing bindable property for the <see cref="TextColor" />
        /// property.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create( nameof( TextColor ), typeof( Color ), typeof( Tag ) );

        /// <summary>
        /// The backing bindable property for the <see cref="Type" /> property.
        /// </summary>
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create( nameof( Type ), typeof( string ), typeof( Tag ), "Primary", propertyChanged: ( bindable, oldValue, newValue ) => ( ( Tag ) bindable ).OnTypeChanged( ( string ) oldValue, ( string ) newValue ) );

        /// <summary>
        /// The backing bindable property for the <see cref="Size" /> property.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create( nameof( Size ), typeof( string ), typeof( Tag ), "default" );

        /// <summary>
        /// The backing bindable property for the <see cref="Text" /> property.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create( nameof( Text ), typeof( string ), typeof( Tag ), string.Empty );

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color of the text within the tag. This overrides
        /// any colors that are set from the <see cref="Type"/> property.
        /// </summary>
        /// <value>
        /// The color of the text.
        /// </value>
        public Color TextColor
        {
            get { return ( Color ) GetValue( TextColorProperty ); }
            set { SetValue( TextColorProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the type of tag that will be rendered. This impacts
        /// the colors and style to ensure it is very visible.
        /// </summary>
        /// <value>
        /// The type of tag to render.
        /// </value>
        public string Type
        {
            get { return ( string ) GetValue( TypeProperty ); }
            set { SetValue( TypeProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the size of tag to be rendered. This affects text size
        /// and the padding around the text.
        /// </summary>
        /// <value>
        /// The size of the tag. One of "large", "default" or "small".
        /// </value>
        public string Size
        {
            get { return ( string ) GetValue( SizeProperty ); }
            set { SetValue( SizeProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the text to be rendered within the tag.
        /// </summary>
        /// <value>
        /// The text to be rendered.
        /// </value>
        public string Text
        {
            get { return ( string ) GetValue( TextProperty ); }
            set { SetValue( TextProperty, value ); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Tag"/> class.
        /// </summary>
        public Tag()
        {
            // Start alignment keeps the tag sized to its text instead of stretching to fill the
            // parent.
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;

            _label = new Label();
            _label.SetBinding( Label.TextProperty, new Binding( nameof( Text ) ) { Source = this } );

            Content = new ContentView
            {
                Content = _label
            };
        }

        /// <summary>
        /// Handle the parent being set, this happens after things are setup in
        /// the .xaml file. We can safely access the properties and other layout
        /// data now.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( Parent != null )
            {
                this.AddCssClass( "tag" );

                // Size classes are applied before Type classes. Passing null as the old type only
                // adds the current type's classes and removes none.
                SetDefaultsFromSize();
                OnTypeChanged( null, Type );
            }
        }

        /// <summary>
        /// Customizes the appearance and layout of the border view.
        /// </summary>
        /// <param name="widthConstraint">The available width to render the view.</param>
        /// <param name="heightConstraint">The available height to render the view.</param>
        /// <returns>The requested size.</returns>
        protected override Microsoft.Maui.Graphics.Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            var size = base.MeasureOverride( widthConstraint, heightConstraint );

            // The radius follows the measured size, so the tag keeps its pill shape whatever the
            // text length.
            UpdateCornerRadius( size.Width, size.Height );

            return size;
        }

        /// <summary>
        /// Handle properties that have changed since the initial setup.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Type changes are handled by the bindable property callback, not here. Width and
            // Height are handled here because the arranged size can differ from the measured one.
            if ( propertyName == nameof( Size ) )
            {
                SetDefaultsFromSize();
            }
            else if ( propertyName == nameof( Height ) || propertyName == nameof( Width ) )
            {
                UpdateCornerRadius( Width, Height );
            }
            else if ( propertyName == nameof( TextColor ) )
            {
                // An explicit text color overrides the type colors; clearing it restores them.
                if ( TextColor != null )
                {
                    _label.TextColor = TextColor;
                }
                else
                {
                    _label.ClearValue( Label.TextColorProperty );
                }
            }
        }

        /// <summary>
        /// Update the corner radius of the border style to match the desired
        /// size.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private void UpdateCornerRadius( double width, double height )
        {
            // Width and Height are not positive before layout, so this skips them rather than
            // deriving a radius.
            if ( height <= 0 || width <= 0 )
            {
                return;
            }

            // Half the shorter side rounds the ends fully; for example, 80 by 24 gives a radius of
            // 12.
            var radius = Math.Min( width, height ) / 2;

            if ( radius > 0 )
            {
                CornerRadius = radius;
            }
        }

        /// <summary>
        /// Called when the <see cref="Type" /> property changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnTypeChanged( string oldValue, string newValue )
        {
            // The old type's classes are removed first so only the new set remains. For example,
            // "Primary" maps to "bg-primary bg-primary-soft tag-primary" plus
            // "text-primary-strong" on the label. Lowercasing makes "Primary" and "primary" give
            // the same classes, and a blank value adds or removes nothing.
            if ( oldValue.IsNotNullOrWhiteSpace() )
            {
                this.RemoveCssClass( $"bg-{oldValue.ToLower()} bg-{oldValue.ToLower()}-soft tag-{oldValue.ToLower()}" );
                _label.RemoveCssClass( $"text-{oldValue.ToLower()}-strong" );
            }

            if ( newValue.IsNotNullOrWhiteSpace() )
            {
                this.AddCssClass( $"bg-{newValue.ToLower()} bg-{newValue.ToLower()}-soft tag-{newValue.ToLower()}" );
                _label.AddCssClass( $"text-{newValue.ToLower()}-strong" );
            }
        }

        /// <summary>
        /// Called when the <see cref="Size" /> property changes or is setup.
        /// </summary>
        private void SetDefaultsFromSize()
        {
            var isLegacyMode = IxroVo.Utilities.ApplicationDetails.UseLegacyStyleMode();

            // Size must not be null, since ToLower is called on it. Any value other than "large"
            // or "small" is treated as default. Each case removes the other sizes' classes so only
            // one size set remains.
            switch ( Size.ToLower() )
            {
                case "large":
                    this.AddCssClass( "tag-lg" );
                    this.RemoveCssClass( "tag-sm tag-default" );
                    _label.AddCssClass( "title3" );
                    _label.RemoveCssClass( "body caption1" );

                    // Legacy mode keeps the size and text classes but adds no padding classes.
                    if ( isLegacyMode )
                    {
                        return;
                    }

                    // Large uses the wider padding pair and removes the narrower one, which small
                    // and default share.
                    this.AddCssClass( "px-24 py-8" );
                    this.RemoveCssClass( "px-16 py-4" );

                    break;

                case "small":
                    this.AddCssClass( "tag-sm" );
                    this.RemoveCssClass( "tag-lg tag-default" );
                    _label.AddCssClass( "caption1" );
                    _label.RemoveCssClass( "body title3" );

                    if ( isLegacyMode )
                    {
                        return;
                    }

                    this.AddCssClass( "px-16 py-4" );
                    this.RemoveCssClass( "px-24 py-8" );

                    break;

                default:
                    this.AddCssClass( "tag-default" );
                    this.RemoveCssClass( "tag-sm tag-lg" );
                    _label.AddCssClass( "body" );
                    _label.RemoveCssClass( "caption1 title3" );

                    if ( isLegacyMode )
                    {
                        return;
                    }

                    this.AddCssClass( "px-16 py-4" );
                    this.RemoveCssClass( "px-24 py-8" );

                    break;
            }
        }
    }
}
