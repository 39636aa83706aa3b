/*
 * Holds the inputs for a content-sharing action as a XAML markup extension: a title, text, a uri
 * and a flag for sharing as a file. Each is a two-way bindable property, so values can come from
 * bindings and flow back to their source. The object returns itself as the extension value,
 * keeping its bindings live.
 */
using System;
using System.Dynamic;

using Microsoft.Maui.Controls;

using Microsoft.Maui.Controls.Xaml;

using RestSharp;

namespace IxroVo.Cms
{
    /// <summary>
    /// Action for sharing content.
    /// </summary>
    public class ShareContentParameters : BindableObject, IMarkupExtension<ShareContentParameters>
    {
        #region Properties

        /// <summary>
        /// The title property.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create( nameof( Title ),
            typeof( string ),
            typeof( ShareContentParameters ),
            null,
            BindingMode.TwoWay );

        public string Title
        {
            get { return ( string ) GetValue( TitleProperty ); }
            set { SetValue( TitleProperty, value ); }
        }

        /// <summary>
        /// The text property.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create( nameof( Text ),
            typeof( string ),
            typeof( ShareContentParameters ),
            null,
            BindingMode.TwoWay );

        /// <summary>
        /// Null by default like Title, so readers must allow for unset text.
        /// </summary>
        public string Text
        {
            get { return ( string ) GetValue( TextProperty ); }
            set { SetValue( TextProperty, value ); }
        }

        /// <summary>
        /// The uri property.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create( nameof( Uri ),
            typeof( string ),
            typeof( ShareContentParameters ),
            null,
            BindingMode.TwoWay );

        /// <summary>
        /// Stored as a string, not a System.Uri, so no parsing or validation happens here; it
        /// starts as null.
        /// </summary>
        public string Uri
        {
            get { return ( string ) GetValue( UriProperty ); }
            set { SetValue( UriProperty, value ); }
        }

        /// <summary>
        /// The ShareAsFile property.
        /// </summary>
        public static readonly BindableProperty ShareAsFileProperty = BindableProperty.Create( nameof( ShareAsFile ),
            typeof( bool ),
            typeof( ShareContentParameters ),
            false,
            BindingMode.TwoWay );

        /// <summary>
        /// Defaults to false; the getter casts the stored object back to bool.
        /// </summary>
        public bool ShareAsFile
        {
            get { return ( bool ) GetValue( ShareAsFileProperty ); }
            set { SetValue( ShareAsFileProperty, value ); }
        }
        #endregion

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns></returns>
        public ShareContentParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        /// <summary>
        /// Called through the non-generic interface by the XAML loader; it forwards to the typed
        /// method, so both give back this instance.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( ( IMarkupExtension<ShareContentParameters> ) this ).ProvideValue( serviceProvider );
        }
    }
}
