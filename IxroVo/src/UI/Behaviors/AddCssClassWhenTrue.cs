using System;

using Microsoft.Maui.Controls;

namespace IxroVo.UI.Behaviors
{
    /// <summary>
    /// A behavior that will add or remove the specified class depending on the
    /// value of the Value property. If the Value property is true then the
    /// class that is assigned to the select class name will be added and if
    /// false it will be removed.
    /// </summary>
    public class AddCssClassWhenTrue : Behavior<NavigableElement>
    {
        /// <summary>
        /// Holds the one element this behavior is bound to; null whenever it is detached.
        /// </summary>
        private NavigableElement _element;

        /// <inheritdoc cref="ValueProperty"/>
        /// <remarks>
        /// The value is set to the bindable property of this property. When it
        /// is set the CSS classes are updated.
        /// </remarks>
        public object Value
        {
            get => GetValue( ValueProperty );
            set => SetValue( ValueProperty, value );
        }

        /// <summary>
        /// The class name to add or remove when the Value is true.
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// The class name to add or remove when the Value is false.
        /// </summary>
        public string FalseClassName { get; set; }

        /// <summary>
        /// Binds the Value property to the binding context of attached target.
        /// </summary>
        /// <param name="bindable"></param>
        protected override void OnAttachedTo( NavigableElement bindable )
        {
            base.OnAttachedTo( bindable );

            // A single instance tracks one element; a second attach throws instead of changing two
            // elements.
            if ( _element != null )
            {
                throw new InvalidOperationException( $"{nameof( AddCssClassWhenTrue )} behavior cannot be used on multiple elements." );
            }

            _element = bindable;

            // Follows the element's BindingContext so bindings on Value resolve against the same
            // data as the element.
            SetBinding( BindingContextProperty, new Binding( nameof( _element.BindingContext ), source: _element ) );

            UpdateCssClasses();
        }

        /// <summary>
        /// Unbinds the binding context of th attached target.
        /// </summary>
        /// <param name="bindable"></param>
        protected override void OnDetachingFrom( NavigableElement bindable )
        {
            base.OnDetachingFrom( bindable );

            RemoveBinding( BindingContextProperty );
            // Clearing the context resets Value, which leaves the classes in their false state
            // before _element is dropped.
            ClearValue( BindingContextProperty );

            UpdateCssClasses();

            _element = null;
        }

        /// <summary>
        /// Updates the CSS classes if the parameters of the behavior have been met.
        /// </summary>
        private void UpdateCssClasses()
        {
            if ( _element == null )
            {
                return;
            }

            // Null or unconvertible values, such as "abc", count as false; "True" and 1 count as
            // true.
            var value = false;

            try
            {
                value = Convert.ToBoolean( Value );
            }
            catch
            {
                // Ignore all errors.
            }

            //
            // True
            //
            if ( value )
            {
                // The HasCssClass checks keep the same class from being added twice.
                if ( !string.IsNullOrEmpty( ClassName ) && !_element.HasCssClass( ClassName ) )
                {
                    _element.AddCssClass( ClassName );
                }

                if ( !string.IsNullOrEmpty( FalseClassName ) && _element.HasCssClass( FalseClassName ) )
                {
                    _element.RemoveCssClass( FalseClassName );
                }
            }

            //
            // False
            //
            else
            {
                if ( !string.IsNullOrEmpty( FalseClassName ) && !_element.HasCssClass( FalseClassName ) )
                {
                    _element.AddCssClass( FalseClassName );
                }

                if ( !string.IsNullOrEmpty( ClassName ) && _element.HasCssClass( ClassName ) )
                {
                    _element.RemoveCssClass( ClassName );
                }
            }
        }

        /// <summary>
        /// The bindable property definition for the Value property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ), typeof( object ), typeof( AddCssClassWhenTrue ),
            null,
            BindingMode.OneWay,
            propertyChanged: ( bindable, oldValue, newValue ) =>
            {
                ( ( AddCssClassWhenTrue ) bindable ).UpdateCssClasses();
            } );
    }
}
