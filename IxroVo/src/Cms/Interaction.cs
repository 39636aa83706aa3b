using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls.Xaml;

using IxroVo.Models;

namespace IxroVo.Cms
{
    /// <summary>
    /// Creates a marker for Gathering Agent interactions and allows for setting the properties on the document.
    /// </summary>
    [ContentProperty( nameof( Data ) )]
    public class Interaction : ContentView
    {
        /// <summary>
        /// Set once the interaction is saved; later triggers on this instance then return early.
        /// </summary>
        private bool _interactionPosted = false;

        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>The operation.</value>
        protected static readonly BindableProperty OperationProperty = BindableProperty.Create( nameof( Operation ), typeof( string ), typeof( Interaction ) );
        /// <summary>
        /// Required; a null or whitespace value skips the post.
        /// </summary>
        public string Operation
        {
            get { return ( string ) GetValue( OperationProperty ); }
            set { SetValue( OperationProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the channel identifier.
        /// </summary>
        /// <value>The channel identifier.</value>
        protected static readonly BindableProperty ChannelIdProperty = BindableProperty.Create( nameof( ChannelId ), typeof( int ), typeof( Interaction ), default( int ) );
        /// <summary>
        /// Required; zero counts as missing and skips the post.
        /// </summary>
        public int ChannelId
        {
            get { return ( int ) GetValue( ChannelIdProperty ); }
            set { SetValue( ChannelIdProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the component identifier.
        /// </summary>
        /// <value>The component identifier.</value>
        protected static readonly BindableProperty ComponentIdProperty = BindableProperty.Create( nameof( ComponentId ), typeof( int? ), typeof( Interaction ), null );
        /// <summary>
        /// Either this or ComponentName must be given for the post to happen.
        /// </summary>
        public int? ComponentId
        {
            get { return ( int? ) GetValue( ComponentIdProperty ); }
            set { SetValue( ComponentIdProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the name of the component.
        /// </summary>
        /// <value>The name of the component.</value>
        protected static readonly BindableProperty ComponentNameProperty = BindableProperty.Create( nameof( ComponentName ), typeof( string ), typeof( Interaction ), null );
        public string ComponentName
        {
            get { return ( string ) GetValue( ComponentNameProperty ); }
            set { SetValue( ComponentNameProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        /// <value>The entity identifier.</value>
        protected static readonly BindableProperty EntityIdProperty = BindableProperty.Create( nameof( EntityId ), typeof( int? ), typeof( Interaction ), null );
        public int? EntityId
        {
            get { return ( int? ) GetValue( EntityIdProperty ); }
            set { SetValue( EntityIdProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the summary.
        /// </summary>
        /// <value>The summary.</value>
        protected static readonly BindableProperty SummaryProperty = BindableProperty.Create( nameof( Summary ), typeof( string ), typeof( Interaction ), null );
        public string Summary
        {
            get { return ( string ) GetValue( SummaryProperty ); }
            set { SetValue( SummaryProperty, value ); }
        }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        protected static readonly BindableProperty DataProperty = BindableProperty.Create( nameof( Data ), typeof( string ), typeof( Interaction ), null );
        /// <summary>
        /// Content property, so text written inside the element in XAML lands here.
        /// </summary>
        public string Data
        {
            get { return ( string ) GetValue( DataProperty ); }
            set { SetValue( DataProperty, value ); }
        }

        /// <summary>
        /// Called when the handler of this control has changed.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // This is the last property being rendered since the XAML describes content
            // before all the properties. So trigger the reporting of the data once.
            if ( Handler != null )
            {
                // Runs off the UI thread so saving does not block rendering; the renderer can
                // change more than once, which the posted flag guards against.
                Task.Run( () => PostInteraction() );
            }
        }

        /// <summary>
        /// Posts the interaction to the Mobile Shell.
        /// </summary>
        private void PostInteraction()
        {
            // Make sure we have the necessary operation and summary.
            if ( Operation.IsNullOrWhiteSpace() || Summary.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Make sure we have the required parameters.
            if ( ChannelId == 0 || ( !ComponentId.HasValue && ComponentName.IsNullOrWhiteSpace() ) )
            {
                return;
            }

            // Safety check to make sure we never actually write the interaction twice.
            if ( _interactionPosted )
            {
                return;
            }
            // Marked before saving, so a failing save is not retried by a later trigger.
            _interactionPosted = true;

            // EntityId and Data are optional and passed through as they are.
            LocalInteractionService.SaveCustomInteraction( Operation, ChannelId, ComponentId, ComponentName, EntityId, Summary, Data );
        }
    }
}
