using System.Windows;

namespace Quavilor.UI
{
    public class ThemeHelper
    {
        /// <summary>
        /// Returns if this is the dark theme.
        /// </summary>
        public static bool IsDarkTheme()
        {
            // The platform resource PhoneLightThemeVisibility is Collapsed whenever the dark theme
            // is active.
            Visibility visible = (Visibility)Application.Current.Resources["PhoneLightThemeVisibility"];
            return visible == Visibility.Collapsed;
        }
    }
}
