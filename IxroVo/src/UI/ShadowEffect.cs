namespace IxroVo.UI;

/// <summary>
/// Routing effect describing a drop shadow; defaults are black with full opacity and zero offset
/// and radius.
/// </summary>
public class ShadowEffect : RoutingEffect
{
    /// <summary>
    /// Gets or sets the color of the shadow.
    /// </summary>
    /// <value>The color.</value>
    public Color Color { get; set; } = Colors.Black;

    /// <summary>
    /// Gets or sets the x distance of the shadow.
    /// </summary>
    /// <value>The x distance.</value>
    [Obsolete( "Use OffsetX in shell version 3 or later." )]
    public float DistanceX
    {
        // DistanceX and OffsetX share one value, so setting either changes both.
        get => OffsetX;
        set => OffsetX = value;
    }

    /// <summary>
    /// Gets or sets the x offset of the shadow.
    /// </summary>
    public float OffsetX { get; set; }

    /// <summary>
    /// Gets or sets the y distance of the shadow.
    /// </summary>
    /// <value>The y distance.</value>
    [Obsolete( "Use OffsetY in shell version 3 or later." )]
    public float DistanceY
    {
        // DistanceY and OffsetY share one value, so setting either changes both.
        get => OffsetY;
        set => OffsetY = value;
    }

    /// <summary>
    /// Gets or sets the y offset of the shadow.
    /// </summary>
    public float OffsetY { get; set; }

    /// <summary>
    /// Gets or sets the radius of the shadow.
    /// </summary>
    /// <value>The radius.</value>
    public float Radius { get; set; }

    /// <summary>
    /// Gets or sets the opacity of the shadow.
    /// </summary>
    /// <value>The opacity.</value>
    public float Opacity { get; set; } = 1.0f;
}
