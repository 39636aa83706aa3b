namespace IxroVo.UI.Effects
{
    /// <summary>
    /// Marks the platform side of an effect that watches touches.
    /// </summary>
    public interface ITouchEffect
    {
    }
}
