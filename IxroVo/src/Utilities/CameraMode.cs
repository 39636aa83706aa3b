namespace IxroVo.Utilities
{
    /// <summary>
    /// When a code scanner reads a code.
    /// </summary>
    public enum CameraMode
    {
        /// <summary>A code is read as soon as the camera sees it.</summary>
        Automatic = 0,

        /// <summary>The camera shows codes and the person decides when to read one.</summary>
        Passive = 1
    }
}
