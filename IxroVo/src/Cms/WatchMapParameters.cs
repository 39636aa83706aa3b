using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.Cms;

/// <summary>
/// A type converter lets the whole object be written as a single attribute value. Text written
/// inside the tag goes to WatchMap because it is the content property.
/// </summary>
[TypeConverter( typeof( WatchMapParametersTypeConverter ) )]
[ContentProperty( nameof( WatchMap ) )]
public class WatchMapParameters : BindableObject, IMarkupExtension<WatchMapParameters>
{
    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="SaveChanges"/> property.
    /// </summary>
    public static readonly BindableProperty SaveChangesProperty =
        BindableProperty.Create( nameof( SaveChanges ), typeof( bool ), typeof( WatchMapParameters ), defaultValue: true );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="WatchMap"/> property.
    /// </summary>
    public static readonly BindableProperty WatchMapProperty =
        BindableProperty.Create( nameof( WatchMap ), typeof( string ), typeof( WatchMapParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="InteractionGuid"/> property.
    /// </summary>
    public static readonly BindableProperty InteractionGuidProperty =
        BindableProperty.Create( nameof( InteractionGuid ), typeof( Guid? ), typeof( WatchMapParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="MediaElementGuid"/> property.
    /// </summary>
    public static readonly BindableProperty MediaElementGuidProperty =
        BindableProperty.Create( nameof( MediaElementGuid ), typeof( Guid? ), typeof( WatchMapParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="RelatedEntityTypeId"/> property.
    /// </summary>
    public static readonly BindableProperty RelatedEntityTypeIdProperty =
        BindableProperty.Create( nameof( RelatedEntityTypeId ), typeof( int? ), typeof( WatchMapParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="RelatedEntityId"/> property.
    /// </summary>
    public static readonly BindableProperty RelatedEntityIdProperty =
        BindableProperty.Create( nameof( RelatedEntityId ), typeof( int? ), typeof( WatchMapParameters ) );


    /// <summary>
    /// Gets or sets a boolean value that indicates if changes are saved
    /// when closing player. These changes occur when you use seek to pass
    /// segments or skip to the end.
    /// </summary>
    public bool SaveChanges
    {
        get => ( bool ) GetValue( SaveChangesProperty );
        set => SetValue( SaveChangesProperty, value );
    }

    /// <summary>
    /// Gets or sets what media element to play.
    /// </summary>
    public string WatchMap
    {
        get => ( string ) GetValue( WatchMapProperty );
        set => SetValue( WatchMapProperty, value );
    }

    /// <summary>
    /// Gets or sets the GUID of the interaction to update when viewing. Only
    /// used when viewing an on-demand video in a secure location.
    /// </summary>
    [TypeConverter( typeof( NullableGuidTypeConverter ) )]
    public Guid? InteractionGuid
    {
        get => ( Guid? ) GetValue( InteractionGuidProperty );
        set => SetValue( InteractionGuidProperty, value );
    }

    /// <summary>
    /// Gets or sets the media element identifier. This will be used in an
    /// interaction to record the current playback position. Only used when
    /// viewing an on-demand video in a secure location.
    /// </summary>
    [TypeConverter( typeof( NullableGuidTypeConverter ) )]
    public Guid? MediaElementGuid
    {
        get => ( Guid? ) GetValue( MediaElementGuidProperty );
        set => SetValue( MediaElementGuidProperty, value );
    }

    /// <summary>
    /// Gets or sets the entity type id to be associated with the interaction
    /// created when watching a video.
    /// </summary>
    public int? RelatedEntityTypeId
    {
        get => ( int? ) GetValue( RelatedEntityTypeIdProperty );
        set => SetValue( RelatedEntityTypeIdProperty, value );
    }

    /// <summary>
    /// Gets or sets the entity id to be associated with the interaction
    /// created when watching a video.
    /// </summary>
    public int? RelatedEntityId
    {
        get => ( int? ) GetValue( RelatedEntityIdProperty );
        set => SetValue( RelatedEntityIdProperty, value );
    }

    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the
    /// XAML markup is parsed. This is so it can be used inline instead of
    /// setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    public WatchMapParameters ProvideValue( IServiceProvider serviceProvider )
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
        return ( this as IMarkupExtension<WatchMapParameters> ).ProvideValue( serviceProvider );
    }
}
