namespace IxroVo.Enums
{
    /// <summary>
    /// How a page is brought onto the navigation stack.
    /// </summary>
    public enum NavigateMode
    {
        /// <summary>The page is pushed onto the current stack.</summary>
        Push = 0,

        /// <summary>The current page is replaced by the new page.</summary>
        Replace = 1,

        /// <summary>The page is shown, as a modal or cover over the current page.</summary>
        Show = 2,

        /// <summary>The default mode, the same as <see cref="Push"/>.</summary>
        Normal = Push
    }
}
