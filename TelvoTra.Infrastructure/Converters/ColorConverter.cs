using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SyvaRel;

namespace TelvoTra.Infrastructure.Converters
{
    /// <summary>
    /// Between a model colour, an AARRGGBB int, and the picker's Color. A value that is not an
    /// int, such as the marker for differing values, leaves the picker at its default.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is int argb ? argb.ToColor() : DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is Color color ? color.ToArgb() : Binding.DoNothing;
        }
    }
}
