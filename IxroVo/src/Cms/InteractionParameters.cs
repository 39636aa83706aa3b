using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Enums;
using IxroVo.Models;

namespace IxroVo.Cms
{
    /// <summary>
    /// Contains the parameters that will be used when invoking the interaction command.
    /// </summary>
    [ContentProperty( nameof( Summary ) )]
    public class InteractionParameters : BindableObject, IMarkupExtension<InteractionParameters>
    {
        #region Bindable Properties

        /// <summary>
        /// Defaults to null. Operation is copied as-is into both Clone and ToLocalInteraction.
        /// </summary>
        public static readonly BindableProperty OperationProperty =
            BindableProperty.Create( nameof( Operation ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the operation identifier.
        /// </summary>
        /// <value>
        /// The operation identifier.
        /// </value>
        public string Operation
        {
            get { return ( string ) GetValue( OperationProperty ); }
            set { SetValue( OperationProperty, value ); }
        }

        public static readonly BindableProperty ChannelGuidProperty =
            BindableProperty.Create( nameof( ChannelGuid ), typeof( Guid? ), typeof( InteractionParameters ), default( Guid? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the channel unique identifier.
        /// </summary>
        /// <value>
        /// The channel unique identifier.
        /// </value>
        [System.ComponentModel.TypeConverter( typeof( Utilities.NullableGuidTypeConverter ) )]
        public Guid? ChannelGuid
        {
            get { return ( Guid? ) GetValue( ChannelGuidProperty ); }
            set { SetValue( ChannelGuidProperty, value ); }
        }

        public static readonly BindableProperty ChannelIdProperty =
            BindableProperty.Create( nameof( ChannelId ), typeof( int? ), typeof( InteractionParameters ), default( int? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the channel identifier.
        /// </summary>
        /// <value>
        /// The channel identifier.
        /// </value>
        public int? ChannelId
        {
            get { return ( int? ) GetValue( ChannelIdProperty ); }
            set { SetValue( ChannelIdProperty, value ); }
        }

        public static readonly BindableProperty ComponentIdProperty =
            BindableProperty.Create( nameof( ComponentId ), typeof( int? ), typeof( InteractionParameters ), default( int? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the component identifier.
        /// </summary>
        /// <value>
        /// The component identifier.
        /// </value>
        public int? ComponentId
        {
            get { return ( int? ) GetValue( ComponentIdProperty ); }
            set { SetValue( ComponentIdProperty, value ); }
        }

        public static readonly BindableProperty ComponentNameProperty =
            BindableProperty.Create( nameof( ComponentName ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the name of the component.
        /// </summary>
        /// <value>
        /// The name of the component.
        /// </value>
        public string ComponentName
        {
            get { return ( string ) GetValue( ComponentNameProperty ); }
            set { SetValue( ComponentNameProperty, value ); }
        }

        public static readonly BindableProperty ComponentEntityIdProperty =
            BindableProperty.Create( nameof( ComponentEntityId ), typeof( int? ), typeof( InteractionParameters ), default( int? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the component entity identifier.
        /// </summary>
        /// <value>
        /// The component entity identifier.
        /// </value>
        public int? ComponentEntityId
        {
            get { return ( int? ) GetValue( ComponentEntityIdProperty ); }
            set { SetValue( ComponentEntityIdProperty, value ); }
        }

        public static readonly BindableProperty EntityIdProperty =
            BindableProperty.Create( nameof( EntityId ), typeof( int? ), typeof( InteractionParameters ), default( int? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        /// <value>
        /// The entity identifier.
        /// </value>
        public int? EntityId
        {
            get { return ( int? ) GetValue( EntityIdProperty ); }
            set { SetValue( EntityIdProperty, value ); }
        }

        /// <summary>
        /// Summary is the content property, so text placed between the element's tags in XAML lands
        /// here.
        /// </summary>
        public static readonly BindableProperty SummaryProperty =
            BindableProperty.Create( nameof( Summary ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the summary.
        /// </summary>
        /// <value>
        /// The summary.
        /// </value>
        public string Summary
        {
            get { return ( string ) GetValue( SummaryProperty ); }
            set { SetValue( SummaryProperty, value ); }
        }

        public static readonly BindableProperty DataProperty =
            BindableProperty.Create( nameof( Data ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public string Data
        {
            get { return ( string ) GetValue( DataProperty ); }
            set { SetValue( DataProperty, value ); }
        }

        public static readonly BindableProperty RelatedEntityTypeIdProperty =
            BindableProperty.Create( nameof( RelatedEntityTypeId ), typeof( int? ), typeof( InteractionParameters ), default( int? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the related entity type identifier.
        /// </summary>
        /// <value>
        /// The related entity type identifier.
        /// </value>
        public int? RelatedEntityTypeId
        {
            get { return ( int? ) GetValue( RelatedEntityTypeIdProperty ); }
            set { SetValue( RelatedEntityTypeIdProperty, value ); }
        }

        public static readonly BindableProperty RelatedEntityIdProperty =
            BindableProperty.Create( nameof( RelatedEntityId ), typeof( int? ), typeof( InteractionParameters ), default( int? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the related entity identifier.
        /// </summary>
        /// <value>
        /// The related entity identifier.
        /// </value>
        public int? RelatedEntityId
        {
            get { return ( int? ) GetValue( RelatedEntityIdProperty ); }
            set { SetValue( RelatedEntityIdProperty, value ); }
        }

        public static readonly BindableProperty ChannelCustom1Property =
            BindableProperty.Create( nameof( ChannelCustom1 ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the channel custom1 value.
        /// </summary>
        /// <value>
        /// The channel custom1 value.
        /// </value>
        public string ChannelCustom1
        {
            get { return ( string ) GetValue( ChannelCustom1Property ); }
            set { SetValue( ChannelCustom1Property, value ); }
        }

        public static readonly BindableProperty ChannelCustom2Property =
            BindableProperty.Create( nameof( ChannelCustom2 ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the channel custom2 value.
        /// </summary>
        /// <value>
        /// The channel custom2 value.
        /// </value>
        public string ChannelCustom2
        {
            get { return ( string ) GetValue( ChannelCustom2Property ); }
            set { SetValue( ChannelCustom2Property, value ); }
        }

        public static readonly BindableProperty ChannelCustomIndexed1Property =
            BindableProperty.Create( nameof( ChannelCustomIndexed1 ), typeof( string ), typeof( InteractionParameters ), default( string ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the channel custom indexed1 value.
        /// </summary>
        /// <value>
        /// The channel custom indexed1 value.
        /// </value>
        public string ChannelCustomIndexed1
        {
            get { return ( string ) GetValue( ChannelCustomIndexed1Property ); }
            set { SetValue( ChannelCustomIndexed1Property, value ); }
        }

        /// <summary>
        /// Defaults to false. The flag travels through Clone but is not copied into a
        /// LocalInteraction, so it affects only the parameters object.
        /// </summary>
        public static readonly BindableProperty IsMultipleAllowedProperty =
            BindableProperty.Create( nameof( IsMultipleAllowed ), typeof( bool ), typeof( InteractionParameters ), false, BindingMode.OneWay );

        /// <summary>
        /// Gets or sets a value indicating whether multiple is allowed with
        /// the same parameters.
        /// </summary>
        /// <value><c>true</c> if multiple allowed; otherwise, <c>false</c>.</value>
        public bool IsMultipleAllowed
        {
            get { return ( bool ) GetValue( IsMultipleAllowedProperty ); }
            set { SetValue( IsMultipleAllowedProperty, value ); }
        }

        /// <summary>
        /// Not a bindable property and not settable from XAML. It is internal state that Clone
        /// carries over, so a copy keeps whether its source was already written.
        /// </summary>
        internal bool HasInteractionBeenWritten { get; set; }

        /// <summary>
        /// Defaults to Queued, so interactions are stored locally first unless a page asks for
        /// Immediate.
        /// </summary>
        public static readonly BindableProperty SendModeProperty =
            BindableProperty.Create( nameof( SendMode ), typeof( InteractionSendMode ), typeof( InteractionParameters ), InteractionSendMode.Queued, BindingMode.OneWay );

        /// <summary>
        /// Gets or sets sending mode of this interaction. 
        /// </summary>
        /// <value>
        /// If 'Queued', the interaction is saved to the local mobile database and later sent to the server. If 'Immediate', the interaction is sent directly to the server in real-time.
        /// </value>
        public InteractionSendMode SendMode
        {
            get { return (InteractionSendMode)GetValue( SendModeProperty ); }
            set { SetValue( SendModeProperty, value ); }
        }

        #endregion

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // A channel is identified by either its id or its Guid; one is enough.
            var hasChannel = ChannelId.HasValue || ChannelGuid.HasValue;
            // A component is identified by either its id or a name that has at least one
            // non-whitespace character. A blank name does not count.
            var hasComponent = ComponentId.HasValue || ComponentName.IsNotNullOrWhiteSpace();

            // Both a channel and a component are required. Having only one of them, or only entity
            // or summary data, makes the parameters invalid.
            return hasChannel && hasComponent;
        }

        /// <summary>
        /// Converts the provided markup parameters to a mobile interaction
        /// object that can be stored locally.
        /// </summary>
        /// <returns>An instance of <see cref="LocalInteraction"/> representing the mobile interaction to be recorded.</returns>
        public LocalInteraction ToLocalInteraction()
        {
            // This is a field-for-field copy of the interaction data. IsMultipleAllowed,
            // HasInteractionBeenWritten and SendMode are parameter settings rather than record
            // fields, so they are not copied. A new field added here must also be added to Clone
            // if copies should keep it.
            return new LocalInteraction
            {
                Operation = Operation,
                ChannelGuid = ChannelGuid,
                ChannelId = ChannelId,
                ComponentId = ComponentId,
                ComponentName = ComponentName,
                ComponentEntityId = ComponentEntityId,
                EntityId = EntityId,
                Summary = Summary,
                Data = Data,
                RelatedEntityTypeId = RelatedEntityTypeId,
                RelatedEntityId = RelatedEntityId,
                ChannelCustom1 = ChannelCustom1,
                ChannelCustom2 = ChannelCustom2,
                ChannelCustomIndexed1 = ChannelCustomIndexed1
            };
        }

        /// <summary>
        /// Creates an exact clone of these interaction parameters.
        /// </summary>
        /// <returns>An instance of <see cref="InteractionParameters"/>.</returns>
        public InteractionParameters Clone()
        {
            // The copy is a fresh object, so later changes to it do not affect this instance. It
            // includes HasInteractionBeenWritten, so a clone of already-written parameters still
            // reports them as written. SendMode is not assigned, so the clone starts at the Queued
            // default.
            return new InteractionParameters
            {
                Operation = Operation,
                ChannelGuid = ChannelGuid,
                ChannelId = ChannelId,
                ComponentId = ComponentId,
                ComponentName = ComponentName,
                ComponentEntityId = ComponentEntityId,
                EntityId = EntityId,
                Summary = Summary,
                Data = Data,
                RelatedEntityId = RelatedEntityId,
                RelatedEntityTypeId = RelatedEntityTypeId,
                ChannelCustom1 = ChannelCustom1,
                ChannelCustom2 = ChannelCustom2,
                ChannelCustomIndexed1 = ChannelCustomIndexed1,
                IsMultipleAllowed = IsMultipleAllowed,
                HasInteractionBeenWritten = HasInteractionBeenWritten
            };
        }

        #region IMarkupExtension<InteractionParameters>

        /// <inheritdoc/>
        public InteractionParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns this same instance, so the command receives exactly the values set in
            // markup. Every use of one element shares that object, which is why Clone exists for
            // callers that need their own copy.
            return this;
        }

        /// <summary>
        /// Explicit implementation for the XAML loader's non-generic interface; it yields the same
        /// object as the typed overload.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            // Forwarding keeps both ProvideValue paths returning the same result.
            return ( this as IMarkupExtension<InteractionParameters> ).ProvideValue( serviceProvider );
        }

        #endregion
    }
}
