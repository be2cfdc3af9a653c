using System;
using System.Windows.Data;

namespace TelvoTra.Modules.Designer.Converters
{
    /// <summary>
    /// Checks the radio button whose parameter equals the bound value. Numbers and enum members
    /// compare by their numeric value, so (byte)1, 1 and an enum member worth 1 are the same.
    /// Checking a button writes its parameter; unchecking writes nothing.
    /// </summary>
    public class RadioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Equals(value, parameter))
            {
                return true;
            }
            if (value is IConvertible && parameter is IConvertible && !(value is string) && !(parameter is string))
            {
                try
                {
                    return System.Convert.ToInt64(value) == System.Convert.ToInt64(parameter);
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException)
                {
                    return false;
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool b && b ? parameter : Binding.DoNothing;
        }
    }
}
