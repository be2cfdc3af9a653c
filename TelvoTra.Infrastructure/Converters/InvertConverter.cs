/*
 * Negates a boolean in both directions. Only a true bool maps to false; false, null and any
 * non-bool value all map to true.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace TelvoTra.Infrastructure.Converters
{
    public class InvertConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b && b)
            {
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b && b)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
