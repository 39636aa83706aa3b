/*
 * Content block settings: the content, a Lava processing flag, a cache duration and a dynamic
 * content flag.
 */
namespace Rock.Common.Mobile.Blocks.Content
{
    public class Configuration
    {
        public string Content { get; set; }

        public bool ProcessLava { get; set; }

        public int CacheDuration { get; set; }

        public bool DynamicContent { get; set; }
    }
}
