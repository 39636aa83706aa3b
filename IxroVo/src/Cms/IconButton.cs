namespace IxroVo.Cms
{
    /// <summary>
    /// Displays a button with an <see cref="Microsoft.Maui.Controls.ImageSource"/>.
    /// </summary>
    public class IconButton : UI.Views.IconButton
    {
        /// <inheritdoc />
        public IconButton()
            : base()
        {
        }
    }
}
