using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using IxroVo.Fonts;
using Font = Microsoft.Maui.Font;

namespace IxroVo.Cms;

/// <summary>
/// Display a basic icon.
/// </summary>
public class Icon : Label
{
    #region Fields

    /// <summary>
    /// Exists only while a Command or a Tapped subscriber is present.
    /// </summary>
    private TapGestureRecognizer _tapGestureRecognizer;

    #endregion

    #region Bindable Properties

    /// <summary>
    /// IconClass and IconFamily both re-run UpdateIcon, so they can be set in either order.
    /// </summary>
    public static readonly BindableProperty IconClassProperty =
        BindableProperty.Create( nameof( IconClass ), typeof( string ), typeof( Icon ), null, BindingMode.TwoWay, propertyChanged: UpdateIcon );

    public static readonly BindableProperty IconFamilyProperty =
        BindableProperty.Create( nameof( IconFamily ), typeof( IconFamily ), typeof( Icon ), IconFamily.FontAwesome, BindingMode.TwoWay, propertyChanged: UpdateIcon );

    /// <summary>
    /// Changing Command re-evaluates whether the tap recognizer is needed.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create( nameof( Command ), typeof( System.Windows.Input.ICommand ), typeof( Image ), null, BindingMode.TwoWay, propertyChanged: CommandProperty_Changed );

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( Image ), null, BindingMode.TwoWay );

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the class of the icon to display.
    /// </summary>
    public string IconClass
    {
        get => ( string ) GetValue( IconClassProperty );
        set => SetValue( IconClassProperty, value );
    }

    /// <summary>
    /// Gets or sets the family of icons the <see cref="IconClass"/> belongs to.
    /// </summary>
    public IconFamily IconFamily
    {
        get => ( IconFamily ) GetValue( IconFamilyProperty );
        set => SetValue( IconFamilyProperty, value );
    }

    /// <summary>
    /// Gets or sets the command that will be executed if this icon is tapped.
    /// </summary>
    public System.Windows.Input.ICommand Command
    {
        get => ( System.Windows.Input.ICommand ) GetValue( CommandProperty );
        set => SetValue( CommandProperty, value );
    }

    /// <summary>
    /// Gets or sets the command parameter that will be passed to the <see cref="Command"/>.
    /// </summary>
    public object CommandParameter
    {
        get => GetValue( CommandParameterProperty );
        set => SetValue( CommandParameterProperty, value );
    }

    /// <summary>
    /// A gesture that indicates this icon has been tapped.
    /// </summary>
    public new event EventHandler Tapped
    {
        // Tapped is redeclared so that subscribing goes through ConfigureTapGesture. The first
        // handler attaches the recognizer, and removing the last one detaches it when no Command
        // is set.
        add
        {
            _tapped += value;
            ConfigureTapGesture();
        }

        remove
        {
            _tapped -= value;
            ConfigureTapGesture();
        }
    }

    /// <summary>
    /// Null means no subscribers, which is what ConfigureTapGesture tests.
    /// </summary>
    private event EventHandler _tapped;

    #endregion

    #region Constructors

    static Icon()
    {
    }

    #endregion

    #region Methods

    #region Property Changed

    /// <summary>
    /// Called when the tap related properties change so we can update our
    /// gesture recognizer to function properly.
    /// </summary>
    /// <param name="bindable">The object instance whose property has changed.</param>
    /// <param name="oldValue">The previous value of the property.</param>
    /// <param name="newValue">The new value of the property.</param>
    private static void CommandProperty_Changed( BindableObject bindable, object oldValue, object newValue )
    {
        ( ( Icon ) bindable ).ConfigureTapGesture();
    }

    private static void UpdateIcon( BindableObject bindable, object oldValue, object newValue )
    {
        if ( bindable is Icon icon )
        {
            icon.UpdateIcon();
        }
    }

    #endregion

    #region Support Methods

    /// <summary>
    /// Update our internal state to display the current icon.
    /// </summary>
    private void UpdateIcon()
    {
        // When the family and class do not resolve, including a null IconClass, the label is
        // hidden and reset to the default font with empty text, so it takes no layout space.
        if ( FontHelper.TryGetFamilyAndText( IconFamily, IconClass, out var family, out var text ) )
        {
            IsVisible = true;
            FontFamily = family;
            Text = text;
        }
        else
        {
            IsVisible = false;
            FontFamily = Font.Default.Family;
            Text = string.Empty;
        }
    }

    /// <summary>
    /// Check the state of the content and figure out if we need to enable
    /// our internal tap gesture handling state.
    /// </summary>
    private void ConfigureTapGesture()
    {
        // The recognizer is removed only when nothing needs it and it exists, and created only
        // when something needs it and none exists. Repeated calls therefore never add a second
        // recognizer.
        if ( Command == null && _tapped == null && _tapGestureRecognizer != null )
        {
            // No tap gesture is required.
            GestureRecognizers.Remove( _tapGestureRecognizer );
            _tapGestureRecognizer = null;
        }
        else if ( _tapGestureRecognizer == null )
        {
            if ( Command != null || _tapped != null )
            {
                // Tap is required.
                _tapGestureRecognizer = new TapGestureRecognizer();
                _tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                GestureRecognizers.Add( _tapGestureRecognizer );
            }
        }
    }

    /// <summary>
    /// Called when our tap gesture recognizer has detected a tap.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">Additional event information details.</param>
    private void TapGestureRecognizer_Tapped( object sender, EventArgs e )
    {
        // Command runs only when CanExecute returns true. The Tapped event is raised after it
        // either way.
        if ( Command?.CanExecute( CommandParameter ) ?? false )
        {
            Command.Execute( CommandParameter );
        }

        _tapped?.Invoke( this, EventArgs.Empty );
    }

    #endregion

    #endregion
}
