/*
 * Formats a numeric string for display with group separators, showing whole values with no
 * decimals and others with two; for example, 1234567 becomes 1,234,567 and 1234.5 becomes 1,234.50
 * under an en-US culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;

namespace Quavilor.UI.ValueConverters
{
    public class AddNumberSeperatorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-string value throws here, outside the try; text that does not parse is
            // returned as it came.
            string str = (string)value;
            double number;
            try
            {
                if (!double.TryParse(str, out number))
                {
                    return value;
                }
            }
            catch (Exception)
            {
                number = 0.0;
            }

            if (double.IsNaN(number))
            {
                return value;
            }
            // The round trip through long tells whole values apart: 12.0 gives 12 and 12.345 gives
            // 12.35. Parsing and formatting both use the current culture, not the culture
            // argument.
            if ((long)number == number)
            {
                return number.ToString("N0");//0 not use 0.00
            }
            return number.ToString("N2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
