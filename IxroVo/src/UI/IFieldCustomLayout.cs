using Microsoft.Maui.Controls;

namespace IxroVo.UI
{
    /// <summary>
    /// A field that decides itself how it is laid out in a field container.
    /// </summary>
    public interface IFieldCustomLayout
    {
        /// <summary>
        /// Gets a value indicating whether the field must be shown on its own, which
        /// makes the whole container lay its fields out individually.
        /// </summary>
        bool IsIndividualLayoutRequired { get; }

        /// <summary>
        /// Gets a value indicating whether the field is shown without the usual framing.
        /// </summary>
        bool IsBareField { get; }

        /// <summary>
        /// Gets the horizontal options used when the field is in a group.
        /// </summary>
        LayoutOptions GroupedLayoutOptions { get; }

        /// <summary>
        /// Gets the horizontal options used when the field is shown on its own.
        /// </summary>
        LayoutOptions IndividualLayoutOptions { get; }
    }
}
