namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// Who becomes the connector of a connection request that is transferred.
    /// </summary>
    public enum ConnectionRequestTransferConnectorOption
    {
        /// <summary>
        /// The current connector stays.
        /// </summary>
        UseCurrentConnector = 0,

        /// <summary>
        /// The default connector of the new opportunity.
        /// </summary>
        UseDefaultConnector = 1,

        /// <summary>
        /// Nobody; the request is left unassigned.
        /// </summary>
        UseNoConnector = 2,

        /// <summary>
        /// A connector picked from a list.
        /// </summary>
        UseSelectedConnector = 3,

        /// <summary>
        /// The same as UseSelectedConnector: a connector picked from a list.
        /// </summary>
        Connector = UseSelectedConnector
    }
}
