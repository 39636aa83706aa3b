using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A stack layout that contains a check box and a label next to it. This
    /// is used in form elements to display a way to toggle between multiple values.
    /// </summary>
    class CheckBoxWithTitle : StackLayout
    {
        #region Bindable Properties

        /// <summary>
        /// Backing bindable property for <see cref="IsChecked"/>.
        /// </summary>
        public static BindableProperty IsCheckedProperty = BindableProperty.Create( nameof( IsChecked ), typeof( bool ), typeof( CheckBoxWithTitle ), false, BindingMode.TwoWay );

        /// <summary>
        /// Backing bindable property for <see cref="Text"/>.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create( nameof( Text ), typeof( string ), typeof( CheckBoxWithTitle ), string.Empty, BindingMode.OneWay );

        #endregion

        #region Events

        /// <summary>
        /// Triggered after the check box has been changed in the UI.
        /// </summary>
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the checked state of the check box.
        /// </summary>
        public bool IsChecked
        {
            // The default is false, and TwoWay means a change made in the UI writes back to the
            // bound source.
            get => ( bool ) GetValue( IsCheckedProperty );
            set => SetValue( IsCheckedProperty, value );
        }

        /// <summary>
        /// Gets or sets the text display next to the checkbox.
        /// </summary>
        public string Text
        {
            get => ( string ) GetValue( TextProperty );
            set => SetValue( TextProperty, value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new instance of <see cref="CheckBoxWithTitle"/> and initialize
        /// the default state of the controls.
        /// </summary>
        public CheckBoxWithTitle()
        {
            Orientation = StackOrientation.Horizontal;
            // Zero spacing keeps the caption tight to the box; any gap comes from the label's own
            // margin.
            Spacing = 0;

            // Checkbox control.
            var checkBoxView = new CheckBox
            {
                VerticalOptions = LayoutOptions.Center
            };
            // Binding the inner CheckBox to IsChecked keeps a single source of truth, so caption
            // taps and box taps both go through IsChecked.
            checkBoxView.SetBinding( CheckBox.IsCheckedProperty, new Binding( nameof( IsChecked ), source: this ) );
            // Re-raised with this control as sender so subscribers never see the inner CheckBox.
            checkBoxView.CheckedChanged += ( s, e ) => CheckedChanged?.Invoke( this, e );

            Children.Add( checkBoxView );

            // Title label control.
            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness( 0.0, 5.0 )
            };
            titleLabel.SetBinding( Label.TextProperty, new Binding( nameof( Text ), source: this ) );

            // Add a tap recognizer so that tapping on the title will also set the box to checked.
            var tapRecognizer = new TapGestureRecognizer();
            // Toggling IsChecked flows through the binding into the CheckBox, which then raises
            // CheckedChanged, so caption taps fire the same event as box taps.
            tapRecognizer.Tapped += ( s, e ) => IsChecked = !IsChecked;

            titleLabel.GestureRecognizers.Add( tapRecognizer );

            Children.Add( titleLabel );
        }

        #endregion
    }
}
