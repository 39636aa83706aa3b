using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using IxroVo.ExtensionMethods;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command that represents a focus request on a view's input target.
    /// </summary>
    /// <seealso cref="System.Windows.Input.ICommand" />
    internal class FocusCommand : Commands.AsyncCommand
    {
        /// <inheritdoc />
        protected override Task ExecuteCommandAsync( object parameter )
        {
            // Other parameter types only run the base behaviour.
            if ( parameter is InputView inputView )
            {
                // Disabled inputs are never given focus.
                if ( !inputView.IsEnabled )
                {
                    return base.ExecuteCommandAsync( parameter );
                }
                inputView.FocusWhenReady();
            }
            // This class only has the parameterless constructor, so the base call has no delegate
            // to run and just completes.
            return base.ExecuteCommandAsync( parameter );
        }
    }
}
