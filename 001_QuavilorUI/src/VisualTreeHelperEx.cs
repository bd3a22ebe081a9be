/*
 * Finds a ListBox's ScrollViewer by looking up that name under the first visual child of its
 * applied template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quavilor.UI
{
	public static class VisualTreeHelperEx
	{
		public static ScrollViewer GetScrollViewer(ListBox target)
		{
			FrameworkElement border = VisualTreeHelper.GetChild(target, 0) as FrameworkElement;

			return border.FindName("ScrollViewer") as ScrollViewer;
		}
	}
}
