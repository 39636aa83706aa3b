namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The state of a connection request.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// The request is being worked on.
        /// </summary>
        Active = 0,

        /// <summary>
        /// The request is no longer being worked on.
        /// </summary>
        Inactive = 1,

        /// <summary>
        /// The request is set aside until its follow up date.
        /// </summary>
        FutureFollowUp = 2,

        /// <summary>
        /// The person has been connected.
        /// </summary>
        Connected = 3
    }
}
