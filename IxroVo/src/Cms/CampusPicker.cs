/*
 * Fills a picker with a blank entry followed by every locally stored campus, each valued by its
 * Guid.
 */
using IxroVo.Models;

namespace IxroVo.Cms
{
    public class CampusPicker : Picker
    {
        public CampusPicker()
        {
            // Add an empty item.
            Items.Add( new PickerItem() );

            foreach ( var campus in LocalCampusService.All() )
            {
                Items.Add( new PickerItem( campus.Name, campus.Guid.ToString() ) );
            }

            // Exactly one campus after the blank entry is preselected.
            if ( Items.Count == 2 )
            {
                SelectedValue = Items[1].Value;
            }
        }
    }
}
