/*
 * Subclasses the MAUI ViewCell under IxroVo.Cms, adding no members or behavior.
 */
namespace IxroVo.Cms
{
    public class ItemViewCell : Microsoft.Maui.Controls.ViewCell
    {
    }
}
