/*
 * Joins a list of values into one dotted version string, parses such a string back into four
 * integers, and validates input typed as that string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelvoTra.Infrastructure.Converters
{
    public class VersionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Join(".", values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var s = value?.ToString();
            if (string.IsNullOrWhiteSpace(s))
            {
                throw new ArgumentException();
            }
            // Each part is trimmed and then parsed. A non-numeric or empty part, as in "1..2",
            // throws FormatException. A part too large for int throws OverflowException.
            List<int> numbers = s.Split('.').Select(v => int.Parse(v.Trim())).ToList();
            // Always yields four integers: missing parts become 0 and extra parts are dropped. For
            // example, "1. 2" gives 1, 2, 0, 0, and "1.2.3.4.5" gives 1, 2, 3, 4.
            int a = numbers.Count > 0 ? numbers[0] : default;
            int b = numbers.Count > 1 ? numbers[1] : default;
            int c = numbers.Count > 2 ? numbers[2] : default;
            int d = numbers.Count > 3 ? numbers[3] : default;
            return new object[] { a, b, c, d };
        }
    }
    public class VersionValidationRule : ValidationRule
    {
        /// <summary>
        /// One or more digit groups separated by periods, with whitespace allowed around each
        /// group. "1 . 2.3" matches, while "1." and "a.1" do not.
        /// </summary>
        static Regex Pattern { get; } = new Regex(@"^\s*\d+\s*(\.\s*\d+\s*)*$");
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A non-string value becomes null, matches no case and fails validation.
            switch(value as string)
            {
                case string s when Pattern.IsMatch(s):
                    return new ValidationResult(true, null);
            }
            return new ValidationResult(false, "ピリオド区切りの数列を入力してください");
        }
    }
}
