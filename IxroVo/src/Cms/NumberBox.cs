/*
 * A TextBox for numbers. It uses the numeric keyboard and a regular expression that allows an
 * optional leading minus, digits and an optional fractional part. The separator for that part is
 * the current culture's currency decimal separator. Changing ShowDoneButton makes the control
 * measure itself again.
 */
using System.Globalization;

using IxroVo.Cms;

namespace IxroVo.Cms
{
    public class NumberBox : TextBox
    {
        public static readonly BindableProperty ShowDoneButtonProperty =
            BindableProperty.Create( nameof( ShowDoneButton ),
                typeof( bool ),
                typeof( NumberBox ),
                true,
                BindingMode.OneWay,
                propertyChanged: OnShowDoneButtonChanged );

        /// <summary>
        /// Gets or sets whether or not to show the done button.
        /// </summary>
        public bool ShowDoneButton
        {
            get => ( bool ) GetValue( ShowDoneButtonProperty );
            set => SetValue( ShowDoneButtonProperty, value );
        }

        public NumberBox()
        {
            string decimalSeparator = NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;

            Keyboard = Keyboard.Numeric;
            // Example with "." as the separator: "-12.5" and "3" match, while ".5", "1." and
            // "1,000" do not.
            ValidationExpression = $"^\\-?\\d+(\\{decimalSeparator}\\d+)?$";
            ValidationExpressionMessage = "must be a valid number.";
        }

        private static void OnShowDoneButtonChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( bindable is NumberBox control )
            {
                control.InvalidateMeasure();
            }
        }
    }
}
