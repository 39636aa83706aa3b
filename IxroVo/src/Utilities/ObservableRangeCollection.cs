using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace IxroVo.Utilities
{
    /// <summary>
    /// An observable collection that can change many items with one notification.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableRangeCollection{T}"/> class.
        /// </summary>
        public ObservableRangeCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableRangeCollection{T}"/> class with items.
        /// </summary>
        /// <param name="items">The items.</param>
        public ObservableRangeCollection( IEnumerable<T> items )
            : base( items )
        {
        }

        /// <summary>
        /// Adds the items to the end of the collection.
        /// </summary>
        /// <param name="items">The items.</param>
        public void AddRange( IEnumerable<T> items )
        {
            foreach ( var item in items )
            {
                Items.Add( item );
            }

            OnReset();
        }

        /// <summary>
        /// Inserts the items at a position.
        /// </summary>
        /// <param name="index">The position of the first item.</param>
        /// <param name="items">The items.</param>
        public void InsertRange( int index, IEnumerable<T> items )
        {
            foreach ( var item in items )
            {
                Items.Insert( index++, item );
            }

            OnReset();
        }

        /// <summary>
        /// Replaces the items of the collection.
        /// </summary>
        /// <param name="items">The new items.</param>
        public void ReplaceRange( IEnumerable<T> items )
        {
            var list = items.ToList();
            Items.Clear();
            AddRange( list );
        }

            /// <summary>
        /// Removes every item that matches a condition.
        /// </summary>
        /// <param name="match">The condition.</param>
        /// <returns>The number of items removed.</returns>
        public int RemoveAll( Func<T, bool> match )
        {
            var removed = Items.Where( match ).ToList();
            removed.ForEach( item => Items.Remove( item ) );
            OnReset();
            return removed.Count;
        }

        private void OnReset()
        {
            OnPropertyChanged( new System.ComponentModel.PropertyChangedEventArgs( nameof( Count ) ) );
            OnPropertyChanged( new System.ComponentModel.PropertyChangedEventArgs( "Item[]" ) );
            OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
        }
    }
}
