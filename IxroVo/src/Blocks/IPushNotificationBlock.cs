namespace IxroVo.Blocks
{
    /// <summary>
    /// A block that wants to handle push notifications while it is shown.
    /// </summary>
    public interface IPushNotificationBlock
    {
        /// <summary>
        /// Determines whether a push notification received while the block is shown is hidden.
        /// </summary>
        /// <param name="data">The data of the notification.</param>
        /// <returns><c>true</c> to hide the notification.</returns>
        bool ShouldHidePushNotification( IDictionary<string, object> data );

        /// <summary>
        /// Lets the block handle a push notification the person opened.
        /// </summary>
        /// <param name="data">The data of the notification.</param>
        /// <returns><c>true</c> if the block handled it.</returns>
        bool DidHandlePushNotificationOpened( IDictionary<string, object> data );
    }
}
