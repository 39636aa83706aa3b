using System;
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;
using FluentValidation.Results;

using IxroVo.UI;
using IxroVo.UI.Views;

namespace IxroVo.Cms
{
    /// <summary>
    /// A text entry field that supports a label, a required flag and expression validation.
    /// </summary>
    public class TextBox : BorderlessEntry, IRockField, IRockValidation, IRockPlaceholderField
    {
        #region Rock Bindable Properties

        /// <summary>
        /// BindableProperty for <see cref="TextBox.Label" />.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LabelProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( TextBox.Label ), typeof( string ), typeof( TextBox ),
                defaultValue: string.Empty,
                defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets whether this control is unlabeled or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if unlabeled; otherwise, <c>false</c>.
        /// </value>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// BindableProperty for <see cref="TextBox.Unlabeled" />.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty UnlabeledProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( TextBox.Unlabeled ), typeof( bool ), typeof( TextBox ),
                defaultValue: false,
                defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// BindableProperty for <see cref="TextBox.IsRequired" />.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsRequiredProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( TextBox.IsRequired ), typeof( bool ), typeof( TextBox ),
                defaultValue: false,
                defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TextBox"/> is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if required; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// BindableProperty for <see cref="TextBox.ValidationExpression" />.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ValidationExpressionProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( TextBox.ValidationExpression ), typeof( string ), typeof( TextBox ),
                defaultValue: string.Empty,
                defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the validation expression.
        /// </summary>
        /// <value>
        /// The validation expression.
        /// </value>
        public string ValidationExpression
        {
            get => ( string ) GetValue( ValidationExpressionProperty );
            set => SetValue( ValidationExpressionProperty, value );
        }

        /// <summary>
        /// BindableProperty for <see cref="TextBox.ValidationExpressionMessage" />.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ValidationExpressionMessageProperty =
            Microsoft.Maui.Controls.BindableProperty.Create( nameof( TextBox.ValidationExpressionMessage ), typeof( string ), typeof( TextBox ),
                defaultValue: "is not valid.",
                defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the validation expression message.
        /// </summary>
        /// <value>
        /// The validation expression message.
        /// </value>
        public string ValidationExpressionMessage
        {
            get => ( string ) GetValue( ValidationExpressionMessageProperty );
            set => SetValue( ValidationExpressionMessageProperty, value );
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBox" /> class.
        /// </summary>
        public TextBox()
        {
            this.AddCssClass( "text-interface-strong body", true );
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <returns></returns>
        protected virtual InlineValidator<TextBox> GetValidator()
        {
            // A new validator is built on every call, so its messages use the Label,
            // ValidationExpression and ValidationExpressionMessage values current at that moment.
            // With Label "Email" and the default message, the errors read "Email is required." and
            // "Email is not valid." With these rules, empty text can fail only the required rule.
            // The pattern rule runs only when the text is non-empty and the expression is not
            // blank, so an optional field left empty passes.
            InlineValidator<TextBox> validator = new InlineValidator<TextBox>();

            // Required
            validator.RuleFor( tb => tb.Text )
                .NotEmpty()
                .When( tb => tb.IsRequired )
                .WithMessage( $"{Label} is required." );

            // Validation Expression
            validator.When( tb => !String.IsNullOrEmpty( tb.Text ),
                () => validator.RuleFor( tb => tb.Text )
                    .Matches( ValidationExpression )
                    .When( tb => !String.IsNullOrWhiteSpace( tb.ValidationExpression ) )
                    .WithMessage( $"{Label} {ValidationExpressionMessage}" )
            );

            // An override can call this method and add more rules to the returned validator before
            // it is run.
            return validator;
        }

        /// <summary>
        /// Occurs when this control has been validated.
        /// </summary>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this control and returns the results.
        /// </summary>
        /// <returns>The results of the validation call.</returns>
        public FluentValidation.Results.ValidationResult Validate()
        {
            var results = GetValidator().Validate( this );

            // Listeners are told after every validation, passing or failing, so a form can clear
            // errors as well as show them. The null check lets validation run when nobody has
            // subscribed.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            // The caller gets the same result object that was passed to the listeners.
            return results;
        }

        /// <summary>
        /// Validates this control asynchronously and returns the results.
        /// </summary>
        /// <param name="cancellation">A <see cref="CancellationToken"/> that indicates when the operation should be cancelled.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation containing the result.</returns>
        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync( CancellationToken cancellation = new CancellationToken() )
        {
            var results = await GetValidator().ValidateAsync( this, cancellation );

            // This is the same notification as in Validate, raised only after the awaited
            // validation completes. If the await throws, no event is raised.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, results ) );

            return results;
        }

        #region IRockPlaceholderField

        /// <summary>
        /// Updates the placeholder.
        /// </summary>
        /// <param name="placeholder">The placeholder.</param>
        public void UpdatePlaceholder( string placeholder )
        {
            // This is the IRockPlaceholderField entry point; it replaces any placeholder set
            // earlier.
            Placeholder = placeholder;
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            // The base call comes first so the normal property-changed notification goes out
            // before the done-button handling.
            base.OnPropertyChanged( propertyName );

            // A Keyboard change made before a handler is attached is skipped here.
            // OnHandlerChanged covers it once the handler arrives.
            if ( propertyName == nameof( TextBox.Keyboard ) && Handler != null )
            {
                HandleDoneButton();
            }
        }

        /// <inheritdoc/>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // Handler is null when the control is detached, so the handling runs only while a
            // handler is attached.
            if ( Handler != null )
            {
                HandleDoneButton();
            }
        }

        /// <summary>
        /// Called when the keyboard or the handler changes. Performs no additional handling.
        /// </summary>
        private void HandleDoneButton()
        {
        }

        #endregion
    }
}
