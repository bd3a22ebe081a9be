/*
 * Extends Button with three ImageSource dependency properties for the normal, pressed and disabled
 * states. Each has a CLR wrapper that reads and writes through GetValue/SetValue, so styles,
 * templates and bindings can supply the images.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

// Quavilor 디자인의 ImageButton

namespace Quavilor.UI.Controls
{
    // 내부에서만 사용됨. 사용하지 말것.
    public class ImageButtonBase : Button
    {
        /// <summary>
        /// Registered with RegisterAttached and null metadata, so each defaults to null and has no
        /// change callback; they can also be set as attached properties on other elements.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.RegisterAttached("NormalImage", typeof(ImageSource), typeof(ImageButtonBase), null);
        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.RegisterAttached("PressedImage", typeof(ImageSource), typeof(ImageButtonBase), null);
        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.RegisterAttached("DisabledImage", typeof(ImageSource), typeof(ImageButtonBase), null);

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }
        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }
        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }
    }
}
