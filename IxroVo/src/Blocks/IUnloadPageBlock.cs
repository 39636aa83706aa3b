namespace IxroVo.Blocks
{
    /// <summary>
    /// A block that is asked before its page is unloaded.
    /// </summary>
    public interface IUnloadPageBlock
    {
        /// <summary>
        /// Determines whether the page may be unloaded.
        /// </summary>
        /// <returns><c>true</c> if the page may be unloaded.</returns>
        Task<bool> ShouldUnloadPage();
    }
}
