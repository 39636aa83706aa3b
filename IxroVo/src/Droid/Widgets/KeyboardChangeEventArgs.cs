using System;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Provides contextual information about the keyboard size and visibility.
    /// </summary>
    public class KeyboardChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the animation duration. The data is in milliseconds.
        /// </summary>
        /// <value>
        /// The animation duration.
        /// </value>
        public int AnimationDuration { get; set; }

        /// <summary>
        /// Gets or sets the height the layout should be changed from.
        /// </summary>
        /// <value>
        /// The height the layout should be changed from.
        /// </value>
        public int FromHeight { get; set; }

        /// <summary>
        /// Gets or sets the height the layout should be changed to.
        /// </summary>
        /// <value>
        /// The height the layout should be changed to.
        /// </value>
        public int ToHeight { get; set; }
    }
}
