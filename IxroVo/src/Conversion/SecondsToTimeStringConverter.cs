using System;
using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Converts a number of seconds into a formatted time string of hh:mm:ss.
    /// Where each variable can be hidden based on the settings and any leading
    /// zeros will be trimmed off.
    /// </summary>
    public class SecondsToTimeStringConverter : X.IMarkupExtension<D.IValueConverter>
    {
        /// <summary>
        /// Specifies how a time segment should be visible, or other behavior.
        /// </summary>
        public enum TimeSegmentVisibility
        {
            /// <summary>
            /// The visibility is left up to the code doing the logic.
            /// </summary>
            Automatic,

            /// <summary>
            /// The time segment should never be visible.
            /// </summary>
            Never,

            /// <summary>
            /// The time segment should always be visible.
            /// </summary>
            Always
        }

        /// <summary>
        /// Gets or sets a value indicating whether the hours should be shown on the time string.
        /// </summary>
        public TimeSegmentVisibility ShowHours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the minutes should be shown on the time string.
        /// </summary>
        public TimeSegmentVisibility ShowMinutes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the seconds should be shown on the time string.
        /// </summary>
        public TimeSegmentVisibility ShowSeconds { get; set; }

        /// <summary>
        /// Helper method to perform the actual conversion logic.
        /// </summary>
        /// <param name="sourceValue"></param>
        /// <returns></returns>
        private string ConvertToTimeString(object sourceValue)
        {
            int sourceNumber = 0;

            // Try to convert the value if possible.
            try
            {
                // Fractions are truncated: 90.9 becomes 90. Values that cannot be converted give
                // an empty string.
                sourceNumber = (int)Convert.ToDouble(sourceValue);
            }
            catch
            {
                return string.Empty;
            }

            // Calculate our hours, minutes and seconds.
            var hours = sourceNumber / 3600;
            // 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as "1:02:05" in Automatic
            // mode.
            var minutes = (sourceNumber / 60) % 60;
            sourceNumber %= 60;

            var timeString = string.Empty;

            // Show hours if desired.
            if (ShowHours != TimeSegmentVisibility.Never)
            {
                // In Automatic mode hours show only when nonzero, so 125 seconds gives "2:05".
                if (hours > 0 || ShowHours == TimeSegmentVisibility.Always)
                {
                    timeString += hours.ToString();
                }
            }

            // Show minutes if desired.
            if (ShowMinutes != TimeSegmentVisibility.Never)
            {
                // Once an earlier segment is shown, later ones always follow and are padded to two
                // digits so the clock reads correctly.
                if (minutes > 0 || timeString.Length > 0 || ShowMinutes == TimeSegmentVisibility.Always)
                {
                    if (timeString.Length > 0)
                    {
                        timeString += $":{minutes:00}";
                    }
                    else
                    {
                        timeString += minutes.ToString();
                    }
                }
            }

            // Show seconds if desired.
            if (ShowSeconds != TimeSegmentVisibility.Never)
            {
                // With all segments Automatic, 0 seconds gives an empty string; set ShowSeconds to
                // Always to show "0".
                if (sourceNumber > 0 || timeString.Length > 0 || ShowSeconds == TimeSegmentVisibility.Always)
                {
                    if (timeString.Length > 0)
                    {
                        timeString += $":{sourceNumber:00}";
                    }
                    else
                    {
                        timeString += sourceNumber.ToString();
                    }
                }
            }

            return timeString;
        }

        /// <inheritdoc/>
        public D.IValueConverter ProvideValue(IServiceProvider serviceProvider)
        {
            return new CustomValueConverter<object, string>(ConvertToTimeString);
        }

        /// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as X.IMarkupExtension<D.IValueConverter>).ProvideValue(serviceProvider);
        }
    }
}
