using System.Linq;

using FluentValidation.Results;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;

using Rock.Common.Mobile;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;

namespace IxroVo.Cms
{
    /// <summary>
    /// Allows the user to enter information about an address.
    /// </summary>
    public partial class Address : FieldStack, IRockField, IFieldCustomLayout
    {
        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ), typeof( string ), typeof( TextBox ), string.Empty );

        /// <summary>
        /// The property for <see cref="IsRequired"/>.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( TextBox ), false );

        /// <summary>
        /// The property representing the unlabeled parameter.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( Address ), false );

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Address"/> is unlabeled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if unlabeled; otherwise, <c>false</c>.
        /// </value>
        public bool Unlabeled
        {
            get { return ( bool ) GetValue( UnlabeledProperty ); }
            set { SetValue( UnlabeledProperty, value ); }
        }

        /// <summary>
        /// The label for the field. This will appear centered above the field unless
        /// it is empty.
        /// </summary>
        public string Label
        {
            get { return ( string ) GetValue( LabelProperty ); }
            set { SetValue( LabelProperty, value ); }
        }

        /// <summary>
        /// Determines if this field is required by itself.
        /// </summary>
        public bool IsRequired
        {
            get { return ( bool ) GetValue( IsRequiredProperty ); }
            set { SetValue( IsRequiredProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the value of the currently selected address.
        /// </summary>
        /// <value>
        /// The value of the currently selected address.
        /// </value>
        public MobileAddress SelectedAddress
        {
            get
            {
                // The getter builds a fresh MobileAddress on every read, so changing the returned
                // object does not change this control; assign SelectedAddress again instead.
                return new MobileAddress
                {
                    Street1 = ( string ) _selectedAddress["Street1"],
                    City = ( string ) _selectedAddress["City"],
                    State = ( string ) _selectedAddress["State"],
                    PostalCode = ( string ) _selectedAddress["PostalCode"],
                    Country = ( string ) _selectedAddress["Country"]
                };
            }

            set
            {
                OnPropertyChanging( nameof( SelectedAddress ) );

                // Rebuild the field list before the values are written, so the state value lands
                // in a picker already holding that country's states. A null address, or one with
                // no country, gets the "US" layout.
                UpdateVisibleFields( value?.Country );

                // The child views are bound to these dictionary keys, so writing here updates the
                // visible text boxes and pickers.
                _selectedAddress["Street1"] = value?.Street1;
                _selectedAddress["City"] = value?.City;
                _selectedAddress["State"] = value?.State;
                _selectedAddress["PostalCode"] = value?.PostalCode;
                _selectedAddress["Country"] = value?.Country;

                OnPropertyChanged( nameof( SelectedAddress ) );
            }
        }

        /// <summary>
        /// Gets a value indicating whether this field needs an individual layout. For example, in a table we might want
        /// to set the label above this control and align it against the edge. Otherwise, by default, the label
        /// would be to the left and the control would account for half the view.
        /// </summary>
        /// <value><c>true</c> if an individual layout is needed; otherwise, <c>false</c>.</value>
        public bool IsIndividualLayoutRequired => true;

        /// <summary>
        /// Determines if this field already contains a <see cref="FormField" /> wrapper. By default
        /// this is <c>false</c> and fields will be wrapped in a <see cref="FormField" />. However
        /// some fields may need full control over labels and such, and would be marked as <c>true</c>.
        /// An example of this is <see cref="GroupedCheckBox"/> or layouts that are completely
        /// different and custom.
        /// </summary>
        public bool IsBareField => true;

        /// <summary>
        /// The street address textbox.
        /// </summary>
        protected TextBox StreetView { get; private set; }

        /// <summary>
        /// The city textbox.
        /// </summary>
        protected TextBox CityView { get; private set; }

        /// <summary>
        /// The state textbox.
        /// </summary>
        protected TextBox StateTextView { get; private set; }

        /// <summary>
        /// The state picker.
        /// </summary>
        protected Picker StatePickerView { get; private set; }

        /// <summary>
        /// The postal code textbox.
        /// </summary>
        protected TextBox PostalCodeView { get; private set; }

        /// <summary>
        /// The country picker.
        /// </summary>
        protected Picker CountryView { get; private set; }

        /// <summary>
        /// Gets the desired layout options when being displayed as part of the
        /// <see cref="GroupedRockField" />.
        /// </summary>
        /// <returns></returns>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

        /// <summary>
        /// Gets the desired layout options when being displayed as an individual.
        /// </summary>
        /// <returns></returns>
        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

        #endregion

        /// <summary>
        /// Backing store for all five address parts. Every child view binds to one key here by the
        /// matching MobileAddress property name, so a renamed key must be renamed in both places.
        /// </summary>
        readonly DictionaryModel _selectedAddress = new DictionaryModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="Address"/> class.
        /// </summary>
        public Address()
        {
            StreetView = new TextBox
            {
                Label = "Street"
            };
            StreetView.SetBinding( Entry.TextProperty, new Binding( nameof( MobileAddress.Street1 ), source: _selectedAddress ) );
            StreetView.SetBinding( TextBox.IsRequiredProperty, new Binding( nameof( IsRequired ), source: this ) );

            CityView = new TextBox
            {
                Label = "City"
            };
            CityView.SetBinding( Entry.TextProperty, new Binding( nameof( MobileAddress.City ), source: _selectedAddress ) );
            CityView.SetBinding( TextBox.IsRequiredProperty, new Binding( nameof( IsRequired ), source: this ) );

            StateTextView = new TextBox
            {
                Label = "State"
            };
            // The state text box has no IsRequired binding, unlike street, city and postal code.
            StateTextView.SetBinding( Entry.TextProperty, new Binding( nameof( MobileAddress.State ), source: _selectedAddress ) );

            StatePickerView = new Picker
            {
                Label = "State"
            };
            // The state picker and the state text box share the "State" key, so whichever one is
            // shown edits the same value.
            StatePickerView.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( MobileAddress.State ), source: _selectedAddress ) );

            PostalCodeView = new TextBox
            {
                Label = "Postal Code"
            };
            PostalCodeView.SetBinding( Entry.TextProperty, new Binding( nameof( MobileAddress.PostalCode ), source: _selectedAddress ) );
            PostalCodeView.SetBinding( TextBox.IsRequiredProperty, new Binding( nameof( IsRequired ), source: this ) );

            CountryView = new Picker
            {
                Label = "Country"
            };
            // This is the only country item ever added, so the country picker offers just this
            // choice.
            CountryView.Items.Add( new PickerItem( "United State", "US" ) );

            CountryView.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( MobileAddress.Country ), source: _selectedAddress ) );

            //
            // Set the default country.
            //
            _selectedAddress["Country"] = "US";

            // Builds the initial field list; without this call the control would show no fields
            // until SelectedAddress is set.
            UpdateVisibleFields( ( string ) _selectedAddress["Country"] );
        }

        /// <summary>
        /// Updates the visible fields based on the country definition.
        /// </summary>
        /// <param name="country">The country abbreviation.</param>
        private void UpdateVisibleFields( string country )
        {
            // The fields are rebuilt from scratch on every call, so a country change never leaves
            // the old state view in place.
            Fields.Clear();

            // An empty or null country falls back to "US" for both the lookup and the layout.
            country = country.IfEmpty( "US" );

            // If no defined value matches the abbreviation, countryDefinition is null and every
            // label uses its default below.
            var countryDefinition = AppState.Current.CountryDefinedValues.FirstOrDefault( a => a.Abbreviation == country );

            CityView.Label = ( countryDefinition?.CityLabel ).IfEmpty( "City" );
            StateTextView.Label = ( countryDefinition?.StateLabel ).IfEmpty( "State" );
            StatePickerView.Label = ( countryDefinition?.StateLabel ).IfEmpty( "State" );
            PostalCodeView.Label = ( countryDefinition?.PostalCodeLabel ).IfEmpty( "Postal Code" );

            var streetField = new FormField( StreetView );
            var cityField = new FormField( CityView );

            // Spacing classes apply only outside legacy style mode; street gets bottom padding,
            // middle fields vertical padding and postal code top padding.
            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                streetField.AddCssClass( "pb-16" );
                cityField.AddCssClass( "py-16" );
            }

            Fields.Add( streetField );
            Fields.Add( cityField );

            // A country with a non-empty state list shows the picker; a null or empty list falls
            // back to free-text entry.
            if ( countryDefinition?.States?.Any() == true )
            {
                // Clear first so states from a country shown earlier are not kept.
                StatePickerView.Items.Clear();

                // A blank first item lets the picker show no state selected.
                StatePickerView.Items.Add( new PickerItem() );

                foreach ( var stateDefinition in countryDefinition.States )
                {
                    StatePickerView.Items.Add( new PickerItem( stateDefinition.Name, stateDefinition.Abbreviation ) );
                }

                var stateField = new FormField( StatePickerView );

                if ( !ApplicationDetails.UseLegacyStyleMode() )
                {
                    stateField.AddCssClass( "py-16" );
                }

                Fields.Add( stateField );
            }
            else
            {
                var stateField = new FormField( StateTextView );

                if ( !ApplicationDetails.UseLegacyStyleMode() )
                {
                    stateField.AddCssClass( "py-16" );
                }

                Fields.Add( stateField );
            }

            var postalField = new FormField( PostalCodeView );

            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                postalField.AddCssClass( "pt-16" );
            }

            Fields.Add( postalField );
        }

        #region IRockValidation

        /// <inheritdoc/>
        public event System.EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates all validatable fields and returns an aggregate result.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object that contains the validation results.</returns>
        public ValidationResult Validate()
        {
            var failures = new List<ValidationFailure>();
            // The country picker is never added to Fields, so it is listed here but never
            // validated.
            IRockField[] views = [StreetView, CityView, StateTextView, StatePickerView, PostalCodeView, CountryView];

            //
            // Validate each child contents.
            //
            foreach ( var view in views )
            {
                // Only views currently on screen are validated; the hidden state view, picker or
                // text box, is skipped so its empty value adds no failure.
                if ( Fields.Any( a => ( ( FormField ) a ).Content == view ) )
                {
                    var result = view.Validate();

                    failures.AddRange( result.Errors );
                }
            }

            var finalResult = new ValidationResult( failures );

            // The aggregate result is raised on every call, including when it has no errors.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, finalResult ) );

            return finalResult;
        }

        /// <summary>
        /// Validates all validatable fields and returns an aggregate result.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object that contains the validation results.</returns>
        public async Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
        {
            var failures = new List<ValidationFailure>();
            IRockField[] views = [StreetView, CityView, StateTextView, StatePickerView, PostalCodeView, CountryView];

            //
            // Validate each child contents.
            //
            foreach ( var view in views )
            {
                if ( Fields.Any( a => ( ( FormField ) a ).Content == view ) )
                {
                    // The cancellation token is not passed to the child validations.
                    var result = await view.ValidateAsync();

                    failures.AddRange( result.Errors );
                }
            }

            var finalResult = new ValidationResult( failures );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, finalResult ) );

            return finalResult;
        }

        #endregion
    }
}
