using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.Cms;

/// <summary>
/// Markup parameters for updating a person's profile photo. ProvideValue returns this instance, so
/// it can be written inline in markup.
/// </summary>
public class UpdatePersonProfilePhotoCommandParameters : BindableObject, IMarkupExtension<UpdatePersonProfilePhotoCommandParameters>
{
    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="PersonGuid"/> property
    /// </summary>
    public static readonly BindableProperty PersonGuidProperty =
        BindableProperty.Create( nameof( PersonGuid ), typeof( Guid ), typeof( UpdatePersonProfilePhotoCommandParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Image"/> property
    /// </summary>
    public static readonly BindableProperty ImageProperty =
        BindableProperty.Create( nameof( Image ), typeof( Image ), typeof( UpdatePersonProfilePhotoCommandParameters ) );


    /// <summary>
    /// Gets or sets the GUID of the person to update. If not specified the
    /// default "current" person will be updated.
    /// </summary>
    [TypeConverter( typeof( GuidTypeConverter ) )]
    public Guid PersonGuid
    {
        get => ( Guid ) GetValue( PersonGuidProperty );
        set => SetValue( PersonGuidProperty, value );
    }

    /// <summary>
    /// Gets or sets the image for the new profile picture to upload.
    /// </summary>
    public Image Image
    {
        get => ( Image ) GetValue( ImageProperty );
        set => SetValue( ImageProperty, value );
    }

    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the
    /// XAML markup is parsed. This is so it can be used inline instead of
    /// setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    public UpdatePersonProfilePhotoCommandParameters ProvideValue( IServiceProvider serviceProvider )
    {
        return this;
    }

    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the
    /// XAML markup is parsed. This is so it can be used inline instead of
    /// setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
    {
        // The non-generic interface call is sent to the typed ProvideValue so markup gets this
        // same instance.
        return ( this as IMarkupExtension<UpdatePersonProfilePhotoCommandParameters> ).ProvideValue( serviceProvider );
    }
}
