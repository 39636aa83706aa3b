using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

using System;
using System.Reflection;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Provides core access to various MAUI assemblies.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Provides core access to Microsoft.Maui.Controls.Element.
        /// </summary>
        public static class Element
        {
            /// <summary>
            /// Reflection's access to Microsoft.Maui.Controls.Element.ApplyStyleSheets().
            /// </summary>
            private static MethodInfo _applyStyleSheetsMethod;

            /// <summary>
            /// Provides access to ApplyStyleSheets() method.
            /// </summary>
            public static MethodInfo ApplyStyleSheetsMethod
            {
                // Looked up lazily and cached. If the member is not found, null is stored and the
                // lookup is retried on every access.
                get
                {
                    if ( _applyStyleSheetsMethod == null )
                    {
                        // Type.EmptyTypes selects only the parameterless overload.
                        _applyStyleSheetsMethod = typeof( Microsoft.Maui.Controls.Element ).GetMethod( "ApplyStyleSheets", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
                    }

                    return _applyStyleSheetsMethod;
                }
            }
        }

        /// <summary>
        /// Provides core access to Microsoft.Maui.Controls.Visualelement.
        /// </summary>
        public static class VisualElement
        {
            /// <summary>
            /// Reflection's access to Microsoft.Maui.Controls.Visualelement.OnUnfocus().
            /// </summary>
            private static MethodInfo _onUnfocus;

            /// <summary>
            /// Provides access to OnUnfocus() method.
            /// </summary>
            public static MethodInfo OnUnfocus
            {
                get
                {
                    if ( _onUnfocus == null )
                    {
                        // No signature is given, so more than one OnUnfocus overload would make
                        // GetMethod throw AmbiguousMatchException.
                        _onUnfocus = typeof( Microsoft.Maui.Controls.VisualElement ).GetMethod( "OnUnfocus", BindingFlags.Instance | BindingFlags.NonPublic );
                    }

                    return _onUnfocus;
                }
            }
        }

        /// <summary>
        /// Provides core access to Microsoft.Maui.Controls.StylePropertyAttribute.
        /// </summary>
        public static class StylePropertyAttribute
        {
            /// <summary>
            /// Reflection's access to Microsoft.Maui.Controls.StylePropertyAttribute.
            /// </summary>
            private static Type _type;

            /// <summary>
            /// Reflection's access to Microsoft.Maui.Controls.StylePropertyAttribute.PropertyOwnerType
            /// </summary>
            private static PropertyInfo _propertyOwnerType;

            /// <summary>
            /// Provides access to Microsoft.Maui.Controls.StylePropertyAttribute.
            /// </summary>
            public static Type Type
            {
                get
                {
                    if ( _type == null )
                    {
                        // The attribute type is not public, so its assembly is reached through the
                        // public StyleSheet type.
                        var resStyle = typeof( Microsoft.Maui.Controls.StyleSheets.StyleSheet );
                        _type = resStyle.Assembly.GetType( "Microsoft.Maui.Controls.StyleSheets.StylePropertyAttribute" );
                    }

                    return _type;
                }
            }

            /// <summary>
            /// Provides access to Microsoft.Maui.Controls.StylePropertyAttribute.PropertyOwnerType
            /// </summary>
            public static PropertyInfo PropertyOwnerType
            {
                get
                {
                    if ( _propertyOwnerType == null )
                    {
                        // This depends on Type above. If that lookup returned null, this line
                        // throws NullReferenceException.
                        _propertyOwnerType = Type.GetProperty( "PropertyOwnerType" );
                    }

                    return _propertyOwnerType;
                }
            }
        }

        /// <summary>
        /// Provides core access to Microsoft.Maui.Controls.Internals.Registrar.
        /// </summary>
        public static class Registrar
        {
            /// <summary>
            /// Reflection's access to Microsoft.Maui.Controls.Internals.Registrar.StyleProperties.
            /// </summary>
            private static PropertyInfo _styleProperties;

            /// <summary>
            /// Provides access to Microsoft.Maui.Controls.Internals.Registrar.StyleProperties.
            /// </summary>
            public static PropertyInfo StyleProperties
            {
                get
                {
                    if ( _styleProperties == null )
                    {
                        // This is a static property, so callers must pass null as the target to
                        // GetValue.
                        _styleProperties = typeof( Microsoft.Maui.Controls.Internals.Registrar ).GetProperty( "StyleProperties",
                            BindingFlags.NonPublic | BindingFlags.Static );
                    }

                    return _styleProperties;
                }
            }
        }

        /// <summary>
        /// Provides core access to Microsoft.Maui.Controls.ResourceDictionary.
        /// </summary>
        public static class ResourceDictionary
        {
            /// <summary>
            /// Reflection's access to Microsoft.Maui.Controls.ResourceDictionary.StyleSheets.
            /// </summary>
            private static PropertyInfo _styleSheets;

            /// <summary>
            /// Provides access to Microsoft.Maui.Controls.ResourceDictionary.StyleSheets.
            /// </summary>
            public static PropertyInfo StyleSheets
            {
                get
                {
                    if ( _styleSheets == null )
                    {
                        // This is an instance property, so callers must pass the
                        // ResourceDictionary itself as the target.
                        _styleSheets = typeof( Microsoft.Maui.Controls.ResourceDictionary ).GetProperty( "StyleSheets", BindingFlags.Instance | BindingFlags.NonPublic );
                    }

                    return _styleSheets;
                }
            }
        }
    }
}
