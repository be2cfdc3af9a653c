/*
 * Maps a number to e raised to that number, and maps back with the natural logarithm.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace TelvoTra.Infrastructure.Converters
{
    public class ExpConverter : IValueConverter
    {
        #region Methods

        /// <summary>
        /// Accepts double, float, int or long and always returns a double. For example, 0 becomes
        /// 1.0 and 1 becomes about 2.718. Any other type, including null, throws
        /// NotImplementedException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case double a:
                    return Math.Exp(a);
                case float a:
                    return Math.Exp(a);
                case int a:
                    return Math.Exp(a);
                case long a:
                    return Math.Exp(a);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The value must be a boxed double; the cast throws for other types. Zero gives negative
        /// infinity and negatives give NaN.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Math.Log((double)value);
        }

        #endregion
    }
}
