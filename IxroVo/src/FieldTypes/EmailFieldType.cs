using System;
using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// Field Type used to display a simple text field that validates the input is a valid
    /// email address and optionally provides a link to send an email.
    /// </summary>
    [RockField( "Rock.Field.Types.EmailFieldType" )]
    [IxroVo.Utilities.Guid( "3D045CAE-EA72-4A04-B7BE-7FD1D6214217" )]
    public class EmailFieldType : FieldType
    {
        #region IFieldType Members

        /// <summary>
        /// Gets the edit control.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // Only the edit control differs from the base; reading, writing, formatting and change
            // notification use the base TextBox handling, which needs EmailBox to be a
            // Cms.TextBox.
            return new EmailBox();
        }

        #endregion
    }
}
