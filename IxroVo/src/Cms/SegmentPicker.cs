using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Plugin.Maui.SegmentedControl;
using ValueChangedEventArgs = Plugin.Maui.SegmentedControl.ValueChangedEventArgs;

namespace IxroVo.Cms
{
    /// <summary>
    /// The SegmentPicker control is a ContentView that wraps the Plugin.Maui.SegmentedControl
    /// control and allows us to simply style and consume the SegmentedControl.
    /// </summary>
    [ContentProperty( nameof( Options ) )]
    public class SegmentPicker : ContentView
    {
        /// <summary>
        /// The segmented control that is displayed as the content.
        /// </summary>
        private SegmentedControl _segmentedControl;

        /// <summary>
        /// Backing field for the Options property.
        /// </summary>
        private List<PickerItem> _options = new List<PickerItem>();

        /// <summary>
        /// Backing bindable property for the TintColor. If not set then it will try
        /// to use the app-primary color from the settings color palette. If that doesn't
        /// exist then a default blue color will be used.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create( nameof( TintColor ),
                typeof( Color ),
                typeof( SegmentPicker ),
                defaultValueCreator: ( bindable ) =>
                {
                    // The fallback chain has two steps: a missing "app-primary" palette entry
                    // gives the hex default, and a value that will not parse as a color gives
                    // DodgerBlue. The creator runs once per instance, so later palette changes do
                    // not reach an existing picker.
                    return AppState.Current.ColorPalette.GetValueOrDefault( "app-primary", "#0078D4" ).AsColorOrDefault( Colors.DodgerBlue.ToHex() );
                } );

        /// <summary>
        /// Backing bindable property for the SelectedTextColor.
        /// </summary>
        /// <value>The selected text color.</value>
        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create( nameof( SelectedTextColor ),
                typeof( Color ),
                typeof( SegmentPicker ),
                Colors.White );

        /// <summary>
        /// Backing bindable property for the TextColor.
        /// </summary>
        /// <value>The text color.</value>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create( nameof( TextColor ),
                typeof( Color ),
                typeof( SegmentPicker ) );

        /// <summary>
        /// Backing bindable property for the SelectedIndex.
        /// </summary>
        /// <value>The selected index.</value>
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create( nameof( SelectedIndex ),
                typeof( int ),
                typeof( SegmentPicker ),
                0,
                BindingMode.TwoWay,
                propertyChanged: SelectedIndex_Changed
                );

        /// <summary>
        /// Backing bindable propety for the SegmentSelectedCommand.
        /// </summary>
        public static readonly BindableProperty SegmentSelectedCommandProperty =
            BindableProperty.Create( nameof( SegmentSelectedCommand ),
                typeof( ICommand ),
                typeof( SegmentPicker ) );

        /// <summary>
        /// Called when the selected index is changed. This is needed to update the
        /// actual segmented control if the property is set from XAML or code.
        /// </summary>
        /// <param name="bindable">The bindable that triggered this event.</param>
        /// <param name="oldValue">The value prior to the change.</param>
        /// <param name="newValue">The new value after the change.</param>
        private static void SelectedIndex_Changed( BindableObject bindable, object oldValue, object newValue )
        {
            var control = ( SegmentPicker ) bindable;

            control.UpdateSelectedIndex( ( int ) newValue );
        }

        /// <summary>
        /// Occurs when a segment is selected.
        /// </summary>
        internal event EventHandler<string> SegmentSelected;

        /// <summary>
        /// Gets or sets the options that should be displayed in the control.
        /// </summary>
        /// <value>The options that should be displayed in the control.</value>
        public IList<PickerItem> Options
        {
            get
            {
                return _options;
            }
            set
            {
                OnPropertyChanging();

                // The incoming list is copied, so later edits to the caller's collection are not
                // seen until Options is assigned again. A null value throws here, because the List
                // constructor rejects a null collection.
                _options = new List<PickerItem>( value );

                // Before the parent is set there is no segmented control yet, so options assigned
                // from XAML are only stored and are applied later, when CreateContent builds the
                // control.
                if ( Content != null )
                {
                    UpdateSegmentList();
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the color to tint the segment items. This is a bindable
        /// property so it's okay to set via XAML.
        /// </summary>
        /// <value>The color to tint the segment items.</value>
        public Color TintColor
        {
            get
            {
                return ( Color ) GetValue( TintColorProperty );
            }
            set
            {
                SetValue( TintColorProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the color to use for the selected segment's text.
        /// </summary>
        /// <value>The color to use for the selected segment's text.</value>
        public Color SelectedTextColor
        {
            get
            {
                return ( Color ) GetValue( SelectedTextColorProperty );
            }
            set
            {
                SetValue( SelectedTextColorProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the color to use for the unselected segment's text.
        /// </summary>
        /// <value>The color to use for the unselected segment's text.</value>
        public Color TextColor
        {
            get
            {
                return ( Color ) GetValue( TextColorProperty );
            }
            set
            {
                SetValue( TextColorProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the index of the segment item that should be selected.
        /// </summary>
        /// <value>The index of the segment item that should be selected.</value>
        public int SelectedIndex
        {
            get
            {
                return ( int ) GetValue( SelectedIndexProperty );
            }
            set
            {
                SetValue( SelectedIndexProperty, value );
            }
        }

        /// <summary>
        /// Gets the currently selected value from the modal.
        /// </summary>
        /// <value>The currently selected value from the modal.</value>
        public string SelectedValue
        {
            get
            {
                // A negative SelectedIndex passes this check and would throw in the indexer. Only
                // an index at or past the end gives null, for example index 3 with three options.
                if ( Options == null || Options.Count <= SelectedIndex )
                {
                    return null;
                }

                // The value is turned into a string, so a command or a listener always receives
                // text, never the original typed value.
                return Options[SelectedIndex].Value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the command to execute when a segment is selected.
        /// </summary>
        /// <remarks>The value of this property will be passed to the command as a parameter.</remarks>
        /// <value>The command to execute when a segment is selected.</value>
        public ICommand SegmentSelectedCommand
        {
            get
            {
                return ( ICommand ) GetValue( SegmentSelectedCommandProperty );
            }
            set
            {
                SetValue( SegmentSelectedCommandProperty, value );
            }
        }

        #region View Creation

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Content is built only on the first attachment. Re-parenting keeps the existing
            // segmented control and its event subscription, so the handler is not attached twice.
            if ( Parent != null && Content == null )
            {
                CreateContent();
            }
        }

        /// <summary>
        /// Creates the content that will be displayed in the control. Override
        /// this method to provide a different control altogether.
        /// </summary>
        protected virtual void CreateContent()
        {
            _segmentedControl = new SegmentedControl();

            // The bindings are set before the segment list is filled, so the first render already
            // uses the picker's colors instead of the plugin defaults.
            _segmentedControl.SetBinding( VisualElement.BackgroundColorProperty, new Binding( nameof( BackgroundColor ), source: this ) );
            _segmentedControl.SetBinding( SegmentedControl.SelectedTextColorProperty, new Binding( nameof( SelectedTextColor ), source: this ) );
            _segmentedControl.SetBinding( SegmentedControl.TintColorProperty, new Binding( nameof( TintColor ), source: this ) );
            _segmentedControl.DisabledColor = Colors.LightGray;

            // The handler is hooked up before UpdateSegmentList assigns SelectedSegment. If the
            // plugin raises ValueChanged for that assignment, the handler sees the index already
            // equal to SelectedIndex and does nothing.
            _segmentedControl.ValueChanged += PluginSegmentedControl_OnSegmentSelected;

            UpdateSegmentList();

            Content = _segmentedControl;
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // The segmented control does not follow the picker's width on its own, so the width is
            // copied over on the next dispatcher turn and measuring is redone.
            if ( propertyName == nameof( Width ) )
            {
                Dispatcher.Dispatch( () =>
                {
                    // This assumes the segmented control exists. A Width change before
                    // CreateContent has run would reach a null field.
                    _segmentedControl.WidthRequest = Width;
                    InvalidateMeasure();
                } );
            }
        }

        /// <summary>
        /// Updates the content to reflect any changes in the segment list.
        /// </summary>
        protected virtual void UpdateSegmentList()
        {
            // The index is read before Children is replaced, so the selection can be carried over
            // onto the rebuilt segments.
            var selectedItemIndex = SelectedIndex;

            if ( Options != null )
            {
                _segmentedControl.Children = Options.Select( a => new SegmentedControlOption { Text = a.Text } ).ToList();
            }
            else
            {
                _segmentedControl.Children = new List<SegmentedControlOption>();
            }

            // An index past the end of the new list leaves the plugin's selection as it is. For
            // example, index 4 with three segments is not applied.
            if ( selectedItemIndex <= _segmentedControl.Children.Count - 1 )
            {
                _segmentedControl.SelectedSegment = selectedItemIndex;
            }

            // Listeners bound to SelectedValue are told it may have changed, because the same
            // index can now point at a different option.
            OnPropertyChanged( nameof( SelectedValue ) );
        }

        /// <summary>
        /// Updates the actual segmented control to reflect a change to the
        /// SelectedIndex property.
        /// </summary>
        /// <param name="index">The new SelectedIndex value.</param>
        protected virtual void UpdateSelectedIndex( int index )
        {
            // A SelectedIndex set from XAML before content exists is only stored. CreateContent
            // picks it up later through UpdateSegmentList.
            if ( _segmentedControl != null )
            {
                _segmentedControl.SelectedSegment = index;
            }

            OnPropertyChanged( nameof( SelectedValue ) );
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when a segment has been selected.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments that describe the arbitrary pieces of data that can be used by the handler.</param>
        private void PluginSegmentedControl_OnSegmentSelected( object sender, ValueChangedEventArgs e )
        {
            // This check breaks the two-way loop. Setting SelectedIndex pushes the value back into
            // the plugin through UpdateSelectedIndex, and that echo arrives here with an equal
            // index, so the command and event run only once per real user change.
            if ( SelectedIndex != e.NewValue )
            {
                SelectedIndex = e.NewValue;

                // SelectedValue is read after SelectedIndex is updated, so the command gets the
                // newly chosen option's value, or null if the index is past the end of Options.
                if ( SegmentSelectedCommand != null && SegmentSelectedCommand.CanExecute( SelectedValue ) )
                {
                    SegmentSelectedCommand.Execute( SelectedValue );
                }

                SegmentSelected?.Invoke( this, SelectedValue );
            }
        }

        #endregion
    }
}
