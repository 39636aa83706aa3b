using Microsoft.Maui.Controls;

namespace IxroVo.UI;

/// <summary>
/// Routing effect for keyboard resizing, with extra padding applied after the keyboard height.
/// </summary>
public class OnboardingKeyboardResizeEffect : RoutingEffect
{
    /// <summary>
    /// Gets or sets any additional padding to apply after the keyboard size.
    /// </summary>
    public int AdditionalPadding { get; set; }
}
