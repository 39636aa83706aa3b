/*
 * A menu element carrying a one-way bindable Title that defaults to null; MenuGroup builds on it
 * to hold nested elements.
 */
namespace IxroVo.Cms
{
    public class MenuElement : Microsoft.Maui.Controls.Element
    {
        public string Title
        {
            get { return ( string ) GetValue( TitleProperty ); }
            set { SetValue( TitleProperty, value ); }
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty TitleProperty
            = Microsoft.Maui.Controls.BindableProperty.Create( "Title", typeof( string ), typeof( MenuElement ), null, Microsoft.Maui.Controls.BindingMode.OneWay );
    }
}
