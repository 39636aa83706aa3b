namespace IxroVo.Enums
{
    /// <summary>
    /// How rows of a list appear and disappear.
    /// </summary>
    public enum ListViewRowAnimation
    {
        /// <summary>The platform's own animation.</summary>
        Default = 0,

        /// <summary>The row fades.</summary>
        Fade = 1,

        /// <summary>The row slides to or from the left.</summary>
        Left = 2,

        /// <summary>The row slides to or from the right.</summary>
        Right = 3
    }
}
