using System.Collections.ObjectModel;

using Rock.Common.Mobile.Blocks.CollectionViewList;
using DataItem = IxroVo.Blocks.CollectionViewList.DataItem;
using IxroVo.Utilities;

namespace IxroVo.ViewModels
{
    /// <summary>
    /// The collection view list view model.
    /// </summary>
    public class CollectionViewListViewModel : BlockViewModel<Configuration>
    {
        private ObservableCollection<DataItem> _items;

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public ObservableCollection<DataItem> Items
        {
            // Replacing the whole collection notifies bindings. Changes inside the collection are
            // reported by ObservableCollection itself.
            get => _items;

            set
            {
                OnPropertyChanging( nameof( Items ) );
                _items = value;
                OnPropertyChanged( nameof( Items ) );
            }
        }
    }
}
