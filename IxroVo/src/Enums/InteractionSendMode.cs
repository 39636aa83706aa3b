namespace IxroVo.Enums
{
    /// <summary>
    /// When an interaction is sent to the server.
    /// </summary>
    public enum InteractionSendMode
    {
        /// <summary>The interaction is queued and sent with the next batch.</summary>
        Queued = 0,

        /// <summary>The interaction is sent right away.</summary>
        Immediate = 1
    }
}
