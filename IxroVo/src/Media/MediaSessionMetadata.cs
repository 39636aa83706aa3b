/*
 * Holds track details and playback state for a media session; position and duration may be absent.
 */
namespace IxroVo.Media
{
    public class MediaSessionMetadata
    {
        public string Title { get; set; }

        public string Artist { get; set; }

        public string Album { get; set; }

        public bool IsPlaying { get; set; }

        public double? Position { get; set; }

        public double? Duration { get; set; }

        public MediaSessionArtwork CoverArtwork { get; set; }
    }
}
