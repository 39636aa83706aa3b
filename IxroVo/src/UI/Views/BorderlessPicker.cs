using Microsoft.Maui.Controls;


namespace IxroVo.UI.Views
{
    /// <summary>
    /// Borderless picker with a secondary label on Android
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.Picker" />
    public class BorderlessPicker : Picker
    {
    }
}
