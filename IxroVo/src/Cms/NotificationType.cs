namespace IxroVo.Cms
{
    /// <summary>
    /// The kind of message a notification box shows, which picks its colors.
    /// </summary>
    public enum NotificationType
    {
        /// <summary>An informational message.</summary>
        Information = 0,

        /// <summary>A success message.</summary>
        Success = 1,

        /// <summary>A warning message.</summary>
        Warning = 2,

        /// <summary>An error message.</summary>
        Error = 3,

        /// <summary>A validation message.</summary>
        Validation = 4,

        /// <summary>Primary colors.</summary>
        Primary = 5,

        /// <summary>Secondary colors.</summary>
        Secondary = 6,

        /// <summary>Light colors.</summary>
        Light = 7,

        /// <summary>Dark colors.</summary>
        Dark = 8
    }
}
