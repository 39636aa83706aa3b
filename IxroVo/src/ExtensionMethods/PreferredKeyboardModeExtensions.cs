using Rock.Common.Mobile.Enums;

namespace IxroVo.ExtensionMethods
{
    /// <summary>
    /// Extension methods for the <see cref="KeyboardInputMode"/>
    /// </summary>
    internal static class PreferredKeyboardModeExtensions
    {
        /// <summary>
        /// Converts the <see cref="KeyboardInputMode"/> to a Microsoft Maui Keyboard
        /// </summary>
        /// <param name="preferredKeyboardMode">Preferred keyboard mode</param>
        /// <returns>The Microsoft Maui Keyboard</returns>
        public static Microsoft.Maui.Keyboard ToKeyboard( this KeyboardInputMode preferredKeyboardMode )
        {
            // Phone maps to Telephone. Normal, and any value not listed here, including integers
            // cast to the enum, falls back to Default.
            switch ( preferredKeyboardMode )
            {
                case KeyboardInputMode.Email:
                    return Microsoft.Maui.Keyboard.Email;
                case KeyboardInputMode.Numeric:
                    return Microsoft.Maui.Keyboard.Numeric;
                case KeyboardInputMode.Phone:
                    return Microsoft.Maui.Keyboard.Telephone;
                case KeyboardInputMode.Text:
                    return Microsoft.Maui.Keyboard.Text;
                case KeyboardInputMode.Url:
                    return Microsoft.Maui.Keyboard.Url;
                case KeyboardInputMode.Normal:
                default:
                    return Microsoft.Maui.Keyboard.Default;
            }
        }
    }
}
