/*
 * Keeps a locally stored context, looked up by name, in step with the guid passed in a
 * SetContextParameters. Depending on whether a record exists and whether a value was supplied, it
 * creates, updates or deletes the record through LocalContextService.
 */
using System;
using System.Threading.Tasks;

using IxroVo.Cms;
using IxroVo.Models;

namespace IxroVo.Commands
{
    /// <summary>
    /// Sets the value of a reference to a database context with the mobile client.
    /// </summary>
    public class SetContextCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override Task ExecuteCommandAsync( object? parameter )
        {
            if ( parameter is SetContextParameters parms )
            {
                var name = parms.Name;
                var guid = parms.Value;
                var context = LocalContextService.GetByName( name );

                // Saves only when the guid actually differs, so repeating the same value causes no
                // write.
                if ( context != null && guid.HasValue && context.Guid != guid.Value )
                {
                    context.Guid = guid.Value;
                    LocalContextService.Save( context );
                }
                else if ( context == null && guid.HasValue )
                {
                    context = new LocalContext
                    {
                        Name = name,
                        Guid = guid.Value
                    };

                    LocalContextService.Save( context );
                }
                else if ( context != null && !guid.HasValue )
                {
                    // A null Value clears the stored context; with no record and no value, nothing
                    // happens.
                    LocalContextService.Delete( context );
                }
            }

            // All work is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
