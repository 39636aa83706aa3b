using System.Threading;
using System.Threading.Tasks;
using FluentValidation.Results;

namespace IxroVo.UI
{
    /// <summary>
    /// A control that validates its own value.
    /// </summary>
    public interface IRockValidation
    {
        /// <summary>
        /// Occurs when the control has been validated.
        /// </summary>
        event System.EventHandler<ValidationUpdatedEventArgs> ValidationUpdated;

        /// <summary>
        /// Validates the control.
        /// </summary>
        /// <returns>The result of the validation.</returns>
        ValidationResult Validate();

        /// <summary>
        /// Validates the control asynchronously.
        /// </summary>
        /// <param name="cancellation">Cancels the validation.</param>
        /// <returns>The result of the validation.</returns>
        Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default );
    }
}
