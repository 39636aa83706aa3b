using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.UI.Views;

namespace IxroVo.Cms;

/// <summary>
/// Markup parameters for showing a popup. They add the anchor, header and body content to the page
/// settings from ReplacePageParameters.
/// </summary>
public class ShowPopupParameters : ReplacePageParameters, IMarkupExtension<ShowPopupParameters>
{
    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Anchor"/> property
    /// </summary>
    public static readonly BindableProperty AnchorProperty =
        BindableProperty.Create( nameof( Anchor ), typeof( PopupPageAnchor ), typeof( ShowPopupParameters ), defaultValue: PopupPageAnchor.Center );

    /// <summary>
    /// Gets or sets the anchor to use when showing the page.
    /// </summary>
    public PopupPageAnchor Anchor
    {
        get => ( PopupPageAnchor ) GetValue( AnchorProperty );
        set => SetValue( AnchorProperty, value );
    }


    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Title"/> property
    /// </summary>
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create( nameof( Title ), typeof( string ), typeof( ShowPopupParameters ) );

    /// <summary>
    /// Gets or sets the title of the popup dialog. This is only used if
    /// ShowHeader is <c>true</c>.
    /// </summary>
    public string Title
    {
        get => ( string ) GetValue( TitleProperty );
        set => SetValue( TitleProperty, value );
    }


    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Content"/> property
    /// </summary>
    public static readonly BindableProperty ContentProperty =
        BindableProperty.Create( nameof( Content ), typeof( View ), typeof( ShowPopupParameters ) );

    /// <summary>
    /// Gets or sets the content to be shown in the body of the popup page.
    /// </summary>
    public View Content
    {
        get => ( View ) GetValue( ContentProperty );
        set => SetValue( ContentProperty, value );
    }


    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="ShowHeader"/> property
    /// </summary>
    public static readonly BindableProperty ShowHeaderProperty =
        BindableProperty.Create( nameof( ShowHeader ), typeof( bool ), typeof( ShowPopupParameters ), defaultValue: true );

    /// <summary>
    /// Gets or sets a <see cref="bool"/> value indicating whether or not the popup should show
    /// a header with the provided <see cref="Title"/>.
    /// </summary>
    public bool ShowHeader
    {
        get => ( bool ) GetValue( ShowHeaderProperty );
        set => SetValue( ShowHeaderProperty, value );
    }

    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the
    /// XAML markup is parsed. This is so it can be used inline instead of
    /// setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    new public ShowPopupParameters ProvideValue( IServiceProvider serviceProvider )
    {
        // Hides the base ProvideValue with "new" so markup gets back a ShowPopupParameters, not
        // the base type.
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
        // The non-generic interface call is sent to the typed ProvideValue so markup always gets
        // this same instance.
        return ( this as IMarkupExtension<ShowPopupParameters> ).ProvideValue( serviceProvider );
    }
}
