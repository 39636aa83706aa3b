using IxroVo.Cms;
using IxroVo.Models;

namespace IxroVo.Blocks
{
    /// <summary>
    /// A block shown in a zone of a page.
    /// </summary>
    public interface IBlockBase
    {
        /// <summary>
        /// Gets or sets the block's settings from the application package.
        /// </summary>
        LocalBlock Block { get; set; }

        /// <summary>
        /// Gets a value indicating whether the block fills the space left in its zone.
        /// </summary>
        bool Expands { get; }

        /// <summary>
        /// Loads the block into its zone.
        /// </summary>
        /// <param name="zone">The zone.</param>
        Task InitializeBlockAsync( Zone zone );
    }
}
