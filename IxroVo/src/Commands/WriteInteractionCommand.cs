/*
 * Records a user interaction described by InteractionParameters, either posting it at once through
 * ApplicationApi or saving it locally through LocalInteractionService. The parameters object
 * carries a HasInteractionBeenWritten flag. When IsMultipleAllowed is false, the first execution
 * sets that flag and CanExecute then reports false, so the same parameters write at most once.
 * RaiseCanExecuteChanged after each write lets bound controls query CanExecute again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.RestServices;

namespace IxroVo.Commands
{
    /// <summary>
    /// Implementation of a command that writes a mobile interaction.
    /// </summary>
    /// <seealso cref="AsyncCommand" />
    public class WriteInteractionCommand : AsyncCommand
    {
        /// <inheritdoc/>
        public override bool CanExecute( object? parameter )
        {
            // A one-shot parameter set that has already been written disables the command; every
            // other parameter defers to the base rule.
            if ( parameter is InteractionParameters interactionParameters
                 && !interactionParameters.IsMultipleAllowed
                 && interactionParameters.HasInteractionBeenWritten )
            {
                return false;
            }

            return base.CanExecute( parameter );
        }

        /// <inheritdoc/>
        protected override Task ExecuteCommandAsync( object? parameter )
        {
            if ( !( parameter is InteractionParameters interactionParameters ) )
            {
                return Task.CompletedTask;
            }

            // Invalid parameters are dropped before the flag is set, so the same object can be
            // executed again once it is valid.
            if ( !interactionParameters.IsValid() )
            {
                return Task.CompletedTask;
            }

            // The check is repeated here because Execute can be called without consulting
            // CanExecute first.
            if ( !interactionParameters.IsMultipleAllowed && interactionParameters.HasInteractionBeenWritten )
            {
                return Task.CompletedTask;
            }

            // The flag is set before the interaction is built or dispatched, so a second execution
            // of one-shot parameters is skipped.
            interactionParameters.HasInteractionBeenWritten = true;
            var interaction = interactionParameters.ToLocalInteraction();

            if ( interactionParameters.SendMode == InteractionSendMode.Immediate )
            {
                // Wrapped as a single-item sequence because PostInteractions takes a collection.
                var collection = new List<LocalInteraction>
                {
                    interaction
                }.AsEnumerable();

                /* Fix the mobile session GUID and date */
                interaction.SessionGuid = AppState.Current.SessionGuid;
                // These values are set after the list is built; the list holds the same object, so
                // the posted item carries the current session and local time.
                interaction.DateTime = DateTime.Now;
                ApplicationApi.PostInteractions( collection );
            }
            else
            {
                // Any other send mode stores the interaction locally with the values
                // ToLocalInteraction produced.
                LocalInteractionService.SaveCustomInteraction( interaction );
            }

            RaiseCanExecuteChanged();

            return Task.CompletedTask;
        }
    }
}
