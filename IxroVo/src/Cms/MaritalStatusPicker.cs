using System;

using Microsoft.Maui.Controls;

using IxroVo.Models;

namespace IxroVo.Cms
{
    public class MaritalStatusPicker : Picker
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MaritalStatusPicker"/> class.
        /// </summary>
        public MaritalStatusPicker()
        {
            // Add the "select" item.
            Items.Add( new PickerItem() );

            // Fetch all the options defined in Rock.
            foreach ( var definedValue in LocalDefinedValueService.GetByDefinedType( LocalDefinedValue.DefinedTypes.PersonMaritalStatus ) )
            {
                // The defined value's Guid, as a string, is the item's value, and its Value is the
                // text shown.
                Items.Add( new PickerItem( definedValue.Value, definedValue.Guid.ToString() ) );
            }
        }
    }
}
