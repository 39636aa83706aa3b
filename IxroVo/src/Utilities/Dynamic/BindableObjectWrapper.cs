using System;
using System.Reflection;
using System.Collections.Concurrent;
using System.ComponentModel;

using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// Takes an object that implements INotifyPropertyChanged and wraps it
    /// in a BindableObject that can be used in XAML bindings. Provides
    /// support for One and Two Way bindings.
    /// </summary>
    public abstract class BindableObjectWrapper : BindableObject, IReflectableType
    {
        #region Fields

        /// <summary>
        /// Holds a weak reference to the base object that we are wrapping.
        /// This allows us to access the object and still not cause GC leaks
        /// or prevent the object from being disposed at the right time.
        /// </summary>
        protected readonly WeakReference<object> _baseObject;

        /// <summary>
        /// Holds the property information for the properties we have already
        /// seen to prevent repeated PropertyInfo lookups.
        /// </summary>
        private readonly ConcurrentDictionary<string, PropertyInfo> _infos = new ConcurrentDictionary<string, PropertyInfo>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableObjectWrapper"/> class.
        /// </summary>
        /// <param name="baseObject">The object to be wrapped.</param>
        public BindableObjectWrapper( object baseObject )
        {
            // Only a weak reference is held here. The event subscription below makes the base
            // object refer to the wrapper, not the reverse.
            _baseObject = new WeakReference<object>( baseObject );

            if ( baseObject is INotifyPropertyChanged inpc )
            {
                inpc.PropertyChanged += BaseObject_PropertyChanged;
            }
        }

        #endregion

        #region IReflectableType implementation

        /// <summary>
        /// Gets the type information for this object. This is required so we can
        /// provide the accessors for the properties so the compiled bindings will work.
        /// </summary>
        /// <returns>The parameter <see cref="TypeInfo"/> object.</returns>
        public System.Reflection.TypeInfo GetTypeInfo()
        {
            return new DynamicTypeInfo( name =>
            {
                // Results are cached per name, including null. A name that failed to resolve, for
                // example after the base object was collected, keeps resolving to null.
                return _infos.GetOrAdd( name, key =>
                {
                    // This is us.
                    var ourProperty = GetType().GetProperty( key );

                    // If we have an override, use it.
                    if ( ourProperty != null && ourProperty.DeclaringType.IsSubclassOf( typeof( BindableObjectWrapper ) ) )
                    {
                        return ourProperty;
                    }

                    // Try to get a valid PropertyInfo object. This is the object that has
                    // the getter/setter we want to proxy to. However because of the underlying
                    // object could go away, we need to check everything.
                    PropertyInfo realProperty = null;

                    // If the base object is already gone no property can be found and the name
                    // resolves to null.
                    if ( _baseObject.TryGetTarget( out var baseObject ) )
                    {
                        realProperty = baseObject.GetType().GetProperty( key );
                    }

                    if ( realProperty == null )
                    {
                        return null;
                    }

                    // Return a custom object that handles all the details of exposing this
                    // other property for us.
                    return new DynamicPropertyInfo( typeof( BindableObjectWrapper ), key, realProperty.PropertyType, realProperty.CanRead ? obj =>
                    {
                        return GetBaseProperty( realProperty );
                    } : ( Func<object, object> ) null, realProperty.CanWrite ? ( obj, value ) =>
                    {
                        SetBaseProperty( realProperty, value );
                    } : ( Action<object, object> ) null );
                } );
            } );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the property value from the underlying object.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <returns>The value of the property.</returns>
        /// <exception cref="System.ObjectDisposedException"><paramref name="_baseObject"/> has already been garbage collected.</exception>
        private object GetBaseProperty( PropertyInfo propertyInfo )
        {
            // Fails with ObjectDisposedException once the wrapped object has been collected.
            if ( _baseObject.TryGetTarget( out var baseObject ) )
            {
                return propertyInfo.GetValue( baseObject );
            }
            throw new ObjectDisposedException( nameof( _baseObject ) );
        }

        /// <summary>
        /// Sets the property value on the underlying object.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <param name="value">The value to be set.</param>
        /// <exception cref="System.ObjectDisposedException"><paramref name="_baseObject"/> has already been garbage collected.</exception>
        private void SetBaseProperty( PropertyInfo propertyInfo, object value )
        {
            if ( _baseObject.TryGetTarget( out var baseObject ) )
            {
                propertyInfo.SetValue( baseObject, value );
                return;
            }
            throw new ObjectDisposedException( nameof( _baseObject ) );
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the PropertyChanged event of the BaseObject control.
        /// This forwards all the notifications from the underlying object
        /// so that we can properly notify the user of any changes.
        /// </summary>
        /// <param name="sender">The <see cref="System.Object" /> instance containing the event data.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void BaseObject_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // The name is forwarded unchanged, so bindings on the wrapper refresh for the same
            // property.
            OnPropertyChanged( e.PropertyName );
        }

        #endregion
    }
}
