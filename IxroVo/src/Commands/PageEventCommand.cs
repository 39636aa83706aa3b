/*
 * Forwards a page event to its RockPageView as a Lava event, taking either a bare event name or a
 * PageEventParameters that carries an event name and name/value pairs.
 */
using System;
using System.Linq;
using System.Windows.Input;

using IxroVo.Cms;

namespace IxroVo.Commands
{
    public class PageEventCommand : ICommand
    {
        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        public RockPageView RockPageView { get; private set; }

        public PageEventCommand( RockPageView rockPageView )
        {
            RockPageView = rockPageView;
        }

        /// <summary>
        /// For now the PageEvent command is always allowed to execute.
        /// </summary>
        /// <returns></returns>
        public bool CanExecute( object parameter )
        {
            return true;
        }

        /// <param name="parameter"></param>
        public void Execute( object parameter )
        {
            if ( parameter is string eventName )
            {
                RockPageView.ExecuteLavaEvent( eventName, null );
            }
            
            if ( parameter is PageEventParameters pagesEventParameters )
            {
                // Parameter names become keys here, so each name must be unique or ToDictionary
                // throws. Unlike the other commands, the values keep their original type instead
                // of being converted to strings.
                var parameters = pagesEventParameters.Parameters.ToDictionary( a => a.Name, a => a.Value);

                RockPageView.ExecuteLavaEvent( pagesEventParameters.Event, parameters );
            }
        }
    }
}
