using System.Threading.Tasks;

using FluentValidation.Results;

using Microsoft.Maui.Controls;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A ContentView that manages the IRockField interface.
    /// </summary>
    /// <remarks>
    /// This is primarily used right now as the internals for <see cref="RockFieldView"/>'s
    /// creation due to the fact that the IRockField Content property cannot handle further
    /// processing now that we have Validation availability.
    /// </remarks>
    internal class RockContentField : ContentView, IRockField, IRockValidation, IFieldCustomLayout
    {
        #region Bindable Properties

        /// <summary>
        /// The backing bindable property for the <see cref="Label"/> property.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ), typeof( string ), typeof( CheckBox ), string.Empty );

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IRockField"/> is unlabeled.
        /// </summary>
        /// <value><c>true</c> if unlabeled; otherwise, <c>false</c>.</value>
        public bool Unlabeled
        {
            // Defaults to false, so the label is shown unless this is set.
            get { return ( bool ) GetValue( UnlabeledProperty ); }
            set { SetValue( UnlabeledProperty, value ); }
        }

        /// <summary>
        /// The backing bindable property for the <see cref="Unlabeled"/> property.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( RockContentField ), false );

        /// <summary>
        /// Gets or sets the label for the field.
        /// </summary>
        public string Label
        {
            // Defaults to an empty string rather than null.
            get { return ( string ) GetValue( LabelProperty ); }
            set { SetValue( LabelProperty, value ); }
        }

        /// <summary>
        /// The backing bindable property for the <see cref="IsRequired"/> property.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( CheckBox ), false );

        /// <summary>
        /// Gets or sets a value indicating whether this field is required.
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        public bool IsRequired
        {
            // Defaults to false; this flag is only stored here and is not checked by Validate.
            get { return ( bool ) GetValue( IsRequiredProperty ); }
            set { SetValue( IsRequiredProperty, value ); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IRockField"/> should
        /// force its Individual Layout within a group. A Group parent should manage layout
        /// appropriately for control reordering.
        /// </summary>
        /// <value><c>true</c> if the item is forced to use an individual layout; otherwise, <c>false</c>.</value>
        public bool IsIndividualLayoutRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IRockField"/> should
        /// be treated as bare. Controls that are bare do not apply shadow, padding (margins),
        /// and appropriate stacking for similarly set <see cref="IRockField"/> objects.
        /// </summary>
        /// <value><c>true</c> if bare; otherwise, <c>false</c>.</value>
        public bool IsBareField { get; set; }
        #endregion

        #region IRockField

        /// <summary>
        /// Grouped and individual layouts both fill, so placing this field inside a group does not
        /// change how it sizes.
        /// </summary>
        public LayoutOptions GroupedLayoutOptions => LayoutOptions.Fill;

        public LayoutOptions IndividualLayoutOptions => LayoutOptions.Fill;

        #endregion

        #region IRockValidation

        /// <summary>
        /// Occurs when the validation was updated due to field changes within validation context.
        /// </summary>
        public event System.EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates this instance.
        /// Will be called during a full collection Validate call or can be called independently. 
        /// When called independently, the parent is responsible
        /// for updating the overall validation state. Implementers of this interface should
        /// always call their parent's validation functions first as we will pass through to the content.
        /// </summary>
        /// <returns>ValidationResult.</returns>
        public virtual ValidationResult Validate()
        {
            // Holds either the content's own result or an empty result, which FluentValidation
            // treats as valid because it has no errors.
            ValidationResult result;

            // If our content also supports validation, call it first.
            if ( Content is IRockValidation contentValidator)
            {
                // The content is validated before the event is raised, so subscribers always
                // receive the content's result and never a stale one.
                result = contentValidator.Validate();
            }
            else
            {
                // Content without validation support counts as valid, so a plain wrapped view
                // never blocks a form.
                result = new ValidationResult();
            }

            // Notify interested parties that our validation state has been updated
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            // The same result instance passed to subscribers is returned, so changes a subscriber
            // makes to it are visible to the caller.
            return result;
        }

        /// <summary>
        /// Asynchronously validates this instance.
        /// Will be called during a full collection Validate call or can be called independently. 
        /// When called independently, the parent is responsible
        /// for updating the overall validation state. Implementers of this interface should
        /// always call their parent's validation functions first as we will pass through to the content.
        /// </summary>
        /// <remarks>
        /// This is useful if the machine is doing some IO-bound work such as validation against Server and/or WebApi
        /// </remarks>
        /// <param name="cancellation">Allows cancellation of the task</param>
        /// <returns>ValidationResult.</returns>
        public virtual async Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
        {
            ValidationResult result;

            // If our content also supports validation, call it first.
            if ( Content is IRockValidation contentValidator)
            {
                // The cancellation token is not forwarded here, so the content's validation runs
                // to completion even if the caller cancels.
                result = await contentValidator.ValidateAsync();
            }
            else
            {
                // Same rule as the synchronous path: content that cannot validate yields an empty,
                // valid result.
                result = new ValidationResult();
            }

            // Notify interested parties that our validation state has been updated
            ValidationUpdated?.Invoke( this, new ValidationUpdatedEventArgs( this, result ) );

            return result;
        }
        #endregion
    }
}
