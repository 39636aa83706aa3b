using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes {
  /// <summary>
  /// Defines a field type for Image fields that stores the image as a BinaryFile linked 
  /// to the FieldType column (ImageFieldType, FilteFieldType)
  /// </summary>
  [RockField( "Rock.Field.Types.ImageFieldType" )]
  [IxroVo.Utilities.Guid("97F8157D-A8C8-4AB3-96A2-9CB2A9049E6D")]
  public class ImageFieldType : FieldType {
    #region Configuration Keys

    /// <summary>
    /// Image Field Configuration Keys
    /// </summary>
    public static class ConfigurationKeys {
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
    /// Kept per instance, and the shared lookup instance means the latest edit view wins.
    /// </summary>
    private IxroVo.Cms.PhotoPicker _photoPicker;

    #region IFieldType Members

    /// <summary>
    /// Gets the edit control.
    /// </summary>
    /// <param name="configurationValues">The configuration values.</param>
    /// <returns></returns>
    public override IRockField GetEditView( Dictionary<string, string> configurationValues ) {
      // A missing or unreadable file type setting falls back to the default file type.
      var binaryFileType = configurationValues.GetValueOrNull( ConfigurationKeys.BinaryFileType )?.AsGuidOrNull();
      _photoPicker = new PhotoPicker() {
        FileTypeGuid = binaryFileType.HasValue ? binaryFileType.Value : _defaultBinaryTypeGuid
      };
      return _photoPicker;
    }

    /// <summary>
    /// Returns the persisted text value from the field's value control
    /// </summary>
    /// <param name="field">The current UI Control for the field.</param>
    /// <param name="configurationValues">The configuration values.</param>
    /// <returns></returns>
    public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues ) {
      // Reads the stored picker, not the passed field, so GetEditView must run first.
      return new
      {
        value = _photoPicker.PhotoFileName,
        guid = _photoPicker.StoredImageGuid.ToString(),
      }.ToJson();
    }

    /// <summary>
    /// Sets the edit control's value based on this field's persisted text value
    /// </summary>
    /// <param name="field">The current UI Control for the field.</param>
    /// <param name="configurationValues">The configuration values.</param>
    /// <param name="value">The persisted text value</param>
    public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value ) {
      // Blank input and a literal "null" in any case leave the picker unchanged.
      if ( value.IsNotNullOrWhiteSpace() && value.ToLower() != "null" ) {
        var json = JObject.Parse( value );
        var guid = ( Guid ) json.GetValue( "value" );
        // The image is shown by loading it from the server by Guid rather than from stored file
        // data.
        _photoPicker.ImageSource = $"{AppState.Current.BaseUrl}/GetImage.ashx?Guid={guid}";
      }
    }

    #endregion
  }
}
