namespace IxroVo.Cms
{
    /// <summary>
    /// The root of a context menu: a group of menu actions.
    /// </summary>
    public class Menu : MenuGroup
    {
    }
}
