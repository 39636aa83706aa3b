/*
 * A MAUI date picker that adds a label, a required flag, a placeholder and a nullable
 * SelectedDate, all bound two-way. OnPropertyChanged keeps SelectedDate and the base Date in step:
 * changes to Date are copied into SelectedDate, and a non-null SelectedDate is copied back into
 * Date. Validation builds a fresh FluentValidation rule set on each call. The rule requires
 * SelectedDate only when IsRequired is set, and ValidationUpdated is raised with the result.
 */
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;
using FluentValidation.Results;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.Enums;
using IxroVo.UI;

namespace IxroVo.Cms
{
    public class DatePicker : Microsoft.Maui.Controls.DatePicker, IRockField, IRockValidation, IRockPlaceholderField
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof( Label ),
            typeof( string ),
            typeof( DatePicker ),
            string.Empty,
            BindingMode.TwoWay );

        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create(
            nameof( IsRequired ),
            typeof( bool ),
            typeof( DatePicker ),
            false,
            BindingMode.TwoWay );

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof( Placeholder ),
            typeof( string ),
            typeof( DatePicker ),
            string.Empty,
            BindingMode.TwoWay );

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(
            nameof( PlaceholderColor ),
            typeof( Color ),
            typeof( DatePicker ),
            null,
            BindingMode.TwoWay );

        /// <summary>
        /// Nullable counterpart of Date, so the control can hold "no selection". Setting it to null
        /// leaves Date unchanged.
        /// </summary>
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
            nameof( SelectedDate ),
            typeof( System.DateTime? ),
            typeof( DatePicker ),
            null,
            BindingMode.TwoWay );

        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create(nameof( Unlabeled ), typeof(bool), typeof(DatePicker), false, BindingMode.TwoWay);

        public static readonly BindableProperty DatePickerStyleProperty = BindableProperty.Create(
            nameof( DatePickerStyle ),
            typeof( DatePickerStyle ),
            typeof( DatePicker ),
            DatePickerStyle.Wheels, BindingMode.TwoWay );

        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        public string Placeholder
        {
            get => ( string ) GetValue( PlaceholderProperty );
            set => SetValue( PlaceholderProperty, value );
        }

        public Color PlaceholderColor
        {
            get => ( Color ) GetValue( PlaceholderColorProperty );
            set => SetValue( PlaceholderColorProperty, value );
        }

        public System.DateTime? SelectedDate
        {
            get => ( System.DateTime? ) GetValue( SelectedDateProperty );
            set => SetValue( SelectedDateProperty, value );
        }

        public DatePickerStyle DatePickerStyle
        {
            get => ( DatePickerStyle ) GetValue( DatePickerStyleProperty );
            set => SetValue( DatePickerStyleProperty, value );
        }

        public DatePicker()
        {
            this.AddCssClass( "text-interface-strong body", true );
        }

        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Any change to Date is copied into SelectedDate. Losing focus while Date equals
            // today's date also copies it, with the two compared as short-date strings. This way,
            // accepting the picker's initial value of today still records a selection even though
            // Date never changed.
            if ( propertyName == DateProperty.PropertyName
                || ( propertyName == IsFocusedProperty.PropertyName && !IsFocused && Date?.ToString( "d" ) == System.DateTime.Now.ToString( "d" ) ) )
            {
                SelectedDate = Date;
            }

            // Writing a non-null SelectedDate into Date raises a Date change, which copies the
            // same value back. Setting an equal value raises no further change, so the round trip
            // stops there.
            if ( propertyName == SelectedDateProperty.PropertyName )
            {
                if ( SelectedDate.HasValue )
                {
                    Date = SelectedDate.Value;
                }
            }
        }

        /// <summary>
        /// Lets outside code run the sync logic above for a given property name. For example,
        /// passing DateProperty.PropertyName copies the current Date into SelectedDate.
        /// </summary>
        public void InvokePropertyChanged( string propertyName )
        {
            OnPropertyChanged( propertyName );
        }

        #region IRockValidation

        /// <summary>
        /// Created anew for each validation, so the message uses the Label current at that moment.
        /// Subclasses may override it to supply other rules.
        /// </summary>
        protected virtual InlineValidator<DatePicker> GetValidator()
        {
            var validator = new InlineValidator<DatePicker>();

            // The rule applies only while IsRequired is true. For example, with Label "Birth Date"
            // and no selection, the message is "Birth Date is required."
            validator.RuleFor( p => p.SelectedDate )
                .NotNull()
                .When( p => p.IsRequired )
                .WithMessage( $"{Label} is required." );

            return validator;
        }

        /// <summary>
        /// Raised after every Validate or ValidateAsync call, carrying the result whether it passed
        /// or failed.
        /// </summary>
        public event System.EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        public ValidationResult Validate()
        {
            var results = GetValidator().Validate( this );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        /// <summary>
        /// Works like Validate but awaits the validator, passing the cancellation token through to
        /// it.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var results = await GetValidator().ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        #endregion

        #region IRockPlaceholderField

        /// <summary>
        /// Sets Placeholder as the placeholder-field interface requires.
        /// </summary>
        public void UpdatePlaceholder( string placeholder )
        {
            Placeholder = placeholder;
        }

        #endregion
    }
}
