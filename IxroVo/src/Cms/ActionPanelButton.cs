namespace IxroVo.Cms
{
    /// <summary>
    /// A button of an action panel: a title and the command it runs.
    /// </summary>
    public class ActionPanelButton : ContextMenuItem
    {
    }
}
