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
        /// The backing property for <see cref="Command"/>, so server XAML can bind it.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create( nameof( Command ), typeof( ICommand ), typeof( MenuAction ) );

        /// <summary>
        /// The backing property for <see cref="CommandParameter"/>.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create( nameof( CommandParameter ), typeof( object ), typeof( MenuAction ) );

        /// <summary>
        /// Gets or sets the command run when the action is chosen.
        /// </summary>
        public ICommand Command
        {
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>
        /// Gets or sets the parameter passed to <see cref="Command"/>.
        /// </summary>
        public object CommandParameter
        {
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }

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
