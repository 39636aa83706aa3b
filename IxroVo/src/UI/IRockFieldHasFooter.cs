namespace IxroVo.UI
{
    /// <summary>
    /// Marks a field that shows its own footer below the input.
    /// </summary>
    public interface IRockFieldHasFooter
    {
    }
}
