/*
 * Combines a country-code picker and a telephone text box into one phone number field, with both
 * child views bound to this control's own bindable properties. The constructor fills the picker
 * from the distinct country codes in AppState.Current.PhoneFormats, preselects the first code, and
 * binds both views back to CountryCode, PhoneNumber and IsReadOnly. When either view loses focus,
 * FormatPhoneNumber rewrites PhoneNumber using the formats for the selected code. Validate and
 * ValidateAsync build a new FluentValidation validator on each call and raise ValidationUpdated
 * with the result.
 */
using System.Linq;

using FluentValidation;

using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.Utilities;

using IView = Microsoft.Maui.IView;

namespace IxroVo.Cms
{
    public class PhoneNumberBox : ContentView, IRockField, IRockValidation
    {

        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create(nameof(Unlabeled), typeof(bool), typeof(PhoneNumberBox), false, BindingMode.OneWay);
        public bool Unlabeled
        {
            get { return ( bool ) GetValue( UnlabeledProperty ); }
            set { SetValue( UnlabeledProperty, value ); }
        }

        public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ), typeof( string ), typeof( PhoneNumberBox ), string.Empty, BindingMode.OneWay );
        public string Label
        {
            get { return ( string ) GetValue( LabelProperty ); }
            set { SetValue( LabelProperty, value ); }
        }

        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( PhoneNumberBox ), false, BindingMode.OneWay );
        public bool IsRequired
        {
            get { return ( bool ) GetValue( IsRequiredProperty ); }
            set { SetValue( IsRequiredProperty, value ); }
        }
        public static readonly BindableProperty CountryCodeProperty = BindableProperty.Create( nameof( CountryCode ), typeof( string ), typeof( PhoneNumberBox ), null, BindingMode.OneWay );
        public string CountryCode
        {
            get { return ( string ) GetValue( CountryCodeProperty ); }
            set { SetValue( CountryCodeProperty, value ); }
        }

        /// <summary>
        /// TwoWay by default, so an outer binding receives both what the user types and the
        /// formatted value that FormatPhoneNumber writes back.
        /// </summary>
        public static readonly BindableProperty PhoneNumberProperty = BindableProperty.Create( nameof( PhoneNumber ), typeof( string ), typeof( PhoneNumberBox ), string.Empty, BindingMode.TwoWay );
        public string PhoneNumber
        {
            get { return ( string ) GetValue( PhoneNumberProperty ); }
            set { SetValue( PhoneNumberProperty, value ); }
        }

        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create( nameof( IsReadOnly ), typeof( bool ), typeof( PhoneNumberBox ), false, BindingMode.OneWay );

        public bool IsReadOnly
        {
            get { return ( bool ) GetValue( IsReadOnlyProperty ); }
            set { SetValue( IsReadOnlyProperty, value ); }
        }

        /// <summary>
        /// A plain CLR property rather than a bindable one, so a binding cannot set it.
        /// </summary>
        public bool AutoFocus { get; set; }

        protected TextBox PhoneNumberView { get; private set; }

        protected IxroVo.UI.Views.BorderlessPicker CountryCodePicker { get; private set; }

        public PhoneNumberBox()
        {

            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            CountryCodePicker = new IxroVo.UI.Views.BorderlessPicker()
            {
                TextColor = Colors.Gray,
                Margin = new Thickness( 0,0,12,0 )
            };

            // Distinct keeps each code once even when several formats share it; for example,
            // formats with codes "1", "1" and "44" give the items "1" and "44".
            foreach ( var countryCode in AppState.Current.PhoneFormats.Select( fmt => fmt.CountryCode ).Distinct() )
            {
                CountryCodePicker.Items.Add( countryCode );
            }

            // With zero or one code there is nothing to choose, so the picker is hidden, but a
            // single code is still selected on the next line.
            CountryCodePicker.IsVisible = CountryCodePicker.Items.Count > 1;
            // Set before the binding below so that the picker starts on this value; it is null
            // when PhoneFormats is empty.
            CountryCode = CountryCodePicker.Items.Count > 0 ? CountryCodePicker.Items[0] : null;
            CountryCodePicker.SetBinding( Picker.SelectedItemProperty, new Binding( nameof( CountryCode ), source: this ) );
            CountryCodePicker.Unfocused += CountryCodePicker_Unfocused;
            stackLayout.Children.Add( CountryCodePicker );

            // The read-only flag copied here is only the starting value; the binding on IsReadOnly
            // below keeps it in step afterwards.
            PhoneNumberView = new TextBox()
            {
                Keyboard = Keyboard.Telephone,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsReadOnly = IsReadOnly
            };
            // Typed text flows through this binding into PhoneNumber, which is the value that
            // formatting and validation read.
            PhoneNumberView.SetBinding( Entry.TextProperty, new Binding( nameof( PhoneNumber ), source: this ) );
            PhoneNumberView.SetBinding( InputView.IsReadOnlyProperty, new Binding( nameof( IsReadOnly ), source: this ) );
            PhoneNumberView.Unfocused += PhoneNumberView_Unfocused;
            stackLayout.Children.Add( PhoneNumberView );

            if ( AutoFocus )
            {
                PhoneNumberView.FocusWhenReady();
            }

            Content = stackLayout;
        }

        /// <summary>
        /// Sets the text view completed handler.
        /// </summary>
        /// <param name="eventHandler">The event handler.</param>
        public void SetPhoneNumberViewCompletedHandler( EventHandler eventHandler )
        {
            // The handler is attached directly to the inner text box's Completed event, so callers
            // detach it by passing the same delegate to RemovePhoneNumberViewCompletedHandler.
            PhoneNumberView.Completed += eventHandler;
        }

        public void RemovePhoneNumberViewCompletedHandler( EventHandler eventHandler )
        {
            PhoneNumberView.Completed -= eventHandler;
        }

        protected void FormatPhoneNumber()
        {
            // Only formats whose CountryCode equals the selected code are tried, and PhoneNumber
            // stays as typed unless TryFormatNumber reports success.
            if ( AppState.Current.PhoneFormats.Where( fmt => fmt.CountryCode == CountryCode ).TryFormatNumber( PhoneNumber, out var formattedNumber, out var phoneFormat ) )
            {
                // PhoneNumber is written only when the formatted text differs, so a number that is
                // already formatted is left alone.
                if ( PhoneNumber != formattedNumber )
                {
                    PhoneNumber = formattedNumber;
                }
            }
        }

        /// <summary>
        /// Choosing another country reformats the current number against the formats for the new
        /// code.
        /// </summary>
        private void CountryCodePicker_Unfocused( object sender, FocusEventArgs e )
        {
            FormatPhoneNumber();
        }

        private void PhoneNumberView_Unfocused( object sender, FocusEventArgs e )
        {
            FormatPhoneNumber();
            // This runs after formatting, so anything that reacts to this call already sees the
            // formatted PhoneNumber.
            ReflectionHelper.VisualElement.OnUnfocus.Invoke( this, new object[0] );
        }

        #region IValidation

        /// <summary>
        /// Virtual so that subclasses can supply other rules; it is built on each call, so the
        /// message includes the current Label.
        /// </summary>
        protected virtual InlineValidator<PhoneNumberBox> GetValidator()
        {
            var validator = new InlineValidator<PhoneNumberBox>();

            // The rule applies only while IsRequired is true; a null or empty number then fails
            // with the message "<Label> is required."
            validator.RuleFor( pn => pn.PhoneNumber ).NotEmpty().When( pn => pn.IsRequired ).WithMessage( $"{Label} is required." );

            validator.When( pn => !string.IsNullOrEmpty( pn.PhoneNumber ), () =>
            {
            } );

            return validator;
        }

        /// <summary>
        /// Occurs when the validation results get updated.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>FluentValidation.Results.ValidationResult.</returns>
        public FluentValidation.Results.ValidationResult Validate()
        {
            var validator = GetValidator();
            var validationResult = validator.Validate( this );

            // The event fires whether validation passes or fails, and it carries the same result
            // that is returned.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, validationResult ) );

            return validationResult;
        }

        /// <summary>
        /// Validates the asynchronous.
        /// </summary>
        /// <param name="cancellation">The cancellation.</param>
        /// <returns>Task&lt;FluentValidation.Results.ValidationResult&gt;.</returns>
        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = new System.Threading.CancellationToken() )
        {
            var validator = GetValidator();
            // The cancellation token is passed through to FluentValidation, and the event fires
            // only after the await completes.
            var validationResult = await validator.ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, validationResult ) );

            return validationResult;
        }

        #endregion
    }
}
