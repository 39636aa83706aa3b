using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

using IxroVo.UI.Effects;

namespace IxroVo.UI.Views;

/// <summary>
/// A view that will automatically adjust its size based upon the virtual keyboard.
/// </summary>
[ContentProperty( "Content" )]
internal class KeyboardResponsiveView : ContentView
{
    #region Fields

    /// <summary>
    /// Defines the <see cref="KeyboardResponsive"/> bindable property.
    /// </summary>
    public static readonly BindableProperty KeyboardResponsiveProperty =
        BindableProperty.Create( "KeyboardResponsive",
            typeof( bool ),
            typeof( KeyboardResponsiveView ),
            true,
            BindingMode.TwoWay );

    /// <summary>
    /// Defines the <see cref="KeyboardShown"/> bindable property.
    /// </summary>
    public static readonly BindableProperty KeyboardShownProperty =
        BindableProperty.Create( "KeyboardShown",
            typeof( bool ),
            typeof( KeyboardResponsiveView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// Defines the <see cref="Animate"/> bindable property.
    /// </summary>
    public static readonly BindableProperty AnimateProperty =
        BindableProperty.Create( "Animate",
            typeof( bool ),
            typeof( KeyboardResponsiveView ),
            true,
            BindingMode.TwoWay );

    /// <summary>
    /// Defines the <see cref="KeyboardShownCommand"/> bindable property.
    /// </summary>
    public static readonly BindableProperty KeyboardShownCommandProperty =
        BindableProperty.Create( "KeyboardShownCommand",
            typeof( ICommand ),
            typeof( KeyboardResponsiveView ),
            null,
            BindingMode.TwoWay );

    /// <summary>
    /// Defines the <see cref="KeyboardShownCommandParameter"/> bindable property.
    /// </summary>
    public static readonly BindableProperty KeyboardShownCommandParameterProperty =
        BindableProperty.Create( "KeyboardShownCommandParameter",
            typeof( object ),
            typeof( KeyboardResponsiveView ),
            null,
            BindingMode.TwoWay );
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the keyboard responsive flag. When true the view
    /// will adjust its size to the keyboard.
    /// </summary>
    /// <value><c>true</c> if [keyboard responsive]; otherwise, <c>false</c>.</value>
    public bool KeyboardResponsive
    {
        get => ( bool ) GetValue( KeyboardResponsiveProperty );
        set => SetValue( KeyboardResponsiveProperty, value );
    }

    /// <summary>
    /// Gets or sets a flag indicating if the keyboard is currently being displayed.
    /// </summary>
    /// <value><c>true</c> if [keyboard shown]; otherwise, <c>false</c>.</value>
    public bool KeyboardShown
    {
        // Binding mode is TwoWay, so a source bound to this property receives the true/false
        // written by the keyboard handlers.
        get => ( bool ) GetValue( KeyboardShownProperty );
        private set => SetValue( KeyboardShownProperty, value );
    }

    /// <summary>
    /// Gets or sets a flag indicating wheter to animate the change in sizing
    /// or to snap to the new size.
    /// </summary>
    /// <value><c>true</c> if animate; otherwise, <c>false</c>.</value>
    public bool Animate
    {
        get => ( bool ) GetValue( AnimateProperty );
        set => SetValue( AnimateProperty, value );
    }

    /// <summary>
    /// Gets or sets the keyboard shown command that gets executed when it is
    /// safe to grab the keyboard. This command only gets executed when the
    /// keyboard is shown.
    /// </summary>
    /// <value>The keyboard shown command.</value>
    public ICommand KeyboardShownCommand
    {
        get => ( ICommand ) GetValue( KeyboardShownCommandProperty );
        set => SetValue( KeyboardShownCommandProperty, value );
    }

    /// <summary>
    /// Gets or sets the keyboard shown command parameter that gets passed to the
    /// <see cref="KeyboardShownCommand"/>.
    /// </summary>
    /// <value>The keyboard shown command parameter.</value>
    public object KeyboardShownCommandParameter
    {
        get => GetValue( KeyboardShownCommandParameterProperty );
        set => SetValue( KeyboardShownCommandParameterProperty, value );
    }

    /// <summary>
    /// Gets a flag indicating if the keyboard is hidden.
    /// </summary>
    /// <value><c>true</c> if [keyboard closed]; otherwise, <c>false</c>.</value>
    public bool KeyboardClosed => !KeyboardShown;

    /// <summary>
    /// Gets a value indicating whether this instance is android.
    /// </summary>
    /// <value><c>true</c> if this instance is android; otherwise, <c>false</c>.</value>
    private bool IsAndroid => DeviceInfo.Platform == DevicePlatform.Android;

    #endregion

    #region Overrides
    /// <summary>
    /// Occurs when the handler changes.
    /// </summary>
    protected override void OnHandlerChanged()
    {
        // The effect is attached only while a native handler exists and removed when it goes away,
        // so a detached view holds no keyboard listener.
        base.OnHandlerChanged();

        if ( Handler != null )
        {
            Connect();
        }
        else
        {
            Disconnect();
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Connect the keyboard effect.
    /// </summary>
    private void Connect()
    {
        // Check for an ancestor ScrollView (if they already have one then
        // it's pointless to add a second effect).
        var parent = this.ClosestAncestor<ScrollView>();
        // An ancestor ScrollView is left to deal with the keyboard, so no effect is attached and
        // the keyboard events below never fire for this view.
        if ( parent != null )
        {
            return;
        }

        // See if the PageScroll is this view's parent. If so, we need ot let that control scroll instead.
        var pageScroll = this.ClosestAncestor<IxroVo.Cms.ScrollView>();
        if ( pageScroll != null )
        {
            return;
        }

        // Ensure this control doesn't already have the effect applied.
        if ( Effects.Any( e => e is OnKeyboardListenerEffect ) )
        {
            return;
        }

        // Connect runs on every handler change, and the early returns above keep it from adding a
        // second listener to the same view.
        var incEffect = new OnKeyboardListenerEffect();
        incEffect.KeyboardWillShow += OnKeyboardWillShow;
        incEffect.KeyboardWillHide += OnKeyboardWillHide;

        Effects.Add( incEffect );
    }

    /// <summary>
    /// Disconnect the keyboard effect.
    /// </summary>
    private void Disconnect()
    {
        if ( Effects.Any( e => e is OnKeyboardListenerEffect ) )
        {
            // Only the first matching effect is removed; Connect never adds more than one.
            var incEffect = Effects.FirstOrDefault( e => e is OnKeyboardListenerEffect );

            Effects.Remove( incEffect );
        }
    }

    /// <summary>
    /// Gets the target height of the view to animate to.
    /// </summary>
    /// <param name="endHeight">Height of the keyboard.</param>
    /// <returns>The target keyboard height.</returns>
    private double GetTargetKeyboardHeight( double endHeight )
    {
        // Find the page that is hosted directly by the shell.
        Element element = Content;
        Page shellPage = null;
        Page hostedPage = null;

        // Walks up from the content to the first page whose parent is the shell. If none is found
        // both pages stay null and the offset below is zero.
        while ( element != null )
        {
            if ( element is Page page && page.Parent is IRockShell )
            {
                hostedPage = page;
                shellPage = ( Page ) element.Parent;
                break;
            }

            element = element.Parent;
        }

        // The space taken up by the shell around the hosted page.
        var shellOffset = shellPage != null && hostedPage != null ? shellPage.Height - hostedPage.Height : 0;

        // Return the keyboard height minus the shell offset and bottom padding
        return endHeight - shellOffset - Padding.Bottom;
    }

    /// <summary>
    /// Triggers the keyboard animation, displaying the keyboard.
    /// </summary>
    /// <param name="keyboardHeight">The target keyboard height.</param>
    /// <param name="animationDuration">Duration of the animation.</param>
    /// <param name="shown">Indicates which callback to execute after completion. True for shown.</param>
    private void TriggerKeyboardAnimation( double keyboardHeight, double animationDuration, bool shown )
    {
        // Aborting the running animation first stops a show and a hide from both writing the
        // bottom margin at once. The new animation starts from whatever margin is current.
        this.AbortAnimation( "KeyboardMarginAnimation" );

        var anim = new Animation( d => Content.Margin = new Thickness( Content.Margin.Left, Content.Margin.Top, Content.Margin.Right, d ),
            Content.Margin.Bottom, keyboardHeight, Easing.CubicOut );

        // Frames are 16 ms apart. The keyboard duration is multiplied by 1500, so a 0.25 duration
        // gives a 375 ms animation.
        anim.Commit( this, "KeyboardMarginAnimation", 16, ( uint ) ( animationDuration * 1500 ), finished: ( v, c ) =>
        {
            if ( shown && !c )
            {
                // The command runs only after a show animation has ended. A hide, or an animation
                // cut short by a newer one, does not run it.
                KeyboardShownCommand?.Execute( KeyboardShownCommandParameter );
            }
        } );
    }

    /// <summary>
    /// Handles the <see cref="E:KeyboardWillShow" /> event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="OnKeyboardListenerEffect.KeyboardEventArgs"/> instance containing the event data.</param>
    private void OnKeyboardWillShow( object sender, OnKeyboardListenerEffect.KeyboardEventArgs e )
    {
        // The flag is set before the responsive check, so KeyboardShown follows the keyboard even
        // when no resizing happens.
        KeyboardShown = true;

        // Skip entire process if keyboardResponcisve is false
        if ( !KeyboardResponsive )
        {
            return;
        }

        // On Android the margin is never changed, and the command runs at once because no
        // animation will follow to run it later.
        if ( IsAndroid )
        {
            // Trigger shown event right away because animation isn't happening
            KeyboardShownCommand?.Execute( KeyboardShownCommandParameter );

            return;
        }

        // Get the required keyboard height.
        var targetKeyboardHeight = GetTargetKeyboardHeight( e.EndHeight );

        // If we are already at the target keyboard height than nothing to do here.
        if ( Content.Margin.Bottom == targetKeyboardHeight )
        {
            // When the margin already matches, this return also skips the command, so a repeated
            // show with the same height does not execute it.
            return;
        }

        // Check for animation
        if ( Animate )
        {
            TriggerKeyboardAnimation( targetKeyboardHeight, e.AnimationDuration, true );
        }
        else
        {
            // Just snap to the size
            Content.Margin = new Thickness( Content.Margin.Left, Content.Margin.Top, Content.Margin.Right, targetKeyboardHeight );
            KeyboardShownCommand?.Execute( KeyboardShownCommandParameter );
        }
    }

    /// <summary>
    /// Handles the <see cref="E:KeyboardWillHide" /> event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="OnKeyboardListenerEffect.KeyboardEventArgs"/> instance containing the event data.</param>
    private void OnKeyboardWillHide( object sender, OnKeyboardListenerEffect.KeyboardEventArgs e )
    {
        // Hiding always resets the flag, whatever the responsive and platform settings are.
        KeyboardShown = false;

        // Skip entire process if keyboardResponsive is false or is Android
        if ( !KeyboardResponsive || IsAndroid )
        {
            return;
        }

        // Check for animation
        if ( Animate )
        {
            // Animating back to zero passes false, so no command runs after the hide finishes.
            TriggerKeyboardAnimation( 0, e.AnimationDuration, false );
        }
        else
        {
            // Return back to default, snap
            Content.Margin = new Thickness( Content.Margin.Left, Content.Margin.Top, Content.Margin.Right, 0 );
        }
    }
    #endregion
}
