using Microsoft.Maui.Controls;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// CSS enabled Entry View
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.Entry" />
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
            // Applies the shared text styling classes when the entry is constructed.
            this.AddCssClass( "text-interface-strong body", true );
        }
    }
}
