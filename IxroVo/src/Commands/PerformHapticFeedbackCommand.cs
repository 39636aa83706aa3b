namespace IxroVo.Commands
{
    /// <summary>
    /// Performs haptic feedback.
    /// </summary>
    public class PerformHapticFeedbackCommand : AsyncCommand
    {
        protected override Task ExecuteCommandAsync( object parameter )
        {
            // Default to "Click" feedback type.
            var feedbackType = Microsoft.Maui.Devices.HapticFeedbackType.Click;

            if ( parameter is string stringParameter )
            {
                // Process string as simply "LongPress" of everything else is "Click" for now.
                if ( stringParameter == "LongPress" )
                {
                    feedbackType = Microsoft.Maui.Devices.HapticFeedbackType.LongPress;
                }
            }

            try
            {
                // Perform the haptic feedback.
                Microsoft.Maui.Devices.HapticFeedback.Perform( feedbackType );
            }
            catch ( Microsoft.Maui.ApplicationModel.FeatureNotSupportedException )
            {
                // Just ignore if haptic feedback isn't supported on this device.
            }

            return Task.CompletedTask;
        }
    }
}
