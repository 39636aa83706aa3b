using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Maui.Markup;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using static CommunityToolkit.Maui.Markup.GridRowsColumns;

using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Created a switch that can switch between multiple values.
    /// and label to indicate what the input is for.
    /// </summary>
    [ContentProperty( "Options" )]
    public class SwitchList : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        /// <summary>
        /// Backing property for the Label control.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ),
                typeof( string ),
                typeof( SwitchList ),
                defaultValue: string.Empty );
        /// <summary>
        /// Backing property for the IsRequired control.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
           BindableProperty.Create( nameof( IsRequired ),
               typeof( bool ),
               typeof( SwitchList ),
               defaultValue: false );

        /// <summary>
        /// Backing property for the Options input.
        /// </summary>
        public static readonly BindableProperty OptionsProperty =
             BindableProperty.Create( nameof( Options ),
                 typeof( List<Parameter> ),
                 typeof( SwitchList ),
                 defaultValueCreator: ( b ) => new List<Parameter>(),
                 propertyChanged: ResetViewLayout );

        /// <summary>
        /// Backing property for the SelectedValues output.
        /// </summary>
        public static readonly BindableProperty SelectedValuesProperty =
            BindableProperty.Create( nameof( SelectedValues ),
                typeof( IEnumerable<string> ),
                typeof( SwitchList ),
                defaultValue: new List<string>(),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: UpdateSelections );

        /// <summary>
        /// Backing property for the Unlabeled control.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ),
                typeof( bool ),
                typeof( SwitchList ),
                defaultValue: false,
                propertyChanged: ResetViewLayout );

        /// <summary>
        /// Wrapper property for the Unlabeled property.
        /// </summary>
        public bool Unlabeled
        {
            get
            {
                return ( bool ) GetValue( UnlabeledProperty );
            }
            set
            {
                SetValue( UnlabeledProperty, value );
            }
        }

        /// <summary>
        /// Wrapper property for the control Label. This identifies what the intput is for.
        /// </summary>
        public string Label
        {
            get
            {
                return ( string ) GetValue( LabelProperty );
            }
            set
            {
                SetValue( LabelProperty, value );
            }
        }

        /// <summary>
        /// Wrapper property for the control IsRequired. This controls of the input can be empty on validation.
        /// </summary>
        public bool IsRequired
        {
            get
            {
                return ( bool ) GetValue( IsRequiredProperty );
            }
            set
            {
                SetValue( IsRequiredProperty, value );
            }
        }

        /// <summary>
        /// Wrapper property for the switch options. Should populate name value pairs of options.
        /// </summary>
        public List<Parameter> Options
        {
            get
            {
                return ( List<Parameter> ) GetValue( OptionsProperty );
            }
            set
            {
                // The change notification for SelectedValues is raised before the new Options are
                // stored. A setter that is not bound to the options list relies on the
                // OptionsProperty callback to rebuild the view.
                OnPropertyChanged( nameof( SelectedValues ) );
                SetValue( OptionsProperty, value );
            }
        }

        /// <summary>
        /// Event that is fired when the selected values change
        /// </summary>
        public event EventHandler SelectedValuesChanged;

        /// <summary>
        /// Wrapper property for the selected values. Should populate the name value pair of the selected value.
        /// </summary>
        public IEnumerable<string> SelectedValues
        {
            get
            {
                return ( IEnumerable<string> ) GetValue( SelectedValuesProperty );
            }
            set
            {
                SetValue( SelectedValuesProperty, value );
                // The event is raised on every assignment, even when SetValue sees an equal value
                // and skips propertyChanged. Values arriving through a binding go to
                // SelectedValuesProperty directly and bypass this event.
                SelectedValuesChanged?.Invoke( this, EventArgs.Empty );
            }
        }

        /// <inheritdoc/>
        public string SelectedValueText
        {
            get
            {
                // A value that itself contains a comma cannot round-trip, because the setter would
                // split it into two values.
                return string.Join( ",", SelectedValues );
            }
            set
            {
                if ( value != null )
                {
                    // Empty entries are removed, so "a,,b" gives two values and "" gives none.
                    // Whitespace is kept, so " a" will not match an option "a".
                    SelectedValues = value.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                }
                else
                {
                    SelectedValues = new List<string>();
                }
            }
        }

        /// <inheritdoc/>
        public bool IsIndividualLayoutRequired => false;

        /// <inheritdoc/>
        public bool IsBareField => true;

        /// <inheritdoc/>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

        /// <inheritdoc/>
        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

        /// <summary>
        /// Creates a new instance of <see cref="SwitchList"/>.
        /// </summary>
        public SwitchList()
        {
            _viewModel = new InternalViewModel();
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if ( Parent != null )
            {
                // This list is replaced straight away by SetupView, which builds it again with
                // IsToggled filled in.
                _viewModel.InternalItems = Options
                    .Select( o => new InternalItemViewModel
                    {
                        Name = o.Name,
                        Value = o.Value.ToStringSafe()
                    } )
                    .ToList();

                // Building is deferred until the view is parented, because the Options and
                // SelectedValues callbacks skip all work while Parent is null. Values set in XAML
                // before attachment are applied here.
                SetupView();
            }
        }

        /// <summary>
        /// Creates the view that will be displayed in the control.
        /// </summary>
        protected void SetupView()
        {
            // A new item list is created on every rebuild. Switches bound to the previous list
            // stop affecting the selection once Content is replaced.
            _viewModel.InternalItems = Options
                .Select( o => new InternalItemViewModel
                {
                    IsToggled = SelectedValues?.Any( v => v == o.Value.ToStringSafe() ) ?? false,
                    Name = o.Name,
                    Value = o.Value.ToStringSafe()
                } )
                .ToList();

            var container = new StackLayout().AddCssClass( "switch-list-layout" );

            BindableLayout.SetItemsSource( container, _viewModel.InternalItems );

            // Single and last items share the same template, which leaves out the trailing
            // divider, so only items with another item below them get one.
            BindableLayout.SetItemTemplateSelector( container, new IndexTemplateSelector
            {
                ItemTemplate = new DataTemplate( () => GetItemView( false ) ),

                SingleItemTemplate = new DataTemplate( () => GetItemView( true ) ),

                LastItemTemplate = new DataTemplate( () => GetItemView( true ) )
            } );

            // Wrap the container in a card layout
            var frame = new StyledBorderView
            {
                Content = container
            }.AddCssClass( "switch-list-frame p-16 border rounded" )
                .StyleDefaultCard( false );

            Content = frame;
        }

        /// <summary>
        /// Creates a view that can be used to display a checkbox and label.
        /// </summary>
        /// <param name="isLast">If the view is the last item in a list. This will hide the bottom divider.</param>
        /// <returns>View</returns>
        private View GetItemView( bool isLast )
        {
            // Create a grid that can hold the label and the checkbox
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            }.AddCssClass( "switch-list-item" );

            // Add a label that will be the main display label for this item
            var optionLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "option-label text-interface-strong body" )
                .Row( 0 )
                .Column( 0 );
            optionLabel.SetBinding( Microsoft.Maui.Controls.Label.TextProperty,
                new Binding( nameof( InternalItemViewModel.Name ) ) );
            grid.Add( optionLabel );

            // Add a switch that can determine if it is toggled.
            var inputSwitch = new Switch
            {
                OnColor = null,
                HorizontalOptions = LayoutOptions.End
            }.Row( 0 )
                .Column( 1 );
            // The negative vertical margins pull the switch into the label's row height, so the
            // switch does not make each row taller.
            inputSwitch.Margins( 0, -10, 0, -10 );
            // The handler is attached to every generated switch and is never detached. It reacts
            // only to IsToggled, so unrelated property changes such as size or layout are filtered
            // out.
            inputSwitch.PropertyChanged += Switch_PropertyChanged;
            inputSwitch.SetBinding( Switch.IsToggledProperty,
                new Binding( nameof( InternalItemViewModel.IsToggled ),
                    BindingMode.TwoWay ) );
            grid.Add( inputSwitch );

            // Add a divider but only if this isn't the last item.
            if ( !isLast )
            {
                grid.Add( new Divider()
                    .Row( 1 )
                    .ColumnSpan( 2 )
                    .AddCssClass( "my-8" ) );
            }

            return grid;
        }

        /// <summary>
        /// Converts the check boxes back to the selected values.
        /// </summary>
        private void UpdateSelectedValues()
        {
            var selectedValues = new List<string>();

            foreach ( var list in _viewModel.InternalItems )
            {
                if ( list.IsToggled )
                {
                    selectedValues.Add( list.Value );
                }
            }

            // Going through the wrapper raises SelectedValuesChanged and pushes the new list out
            // through the two-way binding. The property-changed callback then calls
            // UpdateSelections, which finds every switch already in step.
            SelectedValues = selectedValues;
        }

        /// <summary>
        /// Converts the values of the internal lists as to what is selected in the checkboxes.
        /// </summary>
        protected virtual void UpdateSelections()
        {
            // The flag has to be set before any IsToggled changes, because each change reaches
            // Switch_PropertyChanged synchronously through the two-way binding. The flag is only
            // cleared at the end, so an exception in the loop would leave user toggles ignored
            // afterwards.
            _updatingValues = true;
            foreach ( var kvp in _viewModel.InternalItems )
            {
                // Matching is by exact string comparison with the stringified option value. A
                // selected value with no matching option is ignored here and is dropped the next
                // time UpdateSelectedValues rebuilds the list from the switches.
                var isSelected = SelectedValues?.Any( a => a == kvp.Value ) ?? false;
                // Only items whose state differs are written, so switches that already match raise
                // no change notifications.
                if ( kvp.IsToggled != isSelected )
                {
                    kvp.IsToggled = isSelected;
                }
            }
            _updatingValues = false;
        }

        #region Validation

        /// <summary>
        /// Gets the validator used to validate the object.
        /// </summary>
        /// <returns>IValidator</returns>
        protected virtual InlineValidator<SwitchList> GetValidator()
        {
            var validator = new InlineValidator<SwitchList>();

            if ( IsRequired )
            {
                // The rule is added only while IsRequired is true, so a non-required list always
                // passes validation. A null SelectedValues would make Any() throw here.
                validator.RuleFor( p => p.SelectedValues )
                    .Must( p => p.Any() )
                    .WithMessage( $"{Label} is required." );
            }

            return validator;
        }

        /// <inheritdoc/>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <inheritdoc/>
        public ValidationResult Validate()
        {
            // A new validator is built on each call, so changes to IsRequired or Label take effect
            // without any cache.
            var result = GetValidator().Validate( this );

            // Listeners are notified of both passing and failing results, which lets them clear
            // earlier errors.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <inheritdoc/>
        public async System.Threading.Tasks.Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
        {
            var result = await GetValidator().ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        #endregion

        /// <summary>
        /// Object responsible for holding internal values and firing events when changed.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the internal items.
            /// </summary>
            /// <value>The internal items.</value>
            public List<InternalItemViewModel> InternalItems
            {
                get => GetValue<List<InternalItemViewModel>>();
                set => SetValue( value );
            }
        }

        /// <summary>
        /// Object responsible for internal values.
        /// </summary>
        private class InternalItemViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="InternalItemViewModel"/> is toggled.
            /// </summary>
            /// <value><c>true</c> if toggled; otherwise, <c>false</c>.</value>
            public bool IsToggled
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the name.
            /// </summary>
            /// <value>The name.</value>
            public string Name
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            /// <value>The value.</value>
            public string Value
            {
                get => GetValue<string>();
                set => SetValue( value );
            }
        }

        private InternalViewModel _viewModel;

        /// <summary>
        /// Implements the value check on the parent to see if the view needs to be recreated.
        /// </summary>
        /// <param name="bindable">Object container that is being updated.</param>
        /// <param name="oldValue">Old value before the change.</param>
        /// <param name="newValue">New value after the change.</param>
        private static void ResetViewLayout( BindableObject bindable, object oldValue, object newValue )
        {
            // Changes made before the control is attached are ignored here, because OnParentSet
            // builds the view from the values current at that time.
            if ( ( ( SwitchList ) bindable ).Parent != null )
            {
                ( ( SwitchList ) bindable ).SetupView();
            }
        }

        /// <summary>
        /// Responds to changes in the selected values.
        /// </summary>
        /// <param name="bindable">Object container that is being updated.</param>
        /// <param name="oldValue">Old value before the change.</param>
        /// <param name="newValue">New value after the change.</param>
        private static void UpdateSelections( BindableObject bindable, object oldValue, object newValue )
        {
            // Before attachment there are no switches to sync, and OnParentSet reads
            // SelectedValues when it builds them.
            if ( ( ( SwitchList ) bindable ).Parent != null )
            {
                ( ( SwitchList ) bindable ).UpdateSelections();
            }
        }

        /// <summary>
        /// Variable to track if the values are updating.
        /// </summary>
        private bool _updatingValues;

        /// <summary>
        /// Responds to the switch values changing to update the list.
        /// </summary>
        /// <param name="sender">The layout that raised the event.</param>
        /// <param name="e">Event argument includes information about the property that has changed.</param>
        private void Switch_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // Only toggles made by the user flow back into SelectedValues. UpdateSelections sets
            // this flag while it pushes values into the switches, so those programmatic toggles do
            // not write SelectedValues again and raise SelectedValuesChanged once per switch.
            if ( !_updatingValues && e.PropertyName == "IsToggled" )
            {
                UpdateSelectedValues();
            }
        }
    }
}
