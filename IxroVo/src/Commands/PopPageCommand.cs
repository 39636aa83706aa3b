using System.Windows.Input;

namespace IxroVo.Commands
{
    /// <summary>
    /// Navigates back to the originating page, if possible
    /// </summary>
    public class PopPageCommand : ICommand
    {
        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The page which triggered this command.
        /// </summary>
        public Page OriginatingPage { get; private set; }

        public PopPageCommand( Page originatingPage = null )
        {
            OriginatingPage = originatingPage;
        }

        /// <summary>
        /// For now the PopPage command is always allowed to execute.
        /// </summary>
        /// <returns></returns>
        public bool CanExecute( object parameter )
        {
            return true;
        }

        /// <param name="parameter"></param>
        public void Execute( object parameter )
        {
            // Set the default pop options.
            bool animated = false;

            // If the value is a string, attempt to convert it to a boolean first.
            if ( parameter is string stringValue && stringValue.AsBoolean() )
            {
                animated = true;
            }
            else if ( parameter is bool boolValue )
            {
                animated = boolValue;
            }

            // The returned task is not awaited, so Execute returns before the pop finishes and its
            // exceptions are not observed here.
            AppState.Current.PopPageAsync( OriginatingPage, animated );
        }
    }
}
