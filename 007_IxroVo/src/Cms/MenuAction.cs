using System.Windows.Input;

namespace IxroVo.Cms
{
    /// <summary>
    /// An entry of a context menu that runs a command when chosen.
    /// </summary>
    public class MenuAction : MenuElement
    {
        /// <summary>
        /// The backing property for <see cref="IsVisible"/>.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create( nameof( IsVisible ), typeof( bool ), typeof( MenuAction ), true );

        /// <summary>
        /// Gets or sets the command run when the action is chosen.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets the parameter passed to <see cref="Command"/>.
        /// </summary>
        public object CommandParameter { get; set; }

        /// <summary>
        /// Gets or sets the name of the system icon shown on platforms that have one.
        /// </summary>
        public string SystemIcon { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the action is listed.
        /// </summary>
        public bool IsVisible
        {
            get => ( bool ) GetValue( IsVisibleProperty );
            set => SetValue( IsVisibleProperty, value );
        }
    }
}
