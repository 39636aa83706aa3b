using System;
using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// Field Type used to display a text field that has limited input to allow only integers.
    /// </summary>
    [RockField( "Rock.Field.Types.IntegerFieldType" )]
    [IxroVo.Utilities.Guid( "a75dfc58-7a1b-4799-bf31-451b2bbe38ff" )]
    public class IntegerFieldType : FieldType
    {
        #region IFieldType Members

        /// <summary>
        /// Gets the edit control.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // The pattern allows only digits, so negative numbers and an empty entry both fail
            // validation.
            return new NumberBox()
            {
                ValidationExpression = @"^\d+$",
                ValidationExpressionMessage = "must be a valid integer."
            };
        }

        #endregion
    }
}
