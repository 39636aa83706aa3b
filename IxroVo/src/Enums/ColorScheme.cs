namespace IxroVo.Enums
{
    /// <summary>
    /// A light or dark color scheme.
    /// </summary>
    public enum ColorScheme
    {
        /// <summary>Light colors.</summary>
        Light = 0,

        /// <summary>Dark colors.</summary>
        Dark = 1
    }
}
