namespace IxroVo.UI.Views
{
    /// <summary>
    /// Where a popup page is placed on the screen.
    /// </summary>
    public enum PopupPageAnchor
    {
        /// <summary>In the middle of the screen.</summary>
        Center = 0,

        /// <summary>At the top of the screen.</summary>
        Top = 1,

        /// <summary>At the bottom of the screen.</summary>
        Bottom = 2
    }
}
