using Rock.Common.Mobile.Blocks.Core.SmartSearch;
using Rock.Common.Mobile.Enums;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// A search component the person can pick in the smart search block.
    /// </summary>
    public class SearchComponentBagBindable : ViewModelBindableObject
    {
        /// <summary>
        /// Gets or sets the unique identifier of the component.
        /// </summary>
        public Guid Guid
        {
            get => GetValue<Guid>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the name shown for the component.
        /// </summary>
        public string Name
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the key of the template results are shown with.
        /// </summary>
        public string TemplateKey
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the keyboard shown while searching.
        /// </summary>
        public KeyboardInputMode PreferredKeyboardMode
        {
            get => GetValue<KeyboardInputMode>();
            set => SetValue( value );
        }

        /// <summary>
        /// Creates a bindable copy of a search component bag.
        /// </summary>
        /// <param name="bag">The bag.</param>
        /// <returns>The copy.</returns>
        public static SearchComponentBagBindable CopyFromBag( SearchComponentBag bag )
        {
            return new SearchComponentBagBindable
            {
                Guid = bag.Guid,
                Name = bag.Name,
                TemplateKey = bag.TemplateKey,
                PreferredKeyboardMode = bag.PreferredKeyboardMode
            };
        }
    }
}
