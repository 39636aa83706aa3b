using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

using IxroVo.UI.Views;

namespace IxroVo.Handlers
{
    /// <summary>
    /// Plain subclass of the MAUI EditorHandler with no added behavior.
    /// </summary>
    public class EditorHandler : Microsoft.Maui.Handlers.EditorHandler
    {
        /// <summary>
        /// Needed until this issue is resolved: https://github.com/dotnet/maui/issues/21106
        /// </summary>
        public EditorHandler() : base()
        {
        }
    }
}
