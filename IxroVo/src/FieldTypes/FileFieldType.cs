using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using FilePicker = IxroVo.Cms.FilePicker;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// Defines a field type for file type columns.
    /// </summary>
    [RockField( "Rock.Field.Types.FileFieldType" )]
    [IxroVo.Utilities.Guid("6F9E2DD0-E39E-4602-ADF9-EB710A75304A")]
    public class FileFieldType : FieldType
    {
        #region Configuration Keys

        /// <summary>
        /// FileField Configuration Keys
        /// </summary>
        public static class ConfigurationKeys
        {
            /// <summary>
            /// The binary file type
            /// </summary>
            public const string BinaryFileType = "binaryFileType";

            /// <summary>
            /// The format as link
            /// </summary>
            public const string FormatAsLink = "formatAsLink";

            /// <summary>
            /// The img tag template
            /// </summary>
            public const string ImgTagTemplate = "img_tag_template";
        }
        #endregion

        /// <summary>
        /// The default binary file type unique identifier
        /// </summary>
        private static readonly Guid _defaultBinaryTypeGuid = Rock.ExtensionMethods.AsGuid("c1142570-8CD6-4A20-83B1-ACB47C1CD377");

        /// <summary>
        /// One picker is kept per instance, and instances are shared through the lookup table, so
        /// the most recent edit view replaces it for all callers.
        /// </summary>
        private IxroVo.Cms.FilePicker _filePicker;
        #region IFieldType Members


        /// <summary>
        /// Gets the edit control.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // A missing or unreadable file type setting falls back to the default file type.
            var binaryFileType = configurationValues.GetValueOrNull( ConfigurationKeys.BinaryFileType )?.AsGuidOrNull();
            _filePicker = new FilePicker()
            {
                FileTypeGuid = binaryFileType ?? _defaultBinaryTypeGuid
            };
            return _filePicker;
        }

        /// <summary>
        /// Returns the persisted text value from the field's value control
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // Reads the stored picker rather than the passed field; both parts are null when
            // nothing has been uploaded.
            return new
            {
                value = _filePicker.UploadedFile?.FileName,
                guid = _filePicker.UploadedFile?.StoredFileGuid.ToString(),
            }.ToJson();
        }

        /// <summary>
        /// Sets the edit control's value based on this field's persisted text value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The persisted text value</param>
        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            // A literal "null" string, in any case, is treated as no value, as is blank input.
            if ( value.IsNotNullOrWhiteSpace() && value.ToLower() != "null" )
            {
                var json = JObject.Parse( value );
                // The Guid is read from the "value" property; the cast throws if it is missing or
                // not a Guid.
                var guid = ( System.Guid ) json.GetValue( "value" );
                // Only the stored Guid is restored; the file name stays unset.
                _filePicker.UploadedFile = new FilePicker.UploadedFileViewModel()
                {
                    StoredFileGuid = guid,
                };
            }
        }

        #endregion
    }
}
