using System.ComponentModel;
using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A named point on the earth.
    /// </summary>
    public class GeoPoint
    {
        /// <summary>
        /// Gets the latitude.
        /// </summary>
        public double Latitude { get; }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        public double Longitude { get; }

        /// <summary>
        /// Gets the name of the point.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoPoint"/> class.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="key">The name of the point.</param>
        public GeoPoint( double latitude, double longitude, string key )
        {
            Latitude = latitude;
            Longitude = longitude;
            Key = key;
        }
    }

    /// <summary>
    /// A named area on the earth bounded by points.
    /// </summary>
    public class Polygon
    {
        /// <summary>
        /// Gets the name of the area.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets the corners of the area, in order.
        /// </summary>
        public List<GeoPoint> Points { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Polygon"/> class.
        /// </summary>
        /// <param name="key">The name of the area.</param>
        /// <param name="points">The corners of the area.</param>
        public Polygon( string key, List<GeoPoint> points )
        {
            Key = key;
            Points = points;
        }
    }

    /// <summary>
    /// Distances and containment of points and areas, in miles.
    /// </summary>
    public static class GeoHelper
    {
        /// <summary>
        /// Gets the distance in miles between two points along the earth's surface.
        /// </summary>
        /// <param name="from">The first point.</param>
        /// <param name="to">The second point.</param>
        /// <returns>The distance in miles.</returns>
        public static double DistanceBetweenPoints( GeoPoint from, GeoPoint to )
        {
            const double earthRadiusMiles = 3958.8;
            var dLat = ( to.Latitude - from.Latitude ) * Math.PI / 180;
            var dLon = ( to.Longitude - from.Longitude ) * Math.PI / 180;
            var a = Math.Pow( Math.Sin( dLat / 2 ), 2 ) + Math.Cos( from.Latitude * Math.PI / 180 ) * Math.Cos( to.Latitude * Math.PI / 180 ) * Math.Pow( Math.Sin( dLon / 2 ), 2 );

            return earthRadiusMiles * 2 * Math.Atan2( Math.Sqrt( a ), Math.Sqrt( 1 - a ) );
        }

        /// <summary>
        /// Determines whether a location is inside any of the areas.
        /// </summary>
        /// <param name="latitude">The latitude of the location.</param>
        /// <param name="longitude">The longitude of the location.</param>
        /// <param name="fences">The areas.</param>
        /// <returns><c>true</c> if the location is inside an area.</returns>
        public static bool IsPointWithinFences( double latitude, double longitude, IEnumerable<Polygon> fences )
        {
            return fences?.Any( f => IsPointWithinFence( latitude, longitude, f ) ) == true;
        }

        /// <summary>
        /// Gets the area nearest to a point and its distance in miles, measured to its nearest
        /// corner, or 0 when the point is inside it.
        /// </summary>
        /// <param name="from">The point.</param>
        /// <param name="fences">The areas.</param>
        /// <returns>The nearest area and its distance; no area and the largest distance when there are none.</returns>
        public static (Polygon, double) GetClosestFence( GeoPoint from, IEnumerable<Polygon> fences )
        {
            return ( fences ?? Enumerable.Empty<Polygon>() )
                .Where( f => f.Points.Count > 0 )
                .Select( f => (f, IsPointWithinFence( from.Latitude, from.Longitude, f ) ? 0 : f.Points.Min( p => DistanceBetweenPoints( from, p ) )) )
                .OrderBy( f => f.Item2 )
                .DefaultIfEmpty( (new Polygon( "", new List<GeoPoint>() ), double.MaxValue) )
                .First();
        }

        private static bool IsPointWithinFence( double latitude, double longitude, Polygon fence )
        {
            var inside = false;
            var points = fence.Points;

            for ( int i = 0, j = points.Count - 1; i < points.Count; j = i++ )
            {
                if ( ( points[i].Longitude > longitude ) != ( points[j].Longitude > longitude )
                    && latitude < ( points[j].Latitude - points[i].Latitude ) * ( longitude - points[i].Longitude ) / ( points[j].Longitude - points[i].Longitude ) + points[i].Latitude )
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>
        /// Reads a point written as <c>latitude,longitude</c>, optionally after <c>key:</c>.
        /// </summary>
        internal static GeoPoint ParsePoint( string text, string key = "" )
        {
            var keyAndValue = text.Split( ':', 2 );
            var value = keyAndValue.Last().Split( ',' );

            return new GeoPoint( double.Parse( value[0], CultureInfo.InvariantCulture ), double.Parse( value[1], CultureInfo.InvariantCulture ), keyAndValue.Length > 1 ? keyAndValue[0].Trim() : key );
        }
    }

    /// <summary>
    /// Reads points from XAML text: <c>key:lat,lon;key:lat,lon</c>.
    /// </summary>
    public class PointsTypeConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType ) => sourceType == typeof( string );

        /// <inheritdoc/>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            return ( ( string ) value ).Split( ';', StringSplitOptions.RemoveEmptyEntries ).Select( p => GeoHelper.ParsePoint( p ) ).ToList();
        }
    }

    /// <summary>
    /// Reads areas from XAML text: <c>key:lat,lon|lat,lon|lat,lon;key:...</c>.
    /// </summary>
    public class PolygonsTypeConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType ) => sourceType == typeof( string );

        /// <inheritdoc/>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            return ( ( string ) value ).Split( ';', StringSplitOptions.RemoveEmptyEntries )
                .Select( f => f.Split( ':', 2 ) )
                .Select( f => new Polygon( f.Length > 1 ? f[0].Trim() : "", f.Last().Split( '|' ).Select( p => GeoHelper.ParsePoint( p ) ).ToList() ) )
                .ToList();
        }
    }
}
