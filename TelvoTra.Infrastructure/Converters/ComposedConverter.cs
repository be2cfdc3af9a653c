/*
 * Chains value converters so that a single binding can apply them in sequence. Convert feeds each
 * converter's output into the next in collection order. ConvertBack walks the same collection in
 * reverse so the steps undo each other. Every converter receives the same targetType, parameter
 * and culture. With an empty collection the value passes through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace TelvoTra.Infrastructure.Converters
{
	using System.Linq;
	using System.Windows.Markup;
    using System.Collections.ObjectModel;
    
	/// <summary>
	/// Lets XAML list the child converters directly inside the element, without an explicit
	/// Converters property element.
	/// </summary>
	[ContentProperty("Converters")]
	[ContentWrapper(typeof(Collection<IValueConverter>))]
	public class ComposedConverter : IValueConverter
	{
        public Collection<IValueConverter> Converters { get; set; } = new Collection<IValueConverter>();
		#region Methods

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return this.Converters.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Example: for converters [A, B], Convert computes B(A(v)) and ConvertBack computes
			// A⁻¹(B⁻¹(v)).
			return this.Converters.Reverse().Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
		}

		#endregion
	}
}
