using Microsoft.Maui.Controls;

using IxroVo.Utilities;

namespace IxroVo.Cms;

/// <summary>
/// Routing effect that pads the element by the device safe area on the chosen edges; all edges by
/// default.
/// </summary>
public class SafeAreaPaddingEffect : RoutingEffect
{
    /// <summary>
    /// Gets or sets which edges the safe area padding will be applied to.
    /// This is a flag and <see cref="SafeAreaEdge"/> can be combined to
    /// specify all the edges that should receive padding.
    /// </summary>
    public SafeAreaEdge Edges { get; set; } = SafeAreaEdge.All;

    public SafeAreaPaddingEffect() : base()
    {
    }

    /// <summary>
    /// These overrides only call the base behavior.
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
    }

    protected override void OnDetached()
    {
        base.OnDetached();
    }
}
