using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using IxroVo.Cms;
using Constraint = Microsoft.Maui.Controls.Compatibility.Constraint;
using Image = IxroVo.Cms.Image;
using RelativeLayout = Microsoft.Maui.Controls.Compatibility.RelativeLayout;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Represents a container used to display Cards.
    /// </summary>
    [ContentProperty( "AdditionalContent" )]
    public class Card : StyledBorderView
    {
        #region Bindable Properties

        /// <summary>
        /// Content properties default to TwoWay binding, so a bound source can receive values
        /// written to the card.
        /// </summary>
        public static readonly BindableProperty TaglineProperty =
            BindableProperty.Create( nameof( Tagline ), typeof( string ), typeof( Card ), string.Empty, BindingMode.TwoWay );

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create( nameof( Title ), typeof( string ), typeof( Card ), string.Empty, BindingMode.TwoWay );

        public static readonly BindableProperty DescriptionLeftProperty =
            BindableProperty.Create( nameof( DescriptionLeft ), typeof( object ), typeof( Card ), null, BindingMode.TwoWay );

        public static readonly BindableProperty DescriptionRightProperty =
            BindableProperty.Create( nameof( DescriptionRight ), typeof( object ), typeof( Card ), null, BindingMode.TwoWay );

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create( nameof( Image ), typeof( string ), typeof( Card ), string.Empty, BindingMode.TwoWay );

        public static readonly BindableProperty AdditionalContentProperty =
            BindableProperty.Create( nameof( AdditionalContent ), typeof( object ), typeof( Card ), null, BindingMode.TwoWay );

        public static readonly BindableProperty ImageMaskProperty =
            BindableProperty.Create( nameof( ImageMask ), typeof( string ), typeof( Card ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// Registered under the name "ImageMaskColor", which matches the CLR property, not the
        /// field name. Bindings and styles must use that name.
        /// </summary>
        public static readonly BindableProperty BackgroundMaskColorProperty =
            BindableProperty.Create( "ImageMaskColor", typeof( Color ), typeof( Card ), Colors.Black, BindingMode.TwoWay );

        public static readonly BindableProperty ImageMaskOpacityProperty =
            BindableProperty.Create( nameof( ImageMaskOpacity ), typeof( double ), typeof( Card ), 1d, BindingMode.TwoWay );

        public static readonly BindableProperty ImageOpacityProperty =
            BindableProperty.Create( nameof( ImageOpacity ), typeof( double ), typeof( Card ), 1d, BindingMode.TwoWay );

        public static readonly BindableProperty ImageSaturationProperty =
            BindableProperty.Create( nameof( ImageSaturation ), typeof( double ), typeof( Card ), 1d, BindingMode.TwoWay );

        public static readonly BindableProperty TagProperty =
            BindableProperty.Create( nameof( Tag ), typeof( string ), typeof( Card ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// Evaluated once, when the type's static fields are initialised. The palette present at
        /// that moment decides the default, and "#0078D4" is used when "app-primary" is absent.
        /// </summary>
        public static readonly BindableProperty TagBackgroundColorProperty =
            BindableProperty.Create( nameof( TagBackgroundColor ), typeof( Color ), typeof( Card ),
                ( AppState.Current.ColorPalette.ContainsKey( "app-primary" ) ? AppState.Current.ColorPalette["app-primary"] : "#0078D4" ).AsColorOrDefault(),
                BindingMode.TwoWay );

        public static readonly BindableProperty TagTextColorProperty =
            BindableProperty.Create( nameof( TagTextColor ), typeof( Color ), typeof( Card ), Colors.White, BindingMode.TwoWay );

        /// <summary>
        /// Property indicating the command to invoke when this card is tapped.
        /// </summary>
        public new static readonly BindableProperty CommandProperty =
            BindableProperty.Create( nameof( Command ),
                typeof( ICommand ),
                typeof( Image ),
                null,
                BindingMode.OneWay,
                propertyChanged: CommandProperty_Changed );


        /// <summary>
        /// Property indicating the parameter value passed when <see cref="Command"/> is invoked.
        /// </summary>
        public new static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( Image ), null, BindingMode.OneWay );
        #endregion

        #region Fields

        /// <summary>
        /// Holds the recognizer that this element uses to navigate on tap.
        /// </summary>
        private TapGestureRecognizer _tapGestureRecognizer;

        #endregion

        #region Events

        /// <summary>
        /// A subscriber here counts like a Command in ConfigureTapGesture and keeps the tap
        /// recognizer alive.
        /// </summary>
        private event EventHandler _tapped;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the Tagline text.
        /// </summary>
        /// <value>
        /// The Tagline text.
        /// </value>
        public string Tagline
        {
            get => ( string ) GetValue( TaglineProperty );
            set => SetValue( TaglineProperty, value );
        }

        /// <summary>
        /// Plain CLR properties, not bindable. They are read only when the tagline and title labels
        /// are generated.
        /// </summary>
        public HorizontalAlignment TaglineJustification { get; set; }

        public string Title
        {
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        public HorizontalAlignment TitleJustification { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of lines for the title of this card.
        /// </summary>
        /// <value>
        /// The maximum number of title lines.
        /// </value>
        public int TitleMaxLines { get; set; } = 2;

        public string Tag
        {
            get => ( string ) GetValue( TagProperty );
            set => SetValue( TagProperty, value );
        }

        public Color TagBackgroundColor
        {
            get => ( Color ) GetValue( TagBackgroundColorProperty );
            set => SetValue( TagBackgroundColorProperty, value );
        }

        public Color TagTextColor
        {
            get => ( Color ) GetValue( TagTextColorProperty );
            set => SetValue( TagTextColorProperty, value );
        }

        public object DescriptionLeft
        {
            get => GetValue( DescriptionLeftProperty );
            set => SetValue( DescriptionLeftProperty, value );
        }

        /// <summary>
        /// A new Label is built on every read. A whitespace-only string or any type other than
        /// string or View yields null.
        /// </summary>
        public View DescriptionLeftContentView
        {
            get
            {
                if ( DescriptionLeft.IsNull() )
                {
                    return null;
                }

                if ( DescriptionLeft is string && DescriptionLeft.ToString().IsNotNullOrWhiteSpace() )
                {
                    var labelView = new Label() { Text = ( string ) DescriptionLeft, MaxLines = 1 };
                    labelView.AddCssClass( "h4" );
                    labelView.AddCssClass( "card-description-left" );

                    return labelView;
                }

                if ( DescriptionLeft is View )
                {
                    return DescriptionLeft as View;
                }

                return null;
            }
        }

        public object DescriptionRight
        {
            get => GetValue( DescriptionRightProperty );
            set => SetValue( DescriptionRightProperty, value );
        }

        /// <summary>
        /// Same rules as DescriptionLeftContentView, but the text is end-aligned and uses the
        /// right-hand CSS class.
        /// </summary>
        public View DescriptionRightContentView
        {
            get
            {
                if ( DescriptionRight.IsNull() )
                {
                    return null;
                }

                if ( DescriptionRight is string && DescriptionRight.ToString().IsNotNullOrWhiteSpace() )
                {
                    var labelView = new Label() { Text = ( string ) DescriptionRight, MaxLines = 1 };
                    labelView.AddCssClass( "h4" );
                    labelView.AddCssClass( "card-description-right" );
                    labelView.HorizontalTextAlignment = TextAlignment.End;
                    return labelView;
                }

                if ( DescriptionRight is View )
                {
                    return DescriptionRight as View;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the image path for this card.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public string Image
        {
            get => ( string ) this.GetValue( ImageProperty );
            set => this.SetValue( ImageProperty, value );
        }

        /// <summary>
        /// Gets or sets the image opacity.
        /// </summary>
        /// <value>
        /// The image opacity.
        /// </value>
        public double ImageOpacity
        {
            get => ( double ) this.GetValue( ImageOpacityProperty );
            set => this.SetValue( ImageOpacityProperty, value );
        }

        /// <summary>
        /// Gets or sets the image saturation.
        /// </summary>
        /// <value>
        /// The image saturation.
        /// </value>
        public double ImageSaturation
        {
            get => ( double ) this.GetValue( ImageSaturationProperty );
            set => this.SetValue( ImageSaturationProperty, value );
        }

        /// <summary>
        /// Gets or sets the image mask path.
        /// </summary>
        /// <value>
        /// The image mask.
        /// </value>
        public string ImageMask
        {
            get => ( string ) GetValue( ImageMaskProperty );
            set => SetValue( ImageMaskProperty, value );
        }

        /// <summary>
        /// Gets or sets the color for the mask applied to the image.
        /// </summary>
        /// <value>
        /// The background mask color.
        /// </value>
        public Color ImageMaskColor
        {
            get => ( Color ) GetValue( BackgroundMaskColorProperty );
            set => SetValue( BackgroundMaskColorProperty, value );
        }

        /// <summary>
        /// Gets or sets the image mask transparency value between 0.0 and 1.0.
        /// </summary>
        /// <value>
        /// The image mask opacity.
        /// </value>
        public double ImageMaskOpacity
        {
            get => ( double ) GetValue( ImageMaskOpacityProperty );
            set => SetValue( ImageMaskOpacityProperty, value );
        }

        /// <summary>
        /// Gets or sets the additional content for this card.
        /// </summary>
        /// <value>
        /// The additional content for this card.
        /// </value>
        public object AdditionalContent
        {
            get => GetValue( AdditionalContentProperty );
            set => SetValue( AdditionalContentProperty, value );
        }

        /// <summary>
        /// A string becomes a new ParagraphText on each read. A View is returned as is, and
        /// anything else gives null.
        /// </summary>
        public View AdditionalContentView
        {
            get
            {
                if ( AdditionalContent.IsNull() )
                {
                    return null;
                }

                if ( AdditionalContent is string && AdditionalContent.ToString().IsNotNullOrWhiteSpace() )
                {
                    var labelView = new ParagraphText() { Text = AdditionalContent.ToString() };
                    labelView.AddCssClass( "card-additionalcontent" );
                    return labelView;
                }

                if ( AdditionalContent is View )
                {
                    return AdditionalContent as View;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public new ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>
        /// Gets or sets an object passed to <see cref="Command"/> when executed.
        /// </summary>
        /// <value>
        /// The command parameter.
        /// </value>
        public new object CommandParameter
        {
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }

        /// <summary>
        /// Read only when the image is generated, so a later change does not re-round an existing
        /// image.
        /// </summary>
        public CornerRadius ImageCornerRadius { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor for a new Card.
        /// </summary>
        public Card() : base()
        {
            // Defaults set here can still be replaced by CSS styles or by property setters after
            // construction.
            Margin = 0;
            CornerRadius = 12;
        }

        #endregion

        #region Overrides

        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );
        }

        /// <summary>
        /// In our override, we apply the card style class once a parent is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A null parent means the card was removed, so no style class is applied then.
            if ( Parent == null )
            {
                return;
            }

            var button = new Button();

            this.AddCssClass( "card" );
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Converts the horizontal alignment to texta alignment.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        protected TextAlignment ConvertHorizontalAlignmentToTextAlignment( HorizontalAlignment value )
        {
            // Left, Start, Fill and any other value fall through to Start.
            switch ( value )
            {
                case HorizontalAlignment.Right:
                    return TextAlignment.End;
                case HorizontalAlignment.Center:
                    return TextAlignment.Center;
            }

            return TextAlignment.Start;
        }

        /// <summary>
        /// Adds the element if not null.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="child">The child.</param>
        protected void AddElementIfNotNull( Microsoft.Maui.Controls.Layout parent, object child )
        {
            // Any non-null child is cast to View, so a value of another type throws
            // InvalidCastException.
            if ( child.IsNotNull() )
            {
                parent.Children.Add( ( View ) child );
            }
        }

        /// <summary>
        /// Generates the tag.
        /// </summary>
        /// <returns></returns>
        protected Tag GenerateTag()
        {
            // Only an exact empty string suppresses the tag. Whitespace-only text still produces a
            // Tag.
            if ( Tag == string.Empty )
            {
                return null;
            }

            return new Tag() { Size = "Small", Text = Tag, BackgroundColor = TagBackgroundColor, TextColor = TagTextColor };
        }

        /// <summary>
        /// Generates the image.
        /// </summary>
        /// <returns></returns>
        protected View GenerateImage()
        {
            Image imageContent = null;

            // Create the image.
            if ( Image.IsNotNullOrWhiteSpace() )
            {
                imageContent = new Image();
                imageContent.Source = Image;
                // The binding (source: this card) keeps Source in step with later changes to
                // Image. Opacity and saturation are read only once, here.
                imageContent.SetBinding( IxroVo.Cms.Image.SourceProperty, new Binding( nameof( Image ), BindingMode.Default, null, null, null, this ) );
                imageContent.Aspect = Aspect.AspectFill;
                imageContent.Opacity = ImageOpacity;
                imageContent.AddCssClass( "card-image" );

                // Set the saturation on the actual image.
                if ( ImageSaturation != 1 )
                {
                    imageContent.Transformations.Add( new GrayscaleTransformation() { Saturation = ImageSaturation } );
                }

                // Rounding is added after any grayscale step, so it is applied to the desaturated
                // image.
                imageContent.Transformations.Add( new RoundedTransformation() { CornerRadius = ImageCornerRadius } );
            }

            // Apply any masking
            return ApplyMaskToImage( imageContent );
        }

        /// <summary>
        /// Applies the mask to image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns></returns>
        protected View ApplyMaskToImage( Image image )
        {
            if ( ImageMask.IsNullOrWhiteSpace() )
            {
                return image;
            }

            // Must run before maskSvg.Source is assigned and bound, because it rewrites ImageMask.
            // Reading ImageMask first would give the raw short name, not the resource path.
            var flip = ResolveMaskLocation();

            // Add the image mask.
            var maskSvg = new Image();
            maskSvg.Source = ImageMask;
            maskSvg.SetBinding( IxroVo.Cms.Image.SourceProperty, new Binding( nameof( ImageMask ), BindingMode.Default, null, null, null, this ) );
            // Fill stretches the mask to the element's bounds, ignoring its proportions. The photo
            // uses AspectFill and is cropped instead.
            maskSvg.Aspect = Aspect.Fill;
            maskSvg.Opacity = ImageMaskOpacity;

            if ( flip )
            {
                maskSvg.Transformations.Add( new FlipTransformation() { Direction = FlipDirection.Vertical } );
            }

            // If we are overriding the color, apply that tintcolor on that mask.
            if ( ImageMaskColor != Colors.Black )
            {
                maskSvg.Transformations.Add( new FillColorTransformation() { Color = ImageMaskColor } );
            }

            // With a mask but no image path, the mask is returned on its own and no layout is
            // created.
            if ( image == null )
            {
                return maskSvg;
            }

            // Insert relativelayout
            var layout = new RelativeLayout();

            // Place and stretch image to all of the relativelayout
            layout.Children.Add( image,
                yConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return 0;
                } ),
                xConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return 0;
                } ),
                widthConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return parent.Width;
                } ),
                heightConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return parent.Height;
                } ) );

            // And thats it.
            layout.Children.Add( maskSvg,
                yConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return 0;
                } ),
                xConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return 0;
                } ),
                widthConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return parent.Width;
                } ),
                heightConstraint: Constraint.RelativeToParent( ( RelativeLayout parent ) =>
                {
                    return parent.Height;
                } ) );

            return layout;
        }

        /// <summary>
        /// Resolves the mask location and if it needs to be flipped for a "south" mask.
        /// </summary>
        /// <returns>A boolean indicating if the mask needs to be vertically flipped.</returns>
        protected bool ResolveMaskLocation()
        {
            var shouldFlip = false;

            // since some back-ends (e.g. Blocks) may send a valid url for a mask, we need
            // to make sure we don't mangle it during the resolution process. Our simple check
            // for an http(s) prefix should be good enough... I hope.
            if ( ImageMask.StartsWith( "http" ) )
            {
                return shouldFlip;
            }

            // Lowercasing makes "-FLIP" match too, and the resource name is built from this
            // lowercased value.
            var mask = ImageMask.ToLower();

            if ( mask.EndsWith( "-flip" ) )
            {
                shouldFlip = true;
                // Only the last "-flip" is removed, so "a-flip-flip" becomes "a-flip" and is
                // flipped once.
                mask = mask.Substring( 0, mask.LastIndexOf( "-flip" ) );
            }

            ImageMask = $"resource://IxroVo.Resources.Masks.{mask}.png";
            return shouldFlip;
        }

        /// <summary>
        /// Generates the descriptions.
        /// </summary>
        /// <returns></returns>
        protected View GenerateDescriptions()
        {
            // Nothing is generated unless at least one description is set.
            if ( DescriptionLeft.IsNull() && DescriptionRight.IsNull() )
            {
                return null;
            }

            var grid = new Grid();
            grid.AddCssClass( "card-descriptions" );

            // Add the global info for this row.
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            // With both descriptions present, the two equal star columns split the width in half.
            // Otherwise both columns are sized to their content.
            if ( DescriptionLeft.IsNotNull() && DescriptionRight.IsNotNull() )
            {
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 5, GridUnitType.Star ) } );
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 5, GridUnitType.Star ) } );
            }
            else
            {
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 5, GridUnitType.Auto ) } );
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 5, GridUnitType.Auto ) } );
            }

            if ( DescriptionLeftContentView is View leftView )
            {
                // Left always goes in column 0 and right in column 1, even when the other side is
                // empty. A non-null value that yields no view is skipped.
                grid.Add( leftView, 0, 0 );
            }

            if ( DescriptionRightContentView is View rightView )
            {
                grid.Add( rightView, 1, 0 );
            }

            return grid;
        }

        /// <summary>
        /// Generates the title.
        /// </summary>
        /// <returns></returns>
        protected Label GenerateTitle()
        {
            // Checked only when the title is generated. If Title is empty at that point, no label
            // exists for a later Title to appear in.
            if ( Title.IsNullOrWhiteSpace() )
            {
                return null;
            }

            // Create the title.
            var titleContent = new Label() { Text = Title, MaxLines = TitleMaxLines };
            // Binds to this card so later Title changes update the label text. MaxLines and
            // alignment stay as they were at creation.
            titleContent.SetBinding( Label.TextProperty, new Binding( nameof( Title ), BindingMode.Default, null, null, null, this ) );
            titleContent.AddCssClass( "h2" );
            titleContent.AddCssClass( "card-title" );
            titleContent.HorizontalTextAlignment = ConvertHorizontalAlignmentToTextAlignment( TitleJustification );

            return titleContent;
        }

        /// <summary>
        /// Generates the tagline.
        /// </summary>
        /// <returns></returns>
        protected Label GenerateTagline()
        {
            // As with the title, an empty tagline at generation time means no label is created.
            if ( Tagline.IsNullOrWhiteSpace() )
            {
                return null;
            }

            var taglineContent = new Label() { Text = Tagline, MaxLines = 1 };
            // Keeps the label text in step with later changes to Tagline.
            taglineContent.SetBinding( Label.TextProperty, new Binding( nameof( Tagline ), BindingMode.Default, null, null, null, this ) );
            taglineContent.AddCssClass( "h4" );
            taglineContent.AddCssClass( "card-tagline" );
            taglineContent.HorizontalTextAlignment = ConvertHorizontalAlignmentToTextAlignment( TaglineJustification );

            return taglineContent;
        }

        #endregion

        private static void CommandProperty_Changed( BindableObject bindable, object oldValue, object newValue )
        {
            Card card = ( Card ) bindable;
            card.ConfigureTapGesture();
        }

        /// <summary>
        /// Configures the tap gesture for the Card.
        /// </summary>
        private void ConfigureTapGesture()
        {
            // The recognizer is removed only when neither a command nor a tap handler remains.
            // Otherwise it is created once and reused.
            if ( Command == null && _tapped == null )
            {
                if ( _tapGestureRecognizer != null )
                {
                    GestureRecognizers.Remove( _tapGestureRecognizer );
                    _tapGestureRecognizer = null;
                }
            }
            else
            {
                if ( _tapGestureRecognizer == null )
                {
                    if ( Command != null || _tapped != null )
                    {
                        _tapGestureRecognizer = new TapGestureRecognizer();
                        _tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                        GestureRecognizers.Add( _tapGestureRecognizer );
                    }
                }
            }
        }

        /// <summary>
        /// Called when the card is tapped.
        /// </summary>
        /// <param name="sender">The object sending this event.</param>
        /// <param name="e">The event arguments.</param>
        private void TapGestureRecognizer_Tapped( object sender, EventArgs e )
        {
            // The command runs only when CanExecute returns true. The _tapped handlers are raised
            // either way.
            if ( Command?.CanExecute( CommandParameter ) == true )
            {
                Command.Execute( CommandParameter );
            }

            _tapped?.Invoke( this, EventArgs.Empty );
        }
    }
}
