using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using IxroVo.UI.Effects;
using IxroVo.Utilities;

namespace IxroVo.Cms;

/// <summary>
/// Displays content based on whether the current location is within the fences specified.
/// </summary>
public class GeoBoundaryView : ContentView, IAttachedListener
{
    #region Properties

    /// <summary>
    /// The bindable property for <see cref="Points"/>.
    /// </summary>
    public static readonly BindableProperty PointsProperty =
        BindableProperty.Create(nameof( Points ),
            typeof( List<GeoPoint> ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay,
            defaultValueCreator: bindable => new List<GeoPoint>() );

    /// <summary>
    /// A list of points to check against the fences.
    /// </summary>
    [System.ComponentModel.TypeConverter( typeof( PointsTypeConverter ) )]
    public List<GeoPoint> Points
    {
        get => ( List<GeoPoint> ) GetValue( PointsProperty );
        set => SetValue( PointsProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="Fences"/>.
    /// </summary>
    public static readonly BindableProperty FencesProperty =
        BindableProperty.Create(nameof( Fences ),
            typeof( List<Polygon> ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay,
            defaultValueCreator: bindable => new List<Polygon>() );

    /// <summary>
    /// The geo-fences to check against using the current location.
    /// </summary>
    [System.ComponentModel.TypeConverter( typeof( PolygonsTypeConverter ) )]
    public List<Polygon> Fences
    {
        get => ( List<Polygon> ) GetValue( FencesProperty );
        set => SetValue( FencesProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="PointRadius"/>
    /// </summary>
    public static readonly BindableProperty PointRadiusProperty =
        BindableProperty.Create(nameof( PointRadius ),
            typeof( int ),
            typeof( GeoBoundaryView ),
            3,
            BindingMode.TwoWay );

    /// <summary>
    /// The number of miles from the point to be considered "inside"
    /// </summary>
    public int PointRadius
    {
        get => ( int ) GetValue( PointRadiusProperty );
        set => SetValue( PointRadiusProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="DisableLocationPermissionRequest"/>.
    /// </summary>
    public static readonly BindableProperty DisableLocationPermissionRequestProperty =
        BindableProperty.Create(nameof( DisableLocationPermissionRequest ),
            typeof( bool ),
            typeof( GeoBoundaryView ),
            false,
            BindingMode.TwoWay );

    /// <summary>
    /// Determines if the control will request location permission from the user.
    /// </summary>
    public bool DisableLocationPermissionRequest
    {
        get => ( bool ) GetValue( DisableLocationPermissionRequestProperty );
        set => SetValue( DisableLocationPermissionRequestProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="InBoundary"/>.
    /// </summary>
    public static readonly BindableProperty InBoundaryProperty =
        BindableProperty.Create(nameof( InBoundary ),
            typeof( View ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// The content to be displayed if the current location is within a fence.
    /// </summary>
    public View InBoundary
    {
        get => ( View ) GetValue( InBoundaryProperty );
        set => SetValue( InBoundaryProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="OutOfBoundary"/>.
    /// </summary>
    public static readonly BindableProperty OutOfBoundaryProperty =
        BindableProperty.Create(nameof( OutOfBoundary ),
            typeof( View ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// The content to be displayed if the location is not within any fences.
    /// </summary>
    public View OutOfBoundary
    {
        get => ( View ) GetValue( OutOfBoundaryProperty );
        set => SetValue( OutOfBoundaryProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="PermissionNotRequested"/>.
    /// </summary>
    public static readonly BindableProperty PermissionNotRequestedProperty =
        BindableProperty.Create(nameof( PermissionNotRequested ),
            typeof( View ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// The content to be displayed if the permission has not yet been requested by the device.
    /// </summary>
    public View PermissionNotRequested
    {
        get => ( View ) GetValue( PermissionNotRequestedProperty );
        set => SetValue( PermissionNotRequestedProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="NoPermission"/>.
    /// </summary>
    public static readonly BindableProperty NoPermissionProperty =
        BindableProperty.Create(nameof( NoPermission ),
            typeof( View ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// The content to be displayed if the permission for location was denied.
    /// </summary>
    public View NoPermission
    {
        get => ( View ) GetValue( NoPermissionProperty );
        set => SetValue( NoPermissionProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="Error"/>
    /// </summary>
    public static readonly BindableProperty ErrorProperty =
        BindableProperty.Create(nameof( Error ),
            typeof( View ),
            typeof( GeoBoundaryView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// The content to be displayed if the geolocation check failed.
    /// </summary>
    public View Error
    {
        get => ( View ) GetValue( ErrorProperty );
        set => SetValue( ErrorProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="IsInsideFence"/>
    /// </summary>
    public static readonly BindableProperty IsInsideFenceProperty =
        BindableProperty.Create(nameof( IsInsideFence ),
            typeof( bool ),
            typeof( GeoBoundaryView ),
            false,
            BindingMode.TwoWay );

    /// <summary>
    /// Indicates whether the current location is within any of the supplied fences.
    /// </summary>
    public bool IsInsideFence
    {
        get => ( bool ) GetValue( IsInsideFenceProperty );
        set => SetValue( IsInsideFenceProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="ClosestGeoFence"/>.
    /// </summary>
    public static readonly BindableProperty ClosestGeoFenceProperty =
        BindableProperty.Create(nameof( ClosestGeoFence ),
            typeof( string ),
            typeof( GeoBoundaryView ),
            string.Empty,
            BindingMode.TwoWay );

    /// <summary>
    /// Gets the fence that is closest to the current location.
    /// </summary>
    public string ClosestGeoFence
    {
        get => ( string ) GetValue( ClosestGeoFenceProperty );
        set => SetValue( ClosestGeoFenceProperty, value );
    }

    /// <summary>
    /// The bindable property for <see cref="ClosestGeoFenceDistance"/>.
    /// </summary>
    public static readonly BindableProperty ClosestGeoFenceDistanceProperty =
        BindableProperty.Create(nameof( ClosestGeoFenceDistance ),
            typeof( double ),
            typeof( GeoBoundaryView ),
            ( double ) 0,
            BindingMode.TwoWay );

    /// <summary>
    /// Gets the distance, in miles, to the fence that is closest to the current location.
    /// </summary>
    public double ClosestGeoFenceDistance
    {
        get => ( double ) GetValue( ClosestGeoFenceDistanceProperty );
        set => SetValue( ClosestGeoFenceDistanceProperty, value );
    }

    /// <summary>
    /// The interval to check the location against the fences.
    /// </summary>
    public int GeolocationCheckInterval { get; set; } = 15000; //15 seconds

    #endregion Properties

    private PermissionStatus _currentPermissionStatus;
    private Timer _locationQueryTimer;
    private bool _isError;

    /// <summary>
    /// For locking up the timer when it is requesting location.
    /// This was needed because sometimes a long request would stack loading
    /// up the device. Don't allow that.
    /// </summary>
    private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim( 1 );

    /// <summary>
    /// Initializes a new instance of the <see cref="GeoBoundaryView"/> class.
    /// </summary>
    public GeoBoundaryView()
    {
        Effects.Add( new OnAttachedListenerEffect() );
    }

    /// <inheritdoc/>
    protected override void OnParentSet()
    {
        base.OnParentSet();

        if ( Parent != null )
        {
            // Shows a spinner as soon as the view has a parent, so nothing else appears before the
            // first location check has finished.
            Content = new ActivityIndicator();
        }
    }

    /// <inheritdoc/>
    public void OnAttachedToWindow()
    {
        if ( GeolocationCheckInterval > 0 )
        {
            // Fires at once (due time 0) and then every GeolocationCheckInterval milliseconds.
            // Each tick marshals the check to the main thread, because it sets bindable properties
            // that can swap Content. Overlapping ticks queue on the semaphore instead of starting
            // parallel location requests.
            _locationQueryTimer = new Timer( _ => MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    await CheckInsideFence();
                    ConfigureContent();
                } ), null, 0, GeolocationCheckInterval );
        }
        else
        {
            // A zero or negative interval creates no timer, so the location is checked only once,
            // when the view is attached.
            MainThread.InvokeOnMainThreadAsync( async () =>
            {
                await ReloadView();
            } );
        }
    }

    /// <inheritdoc/>
    public void OnDetachedFromWindow()
    {
        // Stops the periodic checks while off screen. Attaching again creates a new timer, so the
        // old one must be released here to avoid two timers running.
        _locationQueryTimer?.Dispose();
        _locationQueryTimer = null;
    }

    /// <summary>
    /// Takes the current status and sets the content
    /// to the appropriate value.
    /// </summary>
    protected void ConfigureContent()
    {
        // Permission states come first. While permission is Denied or Unknown, the error flag and
        // the inside state are ignored, even when a stale IsInsideFence is still set.
        if ( _currentPermissionStatus == PermissionStatus.Denied )
        {
            Content = NoPermission;
        }
        else if ( _currentPermissionStatus == PermissionStatus.Unknown )
        {
            Content = PermissionNotRequested;
        }
        //Else set content to location check failed.
        else if ( _isError )
        {
            Content = Error;
        }
        else if ( IsInsideFence )
        {
            Content = InBoundary;
        }
        else
        {
            Content = OutOfBoundary;
        }
    }

    /// <summary>
    /// Puts up the spinner before the check and settles the content after it. The content is set
    /// even when IsInsideFence did not change, since no change means no property notification.
    /// </summary>
    private async Task ReloadView()
    {
        Content = new ActivityIndicator();
        await CheckInsideFence();
        ConfigureContent();
    }

    private async Task CheckInsideFence()
    {
        // Only one location check can run at a time. Timer ticks and reloads wait here in turn, so
        // a slow request cannot pile up further requests. The release in finally keeps an early
        // return from leaving the semaphore locked.
        await _semaphoreSlim.WaitAsync();

        try
        {
            var location = await GetLocationAsync( DisableLocationPermissionRequest );

            // With no location, whether from refused permission or a failed lookup, only the error
            // flag is set. IsInsideFence and the closest fence keep their earlier values.
            if ( location == null )
            {
                _isError = true;
                return;
            }

            _isError = false;

            var isInside = GeoHelper.IsPointWithinFences( location.Latitude, location.Longitude, Fences );

            // Assigns only on a real change, so a steady location raises no property notification
            // on every tick.
            if ( isInside != IsInsideFence )
            {
                IsInsideFence = isInside;
            }

            // The nearest-point scan can still set IsInsideFence to true when the location lies
            // outside every polygon.
            UpdateClosestFence( new GeoPoint( location.Latitude, location.Longitude, "" ) );
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Gets the device's current geolocation, requesting permission if necessary.
    /// </summary>
    /// <param name="disableLocationPermissionRequest">If <see langword="false" />, location permission will be requested when it has not been granted.</param>
    /// <returns>The current location</returns>
    protected async Task<Location?> GetLocationAsync( bool disableLocationPermissionRequest )
    {
        // Stores the status so ConfigureContent can pick the denied or not-requested view. It is
        // read again on every check, so a permission granted later in settings is picked up.
        _currentPermissionStatus = await PermissionHelper.GetPermissionStatusAsync<LocationWhenInUse>();

        if ( _currentPermissionStatus != PermissionStatus.Granted )
        {
            // When requests are disabled, an ungranted status returns null without prompting.
            // CheckInsideFence then sets the error flag, but ConfigureContent still shows the
            // permission view for Denied or Unknown.
            if (disableLocationPermissionRequest )
            {
                return null;
            }

            var permissionGranted = await PermissionHelper.VerifyOrRequestPermissionAsync<LocationWhenInUse>();

            if ( !permissionGranted )
            {
                _currentPermissionStatus = PermissionStatus.Denied;
                return null;
            }

            // Records the grant so the content is not sent to a permission view after a successful
            // request.
            _currentPermissionStatus = PermissionStatus.Granted;
        }

        try
        {
            // Asks for best accuracy but gives up after 5 seconds. Any exception from the platform
            // becomes null, which is then shown as the Error content.
            return await Geolocation.GetLocationAsync( new GeolocationRequest( GeolocationAccuracy.Best, TimeSpan.FromSeconds( 5 ) ) );
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Picks the nearest key among Points and Fences. Distances from GeoHelper are compared with
    /// PointRadius, which is documented as miles.
    /// </summary>
    private void UpdateClosestFence( GeoPoint from )
    {
        // Int32.MaxValue is the starting value. If Points is empty, and the fence distance is not
        // smaller, that value stays as the reported distance with an empty key.
        double closestDistance = Int32.MaxValue;
        string closestFence = "";

        foreach ( var p in Points )
        {
            var distance = GeoHelper.DistanceBetweenPoints( from, p );

            if ( distance < closestDistance )
            {
                closestDistance = distance;
                closestFence = p.Key;
            }

            // Being within PointRadius of a point counts as inside. The loop stops at that point,
            // so later points are never compared and a nearer later point may go unreported.
            // Example: with PointRadius 3, a point 2 miles away ends the scan. This only ever sets
            // true, and the polygon test decides false.
            if ( distance < PointRadius )
            {
                IsInsideFence = true;
                break;
            }
        }

        var closest = GeoHelper.GetClosestFence( from, Fences );

        // A fence wins only when strictly nearer, so on a tie the point key is kept.
        if ( closest.Item2 < closestDistance )
        {
            closestDistance = closest.Item2;
            closestFence = closest.Item1.Key;
        }

        ClosestGeoFence = closestFence;
        ClosestGeoFenceDistance = closestDistance;
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
    {
        base.OnPropertyChanged( propertyName );

        // A new Fences list brings back the spinner and a full recheck. It is dispatched because
        // this override can run during a property set, which cannot await.
        if ( propertyName == nameof( Fences ) )
        {
            Dispatcher.Dispatch( async () =>
                     {
                         await ReloadView();
                     } );
        }
        else if ( propertyName == nameof( IsInsideFence ) )
        {
            ConfigureContent();
        }
        else if ( propertyName == nameof( Points ) || propertyName == nameof( PointRadius ) )
        {
            Dispatcher.Dispatch( async () =>
            {
                await ReloadView();
            } );
        }
    }
}
