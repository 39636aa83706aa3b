/*
 * Sets up a numeric-keyboard box whose pattern follows the current culture's currency separator
 * and decimal-digit count.
 */
using Microsoft.Maui;

namespace IxroVo.Cms
{
    public class CurrencyBox : NumberBox
    {
        public CurrencyBox()
        {
            var currency = System.Globalization.CultureInfo.CurrentCulture;
            var decimalSeparator = currency.NumberFormat.CurrencyDecimalSeparator;
            var decimalDigits = currency.NumberFormat.CurrencyDecimalDigits;
            Keyboard = Keyboard.Numeric;
            // For example, with "." and 2 digits, "-12.5" matches but "12.345" fails; with zero
            // digits only integers match.
            ValidationExpression = decimalDigits > 0 ? $@"^\-?\d+(\{decimalSeparator}\d{{1,{decimalDigits}}})?$" : @"^\-?\d+$";
            ValidationExpressionMessage = "must be a valid number.";
        }
    }
}
