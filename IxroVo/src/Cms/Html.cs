using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using IxroVo.Lava;
using IxroVo.UI.Effects;
using IxroVo.Utilities.Html;

namespace IxroVo.Cms;

/// <summary>
/// Content placed between the element's tags in XAML is assigned to Text.
/// </summary>
[ContentProperty( nameof( Text ) )]
public class Html : ContentView, IAttachedListener
{
    #region Bindable Properties

    /// <summary>
    /// The bindable <see cref="BindableProperty"/> for the <see cref="Text"/> property.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create( nameof( Text ), typeof( string ), typeof( Html ), string.Empty, BindingMode.TwoWay );

    /// <summary>
    /// The bindable <see cref="BindableProperty"/> for the <see cref="Lava"/> property.
    /// </summary>
    public static readonly BindableProperty LavaProperty = BindableProperty.Create( nameof( Lava ), typeof( bool ), typeof( Html ), false, BindingMode.TwoWay );

    /// <summary>
    /// The bindable <see cref="BindableProperty"/> for the <see cref="FollowHyperlinks"/> property.
    /// </summary>
    public static readonly BindableProperty FollowHyperlinksProperty = BindableProperty.Create( nameof( FollowHyperlinks ), typeof( bool ), typeof( Html ), false, BindingMode.TwoWay );

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    public string Text
    {
        get => ( string ) GetValue( TextProperty );
        set => SetValue( TextProperty, value );
    }

    /// <summary>
    /// Gets or sets a flag indicating if the text should be parsed as Lava.
    /// </summary>
    public bool Lava
    {
        get => ( bool ) GetValue( LavaProperty );
        set => SetValue( LavaProperty, value );
    }

    /// <summary>
    /// Gets or sets a flag indicating if hyperlinks should be followed.
    /// </summary>
    public bool FollowHyperlinks
    {
        get => ( bool ) GetValue( FollowHyperlinksProperty );
        set => SetValue( FollowHyperlinksProperty, value );
    }

    #endregion

    #region Constructors

    /// <summary>
    /// The effect reports attach and detach through IAttachedListener; both callbacks do nothing
    /// here.
    /// </summary>
    public Html()
    {
        Effects.Add( new OnAttachedListenerEffect() );
    }

    #endregion

    #region Overrides

    /// <inheritdoc/>
    protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
    {
        base.OnPropertyChanged( propertyName );

        // A change to Text or Lava rebuilds only once a binding context exists; before that,
        // OnBindingContextChanged does the first build. A FollowHyperlinks change does not rebuild
        // by itself and only applies at the next rebuild.
        if ( propertyName == nameof( Text ) || propertyName == nameof( Lava ) )
        {
            if ( BindingContext != null )
            {
                UpdateContent();
            }
        }
    }

    /// <inheritdoc/>
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Rebuilds even when the new context is null.
        UpdateContent();
    }

    /// <summary>
    /// Updates the content based on the current text value.
    /// </summary>
    private void UpdateContent()
    {
        // A null Text gives an empty layout without parsing, while an empty string still goes
        // through the parser.
        if ( Text != null )
        {
            var parsedText = Text;

            if ( Lava )
            {
                // The merge runs on every rebuild, so each change to Text, Lava or the binding
                // context re-resolves the template.
                parsedText = this.ResolveViewModelMergeFieldsSafely( parsedText, LavaHelper.GetCommonMergeFields() );
            }

            UpdateContent( parsedText );
        }
        else
        {
            Content = new StackLayout();
        }
    }

    /// <summary>
    /// Updates the content with the specified (parsed) text value.
    /// </summary>
    /// <param name="text">The stylized text value.</param>
    protected virtual void UpdateContent( string text )
    {
        // A new parser is made for each build, so the hyperlink handler is present only when
        // FollowHyperlinks is true at that moment.
        var htmlParser = new BlockHtmlParser();

        if ( FollowHyperlinks )
        {
            htmlParser.RegisterUserHandler( new HyperlinkTagHandler() );
        }

        var views = htmlParser.Parse( text );
        // Zero spacing so parsed blocks sit directly against each other.
        var stack = new StackLayout
        {
            Spacing = 0.0
        };

        foreach ( var view in views )
        {
            stack.Children.Add( view );
        }

        Content = stack;

        MainThread.BeginInvokeOnMainThread( async () =>
        {
            // Wait for a single cycle so that we are
            // sure all views have been attached.
            await Task.Delay( 1 );

            InvalidateMeasure();
        } );
    }
    #endregion

    #region IAttachedListener

    /// <inheritdoc/>
    public void OnAttachedToWindow()
    {
    }

    /// <inheritdoc/>
    public void OnDetachedFromWindow()
    {
    }

    #endregion
}
