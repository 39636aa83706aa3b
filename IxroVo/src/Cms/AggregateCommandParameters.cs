/*
 * Keeps a set of CommandReference objects, filled as XAML content or assigned whole, and used as a
 * markup extension that returns itself. Each reference's inherited binding context is kept equal
 * to this object's own. It is pushed to the references at three points: when the Commands
 * collection is replaced, when an observable collection raises change events, and when this
 * object's own binding context changes. A new instance starts with an empty ObservableCollection
 * that is already subscribed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using Humanizer;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides the parameters needed to run multiple commands.
    /// </summary>
    [ContentProperty( nameof( Commands ) )]
    public class AggregateCommandParameters : BindableObject, IMarkupExtension<AggregateCommandParameters>
    {
        /// <summary>
        /// Can be null after the setter is given null, so every loop over it checks for null first.
        /// </summary>
        private ICollection<CommandReference> _commands;

        /// <summary>
        /// Gets or sets a collection of commands to run.
        /// </summary>
        /// <value>
        /// A collection of commands to run.
        /// </value>
        public ICollection<CommandReference> Commands
        {
            get
            {
                return _commands;
            }
            set
            {
                // Clears the context on the old items before the swap, so references that are no
                // longer held stop carrying this object's data.
                if ( _commands != null )
                {
                    foreach ( var command in _commands )
                    {
                        SetInheritedBindingContext( command, null );
                    }
                }

                // Unsubscribes from the old collection; otherwise later edits to a replaced
                // collection would still change context through this object.
                if ( _commands is INotifyCollectionChanged oldObservable )
                {
                    oldObservable.CollectionChanged -= Commands_CollectionChanged;
                }

                _commands = value;

                if ( _commands is INotifyCollectionChanged newObservable )
                {
                    newObservable.CollectionChanged += Commands_CollectionChanged;
                }

                // A collection that does not raise change events only gets context here and in
                // OnBindingContextChanged, so items added to it later are not updated.
                if ( _commands != null )
                {
                    foreach ( var command in _commands )
                    {
                        SetInheritedBindingContext( command, BindingContext );
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateCommandParameters"/> class.
        /// </summary>
        public AggregateCommandParameters()
        {
            var collection = new ObservableCollection<CommandReference>();
            // The constructor subscribes itself because it assigns the field directly and never
            // runs the setter.
            collection.CollectionChanged += Commands_CollectionChanged;
            _commands = collection;
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if ( _commands != null )
            {
                foreach ( var command in _commands )
                {
                    SetInheritedBindingContext( command, BindingContext );
                }
            }
        }

        private void Commands_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // A Move action goes to the default branch and returns, since the moved items keep
            // their context.
            switch ( e.Action )
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Replace:
                    // A Replace fills both lists, so incoming items get the current context and
                    // outgoing items are set to null.
                    if ( e.NewItems != null )
                    {
                        foreach ( CommandReference item in e.NewItems )
                        {
                            SetInheritedBindingContext( item, BindingContext );
                        }
                    }

                    if ( e.OldItems != null )
                    {
                        foreach ( CommandReference item in e.OldItems )
                        {
                            SetInheritedBindingContext( item, null );
                        }
                    }
                    break;

                default:
                    return;
            }
        }

        /// <inheritdoc/>
        public AggregateCommandParameters ProvideValue( IServiceProvider serviceProvider ) => this;

        /// <inheritdoc/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider ) => ( this as IMarkupExtension<AggregateCommandParameters> ).ProvideValue( serviceProvider );
    }
}
