using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A pure-code view that is rendered natively on the screen as an ellipsis
    /// menu button.
    /// </summary>
    public class ContextMenuButton : View
    {
        #region Bindable Properties

        /// <summary>
        /// The display color of the button.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create( nameof( TintColor ),
                typeof( Color ), typeof( ContextMenuButton ),
                defaultValue: null, BindingMode.OneWay );

        #endregion

        #region Properties

        /// <summary>
        /// The display color of the button.
        /// </summary>
        /// <seealso cref="TintColorProperty"/>
        public Color TintColor
        {
            // The default is null, so readers must handle an unset colour.
            get => ( Color ) GetValue( TintColorProperty );
            set => SetValue( TintColorProperty, value );
        }

        #endregion Properties
    }
}
