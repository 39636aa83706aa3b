// Stands in for the Bible API the app's Bible reader, browser and audio call (a host of its own on
// the phone; here under /bible/ on this server): books, readings and audio, from the data's
// BibleBooks and BibleVerses, in the 006 library's types.
using System.Text.Json;
using org.velvovik.Bible.Common;
using org.velvovik.Bible.Common.Rest;

namespace RockServer;

/// <summary>
/// The Bible API's endpoints.
/// </summary>
public static class BibleEndpoints
{
    private static readonly JsonSerializerOptions Options = new();

    /// <summary>
    /// Maps the endpoints under <c>/bible/api/Bible</c>.
    /// </summary>
    /// <param name="app">The web application.</param>
    /// <param name="data">The server's data.</param>
    public static void Map( WebApplication app, RockData data )
    {
        app.MapGet( "/bible/api/Bible/Books", ( HttpRequest request ) =>
        {
            lock ( data )
            {
                return Authorized( request ) ? Results.Json( Books( data ), Options ) : Results.Unauthorized();
            }
        } );

        // The readings of references such as "John 3:16-17; Psalm 23".
        app.MapGet( "/bible/api/Bible/Read", ( HttpRequest request, string references ) =>
        {
            if ( !Authorized( request ) )
            {
                return Results.Unauthorized();
            }

            lock ( data )
            {
                try
                {
                    var readings = BibleReference.FromReferences( references ?? string.Empty )
                        .Select( r => new ReadingReference { Reference = r.ToString(), Verses = Verses( data, r ) } )
                        .Where( r => r.Verses.Count > 0 )
                        .ToList();

                    return readings.Count == 0 ? Results.NotFound() : Results.Json( new Reading { Copyright = "Scripture from the King James Version, in the <a href=\"https://en.wikipedia.org/wiki/Public_domain\">public domain</a>.", References = readings }, Options );
                }
                catch ( ArgumentOutOfRangeException )
                {
                    return Results.BadRequest();
                }
            }
        } );

        // The reading of a reference ("John 3.16", dots for colons) as audio: a second of silence a verse.
        app.MapGet( "/bible/api/Bible/listen/{reference}", ( string reference ) =>
        {
            lock ( data )
            {
                var count = BibleReference.FromReferences( reference.Replace( '.', ':' ) ).Sum( r => Verses( data, r ).Count );

                return count == 0 ? Results.NotFound() : Results.File( Wave( count * 8000 ), "audio/wav" );
            }
        } );
    }

    /// <summary>
    /// The API wants a client token in the Authorization header.
    /// </summary>
    private static bool Authorized( HttpRequest request ) => Guid.TryParse( request.Headers.Authorization, out _ );

    private static List<BookDetail> Books( RockData data )
    {
        return data.List( "BibleBooks" ).Select( b => b.Deserialize<BookDetail>() ).ToList();
    }

    /// <summary>
    /// Gets the verses of a reference (its book by name or abbreviation), each a heading if it has
    /// one, then its text.
    /// </summary>
    private static List<VerseDetail> Verses( RockData data, BibleReference reference )
    {
        var book = Books( data ).FirstOrDefault( b => string.Equals( b.Name, reference.Book.Trim(), StringComparison.OrdinalIgnoreCase )
            || b.Abbreviations.Any( a => string.Equals( a, reference.Book.Trim(), StringComparison.OrdinalIgnoreCase ) ) );

        return data.List( "BibleVerses" )
            .Where( v => ( string ) v["Book"] == book?.Name && reference.Chapters.Contains( ( int ) v["Chapter"] )
                && ( reference.Verses.IsEmpty() || reference.Verses.Contains( ( int ) v["Verse"] ) ) )
            .Select( v => new VerseDetail
            {
                Book = book.Name,
                ChapterNumber = ( int ) v["Chapter"],
                VerseNumber = ( int ) v["Verse"],
                PlainText = ( string ) v["Text"],
                FormattedText = ( v["Heading"] == null ? new List<VerseSegment>() : new List<VerseSegment> { new() { Type = VerseSegmentType.Heading, Text = ( string ) v["Heading"] } } )
                    .Append( new VerseSegment { Type = VerseSegmentType.Text, Text = ( string ) v["Text"] } ).ToList()
            } )
            .ToList();
    }

    /// <summary>
    /// A WAV file of silence: 8 kHz, 8 bits, mono.
    /// </summary>
    private static byte[] Wave( int samples )
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter( stream );

        writer.Write( "RIFF"u8 );
        writer.Write( 36 + samples );
        writer.Write( "WAVEfmt "u8 );
        writer.Write( 16 );
        writer.Write( ( short ) 1 );
        writer.Write( ( short ) 1 );
        writer.Write( 8000 );
        writer.Write( 8000 );
        writer.Write( ( short ) 1 );
        writer.Write( ( short ) 8 );
        writer.Write( "data"u8 );
        writer.Write( samples );
        writer.Write( Enumerable.Repeat( ( byte ) 0x80, samples ).ToArray() );

        return stream.ToArray();
    }
}
