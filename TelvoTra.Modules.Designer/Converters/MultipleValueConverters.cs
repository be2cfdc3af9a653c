using System;
using System.Windows;
using System.Windows.Data;
using TelvoTra.Infrastructure.Models;

namespace TelvoTra.Modules.Designer.Converters
{
    /// <summary>
    /// Shows a value as text; the marker for differing values shows as empty text, under which
    /// the watermark appears. Text written back goes to the model as it is.
    /// </summary>
    public class MultipleValueToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == MultiBindingObjectBase.MultipleValue ? string.Empty : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// The watermark ("multiple values") is shown only while the selected objects differ.
    /// </summary>
    public class WatermarkVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == MultiBindingObjectBase.MultipleValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A flag as a check box: differing values show the third (null) state, which is never
    /// written back.
    /// </summary>
    public class CheckBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == MultiBindingObjectBase.MultipleValue)
            {
                return null;
            }
            return value is IConvertible && System.Convert.ToBoolean(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool b ? b : MultiBindingObjectBase.MultipleValue;
        }
    }

    /// <summary>
    /// A check box may take the third state only while it shows differing values.
    /// </summary>
    public class ThirdStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == MultiBindingObjectBase.MultipleValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
