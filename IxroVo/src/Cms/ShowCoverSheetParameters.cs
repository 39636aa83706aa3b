using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.UI;
using IxroVo.Utilities;
using Button = Microsoft.Maui.Controls.Button;

namespace IxroVo.Cms;

/// <summary>
/// Markup parameters for showing a cover sheet. Child elements written inside the tag are added to
/// Parameters because it is the content property, so a bare list of rock:Parameter elements needs
/// no wrapper. ProvideValue returns the same instance, so each inline use in markup is its own
/// object.
/// </summary>
[ContentProperty( nameof( Parameters ) )]
public class ShowCoverSheetParameters : BindableObject, IMarkupExtension<ShowCoverSheetParameters>
{
    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="PageGuid"/> property.
    /// </summary>
    public static readonly BindableProperty PageGuidProperty =
        BindableProperty.Create( nameof( PageGuid ), typeof( Guid ), typeof( ShowCoverSheetParameters ), Guid.Empty );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="Content"/> property.
    /// </summary>
    public static readonly BindableProperty ContentProperty =
        BindableProperty.Create( nameof( Content ), typeof( View ), typeof( ShowCoverSheetParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="ModalPresentationStyle"/> property.
    /// </summary>
    public static readonly BindableProperty ModalPresentationStyleProperty =
        BindableProperty.Create( nameof( ModalPresentationStyle ), typeof( ModalPresentationStyle ), typeof( ShowCoverSheetParameters ), ModalPresentationStyle.FormSheet );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="IsNavigationPage"/> property.
    /// </summary>
    public static readonly BindableProperty IsNavigationPageProperty =
        BindableProperty.Create( nameof( IsNavigationPage ), typeof( bool ), typeof( ShowCoverSheetParameters ), defaultValue: true );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="ShowNavigationBar"/> property.
    /// </summary>
    public static readonly BindableProperty ShowNavigationBarProperty =
        BindableProperty.Create( nameof( ShowNavigationBar ), typeof( bool ), typeof( ShowCoverSheetParameters ), defaultValue: true );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="SheetTitle"/> property.
    /// </summary>
    public static readonly BindableProperty SheetTitleProperty =
        BindableProperty.Create( nameof( SheetTitle ), typeof( string ), typeof( ShowCoverSheetParameters ), defaultValue: string.Empty );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="PrimaryActionButton"/> property.
    /// </summary>
    public static readonly BindableProperty PrimaryActionButtonProperty =
        BindableProperty.Create( nameof( PrimaryActionButton ), typeof( Button ), typeof( ShowCoverSheetParameters ) );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="SecondaryActionButton"/> property.
    /// </summary>
    public static readonly BindableProperty SecondaryActionButtonProperty =
        BindableProperty.Create( nameof( SecondaryActionButton ), typeof( Button ), typeof( ShowCoverSheetParameters ), defaultValueCreator: SecondaryButtonProperty_DefaultValue );

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="DismissButtonText"/> property.
    /// </summary>
    public static readonly BindableProperty DismissButtonTextProperty =
        BindableProperty.Create( nameof( DismissButtonText ), typeof( string ), typeof( ShowCoverSheetParameters ), defaultValue: "Cancel" );

    /// <summary>
    /// The collection of parameters that will be passed to the page when the
    /// cover sheet is shown. Use { xaml
    /// &lt;rock:Parameter Name="KeyName" Value="{Binding Foo.Value}"/&gt; } or
    /// { xaml &lt;rock:Parameter Name="KeyName"&lt;rock:Parameter.Value&gt;{Binding
    /// Foo.Value}&lt;/rock:Parameter.Value&gt;&lt;/rock:Parameter&gt; }
    /// </summary>
    public List<Parameter> Parameters { get; set; } = new List<Parameter>();

    /// <summary>
    /// The GUID of the page that will be shown as the content of the cover
    /// sheet. This should be included in the Document.
    /// </summary>
    [TypeConverter( typeof( GuidTypeConverter ) )]
    public Guid PageGuid
    {
        // Unset values read back as Guid.Empty, which callers can treat as "no page given" and
        // fall back to Content.
        get => ( Guid ) GetValue( PageGuidProperty );
        set => SetValue( PageGuidProperty, value );
    }

    /// <summary>
    /// An optional <see cref="View"/> that will be shown as the content of the
    /// cover sheet if the PageGuid can't be resolved. This allows showing a
    /// cover sheet when the page GUID is not available. Useful for built-in
    /// page content.
    /// </summary>
    public View Content
    {
        get => ( View ) GetValue( ContentProperty );
        set => SetValue( ContentProperty, value );
    }

    /// <summary>
    /// Gets or sets the modal presentation style to use when showing the page.
    /// </summary>
    public ModalPresentationStyle ModalPresentationStyle
    {
        get => ( ModalPresentationStyle ) GetValue( ModalPresentationStyleProperty );
        set => SetValue( ModalPresentationStyleProperty, value );
    }

    /// <summary>
    /// Configures if this page will be wrapped in a navigation page when
    /// rendered in the cover sheet.
    /// </summary>
    public bool IsNavigationPage
    {
        get => ( bool ) GetValue( IsNavigationPageProperty );
        set => SetValue( IsNavigationPageProperty, value );
    }

    /// <summary>
    /// Controls if a navigation bar will be rendered in the cover sheet.
    /// This is ignored if <see cref="IsNavigationPage"/> is <c>false</c>.
    /// </summary>
    public bool ShowNavigationBar
    {
        get => ( bool ) GetValue( ShowNavigationBarProperty );
        set => SetValue( ShowNavigationBarProperty, value );
    }

    /// <summary>
    /// Sets the title of the cover sheet. This is only used if the
    /// navigation bar is shown.
    /// </summary>
    public string SheetTitle
    {
        get => ( string ) GetValue( SheetTitleProperty );
        set => SetValue( SheetTitleProperty, value );
    }

    /// <summary>
    /// Configures the one button shown on the right of the navigation bar
    /// if the <see cref="ShowNavigationBar"/> is <c>true</c>.
    /// </summary>
    public Button PrimaryActionButton
    {
        get => ( Button ) GetValue( PrimaryActionButtonProperty );
        set => SetValue( PrimaryActionButtonProperty, value );
    }

    /// <summary>
    /// Configures the button shown on the left of the navigation bar if
    /// the <see cref="ShowNavigationBar"/> is <c>true</c>. If not specified
    /// a default one will be generated.
    /// </summary>
    public Button SecondaryActionButton
    {
        get => ( Button ) GetValue( SecondaryActionButtonProperty );
        set => SetValue( SecondaryActionButtonProperty, value );
    }

    /// <summary>
    /// Not bindable and not settable from markup; only code in this assembly fills it in. Snapshot
    /// copies the reference, so a snapshot shares the same page object.
    /// </summary>
    internal ContentPage Page { get; set; }

    /// <summary>
    /// The text to display in the dismiss button. This is only used if
    /// <see cref="SecondaryActionButton"/> is not provided.
    /// </summary>
    public string DismissButtonText
    {
        get => ( string ) GetValue( DismissButtonTextProperty );
        set => SetValue( DismissButtonTextProperty, value );
    }

    /// <summary>
    /// Callback for when the cover sheet is dismissed.
    /// </summary>
    public Action OnCoverSheetDismissed { get; set; }

    /// <summary>
    /// A <see cref="BindableProperty"/> for the <see cref="WaitForReady"/> property
    /// </summary>
    public static BindableProperty WaitForReadyProperty =
        BindableProperty.Create( nameof( WaitForReady ), typeof( bool ), typeof( ShowCoverSheetParameters ), defaultValue: true );

    /// <summary>
    /// Gets or sets if should wait until the page is ready before pushing it onto the navigation stack.
    /// </summary>
    public bool WaitForReady
    {
        get => ( bool ) GetValue( WaitForReadyProperty );
        set => SetValue( WaitForReadyProperty, value );
    }

    /// <summary>
    /// Creates a snapshot of the current cover sheet parameters.
    /// </summary>
    /// <returns>A new instance of <see cref="ShowCoverSheetParameters"/> with values copied from this one.</returns>
    public ShowCoverSheetParameters Snapshot()
    {
        // Property values are copied by reference, so the snapshot shares Content, Page and both
        // buttons with this instance. Only the Parameters list and its items are new, so later
        // edits to this list, or rebinding of its items, do not reach the snapshot. Copying
        // SecondaryActionButton reads it first, which creates the default dismiss button here if
        // none was set.
        return new ShowCoverSheetParameters
        {
            OnCoverSheetDismissed = this.OnCoverSheetDismissed,
            Page = this.Page,
            PageGuid = this.PageGuid,
            Content = this.Content,
            ModalPresentationStyle = this.ModalPresentationStyle,
            IsNavigationPage = this.IsNavigationPage,
            ShowNavigationBar = this.ShowNavigationBar,
            SheetTitle = this.SheetTitle,
            PrimaryActionButton = this.PrimaryActionButton,
            SecondaryActionButton = this.SecondaryActionButton,
            DismissButtonText = this.DismissButtonText,
            WaitForReady = this.WaitForReady,
            Parameters = this.Parameters.Select( p => new Parameter
            {
                Name = p.Name,
                Value = p.Value
            } ).ToList()
        };
    }

    /// <summary>
    /// Runs lazily the first time SecondaryActionButton is read without a value set, once per
    /// instance. DismissButtonText is read at that moment, so changing it afterwards does not
    /// change the button text. For example, setting DismissButtonText to "Close" after the button
    /// exists leaves it showing "Cancel".
    /// </summary>
    private static object SecondaryButtonProperty_DefaultValue( BindableObject bindable )
    {
        var cancelButton = new Button
        {
            Text = ( ( ShowCoverSheetParameters ) bindable ).DismissButtonText
        };

        // The command captures the button itself so the dismiss call can find the cover sheet that
        // contains this button, rather than needing a page reference.
        cancelButton.Command = new AsyncCommand( async () =>
        {
            await CoverSheetHelper.DismissClosestCoverSheetAsync( cancelButton );
        } );

        return cancelButton;
    }

    /// <summary>
    /// Called when the binding context has changed.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        // Parameters are plain list items, not children in the visual tree, so they would not get
        // the binding context on their own. Pushing it down here lets bindings such as
        // Value="{Binding Foo.Value}" resolve. Items added to the list after the context is set
        // only get it on the next context change.
        base.OnBindingContextChanged();

        foreach ( var parameter in Parameters )
        {
            SetInheritedBindingContext( parameter, this.BindingContext );
        }
    }

    /// <summary>
    /// Returns itself, allowing it to be used as the final value when the
    /// XAML markup is parsed. This is so it can be used inline instead of
    /// setup as a static resource.
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <returns></returns>
    public ShowCoverSheetParameters ProvideValue( IServiceProvider serviceProvider )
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
        // The non-generic interface call is sent to the typed ProvideValue so both return the same
        // instance.
        return ( this as IMarkupExtension<ShowCoverSheetParameters> ).ProvideValue( serviceProvider );
    }
}
