using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// A markup extension that converts a simple set of parameters into a CreateEntitySetAndNavigateAction instance.
    /// </summary>
    public class CreateEntitySetAndNavigateParameters : BindableObject, IMarkupExtension<CreateEntitySetAndNavigateParameters>
    {
        #region Properties

        /// <summary>
        /// The name of the parameter that will contain the entity set's unique identifier.
        /// After the created entity set can be looked up by using this parameter name.
        /// </summary>
        /// <value>
        /// The name of the query string parameter. The default value is "EntitySetGuid".
        /// </value>
        public string QueryStringParameterKey
        {
            // With no value set this returns "EntitySetGuid", the parameter name the target page
            // reads the set's identifier from.
            get { return ( string ) GetValue( QueryStringParameterKeyProperty ); }
            set { SetValue( QueryStringParameterKeyProperty, value ); }
        }

        /// <summary>
        /// The name of the parameter that will contain the entity set's unique identifier.
        /// After the created entity set can be looked up by using this parameter name.
        /// </summary>
        public static BindableProperty QueryStringParameterKeyProperty =
            BindableProperty.Create( nameof( QueryStringParameterKey ), typeof( string ), typeof( CreateEntitySetAndNavigateParameters ), "EntitySetGuid" );

        /// <summary>
        /// How much time in minutes before the entity set expires and is deleted.
        /// </summary>
        /// <value>
        /// The time to expire in minutes. The default value is 15.
        /// </value>
        public int TimeToExpire
        {
            // Measured in minutes; with no value set this returns 15.
            get { return ( int ) GetValue( TimeToExpireProperty ); }
            set { SetValue( TimeToExpireProperty, value ); }
        }

        /// <summary>
        /// How much time in minutes before the entity set expires and is deleted.
        /// </summary>
        public static BindableProperty TimeToExpireProperty =
            BindableProperty.Create( nameof( TimeToExpire ), typeof( int ), typeof( CreateEntitySetAndNavigateParameters ), 15 );

        /// <summary>
        /// The unique identifier of the entity type in Rock.
        /// </summary>
        /// <value>
        /// The entity type unique identifier.
        /// </value>
        [TypeConverter( typeof( Utilities.NullableGuidTypeConverter ) )]
        public Guid? EntityTypeGuid
        {
            // Null means no entity type was given in markup; the type converter allows the
            // attribute to be left empty.
            get { return ( Guid? ) GetValue( EntityTypeGuidProperty ); }
            set { SetValue( EntityTypeGuidProperty, value ); }
        }

        /// <summary>
        /// The unique identifier of the entity type in Rock.
        /// </summary>
        public static BindableProperty EntityTypeGuidProperty =
            BindableProperty.Create( nameof( EntityTypeGuid ), typeof( Guid? ), typeof( CreateEntitySetAndNavigateParameters ) );

        /// <summary>
        /// The unique identifiers of the entities in the entity set.
        /// </summary>
        /// <value>
        /// The entity item unique identifiers.
        /// </value>
        public List<string> EntityItemGuids
        {
            // A defaultValueCreator gives each instance its own empty list. A shared default
            // instance would leak identifiers added in markup across every parameters object.
            get { return ( List<string> ) GetValue( EntityItemGuidsProperty ); }
            set { SetValue( EntityItemGuidsProperty, value ); }
        }

        /// <summary>
        /// Gets or sets a command to invoke when the template page navigation is completed.
        /// </summary>
        /// <value>
        /// The navigate command to be invoked.
        /// </value>
        public CommandReference NavigateCommand
        {
            get { return ( CommandReference ) GetValue( NavigateCommandProperty ); }
            set { SetValue( NavigateCommandProperty, value ); }
        }

        /// <summary>
        /// Gets or sets a command to invoke when the template page navigation is completed.
        /// </summary>
        public static BindableProperty NavigateCommandProperty =
            BindableProperty.Create( nameof( NavigateCommand ), typeof( CommandReference ), typeof( CreateEntitySetAndNavigateParameters ) );

        /// <summary>
        /// The unique identifiers of the entities in the entity set.
        /// </summary>
        public static BindableProperty EntityItemGuidsProperty =
            BindableProperty.Create( nameof( EntityItemGuids ), typeof( List<string> ), typeof( CreateEntitySetAndNavigateParameters ), defaultValueCreator: v => new List<string>() );

        #endregion

        #region Methods

        /// <summary>
        /// Called by XAML parser during parsing of {local:CreateEntitySetAndNavigateParameters} markup.
        /// </summary>
        /// <param name="serviceProvider">The service provider to request services from.</param>
        /// <returns>A CreateEntitySetAndNavigateParameters instance that represents this markup extension.</returns>
        public CreateEntitySetAndNavigateParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // This object itself is the value, so any bindings set on its properties stay live
            // after parsing instead of being captured once into a copy.
            return this;
        }

        /// <summary>
        /// Called by XAML parser during parsing of {local:CreateEntitySetAndNavigateParameters} markup.
        /// </summary>
        /// <param name="serviceProvider">The service provider to request services from.</param>
        /// <returns>A CreateEntitySetAndNavigateParameters instance that represents this markup extension.</returns>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            // The non-generic interface call is forwarded to the generic overload so both paths
            // hand the parser this same instance.
            return ( ( IMarkupExtension<CreateEntitySetAndNavigateParameters> ) this ).ProvideValue( serviceProvider );
        }

        /// <summary>
        /// Indicates that the binding context has changed so the bindable objects
        /// can use it to set their own binding context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The base call runs first so BindingContext is already updated before it is handed on
            // to the command.
            base.OnBindingContextChanged();

            // NavigateCommand is optional and defaults to null, so there is nothing to pass the
            // context to when the markup omits it.
            if ( NavigateCommand != null )
            {
                // NavigateCommand is a CommandReference rather than a child element, so it never
                // receives this object's binding context on its own. Passing it down here lets
                // bindings inside the command resolve against the same context as the page markup.
                BindableObject.SetInheritedBindingContext( NavigateCommand, BindingContext );
            }
        }

        #endregion
    }
}
