/*
 * Runs a list of child commands in their given order, each with its own parameter, and skips any
 * child that is null or reports that it cannot execute.
 */
using System.Linq;
using System.Threading.Tasks;

namespace IxroVo.Commands
{
    /// <inheritdoc />
    public class AggregateCommand : AsyncCommand
    {
        /// <inheritdoc />
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            var commandReferences = parameter as Cms.AggregateCommandParameters;
            if ( commandReferences == null )
            {
                return;
            }

            var commands = commandReferences.Commands.Select( a => new { Command = a.Command, Parameter = a.CommandParameter } ).ToList();

            foreach ( var command in commands )
            {
                // A null child command yields null, which ?? false turns into a skip.
                if ( command.Command?.CanExecute( command.Parameter ) ?? false )
                {
                    var asyncCommand = command.Command as AsyncCommand;

                    if ( asyncCommand != null )
                    {
                        // Awaiting here means the next child starts only after this one finishes.
                        // Plain ICommands below run synchronously instead.
                        await asyncCommand.ExecuteAsync( command.Parameter );
                    }
                    else
                    {
                        command.Command.Execute( command.Parameter );
                    }
                }
            }
        }
    }
}
