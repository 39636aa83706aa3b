using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// Represents a single entry in the context menu.
    /// </summary>
    public class ContextMenuItem : CommandReference
    {
        /// <summary>
        /// The title to display in the context menu.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create( nameof( Title ),
            typeof( string ),
            typeof( ContextMenuItem ),
            string.Empty,
            BindingMode.OneWay );

        /// <summary>
        /// The title displayed in the context menu entry.
        /// </summary>
        public string Title
        {
            // Reads through the bindable property so a bound title updates the menu entry; an
            // unset title yields an empty string rather than null.
            get => ( string ) GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }
    }
}
