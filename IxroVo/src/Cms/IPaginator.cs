namespace IxroVo.Cms
{
    /// <summary>
    /// Marks a block that loads its items page by page.
    /// </summary>
    public interface IPaginator
    {
    }
}
