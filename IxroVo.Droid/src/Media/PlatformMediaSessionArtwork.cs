/*
 * Wraps a decoded Android bitmap as media session artwork, fixed once it is constructed.
 */
using Android.Graphics;

using IxroVo.Media;

namespace IxroVo.Droid.Media
{
    internal class PlatformMediaSessionArtwork : MediaSessionArtwork
    {
        public Bitmap Bitmap { get; }

        public PlatformMediaSessionArtwork( Bitmap bitmap )
        {
            Bitmap = bitmap;
        }
    }
}
