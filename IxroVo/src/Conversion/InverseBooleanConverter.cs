using D = Microsoft.Maui.Controls;
using X = Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Provides a converter that can be used to convert between
    /// True and False.
    /// </summary>
	public class InverseBooleanConverter : X.IMarkupExtension<D.IValueConverter>
	{
        /// <summary>
        /// Converts the provided Boolean value to the inverse value.
        /// </summary>
        /// <param name="serviceProvider">The parent service provider</param>
        /// <returns></returns>
        public D.IValueConverter ProvideValue(System.IServiceProvider serviceProvider)
		{
			// The full name is needed because this class has the same name.
			return new IxroVo.Utilities.InverseBooleanConverter();
		}

		/// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider)
		{
			return (this as X.IMarkupExtension<D.IValueConverter>).ProvideValue(serviceProvider);
		}
	}
}
