using System;
using System.Collections.Generic;

using IxroVo.Utilities;

namespace IxroVo.ExtensionMethods
{
    /// <summary>
    /// Custom extensions to <see cref="ObservableRangeCollection{T}"/>
    /// </summary>
    public static class ObservableRangeCollectionExtensions
    {
        /// <summary>
        /// Sorts the collection within the <see cref="ObservableRangeCollection{T}"/>
        /// </summary>
        /// <typeparam name="T">The model type within the <see cref="ObservableRangeCollection{T}"/></typeparam>
        /// <typeparam name="TKey">The type of variable that will perform the sort</typeparam>
        /// <param name="collection">The collection that will be updated</param>
        /// <param name="selector">A function defining which part of the object should be sorted by.</param>
        public static void Sort<T, TKey>(this ObservableRangeCollection<T> collection, Func<T, TKey> selector )
        {
            // Sorting a separate copy leaves the collection untouched until the moves below.
            List<T> sorted = new List<T>( collection );
            // List.Sort is not stable, so items with equal keys may end up in any order.
            sorted.Sort( ( x, y ) => Comparer<TKey>.Default.Compare( selector( x ), selector( y ) ) );
            for ( int i = 0; i < sorted.Count; i++ )
            {
                // Each item is moved to its final index in turn, so observers get move
                // notifications rather than a reset. The search makes this quadratic in the item
                // count.
                collection.Move( IndexOfFrom( collection, sorted[i], i ), i );
            }
        }

        private static int IndexOfFrom<T>( ObservableRangeCollection<T> collection, T item, int start )
        {
            for ( int j = start; j < collection.Count; j++ )
            {
                if ( EqualityComparer<T>.Default.Equals( collection[j], item ) )
                {
                    return j;
                }
            }

            return -1;
        }
    }
}
