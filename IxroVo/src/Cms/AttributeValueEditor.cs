using FluentValidation.Results;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.FieldTypes;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Creates a viewable and optionally editable representation of an <see cref="IxroVo.FieldTypes.FieldType"/>.
    /// </summary>
    public partial class AttributeValueEditor : ContentView, IRockField
    {
        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly BindableProperty LabelProperty = BindableProperty.Create( nameof( Label ), typeof( string ), typeof( AttributeValueEditor ), string.Empty );

        /// <summary>
        /// The property for <see cref="IsRequired"/>.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create( nameof( IsRequired ), typeof( bool ), typeof( AttributeValueEditor ), false );

        /// <summary>
        /// The value property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ), typeof( string ), typeof( AttributeValueEditor ), string.Empty, propertyChanged: ValuePropertyDidChange );

        /// <summary>
        /// The property representing the unlabeled parameter.
        /// </summary>
        public static readonly BindableProperty UnlabeledProperty = BindableProperty.Create( nameof( Unlabeled ), typeof( bool ), typeof( AttributeValueEditor ), false );

        /// <summary>
        /// The internal field type instance to render for the editor.
        /// </summary>
        private FieldType _fieldType;

        /// <summary>
        /// The field that needs to be validated.
        /// </summary>
        private IRockField _rockField;

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AttributeValueEditor"/> is unlabeled.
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
        /// The value property change handler.
        /// </summary>
        /// <param name="bindable">The element that we are tracking.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        private static void ValuePropertyDidChange( BindableObject bindable, object oldValue, object newValue )
        {
            var valueEditor = ( AttributeValueEditor ) bindable;

            // Before SetupField has made an editor, changes to Value are only stored; SetupField
            // applies them later.
            if ( valueEditor._fieldType != null && valueEditor._rockField != null )
            {
                // A null ConfigurationValues is treated as an empty dictionary here and in
                // SetupField.
                var configurationValues = valueEditor.ConfigurationValues ?? [];

                // Writing only when the editor holds a different value stops the loop where
                // NotifyValueChanged sets Value, which would call this handler again.
                if ( valueEditor._fieldType.GetEditValue( valueEditor._rockField, configurationValues ) != ( string ) newValue )
                {
                    valueEditor._fieldType.SetEditValue( valueEditor._rockField, configurationValues, ( string ) newValue );
                }
            }
        }

        #region Label

        /// <summary>
        /// The label for the field. This will appear centered above the field unless
        /// it is empty.
        /// </summary>
        public string Label
        {
            get { return ( string ) GetValue( LabelProperty ); }
            set { SetValue( LabelProperty, value ); }
        }

        #endregion

        /// <summary>
        /// Determines if this field is required by itself.
        /// </summary>
        public bool IsRequired
        {
            get { return ( bool ) GetValue( IsRequiredProperty ); }
            set { SetValue( IsRequiredProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the field type that we need to render.
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// Gets or sets the dictionary of configuration values to pass to the field type.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( Utilities.JsonDictionaryTypeConverter<string, string> ) )]
        public Dictionary<string, string> ConfigurationValues { get; set; }

        /// <summary>
        /// Gets or sets the value to render for field. This property is bound in both direction,
        /// so if the value needs to be collected it will be updated here.
        /// </summary>
        public string Value
        {
            get { return ( string ) GetValue( ValueProperty ); }
            set { SetValue( ValueProperty, value ); }
        }
        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            //
            // If our parent changes then that means we can now configure the editor.
            //
            if ( Parent != null )
            {
                // Runs again each time a new non-null parent is set.
                SetupField();
            }
        }

        /// <summary>
        /// Sets up the field. This is called by <see cref="OnParentSet"/> but can also be called
        /// manually if that path fails for some reason.
        /// </summary>
        public void SetupField()
        {
            var configurationValues = ConfigurationValues ?? [];

            //
            // If we were not provided a field type manually, grab one from the code definition.
            //
            if ( _fieldType == null && FieldType.IsNotNullOrWhiteSpace() )
            {
                _fieldType = FieldTypes.FieldType.GetMobileFieldTypeForRockFieldType( FieldType );
            }

            var field = _fieldType?.GetEditView( configurationValues );

            // With no usable field type or edit view, the editor shows nothing and both Validate
            // methods return an empty result. _fieldType is cleared, so a later call looks it up
            // again from FieldType.
            if ( field == null )
            {
                Content = null;
                _rockField = null;
                _fieldType = null;
                return;
            }

            // The current Value is pushed into the new editor before the change callback is
            // attached, so this first write does not call back into Value.
            _fieldType.SetEditValue( field, configurationValues, Value );

            // Changes the user makes in the editor are copied back into Value, which keeps the
            // two-way binding on Value in step.
            _fieldType.NotifyValueChanged( field, configurationValues, () =>
            {
                Value = _fieldType.GetEditValue( field, configurationValues );
            } );

            // Label and IsRequired are copied once here; later changes to these properties do not
            // reach the editor until SetupField runs again.
            field.Label = Label;
            field.IsRequired = IsRequired;

            // Each call adds a handler to a new editor. The editor it replaces keeps its handler,
            // so it can still raise ValidationUpdated on this control.
            field.ValidationUpdated += RockField_ValidationUpdated;

            _rockField = field;
            Content = ( View ) field;
        }

        /// <summary>
        /// Sets the field type manually.
        /// </summary>
        /// <param name="fieldType">The field type.</param>
        public void SetFieldType( FieldType fieldType )
        {
            // Takes effect only on the next SetupField call.
            _fieldType = fieldType;
        }
        #endregion

        #region IRockValidation

        /// <inheritdoc/>
        public event System.EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates all validatable fields and returns an aggregate result.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object that contains the validation results.</returns>
        public ValidationResult Validate()
        {
            if ( _rockField == null )
            {
                return new ValidationResult();
            }

            return _rockField.Validate();
        }

        /// <summary>
        /// Validates all validatable fields and returns an aggregate result.
        /// </summary>
        /// <returns>A <see cref="ValidationResult"/> object that contains the validation results.</returns>
        public async Task<ValidationResult> ValidateAsync( System.Threading.CancellationToken cancellation = default )
        {
            if ( _rockField == null )
            {
                return new ValidationResult();
            }

            return await _rockField.ValidateAsync( cancellation );
        }

        private void RockField_ValidationUpdated( object sender, ValidationUpdatedEventArgs e )
        {
            // The child's result is raised again with this control as sender, so the form sees the
            // event come from the editor it holds.
            ValidationUpdated?.Invoke( this, e );
        }
        #endregion
    }
}
