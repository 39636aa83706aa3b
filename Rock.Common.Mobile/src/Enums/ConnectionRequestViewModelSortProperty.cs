using System.ComponentModel;

namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The property a list of connection requests is sorted by.
    /// </summary>
    public enum ConnectionRequestViewModelSortProperty
    {
        /// <summary>
        /// By the name of the person requesting, A to Z.
        /// </summary>
        [Description( "Requestor" )]
        Requestor = 0,

        /// <summary>
        /// By the name of the person requesting, Z to A.
        /// </summary>
        [Description( "Requestor (Descending)" )]
        RequestorDesc = 1,

        /// <summary>
        /// By the date the request was added, oldest first.
        /// </summary>
        [Description( "Date Added" )]
        DateAdded = 2,

        /// <summary>
        /// By the date the request was added, newest first.
        /// </summary>
        [Description( "Date Added (Descending)" )]
        DateAddedDesc = 3,

        /// <summary>
        /// By the date of the last activity, oldest first.
        /// </summary>
        [Description( "Last Activity Date" )]
        LastActivityDate = 4,

        /// <summary>
        /// By the date of the last activity, newest first.
        /// </summary>
        [Description( "Last Activity Date (Descending)" )]
        LastActivityDateDesc = 5
    }
}
