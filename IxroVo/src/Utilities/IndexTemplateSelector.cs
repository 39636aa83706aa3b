/*
 * Chooses a DataTemplate from an item's position in its container's items source, which comes from
 * an ItemsView, a ListView or a bindable layout. The checks run in a fixed priority order: single,
 * first, last, even, odd, and then the plain ItemTemplate. A template that is left null is
 * skipped, so the next rule in the order applies.
 */
using System.Linq;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A DataTemplateSelector that allows the specification of separate templates
    /// for even and odd numbered items, or first and last items.
    /// </summary>
    public class IndexTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SingleItemTemplate { get; set; }
        public DataTemplate FirstItemTemplate { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate EvenItemTemplate { get; set; }
        public DataTemplate OddItemTemplate { get; set; }
        public DataTemplate LastItemTemplate { get; set; }

        /// <summary>
        /// Each call copies the whole source into a new list and searches it with IndexOf, so the
        /// work per item grows with the length of the list.
        /// </summary>
        protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
        {
            // Retrieve the container's source items.
            System.Collections.Generic.List<object> source;
            if ( container is ItemsView itemsView )
            {
                source = itemsView.ItemsSource.Cast<object>().ToList();
            }
            else if ( container is ListView listView )
            {
                source = listView.ItemsSource.Cast<object>().ToList();
            }
            else
            {
                var bindableLayoutSource = BindableLayout.GetItemsSource( container );
                source = bindableLayoutSource?.Cast<object>().ToList();
            }

            // If there is no source, fall back to basic template.
            if ( source == null || source.Count == 0 )
            {
                // A missing or empty source falls back to ItemTemplate, which is itself null if it
                // was never set.
                return ItemTemplate;
            }

            // Remember the item's index.
            var index = source.IndexOf( item );

            // Select the index template.
            if ( SingleItemTemplate != null && source.Count == 1 )
            {
                // This is checked before first and last, so a one-item list uses it even when
                // those templates are also set.
                return SingleItemTemplate;
            }
            else if ( FirstItemTemplate != null && index == 0 )
            {
                return FirstItemTemplate;
            }
            else if ( LastItemTemplate != null && index == source.Count - 1 )
            {
                return LastItemTemplate;
            }
            else if ( EvenItemTemplate != null && ( index + 1 ) % 2 == 0 )
            {
                // Parity counts from one. Index 1 gives (1+1)%2 == 0, so the second item is even.
                // An item not found in the source has index -1, and (0)%2 == 0, so it also lands
                // here.
                return EvenItemTemplate;
            }
            else if ( OddItemTemplate != null && ( index + 1 ) % 2 == 1 )
            {
                return OddItemTemplate;
            }
            else
            {
                return ItemTemplate;
            }
        }
    }
}
