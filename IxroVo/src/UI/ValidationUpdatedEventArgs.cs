using System;
using FluentValidation.Results;

namespace IxroVo.UI;

/// <summary>
/// Information passed as part of the <see cref="IRockValidation.ValidationUpdated"/> event.
/// </summary>
public class ValidationUpdatedEventArgs : EventArgs
{
    /// <summary>
    /// Gets the validation control that raised the event. This may be of type
    /// <see cref="RockField"/> or any other type of <see cref="IRockValidation" />.
    /// </summary>
    public IRockValidation ValidationControl { get; }

    /// <summary>
    /// Gets the results of the validation operation.
    /// </summary>
    public ValidationResult Result { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidationUpdatedEventArgs"/> class.
    /// </summary>
    /// <param name="validationControl">The validation control that raised the event, this can be any IRockValidation type.</param>
    /// <param name="result">The results of the validation operation.</param>
    public ValidationUpdatedEventArgs( IRockValidation validationControl, ValidationResult result )
        : base()
    {
        // Both values are stored as given with no null check, so handlers should not assume either
        // property is set. The args object is immutable after construction, so one instance can be
        // shared across handlers.
        ValidationControl = validationControl;
        Result = result;
    }
}
