using System.Windows.Input;

using Humanizer;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Provides a reference to a command to be executed.
    /// </summary>
    [ContentProperty( nameof( CommandParameter ) )]
    public class CommandReference : BindableObject
    {
        /// <summary>
        /// Identifies the <see cref="Command"/> property.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandReference), null );

        /// <summary>
        /// Gets or sets the command to be executed.
        /// </summary>
        /// <value>
        /// The command to be executed.
        /// </value>
        public ICommand Command
        {
            // Bindable so that a command held by an aggregate can bind against the context it
            // inherits from its parent.
            get => ( ICommand ) GetValue( CommandProperty );
            set => SetValue( CommandProperty, value );
        }

        /// <summary>
        /// Identifies the <see cref="CommandParameter"/> property.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(CommandReference), null );

        /// <summary>
        /// Gets or sets the command parameter to be provided to the command.
        /// </summary>
        /// <value>
        /// The command parameter to be provided to the command.
        /// </value>
        public object CommandParameter
        {
            // This is the content property, so a value written as the element's inner content
            // lands here.
            get => GetValue( CommandParameterProperty );
            set => SetValue( CommandParameterProperty, value );
        }
    }
}
