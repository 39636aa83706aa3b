using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry
{
    /// <summary>
    /// The state of the person's daily challenge.
    /// </summary>
    public class ChallengeDataResponse
    {
        /// <summary>
        /// The challenge of the day to show.
        /// </summary>
        public DailyChallenge CurrentChallenge { get; set; }

        /// <summary>
        /// The days missed and their challenges, by date.
        /// </summary>
        public Dictionary<DateTimeOffset, DailyChallenge> MissedDates { get; set; }

        /// <summary>
        /// How many days of the challenge the person has completed.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// The challenge of today, when there is one.
        /// </summary>
        public Guid? TodaysChallengeGuid { get; set; }
    }
}
