/*
 * Mirrors a ListItemViewModel's Value, Text and Category as bindable properties kept through the
 * ViewModelBindableObject base. CopyFromBag builds an instance from a view model, and ConvertToBag
 * builds a new view model from the current values, so the two can be converted back and forth.
 */
using System.Linq;

using Microsoft.Maui;

using Rock.Common.Mobile.ViewModel;

namespace IxroVo.Utilities
{
    class ListItemBagBindable : ViewModelBindableObject
    {
        public string Value
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue( value );
            }
        }

        public string Text
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue( value );
            }
        }

        public string Category
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue( value );
            }
        }

        /// <summary>
        /// Copies from bag.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>A new instance of ListItemBagBindable.</returns>
        public static ListItemBagBindable CopyFromBag( ListItemViewModel viewModel )
        {
            // Copies the three fields one by one; a null viewModel throws NullReferenceException
            // on the first read.
            return new ListItemBagBindable
            {
                Value = viewModel.Value,
                Text = viewModel.Text,
                Category = viewModel.Category
            };
        }

        /// <summary>
        /// Converts to bag.
        /// </summary>
        /// <returns></returns>
        public ListItemViewModel ConvertToBag()
        {
            // Returns a new view model each time, so later edits to this instance don't reach a
            // bag that was already returned.
            return new ListItemViewModel
            {
                Value = this.Value,
                Text = this.Text,
                Category = this.Category
            };
        }
    }
}
