using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    #region Parameter Classes

    /// <summary>
    /// Extend the <see cref="IMarkupExtension"/> to describe a URL to open in a browser.
    /// </summary>
    [ContentProperty( nameof( Parameters ) )]
    public class OpenBrowserParameters : BindableObject, IMarkupExtension<OpenBrowserParameters>
    {
        /// <summary>
        /// The Url property.
        /// </summary>
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create( nameof( Url ), typeof( string ), typeof( OpenBrowserParameters ) );

        /// <summary>
        /// Gets or sets the url.
        /// </summary>
        public string Url
        {
            get => (string)GetValue( UrlProperty );
            set => SetValue( UrlProperty, value );
        }

        /// <summary>
        /// Gets the list of parameters.
        /// </summary>
        public System.Collections.Generic.List<Parameter> Parameters { get; } = new System.Collections.Generic.List<Parameter>();

        /// <inheritdoc cref="BindableObject.OnBindingContextChanged()"/>
        protected override void OnBindingContextChanged()
        {
            // The base call runs first so this object's own bindings refresh before the context is
            // pushed to the children.
            base.OnBindingContextChanged();

            // Propagate the BindingContext to the child parameters.
            foreach ( var item in Parameters )
            {
                // Child parameters are not in the visual tree, so without this their bindings
                // would never see the page's context and bound values would stay unset.
                SetInheritedBindingContext( item, BindingContext );
            }
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        public OpenBrowserParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // The extension is its own value: markup builds the object, sets Url and Parameters,
            // and this hands back that same instance.
            return this;
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            // Routes the non-generic markup call through the typed overload so XAML gets the same
            // instance back; the cast is needed because the typed method is reached through its
            // interface.
            return ( this as IMarkupExtension<OpenBrowserParameters> ).ProvideValue( serviceProvider );
        }
    }

    /// <summary>
    /// Open a browser to a specified URL.
    /// </summary>
    public class OpenExternalBrowserParameters : OpenBrowserParameters, IMarkupExtension<OpenExternalBrowserParameters>
    {
        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        public new OpenExternalBrowserParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // The 'new' modifier hides the base method so the typed interface returns this
            // subclass; the instance is returned as is, so markup-set Url and Parameters carry
            // through.
            return this;
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            // Re-implements the non-generic interface so XAML resolving this subclass calls the
            // typed overload here, not the base one, and gets an OpenExternalBrowserParameters
            // back.
            return ( this as IMarkupExtension<OpenExternalBrowserParameters> ).ProvideValue( serviceProvider );
        }
    }

    /// <summary>
    /// Extend the <see cref="IMarkupExtension"/> to allow us to add <see cref="PageEventParameters"/>.
    /// </summary>
    [ContentProperty( nameof( Parameters ) )]
    public class PageEventParameters : BindableObject, IMarkupExtension<PageEventParameters>
    {
        /// <summary>
        /// The Event property.
        /// </summary>
        public static readonly BindableProperty EventProperty =
            BindableProperty.Create( nameof( Event ), typeof( string ), typeof( PageEventParameters ) );

        /// <summary>
        /// Gets or sets the Page Event.
        /// </summary>
        public string Event
        {
            get => ( string ) GetValue( EventProperty );
            set => SetValue( EventProperty, value );
        }

        /// <summary>
        /// Gets the list of parameters.
        /// </summary>
        public System.Collections.Generic.List<Parameter> Parameters { get; } = new System.Collections.Generic.List<Parameter>();

        /// <inheritdoc cref="BindableObject.OnBindingContextChanged()"/>
        protected override void OnBindingContextChanged()
        {
            // Base handling must run before propagation so Event bindings resolve against the new
            // context too.
            base.OnBindingContextChanged();

            // Propagate the BindingContext to the child parameters.
            foreach ( var item in Parameters )
            {
                // Each Parameter gets the context as inherited, so a context set directly on a
                // child is not overwritten.
                SetInheritedBindingContext( item, BindingContext );
            }
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        public PageEventParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns the configured instance so the Event name and child Parameters set in markup
            // travel with it.
            return this;
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( this as IMarkupExtension<PageEventParameters> ).ProvideValue( serviceProvider );
        }
    }

    /// <summary>
    /// Extend the <see cref="IMarkupExtension"/> to describe a location to show on a map.
    /// </summary>
    public class MapAddressParameters : BindableObject, IMarkupExtension<MapAddressParameters>
    {
        /// <summary>
        /// The name property name.
        /// </summary>
        public static readonly BindableProperty NameProperty =
            BindableProperty.Create( nameof( Name ), typeof( string ), typeof( MapAddressParameters ), string.Empty );

        /// <summary>
        /// The latitude property
        /// </summary>
        public static readonly BindableProperty LatitudeProperty =
            BindableProperty.Create( nameof( Latitude ), typeof( double? ), typeof( MapAddressParameters ) );

        /// <summary>
        /// The longitude property
        /// </summary>
        public static readonly BindableProperty LongitudeProperty =
            BindableProperty.Create( nameof( Longitude ), typeof( double? ), typeof( MapAddressParameters ) );

        /// <summary>
        /// The address property
        /// </summary>
        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create( nameof( Address ), typeof( string ), typeof( MapAddressParameters ), string.Empty );

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            // Defaults to an empty string rather than null when markup leaves the name out.
            get => ( string ) GetValue( NameProperty );
            set => SetValue( NameProperty, value );
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public string Address
        {
            // Empty by default, so an omitted address reads as an empty string, not null.
            get => ( string ) GetValue( AddressProperty );
            set => SetValue( AddressProperty, value );
        }

         /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        public double? Latitude
        {
            // Stays null unless set in markup, since the property has no default, so null means no
            // coordinate was supplied.
            get => ( double? ) GetValue( LatitudeProperty );
            set => SetValue( LatitudeProperty, value );
        }

         /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        public double? Longitude
        {
            // Null by default, like Latitude; treat a coordinate as present only when both values
            // have been set.
            get => ( double? ) GetValue( LongitudeProperty );
            set => SetValue( LongitudeProperty, value );
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        public MapAddressParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns this instance unchanged; no check is made that an address or coordinates
            // were given.
            return this;
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( this as IMarkupExtension<MapAddressParameters> ).ProvideValue( serviceProvider );
        }
    }

    /// <summary>
    /// Extend the <see cref="PlayVideoParameters"/> to allow us to add a <see cref="PlayAudioParameters"/>.
    /// </summary>
    public class PlayAudioParameters : PlayVideoParameters, IMarkupExtension<PlayAudioParameters>
    {
        // Bindable properties
        /// <summary>
        /// The thumbnail of the media
        /// </summary>
        public static readonly BindableProperty ThumbnailSourceProperty =
            BindableProperty.Create( nameof( ThumbnailSource ), typeof( string ), typeof( PlayAudioParameters ), string.Empty );

        /// <summary>
        /// The thumbnail of the media
        /// </summary>
        public string ThumbnailSource
        {
            // Empty string by default, so readers never get null when no thumbnail is given.
            get => ( string ) GetValue( ThumbnailSourceProperty );
            set => SetValue( ThumbnailSourceProperty, value );
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        public new PlayAudioParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns the instance itself so the thumbnail and inherited video settings set in
            // markup stay on the object the action receives.
            return this;
        }

        /// <inheritdoc cref="IMarkupExtension.ProvideValue(IServiceProvider)"/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            // Re-implementation of the non-generic interface is needed so the subclass's typed
            // overload is used rather than the one inherited from PlayVideoParameters.
            return ( this as IMarkupExtension<PlayAudioParameters> ).ProvideValue( serviceProvider );
        }
    }

    #endregion
}
