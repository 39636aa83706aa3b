namespace IxroVo.Enums
{
    /// <summary>
    /// How a cover sheet is presented.
    /// </summary>
    public enum ModalPresentationStyle
    {
        /// <summary>Covers the whole screen.</summary>
        FullScreen = 0,

        /// <summary>A sheet that leaves part of the page behind it visible.</summary>
        PageSheet = 1,

        /// <summary>A smaller sheet centered on large screens.</summary>
        FormSheet = 2,

        /// <summary>Covers the whole screen and keeps the page behind it drawn.</summary>
        OverFullScreen = 3
    }
}
