namespace IxroVo.UI.Effects
{
    /// <summary>
    /// An element that wants to know when its view is attached to and detached from the window.
    /// </summary>
    public interface IAttachedListener
    {
        /// <summary>
        /// Called when the view has been attached to the window.
        /// </summary>
        void OnAttachedToWindow();

        /// <summary>
        /// Called when the view has been detached from the window.
        /// </summary>
        void OnDetachedFromWindow();
    }
}
