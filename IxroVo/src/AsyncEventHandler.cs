namespace IxroVo
{
    /// <summary>
    /// Handles an event whose handlers run asynchronously and can be awaited.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The event arguments.</param>
    /// <returns>A task that ends when the handler is done.</returns>
    public delegate Task AsyncEventHandler( object sender, EventArgs e );

    /// <summary>
    /// Handles an event whose handlers run asynchronously and can be awaited.
    /// </summary>
    /// <typeparam name="T">The type of the event arguments.</typeparam>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The event arguments.</param>
    /// <returns>A task that ends when the handler is done.</returns>
    public delegate Task AsyncEventHandler<T>( object sender, T e ) where T : EventArgs;
}
