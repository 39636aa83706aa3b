using Microsoft.Maui.Controls;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A button that accepts a formatted text.
    /// </summary>
    public class FormattedButton : Button
    {
        /// <summary>
        /// Identifies the <see cref="FormattedTextProperty"/> bindable property.
        /// </summary>
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create( nameof( FormattedText ),
            typeof( FormattedString ), typeof( FormattedButton ), default );

        /// <summary>
        /// Gets or sets the formatted text.
        /// </summary>
        /// <value>
        /// The formatted text.
        /// </value>
        public FormattedString FormattedText
        {
            // Stored only as a bindable value; nothing in this class applies it to the button's
            // displayed text.
            get => ( FormattedString ) GetValue( FormattedTextProperty );
            set => SetValue( FormattedTextProperty, value );
        }
    }
}
