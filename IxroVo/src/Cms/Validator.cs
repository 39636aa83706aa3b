using System.Collections.ObjectModel;
using System.Collections.Specialized;

using FluentValidation.Results;

using IxroVo.UI;

namespace IxroVo.Cms
{
    /// <summary>
    /// Displays a summary of validation error messages for a list of
    /// given <see cref="ControlsToValidate"/>.
    /// </summary>
    [Microsoft.Maui.Controls.ContentProperty( nameof( ControlsToValidate ) )]
    public class Validator : NotificationBox
    {
        /// <summary>
        /// The list of controls that should be validated as part of the
        /// validation.
        /// </summary>
        public IList<IRockValidation> ControlsToValidate { get; }

        /// <summary>
        /// Contains the active error messages per control.
        /// </summary>
        protected Dictionary<IRockValidation, IList<ValidationFailure>> ValidationErrors { get; } = new Dictionary<IRockValidation, IList<ValidationFailure>>();

        /// <summary>
        /// Keeps track of the fields for quicker object iteration and removing
        /// of event handlers on the collection is reset.
        /// </summary>
        private List<IRockValidation> _monitoredFields = new List<IRockValidation>();

        /// <inheritdoc />
        public Validator()
            : base()
        {
            // The header stays fixed and the bullet list built in UpdateErrorMessage supplies the
            // body text.
            HeaderText = "Please correct the following:";
            NotificationType = NotificationType.Validation;

            var controlsToValidate = new ObservableCollection<IRockValidation>();

            // The handler is attached before the collection is exposed, so every control added
            // afterwards, including through XAML content, gets an error slot and a
            // ValidationUpdated subscription.
            controlsToValidate.CollectionChanged += ControlsToValidate_CollectionChanged;

            ControlsToValidate = controlsToValidate;
        }

        /// <summary>
        /// Recalculates the error message and updates the displayed text.
        /// </summary>
        protected void UpdateErrorMessage()
        {
            // Errors are gathered from every tracked control, not just the ones validated by the
            // current call, so stale failures from a control left out of a pass still appear.
            var errors = ValidationErrors.SelectMany( kvp => kvp.Value );

            if ( errors.Any() )
            {
                // Each failure becomes its own bullet line, for example two failures give "• A"
                // and "• B" on separate lines.
                Text = string.Join( Environment.NewLine, errors.Select( e => $"• {e.ErrorMessage}" ) );
            }
            else
            {
                Text = string.Empty;
            }
        }

        /// <summary>
        /// Validates the specified controls.
        /// </summary>
        /// <returns>The result of the validation.</returns>
        public ValidationResult Validate()
        {
            var errors = new List<ValidationFailure>();

            // Step 1, validate the fields
            foreach ( var control in ControlsToValidate )
            {
                // Errors are collected from the returned result, while the displayed text comes
                // from ValidationErrors, which changes only through the ValidationUpdated events
                // the controls raise.
                var result = control.Validate();

                errors.AddRange( result.Errors );
            }

            // Update the error message
            UpdateErrorMessage();

            // Step 4, build the final result
            var validationResult = new ValidationResult( errors );

            return validationResult;
        }

        /// <summary>
        /// Validates only the currently visible controls.
        /// </summary>
        /// <param name="cancellation">If the validation should be interrupted before completion.</param>
        /// <returns>The result of the validation.</returns>
        public async Task<ValidationResult> ValidateVisibleControlsAsync( CancellationToken cancellation = default )
        {
            var errors = new List<ValidationFailure>();
            // Only controls that are MAUI views with IsVisible set count; a control that is not a
            // View is always skipped here.
            var controls = ControlsToValidate.Where( c => c is Microsoft.Maui.Controls.View view && view.IsVisible ).ToList();

            var tasks = controls.Select( c => c.ValidateAsync( cancellation ) ).ToList();

            // Every control validates concurrently, and a faulted or cancelled task makes this
            // await throw before any message is updated.
            await Task.WhenAll( tasks.ToArray() );

            // Result is read only after WhenAll has completed, so it never blocks here.
            foreach ( var task in tasks.Select( t => t.Result ) )
            {
                errors.AddRange( task.Errors );
            }

            // Update the error message
            UpdateErrorMessage();

            // Step 4, build the final result
            var validationResult = new ValidationResult( errors );

            return validationResult;
        }

        /// <summary>
        /// Validates all controls asynchronously.
        /// </summary>
        /// <param name="cancellation">If the validation should be interrupted before completion.</param>
        /// <returns>The result of the validation.</returns>
        public async Task<ValidationResult> ValidateAsync( CancellationToken cancellation = default )
        {
            var errors = new List<ValidationFailure>();

            // Unlike the visible-only variant, hidden controls are included here.
            var tasks = ControlsToValidate.Select( c => c.ValidateAsync( cancellation ) ).ToList();

            await Task.WhenAll( tasks.ToArray() );

            foreach ( var task in tasks.Select( t => t.Result ) )
            {
                errors.AddRange( task.Errors );
            }

            // Update the error message
            UpdateErrorMessage();

            // Step 4, build the final result
            var validationResult = new ValidationResult( errors );

            return validationResult;
        }

        /// <summary>
        /// Clears any errors that have been displayed in our message.
        /// </summary>
        public void ClearDisplayedErrors()
        {
            // ValidationErrors is left untouched, so the next validation event or call rebuilds
            // the full list again.
            Text = string.Empty;
        }

        /// <summary>
        /// Called when the controls to validate collection is modified. We use
        /// this to ensure the modified controls are properly monitored for
        /// validation status changes.
        /// </summary>
        /// <param name="sender">The collection that was modified.</param>
        /// <param name="e">The details of the modification.</param>
        private void ControlsToValidate_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Nothing has actually changed.
            if ( e.Action == NotifyCollectionChangedAction.Move )
            {
                // A move only changes order, and the per-control tracking does not depend on
                // order.
                return;
            }

            // The collection has been cleared.
            if ( e.Action == NotifyCollectionChangedAction.Reset )
            {
                // Remove all events handlers that we had previously attached.
                foreach ( var control in _monitoredFields )
                {
                    control.ValidationUpdated -= Control_ValidationUpdated;
                }

                // Clear out any tracked data.
                _monitoredFields.Clear();
                // After a reset the event carries no old items, so tracked controls are
                // unsubscribed from _monitoredFields before the error map is rebuilt from what
                // remains.
                ValidationErrors.Clear();

                // Re-monitor any controls that are still in the collection.
                foreach ( var control in ControlsToValidate )
                {
                    // Adding the same control twice throws here, because the dictionary key
                    // already exists.
                    ValidationErrors.Add( control, new List<ValidationFailure>() );
                    control.ValidationUpdated += Control_ValidationUpdated;
                    _monitoredFields.Add( control );
                }
            }

            // Remove any event handlers for old items.
            if ( e.OldItems != null )
            {
                foreach ( IRockValidation control in e.OldItems )
                {
                    control.ValidationUpdated -= Control_ValidationUpdated;
                    // Removing a control also removes its errors, but the displayed text is not
                    // rebuilt until the next update.
                    ValidationErrors.Remove( control );
                    _monitoredFields.Remove( control );
                }
            }

            // Add event handlers for all new items.
            if ( e.NewItems != null )
            {
                foreach ( IRockValidation control in e.NewItems )
                {
                    _monitoredFields.Add( control );
                    // Add throws if the control is already tracked, so a control may appear in the
                    // collection only once.
                    ValidationErrors.Add( control, new List<ValidationFailure>() );
                    control.ValidationUpdated += Control_ValidationUpdated;
                }
            }
        }

        /// <summary>
        /// Called when a control has validated and its items are valid or
        /// invalid. The final warning message is then updated to reflect the
        /// list of active errors.
        /// </summary>
        /// <param name="sender">The control that was validated.</param>
        /// <param name="e">The details about the validated control.</param>
        private void Control_ValidationUpdated( object sender, ValidationUpdatedEventArgs e )
        {
            // The control's earlier failures are replaced rather than appended, so a valid result
            // clears its entries. The indexer also adds a key for a control that is not tracked.
            ValidationErrors[e.ValidationControl] = new List<ValidationFailure>( e.Result.Errors );
            UpdateErrorMessage();
        }
    }
}
