/*
 * Sets an email keyboard, an address-shaped validation pattern and email styling classes on a text
 * box.
 */
using Microsoft.Maui;

namespace IxroVo.Cms
{
    public class EmailBox : TextBox
    {
        public EmailBox()
        {
            Keyboard = Keyboard.Email;
            ValidationExpression = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            this.AddCssClass( "email text-interface-strong body", true );
        }
    }
}
