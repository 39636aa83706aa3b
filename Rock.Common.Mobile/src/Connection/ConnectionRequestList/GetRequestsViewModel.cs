namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList
{
    /// <summary>
    /// A page of connection requests, rendered by the server.
    /// </summary>
    public class GetRequestsViewModel
    {
        /// <summary>
        /// The XAML shown above the requests.
        /// </summary>
        public string HeaderContent { get; set; }

        /// <summary>
        /// The XAML of the requests.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Whether more requests follow.
        /// </summary>
        public bool HasMore { get; set; }
    }
}
