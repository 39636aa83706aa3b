/*
 * Walks the MAUI element tree in both directions. Upward searches follow Parent links to the
 * nearest ancestor of a type or one implementing IRockField. Downward searches either use the
 * AlohaKit VisualTreeHelper or read each element's Content or Children property through
 * reflection. The reflective searches treat an element with a Content property as having that one
 * child, and otherwise read its Children collection, so both content views and layouts are
 * covered. No state is kept, and each call walks the tree afresh.
 */
using System.Reflection;
using AlohaKit.Animations.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.ExtensionMethods
{
    public static class ElementExtensions
    {
        /// <summary>
        /// The search starts at the parent, so the element itself is never returned even if it is a
        /// T. Null means no ancestor matched.
        /// </summary>
        public static T GetFirstParentOfType<T>( this Element element ) where T : Element
        {
            Element parent = element.Parent;
            while ( parent != null )
            {
                if ( parent is T )
                {
                    return parent as T;
                }
                parent = parent.Parent;
            }
            return null;
        }

        /// <summary>
        /// Results are typed as Element rather than T, so callers cast them themselves.
        /// </summary>
        public static IEnumerable<Element> GetDescendants<T>( this Element element ) where T : Element
        {
            return VisualTreeHelper.GetChildren<T>( element );
        }

        public static bool ContainsChildViewOfType<T>( this Element element ) where T : View
        {
            return VisualTreeHelper.GetChildren<T>( element ).Any();
        }

        public static bool ContainsChildView( this Element element, View view )
        {
            return VisualTreeHelper.GetChildren<View>( element ).Any( v => v == view );
        }

        /// <summary>
        /// The walk stops at the first ancestor that is not a View, such as a Page, because the
        /// cast yields null there. An ancestor T above that point is never reached.
        /// </summary>
        public static View GetParentViewOfType<T>( this Element element ) where T : View
        {
            var parent = element.Parent as View;

            while ( parent != null )
            {
                if ( parent is T )
                {
                    return parent;
                }
                parent = parent.Parent as View;
            }

            return null;
        }

        /// <summary>
        /// Same upward walk as GetParentViewOfType, but it matches IRockField and returns the
        /// nearest ancestor View that implements it.
        /// </summary>
        public static View GetParentRockFieldView( this Element element )
        {
            var parent = element.Parent as View;

            while ( parent != null )
            {
                if ( parent is IxroVo.UI.IRockField )
                {
                    return parent;
                }
                parent = parent.Parent as View;
            }

            return null;
        }

        /// <summary>
        /// Finds any children that implement an interface contained by this element.
        /// </summary>
        /// <param name="element">The parent element.</param>
        /// <param name="interfaceType">The type of interface to locate.</param>
        /// <returns>An <see cref="IEnumerable{Element}"/> that enumerates only the children.</returns>
        public static IEnumerable<Element> GetChildrenWithInterface( this Element element, Type interfaceType )
        {
            // Because this is an iterator, the check runs when enumeration begins, not when the
            // method is called.
            if ( interfaceType is null || !interfaceType.IsInterface )
            {
                throw new ArgumentException( "Provided type is not an interface.", nameof( interfaceType ) );
            }

            var props = element.GetType().GetRuntimeProperties();

            // A Content property takes precedence: when one exists, Children is never read, and a
            // null or non-Element Content ends the search with nothing.
            var childProperty = props.FirstOrDefault( w => w.Name == "Content" );

            if ( childProperty != null )
            {
                if ( childProperty.GetValue( element ) is not Element content )
                {
                    yield break;
                }

                // Order is depth-first, and each match is yielded before its own descendants. For
                // example, a ContentView holding a Grid that contains an Entry yields the Grid, if
                // it matches, and then the Entry.
                if ( interfaceType.IsAssignableFrom( content.GetType() ) )
                {
                    yield return content;
                }

                foreach ( var child in GetChildrenWithInterface( content, interfaceType ) )
                {
                    yield return child;
                }
            }
            else
            {
                var children = props.FirstOrDefault( w => w.Name == "Children" );
                if ( children != null )
                {
                    // Children is read as IEnumerable<IView>. Items that are not an Element are
                    // skipped without descending into them.
                    var childrenCollection = children.GetValue( element ) as IEnumerable<IView>;
                    foreach ( var child in childrenCollection )
                    {
                        if ( child is Element childElement )
                        {
                            if ( interfaceType.IsAssignableFrom( childElement.GetType() ) )
                            {
                                yield return childElement;
                            }

                            foreach ( var grandChildElement in GetChildrenWithInterface( childElement, interfaceType ) )
                            {
                                yield return grandChildElement;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the immediate children of the type specified by <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">The type of child elements to look for.</typeparam>
        /// <param name="element">The parent element.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> where T is of type <typeparamref name="T"/></returns>
        public static IEnumerable<T> GetImmediateChildren<T>( this Element element ) where T : Element
        {
            // Unlike GetChildrenWithInterface, this looks one level down only and never recurses.
            var props = element.GetType().GetRuntimeProperties();

            var childProperty = props.FirstOrDefault( w => w.Name == "Content" );

            if ( childProperty != null )
            {
                if ( childProperty.GetValue( element ) is not Element content )
                {
                    yield break;
                }

                if ( content is T )
                {
                    yield return content as T;
                }
            }
            else
            {
                var children = props.FirstOrDefault( w => w.Name == "Children" );

                // A type with neither a Content nor a Children property has no children by this
                // method's reckoning, so the sequence is empty.
                if ( children is null )
                {
                    yield break;
                }

                // Children is read as a plain enumerable, since most layouts type it as views
                // rather than as T; only the children that are T are yielded.
                var childrenCollection = children.GetValue( element ) as System.Collections.IEnumerable;

                if ( childrenCollection is null )
                {
                    yield break;
                }

                foreach ( var child in childrenCollection )
                {
                    if ( child is Element childElement )
                    {
                        if ( childElement is T )
                        {
                            yield return childElement as T;
                        }
                    }
                }
            }
        }
    }
}
