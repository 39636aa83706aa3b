using IxroVo.UI.Views;

namespace IxroVo.Cms
{
    /// <summary>
    /// A <see cref="StyledBorderView"/> that XAML can name in the Cms namespace.
    /// </summary>
    public class StyledBorder : StyledBorderView
    {
    }
}
