using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.Cms;

/// <summary>
/// Markup parameters for showing a toast. ProvideValue returns this instance, so one can be written
/// inline without declaring a static resource.
/// </summary>
public class ShowToastParameters : BindableObject, IMarkupExtension<ShowToastParameters>
{
    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Text"/> property
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create( nameof( Text ), typeof( string ), typeof( ShowToastParameters ), defaultValue: string.Empty );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Duration"/> property
    /// </summary>
    public static readonly BindableProperty DurationProperty =
        BindableProperty.Create( nameof( Duration ), typeof( ToastHelper.ToastDuration ), typeof( ShowToastParameters ), ToastHelper.ToastDuration.Short );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="FontSize"/> property
    /// </summary>
    public static readonly BindableProperty FontSizeProperty =
        BindableProperty.Create( nameof( FontSize ), typeof( double ), typeof( ShowToastParameters ) );

    /// <summary>
    /// Gets or sets the text to be displayed in the toast.
    /// </summary>
    public string Text
    {
        get => ( string ) GetValue( TextProperty );
        set => SetValue( TextProperty, value );
    }

    /// <summary>
    /// Gets or sets the duration for which the toast should be displayed.
    /// </summary>
    public ToastHelper.ToastDuration Duration
    {
        get => ( ToastHelper.ToastDuration ) GetValue( DurationProperty );
        set => SetValue( DurationProperty, value );
    }

    /// <summary>
    /// Gets or sets the font size of the toast message.
    /// </summary>
    public double FontSize
    {
        get => ( double ) GetValue( FontSizeProperty );
        set => SetValue( FontSizeProperty, value );
    }

    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the XAML markup is parsed.
    /// This is so it can be used inline instead of setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider">The service provider that provides the value of this markup extension.</param>
    /// <returns>Returns itself.</returns>
    public ShowToastParameters ProvideValue( IServiceProvider serviceProvider )
    {
        return this;
    }

    /// <summary>
    /// The non-generic interface call is sent to the typed ProvideValue so markup gets this same
    /// instance.
    /// </summary>
    object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
    {
        return ( this as IMarkupExtension<ShowToastParameters> ).ProvideValue( serviceProvider );
    }
}
