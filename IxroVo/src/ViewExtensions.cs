using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Maui.Controls;
using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo
{
    /// <summary>
    /// Extensions that apply to the <see cref="View"/> class.
    /// </summary>
    public static class ViewExtensions
    {
        #region CSS Class Methods

        /// <summary>
        /// Adds one or more css classes to an existing element's StyleClass
        /// </summary>
        /// <param name="view"></param>
        /// <param name="cssClass">The style class to add to this element.</param>
        /// <param name="reloadStyles">Whether the element should update its styles after adding this style class. Disable if making multiple changes.</param>
        /// <returns></returns>
        public static T AddCssClass<T>( this T view, string cssClass, bool reloadStyles = true )
            where T : NavigableElement
        {
            var madeChanges = false;
            // When StyleClass is non-null, that same list is changed in place and then assigned
            // back.
            var styleClasses = view.StyleClass ?? new List<string>();

            // Several classes can be passed separated by spaces; any already present are skipped.
            foreach ( var css in cssClass.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                if ( !styleClasses.Contains( css ) )
                {
                    styleClasses.Add( css );
                    madeChanges = true;
                }
            }

            if ( madeChanges )
            {
                view.StyleClass = styleClasses;

                // Styles are only reloaded once the view is attached, since before that there are
                // no ancestor style sheets.
                if ( reloadStyles && view.Parent != null )
                {
                    ReloadCssStyles( view );
                }
            }

            return view;
        }

        /// <summary>
        /// Removes one or more css classes from an existing element's StyleClass
        /// </summary>
        /// <param name="view"></param>
        /// <param name="cssClass">The style class to remove from this element.</param>
        /// <param name="reloadStyles">Whether the element should update its styles after removing this style class. Disable if making multiple changes.</param>
        public static T RemoveCssClass<T>( this T view, string cssClass, bool reloadStyles = true )
            where T : NavigableElement
        {
            var madeChanges = false;

            if ( view.StyleClass != null )
            {
                // A copy is edited, so the list the view holds is left untouched until it is
                // assigned.
                var styleClasses = new List<string>( view.StyleClass );

                foreach ( var css in cssClass.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) )
                {
                    if ( styleClasses.Contains( css ) )
                    {
                        // Remove takes out only the first match; a class listed twice keeps one
                        // copy.
                        styleClasses.Remove( css );
                        madeChanges = true;
                    }
                }

                if ( madeChanges )
                {
                    view.StyleClass = styleClasses;
                }
            }

            if ( reloadStyles && madeChanges && view.Parent != null )
            {
                ReloadCssStyles( view );
            }

            return view;
        }

        /// <summary>
        /// Tells whether the element has a specific style class in its StyleClass list.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="cssClass">The style class to check.</param>
        public static bool HasCssClass( this NavigableElement view, string cssClass )
        {
            // The match is exact and case-sensitive, and only one class is checked, with no
            // splitting on spaces.
            return view.StyleClass != null && view.StyleClass.Contains( cssClass );
        }

        /// <summary>
        /// Toggles the presence of one or more classes from an existing element's StyleClass
        /// </summary>
        /// <param name="view"></param>
        /// <param name="cssClass">The style class to toggle for this element.</param>
        public static T ToggleCssClass<T>( this T view, string cssClass ) where T : NavigableElement
        {
            var styleClasses = view.StyleClass?.ToList() ?? new List<string>();

            // A class named twice in the argument flips twice and so ends up as it was.
            var splitClasses = cssClass.Split( [' '], StringSplitOptions.RemoveEmptyEntries );

            foreach ( var css in splitClasses )
            {
                if ( styleClasses.Contains( css ) )
                {
                    styleClasses.Remove( css );
                }
                else
                {
                    styleClasses.Add( css );
                }
            }

            // Unlike add and remove, this always assigns and reloads, even when nothing changed.
            view.StyleClass = styleClasses;

            if ( view.Parent != null )
            {
                ReloadCssStyles( view );
            }

            return view;
        }

        /// <summary>
        /// Tests if the element has an outer ScrollView in its parent chain.
        /// </summary>
        /// <param name="element">The element to check</param>
        /// <returns>True if this element has an outer scroll view type</returns>
        public static bool HasOuterScrollView(this Element element)
        {
            if ( element == null )
            {
                return false;
            }

            var parent = element.Parent;

            while ( parent != null )
            {
                // The match is on the exact type, so subclasses of these scroll views are not
                // found.
                if ( _scrollViewTypes.Contains( parent.GetType() ) )
                {
                    return true;
                }

                parent = parent.Parent;
            }

            return false;
        }

        private static readonly List<Type> _scrollViewTypes = new()
        {
            typeof(Microsoft.Maui.Controls.ScrollView),
            typeof(ListView),
            typeof(CollectionView),
            typeof(IxroVo.Cms.ScrollView)
        };

        /// <summary>
        /// Searches the element and all of its ancestors for a collection of style sheets and applies that collection to the current element.
        /// </summary>
        /// <param name="element">The element to have its Page Styles reloaded.</param>
        public static void ReloadCssStyles( this Element element )
        {
            // The style sheet method is called through reflection, so the helper breaks if that
            // member changes.
            ReflectionHelper.Element.ApplyStyleSheetsMethod.Invoke( element, [] );
        }

        #endregion

        #region Auto CSS Class Methods

        /// <summary>
        /// Automatically updates the navigation element's css styles based on whether dark mode is enabled.
        /// </summary>
        /// <param name="navigableElement"></param>
        public static void UpdateDarkModeCss( this NavigableElement navigableElement )
        {
            if ( PlatformUtils.Current.DarkMode )
            {
                // Calling this again on a theme change adds or removes the class to match the
                // current mode.
                navigableElement.AddCssClass( "dark-mode" );
            }
            else
            {
                navigableElement.RemoveCssClass( "dark-mode" );
            }
        }

        /// <summary>
        /// Automatically updates the navigation element's css styles based on the current platform and whether it is a phone or tablet.
        /// </summary>
        /// <param name="navigableElement"></param>
        public static void UpdateDeviceTypeCss( this NavigableElement navigableElement )
        {
            // Platforms other than Android and iOS get no platform class, but every device gets
            // either phone or tablet.
            if ( AppState.Current.DeviceData.DevicePlatform == Rock.Common.Mobile.Enums.DevicePlatform.Android )
            {
                navigableElement.AddCssClass( "android" );
            }
            else if ( AppState.Current.DeviceData.DevicePlatform == Rock.Common.Mobile.Enums.DevicePlatform.iOS )
            {
                navigableElement.AddCssClass( "ios" );
            }

            if ( AppState.Current.DeviceData.DeviceType == Rock.Common.Mobile.Enums.DeviceType.Phone )
            {
                navigableElement.AddCssClass( "phone" );
            }
            else
            {
                navigableElement.AddCssClass( "tablet" );
            }
        }

        #endregion

        /// <summary>
        /// Searches all of the ancestors for the first XamPage and returns it.
        /// </summary>
        /// <param name="view">The starting element to search for Page ancestors.</param>
        public static Page GetXamPage( this View view )
        {
            // The search starts with the view itself, unlike ClosestAncestor, which starts at the
            // parent.
            Element element = view;

            while ( element != null )
            {
                if ( element is Page page )
                {
                    return page;
                }

                element = element.Parent;
            }

            return null;
        }

        /// <summary>
        /// Searches all of the ancestors for the first RockPageView and returns it.
        /// </summary>
        /// <param name="view">The starting element to search for RockPageView ancestors.</param>
        public static RockPageView GetRockPageView( this View view)
        {
            Element element = view;

            while ( element != null )
            {
                if ( element is RockPageView page )
                {
                    return page;
                }

                element = element.Parent;
            }

            return null;
        }

        /// <summary>
        /// Searches all of the ancestors for the first instance of the requested class type.
        /// </summary>
        /// <typeparam name="T">The type of the class to be searched for.</typeparam>
        /// <param name="element">The starting element to search for ancestors.</param>
        public static T ClosestAncestor<T>( this Element element ) where T : Element
        {
            if ( element == null )
            {
                return null;
            }

            // The element itself is never returned, even if it is a T.
            var parent = element.Parent;

            while ( parent != null )
            {
                if ( parent is T self )
                {
                    return self;
                }

                parent = parent.Parent;
            }

            return null;
        }

        /// <summary>
        /// Searches for the RockPageView in the element's ancestors. If found, resolves the Lava merge fields
        /// through its view model, otherwise processes the source string normally.
        /// </summary>
        /// <param name="element">The element whose ancestors are searched.</param>
        /// <param name="source">The source string to be processed for Lava Merge fields.</param>
        /// <param name="mergeFields">Any additional required merge fields.</param>
        public static string ResolveViewModelMergeFieldsSafely( this Element element, string source, IDictionary<string, object> mergeFields )
        {
            var viewModel = element.ClosestAncestor<RockPageView>();

            if( viewModel != null )
            {
                // A RockPageView is found, but its ViewModel is used without a null check.
                return viewModel.ViewModel.ResolveMergeFields(source, mergeFields);
            }

            return source.ResolveMergeFields( mergeFields );
        }

        /// <summary>
        /// Maui does not always set inheritance of bindings. For example if a parent view is being templated inside a
        /// list, the child elements will not properly inherited the new binding context and will stick to the first
        /// one it received. This sets up a binding change listener for when a new binding context arrives and
        /// will manually set the binding context. Otherwise binding requests to this element will come back null.
        /// </summary>
        /// <param name="element"></param>
        public static void SetupBindingContextInheritance( this Element element )
        {
            // Get a list of any command parameters that were specified.
            var commandParameters = element
                .GetType()
                .GetProperties( BindingFlags.Public | BindingFlags.Instance )
                .Where( a => a.Name.EndsWith( "CommandParameter" ) )
                .Select( a => a.Name )
                .ToList();

            // Only listen for binding context changes if there is something to update.
            if ( commandParameters.Any() || ( element is VisualElement visualElement && visualElement.Resources.Any() ) )
            {
                // Check if we have pre existing binding context.
                ApplyCustomInheritedBindingContext( element, commandParameters );

                // Setup listener to automatically detect binding context change and manually apply it.
                element.BindingContextChanged += ( b, _2 ) => ApplyCustomInheritedBindingContext( element, commandParameters );
            }

            // handle any gestures on the element itself (but not a gestures child)
            if ( element is View view )
            {
                // Recognizers already attached get the same handling, and each one listens to its
                // own context changes.
                foreach( var gestureChild in view.GestureRecognizers )
                {
                    if ( gestureChild is GestureRecognizer gestureRecognizer )
                    {
                        SetupBindingContextInheritance( gestureRecognizer );
                    }
                }

                // handle any additions of new gestures after creation.
                if ( view.GestureRecognizers is System.Collections.Specialized.INotifyCollectionChanged collectionChanged )
                {
                    // Recognizers added later are covered too. The lambda holds the view, so it
                    // lives as long as the collection does.
                    collectionChanged.CollectionChanged += ( s, args ) =>
                    {
                        // We don't need to do anything for removals since we don't have any reference.
                        // Our change event is already loose, so it isn't going to prevent garbage collection.

                        if ( args.NewItems != null )
                        {
                            foreach ( var child in args.NewItems )
                            {
                                if ( child is GestureRecognizer gestureRecognizer )
                                {
                                    SetupBindingContextInheritance( gestureRecognizer );
                                }
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Applies the inherited binding context to the root element.
        /// </summary>
        /// <param name="element">The element to receive the new binding context.</param>
        /// <param name="commandParameters">The list of command parameters that should be updated.</param>
        private static void ApplyCustomInheritedBindingContext( Element element, List<string> commandParameters )
        {
            foreach ( var commandParameter in commandParameters )
            {
                // The value is read by property name, since the list was built from public
                // instance properties ending in "CommandParameter".
                var command = element.GetPropertyValue( commandParameter );

                if( command is BindableObject bindable )
                {
                    BindableObject.SetInheritedBindingContext( bindable, element.BindingContext );
                }
            }

            // Visual elements can have resources that will not inherit binding context so
            // manually set it for them.
            if ( element is VisualElement visualElement && visualElement.Resources != null )
            {
                foreach ( var resource in visualElement.Resources.Values )
                {
                    if ( resource is BindableObject bindable )
                    {
                        BindableObject.SetInheritedBindingContext( bindable, element.BindingContext );
                    }
                }
            }
        }

        /// <summary>
        /// Tests if any of the element's ancestors are a cover sheet page.
        /// </summary>
        /// <param name="element">The element to check</param>
        /// <returns>True if any ancestor is a cover sheet page</returns>
        public static bool IsInCoverSheet( this Element element )
        {
            if ( element == null )
            {
                return false;
            }

            var parent = element.Parent;

            while ( parent != null )
            {
                if ( parent is Page page && page.HasCssClass( "cover-sheet" ) )
                {
                    return true;
                }

                parent = parent.Parent;
            }

            return false;
        }
    }
}
