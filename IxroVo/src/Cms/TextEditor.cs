using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using FluentValidation;
using FluentValidation.Results;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

using IxroVo.Cms.Behaviors;
using IxroVo.UI;
using IxroVo.UI.Behaviors;
using IxroVo.Utilities;

#nullable disable

namespace IxroVo.Cms
{
    /// <summary>
    /// A <see cref="Microsoft.Maui.Controls.Editor"/> that supports Rock attributes.
    /// </summary>
    public class TextEditor : Editor, IRockField, IRockValidation, IRockFieldHasFooter, IRockPlaceholderField
    {
        #region Bindable Properties

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="Label"/> property.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ), typeof( string ), typeof( TextEditor ), string.Empty, BindingMode.OneWay );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="IsRequired"/> property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( TextEditor ), false );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="ValidationExpression"/> property.
        /// </summary>
        public static readonly BindableProperty ValidationExpressionProperty = BindableProperty.Create( nameof( ValidationExpression ), typeof( string ), typeof( TextEditor ), string.Empty, BindingMode.OneWay );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="ValidationExpressionMessage"/> property.
        /// </summary>
        public static readonly BindableProperty ValidationExpressionMessageProperty = BindableProperty.Create( nameof( ValidationExpressionMessage ), typeof( string ), typeof( TextEditor ), "is not valid.", BindingMode.OneWay );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="AutoSizeMinimumHeight"/> property.
        /// </summary>
        public static readonly BindableProperty AutoSizeMinimumHeightProperty = BindableProperty.Create( nameof( AutoSizeMinimumHeight ), typeof( double ), typeof( TextEditor ), -1.0, BindingMode.OneWay, propertyChanged: ( bindable, oldValue, newValue ) =>
        {
            ( ( TextEditor ) bindable ).MinimumHeightRequest = ( double ) newValue;
        } );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="AutoSizeMaximumHeight"/> property.
        /// </summary>
        public static readonly BindableProperty AutoSizeMaximumHeightProperty = BindableProperty.Create( nameof( AutoSizeMaximumHeight ), typeof( double ), typeof( TextEditor ), -1.0, BindingMode.OneWay, propertyChanged: ( bindable, oldValue, newValue ) =>
        {
            ( ( TextEditor ) bindable ).MaximumHeightRequest = ( double ) newValue;
        } );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="HideInputAccessoryView"/> property.
        /// </summary>
        public static readonly BindableProperty HideInputAccessoryViewProperty = BindableProperty.Create( nameof( HideInputAccessoryView ), typeof( bool ), typeof( TextEditor ), false, BindingMode.OneWay );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="FooterContent"/> property.
        /// </summary>
        public static readonly BindableProperty FooterContentProperty = BindableProperty.Create( nameof( FooterContent ), typeof( IView ), typeof( TextEditor ), null, BindingMode.OneWay );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="MaxCharacters"/> property.
        /// </summary>
        public static readonly BindableProperty MaxCharactersProperty = BindableProperty.Create( nameof( MaxCharacters ), typeof( int ), typeof( TextEditor ), -1, BindingMode.OneWay, propertyChanged: ( bindable, old, newValue ) =>
        {
            ( ( TextEditor ) bindable ).UpdateMaxCharacters();
        } );

        /// <summary>
        /// The <see cref="BindableProperty"/> used for the <see cref="Unlabeled"/> property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( TextEditor ), false, BindingMode.OneWay );

        #endregion Bindable Properties

        /// <summary>
        /// One view model per editor links the count behavior to the footer labels. The behavior
        /// writes into it and the footer reads from it, so both must be bound to this same
        /// instance.
        /// </summary>
        private readonly InternalViewModel _viewModel = new InternalViewModel();

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the editor will be unlabeled or not.
        /// </summary>
        public bool Unlabeled
        {
            get => ( bool ) GetValue( UnlabeledProperty );
            set => SetValue( UnlabeledProperty, value );
        }

        /// <summary>
        /// Gets or sets the label that will be used to show to the user for this attribute.
        /// </summary>
        /// <value>
        /// The label to be shown to the user for this attribute or field.
        /// </value>
        public string Label
        {
            get => ( string ) GetValue( LabelProperty );
            set => SetValue( LabelProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether a value must be entered before the form can be saved.
        /// </summary>
        /// <value>
        /// <c>true</c> if entering a value is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequired
        {
            get => ( bool ) GetValue( IsRequiredProperty );
            set => SetValue( IsRequiredProperty, value );
        }

        /// <summary>
        /// Gets or sets the regular expresion that <see cref="Editor.Text"/> must match.
        /// </summary>
        /// <value>
        /// The regular expression that <see cref="Editor.Text"/> must match or <c>string.Empty</c> to not validate the text.
        /// </value>
        public string ValidationExpression
        {
            get => ( string ) GetValue( ValidationExpressionProperty );
            set => SetValue( ValidationExpressionProperty, value );
        }

        /// <summary>
        /// Gets or sets the message that describes the validation requirement.
        /// </summary>
        /// <value>
        /// The message to be shown to the user that describes the validation requirement when the
        /// validation expression does not match. This will be appended to the <see cref="Label"/>
        /// for the actual showed message.
        /// </value>
        public string ValidationExpressionMessage
        {
            get => ( string ) GetValue( ValidationExpressionMessageProperty );
            set => SetValue( ValidationExpressionMessageProperty, value );
        }

        /// <summary>
        /// Gets or sets the minimum height of the editor when <see cref="Editor.AutoSize"/> is
        /// set to <see cref="EditorAutoSizeOption.TextChanges"/>. This does nothing otherwise.
        /// </summary>
        /// <value>The minimum height in device independent units.</value>
        public double AutoSizeMinimumHeight
        {
            get => ( double ) GetValue( AutoSizeMinimumHeightProperty );
            set => SetValue( AutoSizeMinimumHeightProperty, value );
        }

        /// <summary>
        /// Gets or sets the maximum height of the editor when <see cref="Editor.AutoSize"/> is
        /// set to <see cref="EditorAutoSizeOption.TextChanges"/>. This does nothing otherwise.
        /// </summary>
        /// <value>The maximum height in device independent units.</value>
        public double AutoSizeMaximumHeight
        {
            get => ( double ) GetValue( AutoSizeMaximumHeightProperty );
            set => SetValue( AutoSizeMaximumHeightProperty, value );
        }

        /// <summary>
        /// Gets or sets the option to disable the clear keyboard input accessory view.
        /// </summary>
        /// <value>
        /// Client side. Mobile only. Windows 10 not supported.
        /// If set to <c>true</c> then the built in accessory view will be hidden. This means
        /// that the button to clear the device keyboard will not appear above the keyboard.
        /// </value>
        public bool HideInputAccessoryView
        {
            get => ( bool ) GetValue( HideInputAccessoryViewProperty );
            set => SetValue( HideInputAccessoryViewProperty, value );
        }

        /// <inheritdoc/>
        public IView FooterContent
        {
            get => ( IView ) GetValue( FooterContentProperty );
            set => SetValue( FooterContentProperty, value );
        }

        /// <summary>
        /// The maxium number of characters allowed to be entered.
        /// </summary>
        public int MaxCharacters
        {
            get => ( int ) GetValue( MaxCharactersProperty );
            set => SetValue( MaxCharactersProperty, value );
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextEditor"/> class.
        /// </summary>
        public TextEditor()
        {
            this.AddCssClass( "text-interface-strong body", true );
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Called when a property on the object has a new value.
        /// </summary>
        /// <param name="propertyName">Name of the property that had it's value changed.</param>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Setting Margin below raises this override again with the clamped value. Because no
            // side is negative by then, the second pass changes nothing and the recursion stops.
            // For example, (-4, 8, 0, -2) becomes (0, 8, 0, 0).
            if ( propertyName == nameof( Margin ) )
            {
                // WindowsPhone platform doesn't handle negative margins at all, which would cause a crash
                if ( ( Margin.Left < 0 ) || ( Margin.Top < 0 ) || ( Margin.Right < 0 ) || ( Margin.Bottom < 0 ) )
                {
                    Margin = new Thickness( Math.Max( Margin.Left, 0 ), Math.Max( Margin.Top, 0 ), Math.Max( Margin.Right, 0 ), Math.Max( Margin.Bottom, 0 ) );
                }
            }
        }

        /// <summary>
        /// Gets the validator object that will be used to validate this editor
        /// and all attribute values on this editor.
        /// </summary>
        /// <returns>An instance of a validator.</returns>
        protected virtual InlineValidator<TextEditor> GetValidator()
        {
            // A new validator is built on every call. The messages take Label,
            // ValidationExpressionMessage and MaxCharacters as they stand at that moment, so
            // changes to these show up at the next validation.
            var validator = new InlineValidator<TextEditor>();

            // For strings, FluentValidation's NotEmpty fails on null, on empty text and on
            // whitespace-only text. Text of only spaces therefore counts as missing when
            // IsRequired is set.
            validator.RuleFor( tb => tb.Text )
                .NotEmpty()
                .When( tb => tb.IsRequired )
                .WithMessage( $"{Label} is required." );

            // The pattern and length rules run only for non-empty text. Empty text that is not
            // required passes, and empty required text reports only the "is required" message.
            // Whitespace-only text still reaches these rules, because the check is IsNullOrEmpty
            // rather than IsNullOrWhiteSpace.
            validator.When( tb => !string.IsNullOrEmpty( tb.Text ), () =>
            {
                // Matches uses a regex search that succeeds if the pattern matches anywhere in the
                // text. To constrain the whole value, the expression must anchor itself with ^ and
                // $.
                validator.RuleFor( tb => tb.Text )
                    .Matches( ValidationExpression )
                    .When( tb => !string.IsNullOrWhiteSpace( tb.ValidationExpression ) )
                    .WithMessage( $"{Label} {ValidationExpressionMessage}" );

                // The length rule is added only when the limit is positive at build time. With the
                // default of -1 the text has no length limit. MaximumLength counts UTF-16
                // characters.
                if ( MaxCharacters > 0 )
                {
                    validator.RuleFor( tb => tb.Text )
                        .MaximumLength( MaxCharacters )
                        .When( tb => tb.MaxCharacters > 0 )
                        .WithMessage( $"{Label} cannot exceed {MaxCharacters} characters." );
                }
            } );

            return validator;
        }

        /// <summary>
        /// Calculates the ideal height to display <paramref name="numberOfRows"/> line items,
        /// assuming the editor margins are zero.
        /// </summary>
        /// <param name="fontSize">Size of the font.</param>
        /// <param name="numberOfRows">The number of rows to be displayed.</param>
        /// <returns>A device independent height value.</returns>
        public static double CalculateEditorHeight( double fontSize, int numberOfRows )
        {
            // A fixed 20 units plus 1.13 times the font size per row. For fontSize 16 and 3 rows
            // this gives 20 + 16 × 1.13 × 3 = 74.24. With 0 rows it gives 20.
            return 20.0 + ( fontSize * 1.13 * numberOfRows );
        }

        /// <inheritdoc/>
        public event EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <inheritdoc/>
        public ValidationResult Validate()
        {
            var validator = GetValidator();
            var validationResult = validator.Validate( this );

            // The event is raised for both passing and failing results, so listeners can clear
            // errors as well as show them.
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, validationResult ) );

            return validationResult;
        }

        /// <inheritdoc/>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var validator = GetValidator();
            // If the token is cancelled, the await throws and ValidationUpdated is not raised for
            // this call.
            var validationResult = await validator.ValidateAsync( this, cancellation );

            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, validationResult ) );

            return validationResult;
        }

        /// <summary>
        /// Called when <see cref="MaxCharacters"/> has changed and adds or removes
        /// the necessary behaviors.
        /// </summary>
        private void UpdateMaxCharacters()
        {
            // Only the first count behavior is removed. This method always removes before it adds,
            // so it never leaves more than one behind.
            var existingBehavior = Behaviors.FirstOrDefault( b => b is MaxCharacterCountBehavior ) as MaxCharacterCountBehavior;

            // Remove any existing behavior if found.
            if ( existingBehavior != null )
            {
                Behaviors.Remove( existingBehavior );
            }

            // No max characters, so we are done.
            if ( MaxCharacters <= 0 )
            {
                return;
            }

            var behavior = new MaxCharacterCountBehavior
            {
                MaxCharacterCount = MaxCharacters
            };

            Behaviors.Add( behavior );

            // This is set before the bindings and the footer are created, so the "Max {0}
            // characters" label has the new limit when it first binds.
            _viewModel.MaxCharacters = MaxCharacters;

            // OneWayToSource makes the behavior the writer. Its computed remaining count and
            // exceeded flag flow into the view model, and the view model never pushes values back
            // into the behavior.
            behavior.SetBinding( MaxCharacterCountBehavior.RemainingCharactersProperty, new Binding( nameof( InternalViewModel.CharactersRemaining ), BindingMode.OneWayToSource, source: _viewModel ) );
            behavior.SetBinding( MaxCharacterCountBehavior.IsLimitExceededProperty, new Binding( nameof( InternalViewModel.IsLimitExceeded ), BindingMode.OneWayToSource, source: _viewModel ) );

            // The footer is rebuilt on every positive limit change, and the new grid replaces the
            // previous one.
            UpdateFooterContent();
        }

        /// <summary>
        /// Called when the footer content needs to be updated. This is generally
        /// a result of a change to <see cref="MaxCharacters"/>.
        /// </summary>
        private void UpdateFooterContent()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                },
                Margin = 0,
                Padding = 0
            };

            var limitLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // With MaxCharacters 200 this shows "Max 200 characters".
            limitLabel.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( InternalViewModel.MaxCharacters ), stringFormat: "Max {0} characters", source: _viewModel ) );
            grid.Add( limitLabel, 0, 0 );

            var remainingLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            remainingLabel.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( InternalViewModel.CharactersRemaining ), stringFormat: "{0}", source: _viewModel ) );
            grid.Add( remainingLabel, 1, 0 );

            /*
                This would be better represented using behaviors, but using a behavior
                to display and update the footer content isn't possible with current framework.

                Reason: https://github.com/dotnet/maui/issues/9885
            */
            var textColorBehavior = new AddCssClassWhenTrue
            {
                ClassName = "text-danger"
            };
            // The text-danger class follows IsLimitExceeded. It is added while the limit is
            // exceeded and removed once the text is back within it.
            textColorBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty, new Binding( nameof( InternalViewModel.IsLimitExceeded ), BindingMode.OneWay, source: _viewModel ) );
            remainingLabel.Behaviors.Add( textColorBehavior );

            // Assigning a new grid here replaces any footer set earlier, including one set from
            // outside this class.
            FooterContent = grid;
        }

        /// <inheritdoc/>
        public void UpdatePlaceholder( string placeholder )
        {
            Placeholder = placeholder;
        }

        #endregion Methods

        /// <summary>
        /// A hidden internal view model that allows for bindings to be used to marshal data
        /// between this instance and any other children requiring that information.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the maximum number of characters allowed.
            /// </summary>
            public int MaxCharacters
            {
                get => GetValue<int>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the characters remaining until <see cref="MaxCharacters"/> is exceeded.
            /// </summary>
            public int CharactersRemaining
            {
                get => GetValue<int>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets a value indicating whether <see cref="MaxCharacters"/> has been exceeded.
            /// </summary>
            public bool IsLimitExceeded
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }
        }
    }
}
