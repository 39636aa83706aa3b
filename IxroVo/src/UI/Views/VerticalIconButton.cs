using System;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.UI.Behaviors;
using IxroVo.Utilities;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Button with an vertical icon and label used for contact methods like emailing and calling.
    /// </summary>
    public class VerticalIconButton : StyledBorderView
    {
        // Normal field as we don't want to trigger a full `ConfigureContent` refresh.
        private bool _isEnabled = true;

        /// <summary>
        /// Gets or sets the FontAwesome icon class.
        /// </summary>
        public string IconClass
        {
            get { return ( string ) GetValue( IconClassProperty ); }
            set { SetValue( IconClassProperty, value ); }
        }

        /// <summary>
        /// IconClass, Text, Command and CommandParameter need no change callback, since the built
        /// children bind to them directly. Only TextClass is copied in once as a class, so changing
        /// it needs a rebuild.
        /// </summary>
        public static readonly BindableProperty IconClassProperty =
            BindableProperty.Create( nameof( IconClass ), typeof( string ), typeof( VerticalIconButton ) );

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get { return ( string ) GetValue( TextProperty ); }
            set { SetValue( TextProperty, value ); }
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create( nameof( Text ), typeof( string ), typeof( VerticalIconButton ) );

        /// <summary>
        /// Gets or sets the tap command.
        /// </summary>
        public ICommand Command
        {
            get { return ( ICommand ) GetValue( CommandProperty ); }
            set { SetValue( CommandProperty, value ); }
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( VerticalIconButton ) );

        /// <summary>
        /// Gets or sets the tap command's parameter.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue( CommandParameterProperty ); }
            set { SetValue( CommandParameterProperty, value ); }
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( VerticalIconButton ) );

        /// <summary>
        /// Gets or sets the custom CSS class to be applied to the text.
        /// </summary>
        public string TextClass
        {
            get { return ( string ) GetValue( TextClassProperty ); }
            set { SetValue( TextClassProperty, value ); }
        }

        public static readonly BindableProperty TextClassProperty =
            BindableProperty.Create( nameof( TextClass ), typeof( string ), typeof( VerticalIconButton ), propertyChanged: ( bindable, oldValue, newValue ) =>
            {
                var view = bindable as VerticalIconButton;
                // This rebuilds the whole content. It does nothing while the view has no parent.
                view.ConfigureContent();
            } );

        /// <inheritdoc/>
        public VerticalIconButton()
        {
            // -1 leaves both sizes unrequested, so the layout and the CSS classes decide them.
            HeightRequest = -1;
            WidthRequest = -1;

            this.AddCssClass( "bg-interface-soft rounded py-4", true );
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Parent is null when the view is removed, so there is nothing to build.
            if ( Parent != null )
            {
                ConfigureContent();
            }
        }

        /// <summary>
        /// Configures the content for the view.
        /// </summary>
        private void ConfigureContent()
        {
            // Until the view has a parent, nothing is built. A TextClass change made before that
            // is picked up when OnParentSet calls this method.
            if ( Parent == null )
            {
                return;
            }

            HorizontalOptions = LayoutOptions.Fill;

            this.AddCssClass( "contact-button" );

            // Add CSS behaviors.
            ApplyCssBehaviors();

            var verticalLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                },
                RowSpacing = 2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }.AddCssClass( "contact-button-layout" );

            // Add tap gesture recognizer for command.
            if ( _isEnabled )
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // Both bindings use this view as their source, so a later change of Command or
                // CommandParameter reaches the recognizer without a rebuild.
                tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandProperty, new Binding( nameof( Command ), source: this ) );
                tapGestureRecognizer.SetBinding( TapGestureRecognizer.CommandParameterProperty, new Binding( nameof( CommandParameter ), source: this ) );

                verticalLayout.GestureRecognizers.Add( tapGestureRecognizer );
            }

            // Add icon and text.
            verticalLayout.Add( GetIcon() );
            // Column 0, row 1 puts the caption under the icon, which sits in row 0.
            verticalLayout.Add( GetLabel(), 0, 1 );

            Content = verticalLayout;
        }

        /// <summary>
        /// Apply CSS behaviors based on conditions.
        /// </summary>
        private void ApplyCssBehaviors()
        {
            // Add a CSS behavior to add the disabled CSS class if the button is disabled.
            var disabledBehavior = new AddCssClassWhenTrue
            {
                ClassName = "contact-button-disabled",
            };
            // This binding and the enabled one below use opposite values of IsEnabled. Each
            // behavior adds its class only while its value is true, so the two classes track
            // opposite states.
            disabledBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty, new Binding( nameof( IsEnabled ), converter: new InverseBooleanConverter(), source: this ) );
            Behaviors.Add( disabledBehavior );

            // Add a CSS behavior to add the enabled CSS class if the button is enabled.
            var enabledBehavior = new AddCssClassWhenTrue
            {
                ClassName = "contact-button-enabled",
            };
            enabledBehavior.SetBinding( AddCssClassWhenTrue.ValueProperty, new Binding( nameof( IsEnabled ), source: this ) );
            Behaviors.Add( enabledBehavior );
        }

        /// <summary>
        /// Gets the icon element for this view.
        /// </summary>
        /// <returns></returns>
        private Icon GetIcon()
        {
            var icon = new Icon
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IconFamily = IconFamily.FontAwesomeSolid
            }.AddCssClass( "contact-button-icon" );

            // A null or whitespace TextClass adds no extra class. Otherwise the same class goes on
            // both the icon and the label.
            if ( TextClass.IsNotNullOrWhiteSpace() )
            {
                icon.AddCssClass( TextClass );
            }

            icon.SetBinding( Icon.IconClassProperty, new Binding( nameof( IconClass ), source: this ) );

            return icon;
        }

        /// <summary>
        /// Gets the label element for this view.
        /// </summary>
        /// <returns></returns>
        private Label GetLabel()
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
            }
            .AddCssClass( "contact-button-text" );

            label.SetBinding( Label.TextProperty, new Binding( nameof( Text ), source: this ) );
            // When Text is null or whitespace the label is hidden, leaving the icon alone in its
            // auto-sized row.
            label.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( Text ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: this ) );

            if ( TextClass.IsNotNullOrWhiteSpace() )
            {
                label.AddCssClass( TextClass );
            }

            return label;
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( IsEnabled ) )
            {
                // Keep the field in step before rebuilding, because ConfigureContent reads the
                // field to decide whether to attach a tap recognizer. A disabled button gets none,
                // so taps do nothing whatever the command's CanExecute returns.
                _isEnabled = IsEnabled;

                ConfigureContent();
            }
        }
    }

    /// <summary>
    /// This type adds no members and behaves exactly like VerticalIconButton.
    /// </summary>
    [Obsolete( "Kept for old styling. Use VerticalIconButton instead." )]
    public class ContactButton : VerticalIconButton
    {
    }
}
