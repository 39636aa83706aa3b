/*
 * Holds the inputs for an action that sets a property on a view: the target view, a property name,
 * a value of any type and a collection of parameter objects. Parameter items are kept on this
 * object's binding context so bindings inside them resolve against the same data. The constructor,
 * the Properties setter, the binding context override and the collection change handler each push
 * the current context to items or clear it from removed ones. The object is its own markup
 * extension value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Action for setting a property value on a view.
    /// </summary>
    [ContentProperty( "Properties" )]
    public class SetViewPropertyParameters : BindableObject, IMarkupExtension<SetViewPropertyParameters>
    {
        #region Properties

        /// <summary>
        /// The view property.
        /// </summary>
        public static readonly BindableProperty ViewProperty = BindableProperty.Create( nameof( View ),
            typeof( View ),
            typeof( SetViewPropertyParameters ),
            null,
            BindingMode.TwoWay );

        public View View
        {
            get { return ( View ) GetValue( ViewProperty ); }
            set { SetValue( ViewProperty, value ); }
        }

        /// <summary>
        /// The name property.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create( nameof( Name ),
            typeof( string ),
            typeof( SetViewPropertyParameters ),
            null,
            BindingMode.TwoWay );

        public string Name
        {
            get { return ( string ) GetValue( NameProperty ); }
            set { SetValue( NameProperty, value ); }
        }

        public static readonly BindableProperty ValueProperty = BindableProperty.Create( nameof( Value ),
            typeof( object ),
            typeof( SetViewPropertyParameters ),
            null,
            BindingMode.TwoWay );

        public object Value
        {
            get { return GetValue( ValueProperty ); }
            set { SetValue( ValueProperty, value ); }
        }

        // State backing field for Properties property.
        private ICollection<Parameter> _properties;

        /// <summary>
        /// Replacing the collection first clears the inherited context from every old item, then
        /// gives each new item the current one. The loops cast each item to BindableObject, so a
        /// null collection is allowed but every item must derive from it.
        /// </summary>
        public ICollection<Parameter> Properties
        {
            get { return _properties; }
            set
            {
                if ( _properties != null )
                {
                    foreach ( BindableObject bindable in _properties )
                    {
                        SetInheritedBindingContext( bindable, null );
                    }
                }
                // A replacement collection is not subscribed to change events, so only the
                // collection made in the constructor passes the context to items added later.
                _properties = value;
                if ( _properties != null )
                {
                    foreach ( BindableObject bindable in _properties )
                    {
                        SetInheritedBindingContext( bindable, BindingContext );
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Starts with an empty observable collection whose change events keep added items in step
        /// with the binding context. Assigning the backing field directly skips the setter, which
        /// would have nothing to detach.
        /// </summary>
        public SetViewPropertyParameters()
        {
            ObservableCollection<Parameter> properties = new ObservableCollection<Parameter>();
            properties.CollectionChanged += Properties_CollectionChanged;
            _properties = properties;
        }

        /// <summary>
        /// Runs after the context changes, so every current item gets the new context; without this
        /// loop, items would keep the context they had when added.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if ( _properties != null )
            {
                foreach ( BindableObject bindable in _properties )
                {
                    SetInheritedBindingContext( bindable, BindingContext );
                }
            }
        }

        private void Properties_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Move needs nothing, since the same items stay in the collection. On Reset, as raised
            // by ObservableCollection.Clear, both item lists are null, so no item is detached.
            switch ( e.Action )
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    if ( e.NewItems != null )
                    {
                        foreach ( object view in e.NewItems )
                        {
                            SetInheritedBindingContext( ( BindableObject ) view, BindingContext );
                        }
                    }
                    if ( e.OldItems != null )
                    {
                        foreach ( object view in e.OldItems )
                        {
                            SetInheritedBindingContext( ( BindableObject ) view, null );
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns></returns>
        public SetViewPropertyParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( ( IMarkupExtension<SetViewPropertyParameters> ) this ).ProvideValue( serviceProvider );
        }
    }
}
