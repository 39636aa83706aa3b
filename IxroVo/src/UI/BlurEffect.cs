using Rock.Common.Mobile.Enums;

namespace IxroVo.UI;

/// <summary>
/// Routing effect that requests a blur behind the element; the style defaults to Light.
/// </summary>
public class BlurEffect : RoutingEffect
{
    /// <summary>
    /// Gets or sets the style of the blur.
    /// </summary>
    public IOSBlurStyle BlurStyle { get; set; } = IOSBlurStyle.Light;
}
