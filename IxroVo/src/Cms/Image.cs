using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

using IxroVo.Utilities;

namespace IxroVo.Cms;

/// <summary>
/// Handles displaying an image with optional transformations.
/// </summary>
[ContentProperty( nameof( Transformations ) )]
public class Image : ContentView
{
    #region Fields

    /// <summary>
    /// <see langword="true"/> if the main image is currently loading; otherwise <see langword="false"/>.
    /// </summary>
    private bool _isLoading;

    /// <summary>
    /// The main <see cref="SKImage"/> that has been loaded for display.
    /// </summary>
    private SKImage _image;

    /// <summary>
    /// The <see cref="SKImage"/> that has been loaded for the <see cref="LoadingPlaceholder"/> URL.
    /// </summary>
    private SKImage _loadingImage;

    /// <summary>
    /// The <see cref="SKImage"/> that has been loaded for the <see cref="ErrorPlaceholder"/> URL.
    /// </summary>
    private SKImage _errorImage;

    /// <summary>
    /// The background color. This is a hack to workaround .NET MAUI internally
    /// applying background color outside of our LayoutView's margin. If this
    /// issue gets addressed we can remove all the background color logic and
    /// just let .NET MAUI handle it all internally.
    /// </summary>
    private Color _backgroundColor;

    /// <summary>
    /// The tap gesture recognizer attached to this control.
    /// </summary>
    private TapGestureRecognizer _tapGestureRecognizer;

    /// <summary>
    /// The width to height ratio of the source image. This is set the first
    /// time the source image is loaded.
    /// </summary>
    private float? _sourceImageRatio;

    /// <summary>
    /// <see langword="true"/> while we are clearing the background color
    /// ourselves; otherwise <see langword="false"/>.
    /// </summary>
    private bool _settingBackgroundColor;

    #endregion

    #region Bindable Properties

    /// <summary>
    /// The bindable property for the <see cref="Source"/> property.
    /// </summary>
    public static readonly BindableProperty SourceProperty =
        BindableProperty.Create( nameof( Source ), typeof( string ), typeof( Image ), string.Empty, BindingMode.TwoWay );

    /// <summary>
    /// The bindable property for the <see cref="Command"/> property.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create( nameof( Command ), typeof( System.Windows.Input.ICommand ), typeof( Image ), null, BindingMode.TwoWay, propertyChanged: CommandProperty_Changed );

    /// <summary>
    /// The bindable property for the <see cref="CommandParameter"/> property.
    /// </summary>
    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( Image ), null, BindingMode.TwoWay );

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the source URL of the image to display.
    /// </summary>
    public string Source
    {
        get => ( string ) GetValue( SourceProperty );
        set => SetValue( SourceProperty, value );
    }

    /// <summary>
    /// Gets or sets the loading placeholder URL. This will be displayed any
    /// time the image is being loaded and there is space to show it.
    /// </summary>
    public string LoadingPlaceholder { get; set; }

    /// <summary>
    /// Gets or sets the error placeholder URL. This will be displayed any
    /// time the image fails to load.
    /// </summary>
    public string ErrorPlaceholder { get; set; }

    /// <summary>
    /// Gets or sets the ratio.
    /// </summary>
    public string Ratio { get; set; }

    /// <summary>
    /// Gets or sets the aspect.
    /// </summary>
    public Aspect Aspect { get; set; }

    /// <summary>
    /// Gets the transformations that are to be applied once the image has
    /// been loaded.
    /// </summary>
    public ICollection<IImageTransformation> Transformations { get; }

    /// <summary>
    /// Gets or sets the command that will be executed if this image is tapped.
    /// </summary>
    public System.Windows.Input.ICommand Command
    {
        get => ( System.Windows.Input.ICommand ) GetValue( CommandProperty );
        set => SetValue( CommandProperty, value );
    }

    /// <summary>
    /// Gets or sets the command parameter that will be passed to the <see cref="Command"/>.
    /// </summary>
    public object CommandParameter
    {
        get => GetValue( CommandParameterProperty );
        set => SetValue( CommandParameterProperty, value );
    }

    /// <summary>
    /// A gesture that indicates this image has been tapped.
    /// </summary>
    public new event EventHandler Tapped
    {
        add
        {
            _tapped += value;
            ConfigureTapGesture();
        }

        remove
        {
            _tapped -= value;
            ConfigureTapGesture();
        }
    }

    private event EventHandler _tapped;

    #endregion

    #region Constructors

    public Image()
    {
        // All drawing happens on this canvas in Canvas_PaintSurface.
        Content = new SKCanvasView();

        // Set our defaults.
        Ratio = "0";
        // Transformations is get-only, so this list is the one XAML children are added to.
        Transformations = new List<IImageTransformation>();

        // Setup default event handling.
        ( ( SKCanvasView ) Content ).PaintSurface += Canvas_PaintSurface;
    }

    #endregion

    #region Overrides

    /// <inheritdoc/>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        if ( Parent != null )
        {
            // Reset so the first main image loaded for this parent sets the ratio again. No size
            // exists yet, so initialLoad requests images at full size.
            _sourceImageRatio = null;

            LoadImages( initialLoad: true );
        }
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
        base.OnPropertyChanged( propertyName );

        //
        // Background color explanation.
        //
        // 1) We capture when BackgroundColor gets set, save it to our internal
        //    value and clear it so it is not propagated up. This prevents it
        //    from filling the actual margin area. The color is then painted
        //    on our canvas instead.
        // 2) The _settingBackgroundColor flag is a hack to prevent recursion
        //    when we clear the BackgroundColor value from within
        //    OnPropertyChanged.
        //

        if ( propertyName == nameof( BackgroundColor ) && !_settingBackgroundColor )
        {
            // The flag stops the change raised by ClearValue below from overwriting the captured
            // color with the cleared value.
            _backgroundColor = this.BackgroundColor;

            if ( IsSet( VisualElement.BackgroundColorProperty ) )
            {
                _settingBackgroundColor = true;
                this.ClearValue( VisualElement.BackgroundColorProperty );
                _settingBackgroundColor = false;
            }
        }

        // Source changes before a parent is set are ignored here, because OnParentSet loads them
        // later.
        if ( Parent != null && propertyName == nameof( Source ) )
        {
            // Reset so the new source's dimensions decide the ratio.
            _sourceImageRatio = null;

            LoadImages();
        }
    }

    /// <summary>
    /// Holds whole units; starts at zero so the first positive arrange triggers a load.
    /// </summary>
    private Size _lastAllocatedSize = Size.Zero;

    /// <inheritdoc/>
    protected override Size ArrangeOverride( Rect bounds )
    {
        // Rounding means a change under half a unit does not reload; 100.4 and 100.0 both give
        // 100.
        var width = ( int ) Math.Round( bounds.Width );
        var height = ( int ) Math.Round( bounds.Height );

        if ( width == _lastAllocatedSize.Width && height == _lastAllocatedSize.Height )
        {
            return base.ArrangeOverride( bounds );
        }

        // The size is recorded only for positive bounds with a Source present, so a later valid
        // arrange still sees a difference and reloads.
        if ( bounds.Width > 0 && bounds.Height > 0 && Source.IsNotNullOrWhiteSpace() )
        {
            _lastAllocatedSize = new Size( width, height );
            // Each new size requests images decoded at that size.
            LoadImages();
        }

        return base.ArrangeOverride( bounds );
    }

    /// <inheritdoc/>
    protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
    {
        var desiredSize = Size.Zero;
        // fullRatio is width over height. With both constraints finite the box is fitted inside
        // them: 400x200 at ratio 1.5 gives 300x200, and 300x300 gives 300x200. With one finite
        // side the other follows, so 300 wide gives 200 high.
        var fullRatio = GetRealRatio();
        var density = AppState.Current.DeviceData.Density;

        // Zero means there is no forced ratio and nothing is loaded yet. A later image arrival
        // calls InvalidateMeasure and this runs again.
        if ( fullRatio == 0 )
        {
            // Not usable yet, bail out with zero.
            var sizeRequest = new SizeRequest( Size.Zero );

            DesiredSize = sizeRequest;
            return sizeRequest;
        }

        // We set height and width request by setting the desired size.
        // To avoid the problem of those values always taking priority
        // in LayoutView (i.e. they are always constraints), change the
        // constraints to match the request values.
        //
        // It is noted that this blocks the ability to have 0 as a constraint.
        //
        if ( double.IsInfinity( widthConstraint ) && WidthRequest >= 0 )
        {
            widthConstraint = WidthRequest;
        }

        if ( double.IsInfinity( heightConstraint ) && HeightRequest >= 0 )
        {
            heightConstraint = HeightRequest;
        }

        // If we have constraints of 0 then everything will be 0.
        if ( widthConstraint == 0 || heightConstraint == 0 )
        {
            var sizeRequest = new SizeRequest( Size.Zero );

            DesiredSize = sizeRequest;
            return sizeRequest;
        }

        //
        // Calculate real width and height from available options.
        //
        if ( !double.IsInfinity( widthConstraint ) && !double.IsInfinity( heightConstraint ) )
        {
            // Full constraints. Use as much space as we can without distorting the image.
            if ( widthConstraint / heightConstraint >= fullRatio )
            {
                //
                // Width is a larger portion of the ratio, so we can fill the
                // requested height and need to pinch the width.
                //
                desiredSize = new Size( heightConstraint * fullRatio, heightConstraint );
            }
            else
            {
                //
                // The height is a larger portion of the ratio, so we can fill the
                // requested width and need to pinch the height.
                //
                desiredSize = new Size( widthConstraint, widthConstraint / fullRatio );
            }
        }
        else if ( !double.IsInfinity( widthConstraint ) )
        {
            // Calculate the height based on ratio and the constrained width.
            desiredSize = new Size( widthConstraint, widthConstraint / fullRatio );
        }
        else if ( !double.IsInfinity( heightConstraint ) )
        {
            // Constrain width based on the constrained height.
            desiredSize = new Size( heightConstraint * fullRatio, heightConstraint );
        }
        else
        {
            //
            // No constraints, report back our native size only.
            //
            var image = GetActiveImage();

            // Pixel size is divided by density: 600 px at density 3 gives 200 units. Without an
            // image the size stays zero, plus padding.
            if ( image != null )
            {
                // Convert to device independent units.
                desiredSize = new Size( image.Width / density, image.Height / density );
            }
        }

        // Add any additional space required from transformations.
        var padding = GetTransformationPadding();

        // Padding is in pixels, so it is divided by density. It is added after fitting, so the
        // image area itself keeps the ratio.
        desiredSize.Width += ( padding.X + padding.Width ) / density;
        desiredSize.Height += ( padding.Y + padding.Height ) / density;

        // Width Request is absolute. If it is set, use it no matter what we
        // calculated to be the best setting.
        if ( WidthRequest != -1 )
        {
            // -1 means unset. An explicit request replaces both the fitted size and the padding.
            desiredSize.Width = WidthRequest;
        }

        if ( HeightRequest != -1 )
        {
            desiredSize.Height = HeightRequest;
        }

        DesiredSize = desiredSize;
        return desiredSize;
    }

    #endregion

    #region Support Methods

    /// <summary>
    /// Begins loading an image from the source URL.
    /// </summary>
    /// <param name="initialLoad"><see langword="true"/> if this load is during the control construction sequence; otherwise <see langword="false"/>.</param>
    /// <param name="source">The source URL of the image.</param>
    /// <param name="isMainImage"><see langword="true"/> if this is the main image; otherwise, <see langword="false"/> if it is a placeholder image.</param>
    /// <param name="setImage">The delegate to call when the image data is available.</param>
    private void LoadImage( bool initialLoad, string source, bool isMainImage, Action<SKImage> setImage )
    {
        // No request is made, so the target field keeps whatever it held.
        if ( source.IsNullOrWhiteSpace() )
        {
            return;
        }

        // Before layout there is no size, so the full image is requested. After layout, the image
        // is requested at the view's pixel size less transform padding.
        if ( initialLoad || Width <= 0 || Height <= 0 )
        {
            AppState.Current.ImageLoader.RequestImage( source, image =>
            {
                //
                // This will get called from non-main thread.
                // Ensure that we assign the image and trigger a repaint
                // on the main thread.
                //
                if ( MainThread.IsMainThread )
                {
                    setImage( image );

                    // Only invalidate if we aren't reserving layout room for
                    // the main source image.
                    if ( image != null || isMainImage )
                    {
                        ( ( SKCanvasView ) Content ).InvalidateSurface();
                        InvalidateMeasure();
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        setImage( image );

                        // Only invalidate if we aren't reserving layout room for
                        // the main source image.
                        if ( image != null || isMainImage )
                        {
                            ( ( SKCanvasView ) Content ).InvalidateSurface();
                            InvalidateMeasure();
                        }
                    } );
                }
            }, null );
        }
        else
        {
            var density = AppState.Current.DeviceData.Density;
            // Example: 100x50 units at density 2.5 gives 250x125 px, and padding of 10 on the left
            // and 10 on the right leaves 230 px of width.
            var width = Width * density;
            var height = Height * density;

            // Deduct the width and padding from transforms.
            var padding = GetTransformationPadding();

            width -= ( padding.X + padding.Width );
            height -= ( padding.Y + padding.Height );

            AppState.Current.ImageLoader.RequestImage( source, ( int ) Math.Round( width ), ( int ) Math.Round( height ), Aspect, image =>
            {
                //
                // This will get called from non-main thread.
                // Ensure that we assign the image and trigger a repaint
                // on the main thread.
                //
                if ( MainThread.IsMainThread )
                {
                    setImage( image );

                    // Only invalidate if we aren't reserving layout room for
                    // the main source image.
                    if ( image != null || isMainImage )
                    {
                        ( ( SKCanvasView ) Content ).InvalidateSurface();
                        InvalidateMeasure();
                    }
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        setImage( image );

                        // Only invalidate if we aren't reserving layout room for
                        // the main source image.
                        if ( image != null || isMainImage )
                        {
                            ( ( SKCanvasView ) Content ).InvalidateSurface();
                            InvalidateMeasure();
                        }
                    } );
                }
            } );
        }
    }

    /// <summary>
    /// Loads the requested images.
    /// </summary>
    /// <param name="initialLoad"><see langword="true"/> if this load is during the control construction sequence; otherwise <see langword="false"/>.</param>
    private void LoadImages( bool initialLoad = false )
    {
        // Only the initial load marks loading. Later reloads keep drawing the current _image until
        // its replacement arrives.
        if ( initialLoad )
        {
            // Mark as loading so we bring in the loading image later if the
            // actual view has not appeared yet.
            _isLoading = true;
        }

        if ( LoadingPlaceholder.IsNotNull() )
        {
            LoadImage( initialLoad, LoadingPlaceholder, isMainImage: false, image => _loadingImage = image );
        }

        if ( Source.IsNotNullOrWhiteSpace() )
        {
            LoadImage( initialLoad, Source, isMainImage: true, image =>
            {
                if ( !_sourceImageRatio.HasValue && image != null )
                {
                    // Only the first non-null main image after a reset sets the ratio; later loads
                    // at layout size do not overwrite it.
                    _sourceImageRatio = ( float ) image.Width / ( float ) image.Height;
                }

                _image = image;
                // Cleared even for a null image, so a failed load falls through to the error
                // placeholder in GetActiveImage.
                _isLoading = false;
            } );
        }
        else
        {
            _image = null;

            ( ( SKCanvasView ) Content ).InvalidateSurface();
            InvalidateMeasure();
        }

        if ( ErrorPlaceholder.IsNotNullOrWhiteSpace() )
        {
            LoadImage( initialLoad, ErrorPlaceholder, isMainImage: false, image => _errorImage = image );
        }
    }

    /// <summary>
    /// Gets the true ratio no matter what it is forced to. This will return
    /// zero if we have no meaningful way to calculate the ratio.
    /// </summary>
    /// <returns>The true ratio of the image.</returns>
    private double GetRealRatio()
    {
        // Try and get a forced ratio.
        var ratio = GetForcedRatio();

        // Priority: forced ratio, then source image, then the loading placeholder (only while
        // loading), then the error placeholder.
        if ( ratio > 0 )
        {
            return ratio;
        }

        // If we have a source image ratio use that.
        if ( _sourceImageRatio.HasValue )
        {
            return _sourceImageRatio.Value;
        }

        // Otherwise, try and figure out something we can work with.
        if ( _isLoading && _loadingImage != null )
        {
            return _loadingImage.Width / ( double ) _loadingImage.Height;
        }
        else if ( _errorImage != null )
        {
            return _errorImage.Width / ( double ) _errorImage.Height;
        }

        return 0;
    }

    /// <summary>
    /// Gets the forced ratio based on the <see cref="Ratio"/> property.
    /// </summary>
    /// <returns>A value representing the ratio; or zero if no ratio is to be forced.</returns>
    private double GetForcedRatio()
    {
        // A null result counts as no forced ratio. GetRealRatio ignores any value that is not
        // above zero.
        return Ratio.AsAspectRatio() ?? 0;
    }

    /// <summary>
    /// Gets the transformation padding required for the current set of
    /// transformations.
    /// </summary>
    /// <returns>A rectangle where the X portion is the left margin, Y is the top margin, Width is the right margin and Height is the bottom margin.</returns>
    private Rect GetTransformationPadding()
    {
        var padding = Rect.Zero;
        var density = AppState.Current.DeviceData.Density;

        foreach ( var transformation in Transformations )
        {
            var requiredSpace = transformation.GetAdditionalSpaceRequired( density );

            // Each side takes the largest requirement rather than a sum: a transform needing 8 on
            // the right and one needing 4 on every side give 8 on the right.
            padding.X = Math.Max( padding.X, requiredSpace.X );
            padding.Y = Math.Max( padding.Y, requiredSpace.Y );
            padding.Width = Math.Max( padding.Width, requiredSpace.Width );
            padding.Height = Math.Max( padding.Height, requiredSpace.Height );
        }

        return padding;
    }

    /// <summary>
    /// Gets the target drawing rectangle where the image (not including
    /// padding for transformations) should be drawn.
    /// </summary>
    /// <param name="info">The information about the painting canvas surface.</param>
    /// <returns>The drawing rectangle.</returns>
    private SKRect GetTargetCanvasRectangle( SKImageInfo info )
    {
        var padding = GetTransformationPadding();
        // Canvas pixels, inset by the transform padding on each side.
        var rect = new SKRect( ( float ) padding.X, ( float ) padding.Y, info.Width - ( float ) padding.Width, info.Height - ( float ) padding.Height );

        var image = GetActiveImage();
        // With no image, 1x1 keeps the scale math away from division by zero; nothing is drawn in
        // that case.
        float imageWidth = image?.Width ?? 1;
        float imageHeight = image?.Height ?? 1;

        if ( Aspect == Aspect.AspectFit || Aspect == Aspect.AspectFill )
        {
            float scale;

            // Figure out the new scale factor.
            if ( Aspect == Aspect.AspectFit )
            {
                // Fit uses the smaller scale so the whole image is inside; Fill uses the larger so
                // it covers, centered and overflowing. For a 300x200 rect and a 600x300 image, fit
                // scale 0.5 gives 300x150 at top 25, and fill scale 0.667 gives 400x200 at left
                // -50. Any other Aspect stretches to the padded rect.
                scale = Math.Min( rect.Width / imageWidth, rect.Height / imageHeight );
            }
            else
            {
                scale = Math.Max( rect.Width / imageWidth, rect.Height / imageHeight );
            }

            var left = rect.Left + ( rect.Width - ( scale * imageWidth ) ) / 2;
            var top = rect.Top + ( rect.Height - ( scale * imageHeight ) ) / 2;
            var right = left + scale * imageWidth;
            var bottom = top + scale * imageHeight;

            rect = new SKRect( left, top, right, bottom );
        }

        return rect;
    }

    /// <summary>
    /// Gets the image that we should display. This is mainly used to determine
    /// if we have an image loaded or if we should use a loading or error
    /// placeholder.
    /// </summary>
    /// <returns>A <see cref="SKImage"/> instance or <see langword="null"/> if nothing should be displayed.</returns>
    private SKImage GetActiveImage()
    {
        // A loaded main image always wins. The error placeholder shows only once loading has
        // ended; the loading placeholder shows before that.
        if ( _image != null )
        {
            return _image;
        }
        else if ( !_isLoading )
        {
            return _errorImage;
        }
        else
        {
            return _loadingImage;
        }
    }

    /// <summary>
    /// Check the state of the content and figure out if we need to enable
    /// our internal tap gesture handling state.
    /// </summary>
    private void ConfigureTapGesture()
    {
        // Same add and remove rule as the icon, so repeated calls never stack recognizers.
        if ( Command == null && _tapped == null && _tapGestureRecognizer != null )
        {
            // No tap gesture is required.
            GestureRecognizers.Remove( _tapGestureRecognizer );
            _tapGestureRecognizer = null;
        }
        else if ( _tapGestureRecognizer == null )
        {
            if ( Command != null || _tapped != null )
            {
                // Tap is required.
                _tapGestureRecognizer = new TapGestureRecognizer();
                _tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                GestureRecognizers.Add( _tapGestureRecognizer );
            }
        }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Called when the tap related properties change so we can update our
    /// gesture recognizer to function properly.
    /// </summary>
    /// <param name="bindable">The object instance whose property has changed.</param>
    /// <param name="oldValue">The previous value of the property.</param>
    /// <param name="newValue">The new value of the property.</param>
    private static void CommandProperty_Changed( BindableObject bindable, object oldValue, object newValue )
    {
        ( ( Image ) bindable ).ConfigureTapGesture();
    }

    /// <summary>
    /// Called when the canvas view needs to repaint itself.
    /// </summary>
    /// <param name="sender">The object that sent the event.</param>
    /// <param name="e">The event arguments that describe the repainting.</param>
    private void Canvas_PaintSurface( object sender, SKPaintSurfaceEventArgs e )
    {
        var canvas = e.Surface.Canvas;
        var image = GetActiveImage();

        canvas.Clear();

        var renderAreaRect = GetTargetCanvasRectangle( e.Info );

        // The same paint and args pass through every transform stage, so paint settings made in
        // Transform also apply when the image is drawn.
        using ( var paint = new SKPaint() )
        {
            var args = new ImageTransformationArgs( canvas, paint, image, ( float ) AppState.Current.DeviceData.Density )
            {
                CanvasRectangle = renderAreaRect,
                FrameWidth = e.Info.Width,
                FrameHeight = e.Info.Height
            };

            //
            // Give each transform a chance to setup internal rendering state.
            //
            foreach ( var transform in Transformations )
            {
                transform.Transform( args );
            }

            //
            // Clear the canvas if we need to.
            //
            if ( _backgroundColor != null )
            {
                // Fills the whole frame, including the padding area. Nothing is filled when no
                // color was captured.
                canvas.Clear( _backgroundColor.ToSKColor() );
            }

            //
            // Allow each transform to paint on the canvas before we paint.
            //
            foreach ( var transform in Transformations )
            {
                transform.PrePaint( args );
            }

            //
            // Paint our actual image.
            //
            if ( image != null )
            {
                // With no active image only the transform stages draw.
                canvas.DrawImage( image, renderAreaRect, paint );
            }

            //
            // Allow each transform to paint on the canvas after we paint.
            //
            foreach ( var transform in Transformations )
            {
                transform.PostPaint( args );
            }
        }
    }

    /// <summary>
    /// Called when our tap gesture recognizer has detected a tap.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">Additional event information details.</param>
    private void TapGestureRecognizer_Tapped( object sender, EventArgs e )
    {
        // Command runs only when CanExecute returns true, then Tapped is raised regardless.
        if ( Command?.CanExecute( CommandParameter ) ?? false )
        {
            Command.Execute( CommandParameter );
        }

        _tapped?.Invoke( this, EventArgs.Empty );
    }

    #endregion
}
