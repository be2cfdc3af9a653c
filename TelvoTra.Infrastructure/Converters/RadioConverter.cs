/*
 * Binds an enum-valued property to radio-button checked states. The converter parameter names the
 * option a button stands for.
 */
using System;
using System.Windows.Data;
using static SyvaRel.FormInfo.ControlLayout;
using SyvaRel;

namespace TelvoTra.Infrastructure.Converters
{
    public class RadioConverter<T> : IValueConverter where T : Enum
    {
        /// <summary>
        /// Accepts the enum's member name as a string, parsed case-sensitively, or an actual T
        /// value. An unknown name makes Enum.Parse throw; any other parameter type throws
        /// ArgumentException.
        /// </summary>
        private T GetEnumValue(object parameter)
        {
            switch (parameter)
            {
                case string s:
                    return (T)Enum.Parse(typeof(T), s);
                case T e:
                    return e;
            }
            throw new ArgumentException(nameof(parameter));
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True only when the bound value equals this button's option. A null or differently
            // typed value gives false.
            return GetEnumValue(parameter).Equals(value);
        }

        /// <summary>
        /// A checked button returns its option. An unchecked button returns Binding.DoNothing, so
        /// clearing one button never overwrites the value written by the newly checked one. A
        /// non-bool value throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch (value)
            {
                case bool b:
                    if (b)
                    {
                        return GetEnumValue(parameter);
                    }
                    return Binding.DoNothing;
            }
            throw new ArgumentException(nameof(value));
        }
    }
    /// <summary>
    /// Closed, non-generic subclasses that XAML can create as resources.
    /// </summary>
    public class UniFitConverter : RadioConverter<UNI_FIT> { }
    public class HAlignConverter : RadioConverter<HorizontalAlignment> { }
    public class VAlignConverter : RadioConverter<VerticalAlignment> { }
}
