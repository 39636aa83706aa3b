/*
 * Holds the inputs for showing an action panel: a title, a cancel title, an optional destructive
 * button and a list of other buttons. The buttons are kept on this object's binding context, so
 * their bindings resolve against the same data as the panel's own properties. The object returns
 * itself as the extension value.
 */
using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Action for showing a action panel.
    /// </summary>
    [ContentProperty( "Buttons" )]
    public class ShowActionPanelParameters : BindableObject, IMarkupExtension<ShowActionPanelParameters>
    {
        #region Properties

        /// <summary>
        /// The title property.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create( nameof( Title ),
            typeof( string ),
            typeof( ShowActionPanelParameters ),
            null,
            BindingMode.TwoWay );

        public string Title
        {
            get { return ( string ) GetValue( TitleProperty ); }
            set { SetValue( TitleProperty, value ); }
        }

        /// <summary>
        /// The CancelTitle property.
        /// </summary>
        public static readonly BindableProperty CancelTitleProperty = BindableProperty.Create( nameof( CancelTitle ),
            typeof( string ),
            typeof( ShowActionPanelParameters ),
            null,
            BindingMode.TwoWay );

        public string CancelTitle
        {
            get { return ( string ) GetValue( CancelTitleProperty ); }
            set { SetValue( CancelTitleProperty, value ); }
        }

        /// <summary>
        /// The DestructiveButton property.
        /// </summary>
        public static readonly BindableProperty DestructiveButtonProperty = BindableProperty.Create( nameof( DestructiveButton ),
            typeof( ActionPanelButton ),
            typeof( ShowActionPanelParameters ),
            null,
            BindingMode.TwoWay );

        /// <summary>
        /// May stay null; the context change override only touches it when it is set.
        /// </summary>
        public ActionPanelButton DestructiveButton
        {
            get { return ( ActionPanelButton ) GetValue( DestructiveButtonProperty ); }
            set { SetValue( DestructiveButtonProperty, value ); }
        }

        /// <summary>
        /// The XAML content property, so child elements are added to this list, which starts empty
        /// rather than null.
        /// </summary>
        public ICollection<ActionPanelButton> Buttons { get; set; } = new List<ActionPanelButton>();

        #endregion

        /// <summary>
        /// Pushes the new context to the destructive button and to each listed button. Buttons
        /// added, or a destructive button assigned, after the last context change get no context
        /// until it changes again, because nothing watches the list or the property.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if ( DestructiveButton != null )
            {
                SetInheritedBindingContext( DestructiveButton, BindingContext );
            }

            foreach ( var buttons in Buttons )
            {
                SetInheritedBindingContext( buttons, BindingContext );
            }
        }

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns></returns>
        public ShowActionPanelParameters ProvideValue( IServiceProvider serviceProvider )
        {
            return this;
        }

        /// <summary>
        /// Forwards to the typed method, so the loader gets this instance.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( ( IMarkupExtension<ShowActionPanelParameters> ) this ).ProvideValue( serviceProvider );
        }
    }
}
