using Rock.Common.Mobile.Blocks.Core.AttributeValues;

namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// The view model of the attribute values block.
    /// </summary>
    public class AttributeValuesViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the attributes loaded from the server.
        /// </summary>
        public List<AttributeField> Attributes { get; set; }
    }
}
