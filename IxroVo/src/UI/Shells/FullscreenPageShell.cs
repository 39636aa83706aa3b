using Microsoft.Maui.Controls;

using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.ViewModels;

namespace IxroVo.UI.Shells
{
    /// <summary>
    /// Simple blank shell that can be used to allow pages to display
    /// full screen on the device.
    /// </summary>
    public class FullscreenPageShell : BlankShell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FullscreenPageShell"/> class.
        /// </summary>
        public FullscreenPageShell() : base()
        {
        }
    }
}
