// Stand-in for the phone's shell: a console host. It loads the handset state from a device folder,
// starts the app as the phone does (App, Launching, the manifest's default page), then reads one
// command a line from standard input, printing the screen as text. At the end of input (or quit)
// it raises Closing and saves the handset state into the device folder; an app that is away then
// is ended with no Closing, and the next start brings it back (Activated, its pages restored).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PhoneStub;

namespace PhoneHost
{
    public static class Program
    {
        /// <summary>How long the UI loop runs after each command.</summary>
        private const int Settle = 250;

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: PhoneHost <device folder>");
                return 2;
            }
            Console.OutputEncoding = Encoding.UTF8;
            Handset.Device device = Handset.Device.Load(args[0]);
            Shell.DeviceName = device.DeviceName;
            Shell.SettingsFile = Path.Combine(args[0], "settings.xml");
            string tombstone = Path.Combine(args[0], "tombstone.txt");
            string[] saved = File.Exists(tombstone) ? File.ReadAllLines(tombstone) : new string[0];
            File.Delete(tombstone);

            Assembly assembly = Assembly.Load("WirelessManager");
            Type appType = assembly.GetTypes().First(t => typeof(Application).IsAssignableFrom(t));
            Shell.Run(() => Activator.CreateInstance(appType));
            // A real phone started from its tile always launches afresh with Launching and drops
            // any tombstoned state, giving Activated and restored pages only when the user
            // navigates back to the app; this host instead restores a tombstoned app on the next
            // start whenever the saved file names this device.
            if (saved.Length > 1 && saved[0] == device.DeviceName)
            {
                // Back from being ended while away: the UI loop first runs after the first command,
                // so an answer can come before the message boxes the restored pages show.
                Shell.Activate();
                foreach (string page in saved.Skip(1))
                    Shell.Navigate(new Uri(page, UriKind.Relative));
            }
            else
            {
                Shell.Launch();
                if (Exited(device))
                    return 0;
                Shell.Navigate(new Uri("/" + DefaultPage(assembly), UriKind.Relative));
                Shell.Pump(Settle);
            }

            string line;
            while (!Exited(device) && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                try
                {
                    if (!Execute(line))
                    {
                        Shell.Close();
                        Console.WriteLine("app closed");
                        device.Save();
                        return 0;
                    }
                }
                catch (HostException e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                if (!Shell.ExitRequested)
                    Shell.Pump(Settle);
            }
            if (Exited(device))
                return 0;
            if (Shell.Away)
                File.WriteAllLines(tombstone, new[] { device.DeviceName }.Concat(Shell.Frame.BackStack.Reverse().Select(entry => entry.Source.OriginalString))
                    .Concat(new[] { Shell.Frame.CurrentSource.OriginalString }));
            else
                Shell.Close();
            device.Save();
            return 0;
        }

        private static bool Exited(Handset.Device device)
        {
            if (!Shell.ExitRequested)
                return false;
            Console.WriteLine("app exited");
            device.Save();
            return true;
        }

        private static string DefaultPage(Assembly assembly)
        {
            using (Stream stream = assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
            {
                XElement task = XDocument.Load(stream).Descendants().First(e => e.Name.LocalName == "DefaultTask");
                return (string)task.Attribute("NavigationPage");
            }
        }

        /// <summary>One command; answers false when it closed the app.</summary>
        private static bool Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "show":
                    Show();
                    return true;
                case "tap":
                    Tap(Find(rest));
                    return true;
                case "press":
                    Shell.Press(Usable(Find(rest)));
                    return true;
                case "release":
                    Shell.Release(Usable(Find(rest)));
                    return true;
                case "type":
                    Type(rest);
                    return true;
                case "key":
                    {
                        int space = rest.LastIndexOf(' ');
                        UIElement target = Usable(Find(rest.Substring(0, Math.Max(space, 0))));
                        Shell.Key(target, (Key)Enum.Parse(typeof(Key), rest.Substring(space + 1), true));
                        return true;
                    }
                case "check":
                case "uncheck":
                    Check(Find(rest), words[0] == "check");
                    return true;
                case "select":
                    Select(rest);
                    return true;
                case "appbar":
                    AppBar(rest);
                    return true;
                case "menu":
                    Menu(Unquote(rest));
                    return true;
                case "back":
                    return Shell.BackKey();
                case "rotate":
                    if (!Shell.Rotate((PageOrientation)Enum.Parse(typeof(PageOrientation), rest, true)))
                        Console.WriteLine("! the page does not turn to " + rest);
                    return true;
                case "answer":
                    Shell.Answer(rest.Equals("cancel", StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.Cancel : MessageBoxResult.OK);
                    return true;
                case "wait":
                    Shell.Pump(int.Parse(rest, CultureInfo.InvariantCulture));
                    return true;
                case "deactivate":
                    Shell.Deactivate();
                    return true;
                case "activate":
                    Shell.Activate();
                    return true;
            }
            throw new HostException("unknown command: " + words[0]);
        }

        private static void Tap(UIElement target)
        {
            Usable(target);
            if (target is ButtonBase)
                Shell.Click((ButtonBase)target);
            else
                Shell.Touch(target);
        }

        private static void Type(string rest)
        {
            int space = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
            if (space <= 0)
                throw new HostException("type TARGET TEXT");
            UIElement target = Usable(Find(rest.Substring(0, space)));
            string text = Unquote(rest.Substring(space).Trim());
            if (target is TextBox && !((TextBox)target).IsReadOnly)
                Shell.Run(() => ((TextBox)target).Text = text);
            else if (target is PasswordBox)
                Shell.Run(() => ((PasswordBox)target).Password = text);
            else
                throw new HostException("cannot type into " + Describe(target));
        }

        private static void Check(UIElement target, bool check)
        {
            ToggleButton toggle = target as ToggleButton ?? Descendants(target).OfType<ToggleButton>().FirstOrDefault();
            if (toggle == null)
                throw new HostException("nothing to check at " + Describe(target));
            Usable(toggle);
            if ((toggle.IsChecked == true) != check)
                Shell.Click(toggle);
        }

        private static void Select(string rest)
        {
            int space = rest.LastIndexOf(' ');
            int index = int.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture);
            Selector selector = Usable(Find(rest.Substring(0, Math.Max(space, 0)))) as Selector;
            if (selector == null || index < 0 || index >= selector.Items.Count)
                throw new HostException("no item " + index + " to select");
            Shell.Run(() => selector.SelectedIndex = index);
            if (selector is ListBox)
                Shell.Tap((UIElement)selector.ItemContainerGenerator.ContainerFromIndex(index));
        }

        private static void AppBar(string rest)
        {
            ApplicationBar bar = Shell.Page.ApplicationBar;
            if (bar == null || !bar.IsVisible)
                throw new HostException("no application bar is shown");
            List<ApplicationBarIconButton> buttons = bar.Buttons.OfType<ApplicationBarIconButton>().ToList();
            int index;
            ApplicationBarIconButton button = int.TryParse(rest, out index) && index >= 0 && index < buttons.Count
                ? buttons[index] : buttons.FirstOrDefault(b => b.Text == Unquote(rest));
            if (button == null)
                throw new HostException("no application bar button " + rest);
            if (!button.IsEnabled)
                throw new HostException("the application bar button " + button.Text + " is disabled");
            Shell.Click(button);
        }

        private static void Menu(string text)
        {
            foreach (DependencyObject element in Descendants(Shell.Page))
            {
                ContextMenu menu = ContextMenuService.GetContextMenu(element);
                if (menu == null)
                    continue;
                MenuItem item = menu.Items.OfType<MenuItem>().FirstOrDefault(i => Convert.ToString(i.Header) == text);
                if (item != null)
                {
                    Shell.Click(item);
                    return;
                }
            }
            throw new HostException("no menu item " + text);
        }

        /// <summary>An x:Name, a text the element shows (in quotes), or LIST/N for item N of an items control.</summary>
        private static UIElement Find(string target)
        {
            PhoneApplicationPage page = Shell.Page;
            if (page == null)
                throw new HostException("no page is shown");
            if (target.StartsWith("\""))
            {
                string text = Unquote(target);
                UIElement found = Visible(page).FirstOrDefault(e => Text(e) == text);
                if (found == null)
                    throw new HostException("nothing shows \"" + text + "\"");
                return found;
            }
            int slash = target.LastIndexOf('/');
            if (slash > 0)
            {
                ItemsControl list = page.FindName(target.Substring(0, slash)) as ItemsControl;
                UIElement container = list == null ? null : list.ItemContainerGenerator.ContainerFromIndex(int.Parse(target.Substring(slash + 1), CultureInfo.InvariantCulture)) as UIElement;
                if (container == null)
                    throw new HostException("no item " + target);
                return container;
            }
            UIElement element = page.FindName(target) as UIElement;
            if (element == null)
                throw new HostException("no element named " + target);
            return element;
        }

        /// <summary>The element, if it is shown and enabled.</summary>
        private static UIElement Usable(UIElement element)
        {
            for (DependencyObject e = element; e != null; e = VisualTreeHelper.GetParent(e))
                if (e is UIElement && ((UIElement)e).Visibility == Visibility.Collapsed)
                    throw new HostException(Describe(element) + " is not shown");
            if (!Enabled(element))
                throw new HostException(Describe(element) + " is disabled");
            return element;
        }

        private static bool Enabled(DependencyObject element)
        {
            for (DependencyObject e = element; e != null; e = VisualTreeHelper.GetParent(e))
                if (e is Control && !((Control)e).IsEnabled)
                    return false;
            return true;
        }

        private static string Unquote(string text)
        {
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        private static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            yield return root;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                foreach (DependencyObject d in Descendants(VisualTreeHelper.GetChild(root, i)))
                    yield return d;
        }

        /// <summary>The elements shown: collapsed ones are skipped, and of a pivot only its selected item.</summary>
        private static IEnumerable<UIElement> Visible(DependencyObject root)
        {
            UIElement element = root as UIElement;
            if (element != null && element.Visibility == Visibility.Collapsed)
                yield break;
            if (element != null)
                yield return element;
            IEnumerable<DependencyObject> children = root is Pivot
                ? new DependencyObject[] { ((Pivot)root).SelectedItem as DependencyObject }.Where(c => c != null)
                : Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(root)).Select(i => VisualTreeHelper.GetChild(root, i));
            foreach (DependencyObject child in children)
                foreach (UIElement e in Visible(child))
                    yield return e;
        }

        /// <summary>The text an element shows: its text, content or header.</summary>
        private static string Text(UIElement element)
        {
            if (element is TextBlock)
                return ((TextBlock)element).Text;
            if (element is TextBox)
                return ((TextBox)element).Text;
            if (element is MenuItem)
                return Convert.ToString(((MenuItem)element).Header);
            if (element is PivotItem)
                return Convert.ToString(((PivotItem)element).Header);
            if (element is ListPicker)
                return Convert.ToString(((ListPicker)element).Header);
            if (element is ContentControl && !(((ContentControl)element).Content is UIElement))
                return Convert.ToString(((ContentControl)element).Content);
            return null;
        }

        private static void Show()
        {
            PhoneApplicationPage page = Shell.Page;
            Console.WriteLine("page " + Shell.Frame.CurrentSource + " (back stack " + Shell.Frame.BackStack.Count() + ")");
            foreach (string indicator in Shell.Indicators)
                Console.WriteLine(indicator);
            Print(page.Content, 1);
            foreach (DependencyObject element in Descendants(page))
            {
                ContextMenu menu = ContextMenuService.GetContextMenu(element);
                if (menu != null)
                    Console.WriteLine("  menu: " + string.Join(" | ", menu.Items.OfType<MenuItem>().Select(i => i.Header)));
            }
            if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
                Console.WriteLine("  appbar: " + string.Join(" ", page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>()
                    .Select(b => "[" + b.Text + (b.IsEnabled ? "" : " disabled") + "]")));
        }

        private static void Print(DependencyObject node, int depth)
        {
            UIElement element = node as UIElement;
            if (element == null || element.Visibility == Visibility.Collapsed)
                return;
            string line = Describe(element);
            if (line != null)
            {
                Console.WriteLine(new string(' ', depth * 2) + line);
                depth++;
            }
            if (element is ListPicker || element is WebBrowser)
                return;
            if (element is Pivot)
            {
                Print(((Pivot)element).SelectedItem as DependencyObject, depth);
                return;
            }
            if (element is ItemsControl)
            {
                ItemsControl list = (ItemsControl)element;
                for (int i = 0; i < list.Items.Count; i++)
                {
                    bool selected = list is Selector && ((Selector)list).SelectedIndex == i;
                    Console.WriteLine(new string(' ', depth * 2) + "[" + i + "]" + (selected ? " [selected]" : ""));
                    DependencyObject container = list.ItemContainerGenerator.ContainerFromIndex(i);
                    if (container is ContentControl && !(((ContentControl)container).Content is UIElement) && VisualTreeHelper.GetChildrenCount(container) == 0)
                        Console.WriteLine(new string(' ', depth * 2 + 2) + Convert.ToString(((ContentControl)container).Content));
                    else
                        for (int c = 0; c < VisualTreeHelper.GetChildrenCount(container); c++)
                            Print(VisualTreeHelper.GetChild(container, c), depth + 1);
                }
                return;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                Print(VisualTreeHelper.GetChild(element, i), depth);
        }

        /// <summary>One screen line: type, x:Name, text, [x] checked, [disabled] and the like; null for an unnamed layout panel.</summary>
        private static string Describe(UIElement element)
        {
            FrameworkElement fe = element as FrameworkElement;
            string name = fe == null || string.IsNullOrEmpty(fe.Name) ? "" : " " + fe.Name;
            string text = Text(element);
            if (element is PasswordBox)
                text = new string('*', ((PasswordBox)element).Password.Length);
            if (element is ProgressBar && !((ProgressBar)element).IsIndeterminate)
                return null;
            if (string.IsNullOrEmpty(name) && text == null && (element is Panel || element is Border || element is ScrollViewer
                || element is ItemsPresenter || element is ProgressBar || element.GetType() == typeof(ContentControl) || element is ListBoxItem))
                return null;
            StringBuilder line = new StringBuilder(element.GetType().Name + name);
            if (element is Pivot)
            {
                Pivot pivot = (Pivot)element;
                line.Append(" \"" + pivot.Title + "\":");
                foreach (object item in pivot.Items)
                {
                    string header = Convert.ToString(item is PivotItem ? ((PivotItem)item).Header : item);
                    line.Append(item == pivot.SelectedItem ? " [" + header + "]" : " " + header);
                    if (item is PivotItem && !((PivotItem)item).IsEnabled)
                        line.Append(" (disabled)");
                }
            }
            else if (element is ListPicker)
            {
                ListPicker picker = (ListPicker)element;
                line.Append(" \"" + picker.Header + "\": " + picker.SelectedItem + " (" + string.Join("|", picker.Items.Cast<object>()) + ")");
            }
            else if (element is WebBrowser)
                line.Append(": " + Shell.Text((WebBrowser)element));
            else if (text != null)
                line.Append(" \"" + text.Replace("\n", "\\n") + "\"");
            if (element is ToggleButton)
                line.Append(((ToggleButton)element).IsChecked == true ? " [x]" : " [ ]");
            if (element is ProgressBar)
                line.Append(" [busy]");
            if (element is TextBox && ((TextBox)element).IsReadOnly)
                line.Append(" [read-only]");
            if (!Enabled(element))
                line.Append(" [disabled]");
            if (element.Opacity != 1)
                line.Append(" [opacity " + element.Opacity.ToString(CultureInfo.InvariantCulture) + "]");
            CompositeTransform transform = element.RenderTransform as CompositeTransform;
            if (transform != null && (transform.ScaleX != 1 || transform.ScaleY != 1))
                line.Append(" [scale " + transform.ScaleX.ToString(CultureInfo.InvariantCulture) + "]");
            return line.ToString();
        }

        private sealed class HostException : Exception
        {
            public HostException(string message) : base(message)
            {
            }
        }
    }
}
