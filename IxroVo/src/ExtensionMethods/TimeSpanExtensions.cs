/*
 * Turns a TimeSpan into a short phrase such as "3 Days Ago" or "2 Hours From Now". The sign picks
 * the suffix, the absolute length picks the unit through a chain of thresholds, and units below a
 * day are floored while months and years are rounded.
 */
using System;

namespace IxroVo.ExtensionMethods
{
    /// <summary>
    /// Extension methods for the TimeSpan object
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Humanizes timespans that represent a period of time that has already elapsed. (Example: 2 Days Ago, 3 Months Ago)
        /// </summary>
        /// <param name="time">The timespan representing the time elapsed</param>
        /// <returns></returns>
        public static string HumanizeElapsed( this TimeSpan time )
        {
            // Negative spans mean the moment lies in the future, and every branch below appends
            // this suffix to a count worked out from the absolute value.
            string durationString = time.TotalMilliseconds < 0 ? "From Now" : "Ago";
            double absMilliseconds = Math.Abs(time.TotalMilliseconds);

            double seconds = absMilliseconds / 1000;
            double minutes = absMilliseconds / (1000 * 60);
            double hours = absMilliseconds / (1000 * 60 * 60);
            double days = hours / 24;


            // Spans under a day use seconds, minutes or hours, and a zero span reads "1 Second".
            if (hours < 24)
            {
                // Thresholds are checked from smallest to largest, so 90 seconds fails seconds <
                // 60 but has 1.5 minutes and returns "1 Minute Ago".
                if (seconds < 2)
                {
                    return "1 Second " + durationString;
                }
                else if (seconds < 60)
                {
                    return $"{Math.Floor(seconds)} Seconds {durationString}";
                }
                else if (minutes < 2)
                {
                    return "1 Minute " + durationString;
                }
                else if (minutes < 60)
                {
                    return $"{Math.Floor(minutes)} Minutes {durationString}";
                }
                else if (hours < 2)
                {
                    return "1 Hour " + durationString;
                }
                else
                {
                    return $"{Math.Floor(hours)} Hours {durationString}";
                }
            }
            else
            {
                if (days < 2)
                {
                    return "1 Day " + durationString;
                }
                else if (days < 31)
                {
                    return $"{Math.Floor(days)} Days {durationString}";
                }
                else
                {
                    // Months are approximated as 30 days, so 45 days gives 1.5, which Math.Round
                    // turns into "2 Months" because it rounds midpoints to the even number.
                    double months = days / 30;
                    if (months <= 1)
                    {
                        return "1 Month " + durationString;
                    }
                    else if (months <= 18)
                    {
                        return $"{Math.Round(months)} Months {durationString}";
                    }
                    else
                    {
                        // Years are approximated as 365 days, so 600 days gives about 1.64 and
                        // reads "2 Years".
                        double years = days / 365;
                        if (years <= 1)
                        {
                            return "1 Year " + durationString;
                        }
                        else
                        {
                            return $"{Math.Round(years)} Years {durationString}";
                        }
                    }
                }
            }
        }
    }
}
