using System;
using System.Collections.Generic;

using Humanizer;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides the parameters for the Callback command.
    /// </summary>
    [ContentProperty( nameof( Parameters ) )]
    public class CallbackParameters : BindableObject, IMarkupExtension<CallbackParameters>
    {
        /// <summary>
        /// Identifies the <see cref="Name"/> property.
        /// </summary>
        public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof( Name ), typeof( string ), typeof( CallbackParameters ), null );

        /// <summary>
        /// Gets or sets the name of the callback to be invoked.
        /// </summary>
        /// <value>
        /// The name of the callback to be invoked.
        /// </value>
        public string Name
        {
            // The name is kept as given; nothing here checks that a callback by that name exists.
            get => ( string ) GetValue( NameProperty );
            set => SetValue( NameProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Validator"/> property.
        /// </summary>
        public static readonly BindableProperty ValidatorProperty = BindableProperty.Create(nameof( Validator ), typeof( Validator ), typeof( CallbackParameters ), null );

        /// <summary>
        /// Gets or sets the validator to follow before running the callback.
        /// This includes setting the error notifications should this callback not pass the validator check.
        /// </summary>
        /// <value>
        /// The validator to follow before running the callback.
        /// </value>
        public Validator Validator
        {
            get => ( Validator ) GetValue( ValidatorProperty );
            set => SetValue( ValidatorProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Notification"/> property.
        /// </summary>
        public static readonly BindableProperty NotificationProperty = BindableProperty.Create(nameof( Notification ), typeof( NotificationBox ), typeof( CallbackParameters ), null );

        /// <summary>
        /// Gets or sets an optional error notification to use should this callback fail. Alternatively this can be set using the Validator property.
        /// </summary>
        /// <value>
        /// An optional error notification to use should this callback fail.
        /// </value>
        public NotificationBox Notification
        {
            get => ( NotificationBox ) GetValue( NotificationProperty );
            set => SetValue( NotificationProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="Passive"/> property.
        /// </summary>
        public static readonly BindableProperty PassiveProperty = BindableProperty.Create(nameof( Passive ), typeof( bool ), typeof( CallbackParameters ), false );

        /// <summary>
        /// Gets or sets a flag indicating if any errors produced by this action should be suppressed.
        /// </summary>
        /// <value>
        /// A flag indicating if any errors produced by this action should be suppressed.
        /// </value>
        public bool Passive
        {
            // Defaults to false, so errors are reported unless this flag is set.
            get => ( bool ) GetValue( PassiveProperty );
            set => SetValue( PassiveProperty, value );
        }

        /// <inheritdoc/>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Parameters is read-only and created with the object, so it is never null here.
            // Because a List raises no events, parameters added after the context is set only get
            // it on the next change. Validator and Notification are not handed this context here.
            foreach ( var parameter in Parameters )
            {
                SetInheritedBindingContext( parameter, BindingContext );
            }
        }

        /// <inheritdoc/>
        public CallbackParameters ProvideValue( IServiceProvider serviceProvider ) => this;

        /// <inheritdoc/>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider ) => ( this as IMarkupExtension<CallbackParameters> ).ProvideValue( serviceProvider );

        /// <summary>
        /// Gets or sets the parameters to be sent to the callback.
        /// </summary>
        /// <value>
        /// The parameters to be sent to the callback.
        /// </value>
        public List<Parameter> Parameters { get; } = new List<Parameter>();
    }
}
