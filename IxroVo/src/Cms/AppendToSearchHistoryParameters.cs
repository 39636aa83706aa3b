using System;
using System.Collections.Generic;
using System.ComponentModel;

using Humanizer;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides the parameters needed to run the AppendToSearchHistory command.
    /// </summary>
    [ContentProperty( nameof( Parameters ) )]
    public class AppendToSearchHistoryParameters : BindableObject, IMarkupExtension<AppendToSearchHistoryParameters>
    {
        /// <summary>
        /// Identifies the <see cref="Guid"/> property.
        /// </summary>
        public static readonly BindableProperty GuidProperty = BindableProperty.Create(nameof( Guid ), typeof( Guid ), typeof( AppendToSearchHistoryParameters ), null );

        /// <summary>
        /// Gets or sets the identifier of the page these parameters apply to. This is typically
        /// the same as the page being displayed at the time. Use this to override the
        /// behavior to support inter-page navigation.
        ///
        /// Defaults to the Guid of the current page.
        /// </summary>
        /// <value>
        /// The unique identifier of the page these parameters apply to.
        /// </value>
        [TypeConverter( typeof(GuidTypeConverter) )]
        public Guid Guid
        {
            // The getter unboxes straight to Guid, so the stored value must never be null.
            get => ( Guid ) GetValue( GuidProperty );
            set => SetValue( GuidProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Parameters"/> property.
        /// </summary>
        public static readonly BindableProperty ParametersProperty = BindableProperty.Create(nameof( Parameters ), typeof( List<Parameter> ), typeof( AppendToSearchHistoryParameters ), null, defaultValueCreator: ( bindable ) => new List<Parameter>() );

        /// <summary>
        /// Gets or sets the parameters to be added to the history entry.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        public List<Parameter> Parameters
        {
            // The default value creator gives each instance its own list. A single shared default
            // list would let parameters added on one instance show up on every other.
            get => ( List<Parameter> ) GetValue( ParametersProperty );
            set => SetValue( ParametersProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="DetailKey"/> property.
        /// </summary>
        public static readonly BindableProperty DetailKeyProperty = BindableProperty.Create(nameof( DetailKey ), typeof( string ), typeof( AppendToSearchHistoryParameters ), null );

        /// <summary>
        /// Gets or sets the key to use to obtain a string detail for inclusion in search history provided by template
        ///
        /// Defaults to no value.
        /// </summary>
        public string DetailKey
        {
            // Null by default, meaning no detail key is used.
            get => ( string ) GetValue( DetailKeyProperty );
            set => SetValue( DetailKeyProperty, value );
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A List raises no change events, so parameters added after the binding context is set
            // receive it only on the next context change. Setting Parameters to null makes this
            // loop throw.
            foreach ( var parameter in Parameters )
            {
                SetInheritedBindingContext( parameter, BindingContext );
            }
        }

        /// <inheritdoc/>
        public AppendToSearchHistoryParameters ProvideValue( IServiceProvider serviceProvider ) => this;

        /// <inheritdoc/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider ) => ( this as IMarkupExtension<AppendToSearchHistoryParameters> ).ProvideValue( serviceProvider );
    }
}
