using Microsoft.Maui.Controls;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Borderless DatePicker with a secondary label on Android
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.DatePicker" />
    internal class BorderlessDatePicker : DatePicker
    {
    }
}
