/*
 * Abstract base for cover art; its protected constructor lets only subclasses be created.
 */
namespace IxroVo.Media
{
    public abstract class MediaSessionArtwork
    {
        protected MediaSessionArtwork()
        {
        }
    }
}
