/*
 * Wraps an inner button, imgBtn, and gives it one of two image sets for its normal, pressed and
 * disabled looks, chosen by ThemeHelper.IsDarkTheme(). Each of the six image properties stores its
 * value as a dependency property. Its CLR setter then copies the value to imgBtn only when the
 * theme check matches its set: the unprefixed properties when the check returns true, the Light
 * ones when it returns false. Clicks on imgBtn are passed on to the handlers of this control's own
 * Click event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Quavilor.UI.Controls
{
    public partial class ImageButton : UserControl
    {
        /// <summary>
        /// Registered with no metadata, so no change callback runs. Only the CLR setters below pass
        /// values on to imgBtn, and a value given straight through SetValue is stored without
        /// reaching it.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty =
            DependencyProperty.RegisterAttached("NormalImage", typeof(ImageSource), typeof(ImageButton), null);

        public static readonly DependencyProperty PressedImageProperty =
            DependencyProperty.RegisterAttached("PressedImage", typeof(ImageSource), typeof(ImageButton), null);

        public static readonly DependencyProperty DisabledImageProperty =
            DependencyProperty.RegisterAttached("DisabledImage", typeof(ImageSource), typeof(ImageButton), null);


        public static readonly DependencyProperty LightNormalImageProperty =
            DependencyProperty.RegisterAttached("LightNormalImage", typeof(ImageSource), typeof(ImageButton), null);

        public static readonly DependencyProperty LightPressedImageProperty =
            DependencyProperty.RegisterAttached("LightPressedImage", typeof(ImageSource), typeof(ImageButton), null);

        public static readonly DependencyProperty LightDisabledImageProperty =
            DependencyProperty.RegisterAttached("LightDisabledImage", typeof(ImageSource), typeof(ImageButton), null);

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set 
            { 
                SetValue(NormalImageProperty, value);
                // The theme is read at the moment of setting, and nothing in this control copies
                // the images again if the result of IsDarkTheme() changes later.
                if (ThemeHelper.IsDarkTheme())
                {
                    imgBtn.NormalImage = value;
                }
            }
        }

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set 
            {
                SetValue(PressedImageProperty, value);
                if (ThemeHelper.IsDarkTheme())
                {
                    imgBtn.PressedImage = value;
                }
            }
        }

        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set 
            { 
                SetValue(DisabledImageProperty, value);
                if (ThemeHelper.IsDarkTheme())
                {
                    imgBtn.DisabledImage = value;
                }
            }
        }

        public ImageSource LightNormalImage
        {
            get { return (ImageSource)GetValue(LightNormalImageProperty); }
            set
            {
                SetValue(LightNormalImageProperty, value);
                // The check is negated, so the Light set reaches imgBtn only when IsDarkTheme()
                // returns false; with both sets assigned, only one of them shows, whatever order
                // they are set in.
                if (!ThemeHelper.IsDarkTheme())
                {
                    imgBtn.NormalImage = value;
                }
            }
        }

        public ImageSource LightPressedImage
        {
            get { return (ImageSource)GetValue(LightPressedImageProperty); }
            set 
            { 
                SetValue(LightPressedImageProperty, value);
                if (!ThemeHelper.IsDarkTheme())
                {
                    imgBtn.PressedImage = value;
                }
            }
        }

        public ImageSource LightDisabledImage
        {
            get { return (ImageSource)GetValue(LightDisabledImageProperty); }
            set 
            { 
                SetValue(LightDisabledImageProperty, value);
                if (!ThemeHelper.IsDarkTheme())
                {
                    imgBtn.DisabledImage = value;
                }
            }
        }
    
        public ImageButton()
        {
            InitializeComponent();
            // This subscription, made once per instance, links imgBtn's clicks to the Click event
            // declared below.
            imgBtn.Click += new RoutedEventHandler(imgBtn_Click);
        }

        #region Event
        private RoutedEventHandler _click;

        /// <summary> 
        /// Occurs when the button control is clicked.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                // Handlers are kept in a private delegate field and not routed through the element
                // tree, so they fire only through imgBtn_Click.
                _click = (RoutedEventHandler)Delegate.Combine(_click, value);
            }
            remove
            {
                _click = (RoutedEventHandler)Delegate.Remove(_click, value);
            }
        }

        private void imgBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_click != null)
            {
                // Passes on imgBtn's own sender and event args unchanged, so handlers see the
                // inner button as sender, not this control; with no handler attached the click is
                // dropped.
                _click(sender, e);
            }
        }   
        #endregion
    }
}
