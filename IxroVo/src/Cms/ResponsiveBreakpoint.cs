namespace IxroVo.Cms
{
    /// <summary>
    /// The width classes a responsive layout switches between.
    /// </summary>
    public enum ResponsiveBreakpoint
    {
        /// <summary>Narrower than the small breakpoint.</summary>
        ExtraSmall = 0,

        /// <summary>At least the small breakpoint.</summary>
        Small = 1,

        /// <summary>At least the medium breakpoint.</summary>
        Medium = 2,

        /// <summary>At least the large breakpoint.</summary>
        Large = 3,

        /// <summary>At least the extra large breakpoint.</summary>
        ExtraLarge = 4
    }
}
