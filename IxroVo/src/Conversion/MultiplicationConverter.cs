using System;

using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Provides a converter that can be used to multiplay
    /// visual values.
    /// </summary>
	public class MultiplicationConverter : X.IMarkupExtension<D.IValueConverter>
	{
		/// <summary>
		/// The multiplier to apply
		/// </summary>
		public double Multiplier { get; set; }

        /// <summary>
        /// Creates an instance of value converter that will perform
        /// the multiplication during conversion.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public D.IValueConverter ProvideValue(IServiceProvider serviceProvider)
		{
			// Multiplier is read when the markup is loaded; later changes do not reach converters
			// already made.
			return new IxroVo.Utilities.MultiplicationConverter( Multiplier );
		}

        /// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
		{
			return ( this as X.IMarkupExtension<D.IValueConverter> ).ProvideValue( serviceProvider );
		}
	}
}
