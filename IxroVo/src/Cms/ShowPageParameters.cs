using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Enums;

namespace IxroVo.Cms;

/// <summary>
/// Markup parameters for showing a page. All settings come from ReplacePageParameters; this type
/// only makes it a markup extension of its own type.
/// </summary>
public class ShowPageParameters : ReplacePageParameters, IMarkupExtension<ShowPageParameters>
{
    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the
    /// XAML markup is parsed. This is so it can be used inline instead of
    /// setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    public new ShowPageParameters ProvideValue( IServiceProvider serviceProvider )
    {
        // Hides the base ProvideValue with "new" so markup gets back a ShowPageParameters, not the
        // base type.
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
        return ( this as IMarkupExtension<ShowPageParameters> ).ProvideValue( serviceProvider );
    }
}
