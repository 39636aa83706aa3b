using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using IxroVo.UI;

namespace IxroVo.Cms
{
    /// <summary>
    /// Defines a layoutable set of mutually exclusive, but visible selection Options.
    /// </summary>
    [ContentProperty(nameof(Options))]
    public class RadioButtonList : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        #region Backing Fields

        /// <summary>
        /// Backing field for the <see cref="Label"/> property.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create( nameof( Label ), typeof( string ), typeof( RadioButtonList ), string.Empty );

        /// <summary>
        /// Backing field for the <see cref="IsRequired"/> property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( RadioButtonList ), false );

        /// <summary>
        /// Backing field for the <see cref="Options"/> property.
        /// </summary>
        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create( nameof( Options ), typeof( List<Parameter> ), typeof( RadioButtonList ), null, propertyChanged: ResetViewLayout, defaultValueCreator: ( bindable ) => { return new List<Parameter>(); } );

        /// <summary>
        /// Backing field for the <see cref="SelectedValue"/> property.
        /// </summary>
        public static readonly BindableProperty SelectedValueProperty =
            BindableProperty.Create( nameof( SelectedValue ), typeof( string ), typeof( RadioButtonList ), null, defaultBindingMode: BindingMode.TwoWay );

        /// <summary>
        /// Backing field for the <see cref="Orientation"/> property.
        /// </summary>
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create( nameof( Orientation ), typeof( LayoutDirection ), typeof( RadioButtonList ), LayoutDirection.Horizontal );

        /// <summary>
        /// Backing field for the <see cref="Unlabeled"/> property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty =
        BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( RadioButtonList ), false, propertyChanged: ResetViewLayout );

        #endregion Backing Fields

        #region Fields

        /// <summary>
        /// Flag to determine if we are internally updating the control's checked state based on the selected value (prevents an endless update loop)
        /// </summary>
        private bool _isUpdatingChecked = false;

        /// <summary>
        /// The options that currently have <see cref="OnOptionPropertyChanged"/> attached.
        /// </summary>
        private readonly List<Parameter> _subscribedOptions = new List<Parameter>();

        #endregion Fields

        #region Bindable Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RadioButtonList"/> is unlabeled.
        /// </summary>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// Gets or sets the label to display to the user before the field.
        /// </summary>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is required to supply an answer.
        /// </summary>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// The available options to choose from.
        /// </summary>
        public List<Parameter> Options
        {
            get => ( List<Parameter> ) GetValue( OptionsProperty );
            set => SetValue( OptionsProperty, value );
        }

        /// <summary>
        /// The currently selected value.
        /// </summary>
        public string SelectedValue
        {
            get => ( string ) GetValue( SelectedValueProperty );
            set => SetValue( SelectedValueProperty, value );
        }

        /// <summary>
        /// The orientation of the list layout.
        /// </summary>
        public LayoutDirection Orientation
        {
            get => ( LayoutDirection ) GetValue( OrientationProperty );
            set => SetValue( OrientationProperty, value );
        }

        #endregion Bindable Properties

        #region IFieldCustomLayout

        /// <inheritdoc/>
        public bool IsIndividualLayoutRequired => false;

        /// <inheritdoc/>
        public bool IsBareField => true;

        /// <inheritdoc/>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

        /// <inheritdoc/>
        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

        #endregion IFieldCustomLayout

        /// <summary>
        /// Perform setup when the parent is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if ( Parent != null )
            {
                SetupView();
            }
            else
            {
                UnsubscribeOptions();
            }
        }

        /// <summary>
        /// Detaches the option change handler from every option it was attached to.
        /// </summary>
        private void UnsubscribeOptions()
        {
            foreach ( var option in _subscribedOptions )
            {
                option.PropertyChanged -= OnOptionPropertyChanged;
            }

            _subscribedOptions.Clear();
        }

        /// <summary>
        /// Rebuilds the view when an option's name or value changes.
        /// </summary>
        private void OnOptionPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( Parameter.Name ) || e.PropertyName == nameof( Parameter.Value ) )
            {
                // Refresh the view to reflect any updated display name or value.
                // Note that this re-draws all radio button controls in the group.
                SetupView();
            }
        }

        /// <summary>
        /// Perform layout setup of the view.
        /// </summary>
        protected void SetupView()
        {
            // Create a parent container to lay out the radio buttons in a given direction
            // (presently this is either a simple vertical arrangement, or a grid arrangement).
            var container = new Grid();

            UnsubscribeOptions();

            // The inner grid follows this view's layout options through bindings, so later changes
            // to HorizontalOptions or VerticalOptions carry through without a rebuild.
            container.SetBinding( View.HorizontalOptionsProperty, new Binding( nameof( HorizontalOptions ), source: this ) );

            container.SetBinding( View.VerticalOptionsProperty, new Binding( nameof( VerticalOptions ), source: this ) );

            // The class name is fixed when the view is built; changing Orientation alone does not
            // trigger a rebuild, so the new value applies on the next SetupView.
            container.AddCssClass( Orientation == LayoutDirection.Horizontal ? "horizontal" : "vertical" );

            // Ensure that the radio buttons are mutually exclusive,
            // by assigning them all to the same group.
            RadioButtonGroup.SetGroupName( container, Guid.NewGuid().ToString() );

            // The group's selected value is bound to SelectedValue, so checking a button writes
            // its value back through the two-way property.
            container.SetBinding( RadioButtonGroup.SelectedValueProperty, new Binding( nameof( SelectedValue ), source: this ) );

            // Create radio button instances representing each of the available options,
            // and add them to the group.
            foreach ( var option in Options )
            {
                // Previous handlers are removed at the start of each SetupView call, so each
                // option holds a single subscription.
                option.PropertyChanged += OnOptionPropertyChanged;
                _subscribedOptions.Add( option );

                // IsChecked compares against option.Value.ToString(), so a null option value
                // throws here; the comparison is exact and case-sensitive.
                var radioButton = new RadioButton
                {
                    Content = ( string ) option.Name,
                    Value = option.Value,
                    IsChecked = SelectedValue == option.Value.ToString(),
                    HorizontalOptions = LayoutOptions.Start
                };

                AddOrientatedView( container, radioButton );
            }

            Content = container;
        }

        private void AddOrientatedView( Grid parent, IView child )
        {
            // Vertical adds one auto-sized row per button in column 0; horizontal adds one
            // auto-sized column per button in row 0. For three options that is three rows, or
            // three columns.
            if ( Orientation == LayoutDirection.Vertical )
            {
                parent.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                parent.Add( child, 0, parent.RowDefinitions.Count - 1 );
            }
            else
            {
                parent.ColumnDefinitions.Add( new ColumnDefinition( GridLength.Auto ) );
                parent.Add( child, parent.ColumnDefinitions.Count - 1, 0 );
            }
        }

        /// <summary>
        /// Called when the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            //
            // Ensure the correct radio button is checked if the Selected Value property changes.
            //
            if ( propertyName == nameof( SelectedValue ) && !_isUpdatingChecked )
            {
                // Before the first SetupView there are no buttons to update; the new value is
                // applied when the buttons are created.
                if ( Content == null )
                {
                    return;
                }

                //
                // Block setting of the selected value until this method completes.
                // (This prevents an endless event loop.)
                //
                _isUpdatingChecked = true;

                var container = Content as Grid;

                // Every child of the grid is assumed to be a RadioButton; any other child would
                // make this cast throw.
                foreach ( RadioButton c in container )
                {
                    c.IsChecked = SelectedValue == c.Value.ToString();
                }

                // Setting IsChecked feeds back through the group binding into SelectedValue; the
                // flag stops that feedback from re-entering this loop. An exception above would
                // leave it set and block later updates.
                _isUpdatingChecked = false;
            }
        }

        /// <summary>
        /// Gets the validator delegate.
        /// </summary>
        /// <returns></returns>
        protected virtual InlineValidator<RadioButtonList> GetValidator()
        {
            var validator = new InlineValidator<RadioButtonList>();

            // Unlike Picker, the rule is always registered and the When condition reads IsRequired
            // while validation runs.
            validator.RuleFor( rbl => rbl.SelectedValue )
                .NotEmpty().When( rbl => rbl.IsRequired )
                .WithMessage( $"{Label} is required." );

            return validator;
        }

        /// <summary>
        /// Updates the layout to reflect these options.
        /// </summary>
        /// <param name="bindable">The bindable.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private static void ResetViewLayout( BindableObject bindable, object oldValue, object newValue )
        {
            // Option and label changes before attachment are ignored; OnParentSet builds the full
            // view once a parent exists.
            if ( ( ( RadioButtonList ) bindable ).Parent != null )
            {
                ( ( RadioButtonList ) bindable ).SetupView();
            }
        }

        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this field and returns a result describing the outcome.
        /// </summary>
        /// <returns></returns>
        public ValidationResult Validate()
        {
            var result = GetValidator().Validate( this );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Asynchronously validates this field and raises <see cref="ValidationUpdated"/> on completion.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object representing the validation result.</returns>
        /// <inheritdoc cref="IRockValidation.ValidateAsync(CancellationToken)"/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var result = await GetValidator().ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }

        /// <summary>
        /// Layout categories for the control.
        /// </summary>
        public enum LayoutDirection
        {
            /// <summary>
            /// Arrange controls horizontally.
            /// </summary>
            Horizontal = 0,

            /// <summary>
            /// Arrange controls vertically.
            /// </summary>
            Vertical = 1
        }
    }
}
