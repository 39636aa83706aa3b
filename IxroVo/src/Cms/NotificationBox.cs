using IxroVo;
using IxroVo.Utilities;

namespace IxroVo.Cms
{
    /// <summary>
    /// Displays information about a notification to the user.
    /// </summary>
    [ContentProperty( nameof( Text ) )]
    public class NotificationBox : UI.Views.StyledBorderView
    {
        /// <summary>
        /// The labels are only created once the box has a parent. Before that HeaderLabel and
        /// TextLabel are null, so a type change made earlier is applied later by ConfigureControl
        /// instead.
        /// </summary>
        private static void NotificationTypeChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is NotificationBox nb && nb.Parent != null )
            {
                nb.UpdateCssClass();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if this notification box should
        /// automatically be hidden if the Text is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [automatic hide]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoHide { get; set; } = true;

        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create( nameof( HeaderText ), typeof( string ), typeof( NotificationBox ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the header text of the notification box.
        /// </summary>
        /// <value>
        /// The header text.
        /// </value>
        public string HeaderText
        {
            get => ( string ) GetValue( HeaderTextProperty );
            set => SetValue( HeaderTextProperty, value );
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create( nameof( Text ), typeof( string ), typeof( NotificationBox ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the notification text, this is the primary text to
        /// display to the user.
        /// </summary>
        /// <value>
        /// The text to be displayed to the user.
        /// </value>
        public string Text
        {
            get => ( string ) GetValue( TextProperty );
            set => SetValue( TextProperty, value );
        }

        public static readonly BindableProperty NotificationTypeProperty = BindableProperty.Create( nameof( NotificationType ), typeof( NotificationType ), typeof( NotificationBox ), NotificationType.Information, BindingMode.TwoWay, propertyChanged: NotificationTypeChanged );

        /// <summary>
        /// Gets or sets the type of the notification.
        /// </summary>
        /// <value>
        /// The type of the notification.
        /// </value>
        public NotificationType NotificationType
        {
            get => ( NotificationType ) GetValue( NotificationTypeProperty );
            set => SetValue( NotificationTypeProperty, value );
        }

        /// <summary>
        /// Gets the label that displays the header text of the notification box.
        /// </summary>
        /// <value>
        /// The label that displays the header text.
        /// </value>
        protected Label HeaderLabel { get; private set; }

        /// <summary>
        /// Gets the label that displays the notification text.
        /// </summary>
        /// <value>
        /// The label that displays the notification text.
        /// </value>
        protected Label TextLabel { get; private set; }

        /// <summary>
        /// Handles when the parent for this control is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Content is null only before the first configuration. Re-parenting the box therefore
            // never builds a second set of labels or adds a second set of bindings.
            if ( Parent != null && Content == null )
            {
                ConfigureControl();
            }
        }

        /// <summary>
        /// Configures this control and it's child controls as needed.
        /// </summary>
        private void ConfigureControl()
        {
            // The square corners and "alert p-16" classes set the base look. The type-specific
            // classes are layered on top by UpdateCssClass.
            CornerRadius = 0;
            this.AddCssClass( "alert p-16" );

            //
            // Add the auto hide binding if enabled.
            //
            if ( AutoHide )
            {
                // AutoHide is read only here, at configuration time. Changing it after the box is
                // parented has no effect on the binding.
                SetBinding( IsVisibleProperty, new Binding( nameof( Text ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: this ) );
            }

            //
            // Create the header label.
            //
            HeaderLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Fill
            }.AddCssClass( "alert-heading" );
            HeaderLabel.SetBinding( Label.TextProperty, new Binding( nameof( HeaderText ), source: this ) );
            // The header label collapses when HeaderText is blank, so a message-only box does not
            // leave an empty bold line.
            HeaderLabel.SetBinding( IsVisibleProperty, new Binding( nameof( HeaderText ), converter: new StringIsNotNullOrWhiteSpaceConverter(), source: this ) );

            //
            // Create the text label.
            //
            TextLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill
            }.AddCssClass( "alert-message" );
            TextLabel.SetBinding( Label.TextProperty, new Binding( nameof( Text ), source: this ) );

            //
            // Add a wrapper for the labels.
            //
            var wrapper = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            wrapper.Add( HeaderLabel );
            wrapper.Add( TextLabel );

            Content = wrapper;

            // Applies the initial NotificationType. Any type set before parenting was skipped by
            // the change callback.
            UpdateCssClass();
        }

        /// <summary>
        /// Updates the CSS class based on the current NotificationType.
        /// </summary>
        protected void UpdateCssClass()
        {
            // Every known type class is stripped before one is added. Switching types therefore
            // never leaves two color schemes applied at once.
            this.RemoveCssClass( "alert-info bg-info-soft" )
                .RemoveCssClass( "alert-success bg-success-soft" )
                .RemoveCssClass( "alert-warning bg-warning-soft" )
                .RemoveCssClass( "alert-validation" )
                .RemoveCssClass( "alert-primary bg-primary-soft" )
                .RemoveCssClass( "alert-secondary bg-secondary-soft" )
                .RemoveCssClass( "alert-dark" )
                .RemoveCssClass( "alert-light" )
                .RemoveCssClass( "alert-danger bg-danger-soft" );

            HeaderLabel.RemoveCssClass( "text-info-strong" )
                .RemoveCssClass( "text-success-strong" )
                .RemoveCssClass( "text-warning-strong" )
                .RemoveCssClass( "text-primary-strong" )
                .RemoveCssClass( "text-secondary-strong" )
                .RemoveCssClass( "text-danger-strong" );

            TextLabel.RemoveCssClass( "text-info-strong" )
                .RemoveCssClass( "text-success-strong" )
                .RemoveCssClass( "text-warning-strong" )
                .RemoveCssClass( "text-primary-strong" )
                .RemoveCssClass( "text-secondary-strong" )
                .RemoveCssClass( "text-danger-strong" );

            switch ( NotificationType )
            {
                case NotificationType.Information:
                    this.AddCssClass( "alert-info bg-info-soft" );
                    HeaderLabel.AddCssClass( "text-info-strong" );
                    TextLabel.AddCssClass( "text-info-strong" );
                    break;

                case NotificationType.Success:
                    this.AddCssClass( "alert-success bg-success-soft" );
                    HeaderLabel.AddCssClass( "text-success-strong" );
                    TextLabel.AddCssClass( "text-success-strong" );
                    break;

                // Warning and Validation share the same box and label classes.
                case NotificationType.Warning:
                    this.AddCssClass( "alert-validation bg-warning-soft" );
                    HeaderLabel.AddCssClass( "text-warning-strong" );
                    TextLabel.AddCssClass( "text-warning-strong" );
                    break;

                case NotificationType.Validation:
                    this.AddCssClass( "alert-validation bg-warning-soft" );
                    HeaderLabel.AddCssClass( "text-warning-strong" );
                    TextLabel.AddCssClass( "text-warning-strong" );
                    break;

                case NotificationType.Primary:
                    this.AddCssClass( "alert-primary bg-primary-soft" );
                    HeaderLabel.AddCssClass( "text-primary-strong" );
                    TextLabel.AddCssClass( "text-primary-strong" );
                    break;

                case NotificationType.Secondary:
                    this.AddCssClass( "alert-secondary bg-secondary-soft" );
                    HeaderLabel.AddCssClass( "text-secondary-strong" );
                    TextLabel.AddCssClass( "text-secondary-strong" );
                    break;

                // Light and Dark add no label class, so the labels keep whatever color the alert
                // classes give them.
                case NotificationType.Light:
                    this.AddCssClass( "alert-light" );
                    break;

                case NotificationType.Dark:
                    this.AddCssClass( "alert-dark" );
                    break;

                case NotificationType.Error:
                    this.AddCssClass( "alert-danger bg-danger-soft" );
                    HeaderLabel.AddCssClass( "text-danger-strong" );
                    TextLabel.AddCssClass( "text-danger-strong" );
                    break;

                default:
                    break;
            }
        }
    }
}
