using System;
using System.Linq;

using Microsoft.Maui.Controls;

namespace IxroVo.UI.Behaviors
{
    /// <summary>
    /// A behavior that will add or remove a gesture recognizer depending on
    /// the value of the Value property. If the Value property is true then
    /// the gesture recognizer will be attached to the view. If the Value is
    /// false then it will be removed from the view.
    /// </summary>
    public class AddGestureWhenTrueBehavior : Behavior<NavigableElement>
    {
        /// <summary>
        /// Null both when detached and when attached to a NavigableElement that is not a View.
        /// </summary>
        private View _element;

        /// <inheritdoc cref="ValueProperty"/>
        /// <remarks>
        /// The value is set to the bindable property of this property. When it
        /// is set the gesture recognizer is updated.
        /// </remarks>
        public object Value
        {
            get => GetValue( ValueProperty );
            set => SetValue( ValueProperty, value );
        }

        /// <summary>
        /// The gesture recognizer that is to be added or removed based on the
        /// state of the Value property.
        /// </summary>
        public GestureRecognizer GestureRecognizer { get; set; }

        protected override void OnAttachedTo( NavigableElement bindable )
        {
            base.OnAttachedTo( bindable );

            if ( _element != null )
            {
                throw new InvalidOperationException( $"{nameof( AddGestureWhenTrueBehavior )} behavior cannot be used on multiple elements." );
            }

            // Non-View elements have no gesture recognizers, so the behavior does nothing on them.
            if ( !( bindable is View view ) )
            {
                return;
            }

            _element = view;

            // Follows the element's BindingContext so that a binding on Value uses the element's
            // data.
            SetBinding( BindingContextProperty, new Binding( nameof( _element.BindingContext ), source: _element ) );

            UpdateGestures();
        }

        protected override void OnDetachingFrom( NavigableElement bindable )
        {
            base.OnDetachingFrom( bindable );

            RemoveBinding( BindingContextProperty );
            // Clearing the context before UpdateGestures takes the recognizer off the view while
            // _element is still set.
            ClearValue( BindingContextProperty );

            UpdateGestures();

            _element = null;
        }

        /// <summary>
        /// Updates the gesture recognizers if the parameters of the behavior have been met.
        /// </summary>
        private void UpdateGestures()
        {
            if ( _element == null )
            {
                return;
            }

            var value = false;

            try
            {
                // Null or unconvertible values count as false, which removes the recognizer.
                value = Convert.ToBoolean( Value );
            }
            catch
            {
                // Ignore all errors.
            }

            if ( value )
            {
                // Compares by reference, so the same recognizer instance is never added twice.
                if ( !_element.GestureRecognizers.Any( gr => gr == GestureRecognizer ) )
                {
                    _element.GestureRecognizers.Add( GestureRecognizer );
                }
            }
            else
            {
                if ( _element.GestureRecognizers.Any( gr => gr == GestureRecognizer ) )
                {
                    _element.GestureRecognizers.Remove( GestureRecognizer );
                }
            }
        }

        /// <summary>
        /// The bindable property definition for the Value property.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ), typeof( object ), typeof( AddGestureWhenTrueBehavior ),
            null,
            BindingMode.OneWay,
            propertyChanged: ( bindable, oldValue, newValue ) =>
            {
                ( ( AddGestureWhenTrueBehavior ) bindable ).UpdateGestures();
            } );
    }
}
