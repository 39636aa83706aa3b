using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A generic CollectionView that is targetted at text items such as
    /// a list of verses.
    /// </summary>
    public class TextItemsView : SelectableItemsView
    {
        #region Bindable Properties

        /// <summary>
        /// The family of font characters.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create( nameof( FontFamily ), typeof( string ), typeof( TextItemsView ), string.Empty );

        /// <summary>
        /// The size of the characters.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create( nameof( FontSize ), typeof( double ), typeof( TextItemsView ), 20.0 );

        /// <summary>
        /// The styling of the characters.
        /// </summary>
        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create( nameof( FontAttributes ), typeof( FontAttributes ), typeof( TextItemsView ), FontAttributes.None );

        /// <summary>
        /// The color of the text characters.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create( nameof( TextColor ), typeof( Color ), typeof( TextItemsView ) );

        #endregion

        #region Properties

        /// <summary>
        /// The font family that should be used for the characters.
        /// </summary>
        public string FontFamily
        {
            // Defaults to an empty string rather than null.
            get => (string)GetValue( FontFamilyProperty );
            set => SetValue( FontFamilyProperty, value );
        }

        /// <summary>
        /// The size of the characters.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( FontSizeConverter ) )]
        public double FontSize
        {
            // Defaults to 20. FontSizeConverter lets XAML give named sizes as well as numbers.
            get => (double)GetValue( FontSizeProperty );
            set => SetValue( FontSizeProperty, value );
        }

        /// <summary>
        /// The font attributes to use for the characters.
        /// </summary>
        public FontAttributes FontAttributes
        {
            // Defaults to FontAttributes.None, meaning plain text.
            get => (FontAttributes)GetValue( FontAttributesProperty );
            set => SetValue( FontAttributesProperty, value );
        }

        /// <summary>
        /// The color of the characters.
        /// </summary>
        public Color TextColor
        {
            // TextColorProperty is created without a default value, so this returns null until a
            // color is set.
            get => (Color)GetValue( TextColorProperty );
            set => SetValue( TextColorProperty, value );
        }

        /// <summary>
        /// Additional space around the individual items.
        /// </summary>
        public Thickness ItemPadding { get; set; } = new Thickness( 8, 6, 6, 4 );

        #endregion
    }
}
