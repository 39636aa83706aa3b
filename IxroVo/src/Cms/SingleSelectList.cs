using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;
using FluentValidation.Results;

using Microsoft.Maui.Controls;

using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    [ContentProperty( nameof( Options ) )]
    public class SingleSelectList : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        private InternalViewModel _viewModel;

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ),
                typeof( string ),
                typeof( SingleSelectList ),
                string.Empty );

        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ),
                typeof( bool ),
                typeof( SingleSelectList ),
                defaultValue: false );

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create( nameof( Options ),
                typeof( List<Parameter> ),
                typeof( SingleSelectList ),
                defaultValueCreator: ( bindable ) => new List<Parameter>(),
                propertyChanged: ResetViewLayout );

        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create( nameof( SelectedValue ),
                typeof( string ),
                typeof( SingleSelectList ),
                string.Empty,
                propertyChanged: SelectedValueChanged );

        public static readonly BindableProperty UnlabeledProperty =
            BindableProperty.Create( nameof( Unlabeled ),
                typeof( bool ),
                typeof( SingleSelectList ),
                defaultValue: false,
                propertyChanged: ResetViewLayout );


        /// <summary>
        /// Replacing Options or toggling Unlabeled rebuilds the whole item layout. Before the
        /// control has a parent, the rebuild waits for OnParentSet.
        /// </summary>
        private static void ResetViewLayout( BindableObject bindable, object oldValue, object newValue )
        {
            var control = ( SingleSelectList ) bindable;

            if ( control.Parent != null )
            {
                control.SetupView();
            }

        }

        private static void SelectedValueChanged( BindableObject bindable, object oldValue, object newValue )
        {
            var control = ( SingleSelectList ) bindable;

            // Before SetupView runs, _viewModel.InternalItems is still null, so the selection
            // update must wait. The initial check marks are set inside SetupView instead.
            if ( control.Parent != null )
            {
                control.UpdateSelection();
            }
        }

        /// <summary>
        /// Gets or sets a value that determines if the label will be hidden.
        /// This will allow the control to be used without a label.
        /// </summary>
        /// <value>A <see cref="Boolean"/> value that determines if the label will be hidden.</value>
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
        /// Gets or sets the label to display with the single select list.
        /// </summary>
        /// <value>The label to display with the single select list.</value>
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
        /// Gets or sets a value indicating whether a response is required when editing a person.
        /// </summary>
        /// <value>
        ///   <c>true</c> if a response is required when editing a person; otherwise, <c>false</c>.
        /// </value>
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
        /// Gets or sets the list of options that should be displayed.
        /// </summary>
        /// <value>The list of options that should be displayed.</value>
        public List<Parameter> Options
        {
            get
            {
                return ( List<Parameter> ) GetValue( OptionsProperty );
            }
            set
            {
                SetValue( OptionsProperty, value );
            }
        }

        /// <summary>
        /// Gets or sets the selected value of the single select layout.
        /// </summary>
        /// <value>The selected value of the single select layout.</value>
        public string SelectedValue
        {
            get
            {
                return ( string ) GetValue( SelectedValueProperty );
            }
            set
            {
                SetValue( SelectedValueProperty, value );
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

        /// <inheritdoc cref="ValidateAsync"/>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleSelectList"/> class.
        /// </summary>
        public SingleSelectList()
        {
            _viewModel = new InternalViewModel();
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The view is rebuilt on every attachment, so check marks are recomputed from the
            // current SelectedValue each time.
            if ( Parent != null )
            {
                SetupView();
            }
        }

        /// <summary>
        /// Setup the view for the componenet.
        /// </summary>
        protected void SetupView()
        {
            // Values are compared as strings, so an option is checked only when its stringified
            // Value exactly equals SelectedValue. The default empty SelectedValue matches an
            // option only if that option's value turns into an empty string.
            _viewModel.InternalItems = Options
                .Select( o => new InternalItemViewModel
                {
                    IsChecked = SelectedValue == o.Value.ToStringSafe(),
                    Name = o.Name,
                    Value = o.Value.ToStringSafe()
                } )
                .ToList();

            var control = new StackLayout()
                .AddCssClass( "single-select-layout" );

            Content = control;

            // The items source is set once on a plain list. The rows do not react to later changes
            // in membership; only IsChecked changes on existing items update the rows in place.
            BindableLayout.SetItemsSource( control, _viewModel.InternalItems );
            // Single and last items are built with isLast set to true, so no divider follows the
            // final row.
            BindableLayout.SetItemTemplateSelector( control, new IndexTemplateSelector
            {
                ItemTemplate = new DataTemplate( () => GetItemView( false ) ),
                SingleItemTemplate = new DataTemplate( () => GetItemView( true ) ),
                LastItemTemplate = new DataTemplate( () => GetItemView( true ) ),
            } );
        }

        private View GetItemView( bool isLast )
        {
            var control = new StackLayout()
                .AddCssClass( "single-select-item mt-12" );

            var info = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "option-layout" );

            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            }
            .AddCssClass( "option-label text-interface-strong" );

            label.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( InternalItemViewModel.Name ) ) );

            var selectedIcon = new Icon
            {
                IconClass = "check",
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                IconFamily = IconFamily.FontAwesomeSolid
            }
            .AddCssClass( "text-primary-strong selected-icon" );

            selectedIcon.SetBinding( IsVisibleProperty, new Binding( nameof( InternalItemViewModel.IsChecked ) ) );

            info.Children.Add( label );
            info.Children.Add( selectedIcon );

            var itemTapGesture = new TapGestureRecognizer
            {
                Command = new Command( ItemLayout_Tapped )
            };
            // The tap hands the row's string value to the handler. A non-string parameter is
            // ignored there.
            itemTapGesture.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( nameof( InternalItemViewModel.Value ) ) );

            control.GestureRecognizers.Add( itemTapGesture );

            control.Children.Add( info );

            if ( !isLast )
            {
                control.Add( new BoxView { HeightRequest = 1 }.AddCssClass( "text-interface-soft mt-12" ) );
            }

            return control;
        }

        /// <summary>
        /// Handles the event when the item layout that contains the label and checkmark icon is tapped
        /// </summary>
        /// <param name="parameter">The parameter that stores the value of an item within the single select list</param>
        private void ItemLayout_Tapped( object parameter )
        {
            // Return if the parameter passed into this event handler is not a string
            if ( !( parameter is string stringParam ) )
            {
                return;
            }

            foreach ( var listItemViewModel in _viewModel.InternalItems )
            {
                if ( listItemViewModel.Value == stringParam )
                {
                    // Make the checkmark icon visible for this option
                    listItemViewModel.IsChecked = true;
                }
                else
                {
                    // If the checkmark is visible for this item, make sure to hide it
                    listItemViewModel.IsChecked = false;
                }
            }

            // The check marks are updated before SelectedValue is set. The SelectedValueChanged
            // callback then runs UpdateSelection again with the same result, and tapping the
            // already chosen row changes nothing.
            SelectedValue = stringParam;
        }

        /// <summary>
        /// A new validator is built on each call, so the current IsRequired and Label values are
        /// used. When the field is not required, the validator has no rules and always passes.
        /// </summary>
        protected virtual InlineValidator<SingleSelectList> GetValidator()
        {
            var validator = new InlineValidator<SingleSelectList>();

            if ( IsRequired )
            {
                // Whitespace-only values count as missing, just like null or empty ones.
                validator.RuleFor( p => p.SelectedValue )
                    .Must( p => p.IsNotNullOrWhiteSpace() )
                    .WithMessage( Label + " is required." );
            }

            return validator;
        }

        private void UpdateSelection()
        {
            foreach ( var listItemViewModel in _viewModel.InternalItems )
            {
                if ( listItemViewModel.Value == SelectedValue )
                {
                    // Make the checkmark icon visible for this option
                    listItemViewModel.IsChecked = true;
                }
                else
                {
                    // If the checkmark is visible for this item, make sure to hide it
                    listItemViewModel.IsChecked = false;
                }
            }
        }

        /// <inheritdoc/>
        public ValidationResult Validate()
        {
            var validator = GetValidator();
            var result = validator.Validate( this );

            // Listeners are notified of every result, including a passing one, so they can clear a
            // previous error.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <inheritdoc/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var validator = GetValidator();
            var result = await validator.ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        class InternalViewModel : ViewModelBindableObject
        {
            public List<InternalItemViewModel> InternalItems
            {
                get
                {
                    return GetValue<List<InternalItemViewModel>>();
                }
                set
                {
                    SetValue( value );
                }
            }
        }

        class InternalItemViewModel : ViewModelBindableObject
        {
            public bool IsChecked
            {
                get
                {
                    return GetValue<bool>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string Name
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }

            public string Value
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                }
            }
        }
    }
}
