/*
 * Converts an integer to Visibility: 0 and 2 collapse the element and any other value shows it;
 * converting back returns the input unchanged.
 */
using System;
using System.Windows.Data;

namespace WirelessManager
{

    public class IndexToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null converts to 0 and gives Collapsed; a string "3" gives Visible; a non-numeric
            // string throws FormatException.
            int iValue = System.Convert.ToInt32(value);

            if ((iValue == 0) || (iValue == 2))
            {
                return System.Windows.Visibility.Collapsed;
            }
            else
                return System.Windows.Visibility.Visible;
        }

        #endregion

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The Visibility value is returned as is, not mapped back to an index.
            return value;
        }

        #endregion

    }
}
