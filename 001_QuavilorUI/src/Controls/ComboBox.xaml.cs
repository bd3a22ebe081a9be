/*
 * A user control that shows the current item on a button and, on click, opens a list box below it
 * through the SBListBoxMode storyboard; releasing the mouse on the list plays SBButtonMode to
 * shrink back to the button's height. Each selection made in the list box is copied onto the
 * button. SelectionChanged is forwarded only from the second change on, because _OldSelectedIndex
 * is null until the first change has passed through the handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Quavilor.UI;

namespace Quavilor.UI.Controls
{
    public partial class ComboBox : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached(
            "ItemsSource", typeof(System.Collections.IEnumerable), typeof(ComboBox), null);

        #region
        private const int DefaultHeight = 48;

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            // This extra work runs only when the property is set through this wrapper; a binding
            // or a direct SetValue call updates the dependency property without touching the list
            // box or the button.
            set
            {
                SetValue(ItemsSourceProperty, value);
                this.listbox.ItemsSource = value;
                if (value == null)
                {
                    this.button.Content = null;
                    return;
                }
                // Selecting index 0 raises listbox_SelectionChanged, which puts the first item on
                // the button.
                this.listbox.SelectedIndex = 0;
            }
        }
        public double ButtonHeight
        {
            get { return this.button.Height; }
        }

        public double ListBoxHeight
        {
            get { return this.listbox.Height; }
        }

        public object SelectedItem
        {
            get { return this.listbox.SelectedItem; }
        }

        public object SelectedIndex
        {
            get { return this.listbox.SelectedIndex; }
        }

        private int? _OldSelectedIndex = null;
        #endregion
        public event SelectionChangedEventHandler SelectionChanged;

        public ComboBox()
        {
            InitializeComponent();
            // Once the opening storyboard finishes, NaN returns LayoutRoot to automatic height.
            this.SBListBoxMode.Completed += (sender, e) =>
            {
                this.LayoutRoot.Height = double.NaN;
            };
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The end value is 48 per item, e.g. 5 items give 240; stopping first lets a click
            // during a running animation restart it with the new value.
            SBListBoxMode.Stop();
            (SBListBoxMode.Children[1] as DoubleAnimation).To = DefaultHeight * this.listbox.Items.Count;
            SBListBoxMode.Begin();
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listbox.SelectedItem != null)
                this.button.Content = this.listbox.SelectedItem;
            if (_OldSelectedIndex != null && SelectionChanged != null)
                SelectionChanged(sender, e);

            _OldSelectedIndex = this.listbox.SelectedIndex;
        }

        private void listbox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SBButtonMode.Stop();
            // Pinning LayoutRoot to its actual height gives the closing animation a number to
            // start from in place of the NaN left by the opening storyboard.
            this.LayoutRoot.Height = this.LayoutRoot.ActualHeight;
            (SBButtonMode.Children[1] as DoubleAnimation).To = this.button.ActualHeight;
            SBButtonMode.Begin();
        }
    }
}
