// Stand-in for the phone's shell, the side the platform turns to: what starts and switches the
// app, the touch screen, the keys, and the screen lines the platform shows (message boxes,
// progress indicators, transitions). The phone host (stubs/PhoneHost) drives the app through it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneStub
{
    public static class Shell
    {
        private static readonly Queue<MessageBoxResult> answers = new Queue<MessageBoxResult>();
        private static readonly List<Func<string>> indicators = new List<Func<string>>();

        static Shell()
        {
            Screen = Console.WriteLine;
        }

        /// <summary>Where the platform writes what it shows.</summary>
        public static Action<string> Screen { get; set; }

        /// <summary>The handset's name, as DeviceExtendedProperties answers it.</summary>
        public static string DeviceName { get; set; }

        public static PhoneApplicationFrame Frame { get; internal set; }

        /// <summary>The file IsolatedStorageSettings keeps its values in; none keeps them in memory.</summary>
        public static string SettingsFile { get; set; }

        /// <summary>True while the app is switched away (from Deactivate to Activate).</summary>
        public static bool Away { get; private set; }

        /// <summary>True once the app asked to end (Game.Exit).</summary>
        public static bool ExitRequested
        {
            get { return Dispatcher.Current.Stopping; }
        }

        public static PhoneApplicationPage Page
        {
            get { return Frame == null ? null : Frame.CurrentPage; }
        }

        /// <summary>The lines of the progress indicators shown now.</summary>
        public static IEnumerable<string> Indicators
        {
            get
            {
                lock (indicators)
                    foreach (Func<string> line in indicators.ToArray())
                        yield return line();
            }
        }

        /// <summary>The answer the next message box gets (OK when none is given).</summary>
        public static void Answer(MessageBoxResult result)
        {
            answers.Enqueue(result);
        }

        /// <summary>Runs the UI loop for a while on the calling thread.</summary>
        public static void Pump(int milliseconds)
        {
            Dispatcher.Current.Pump(TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>Runs an action on the UI loop now, as a handler of the loop would run.</summary>
        public static void Run(Action action)
        {
            Dispatcher.Current.Enter();
            Dispatcher.Current.Run(action);
        }

        public static void Launch()
        {
            Run(() => PhoneApplicationService.Current.RaiseLaunching());
        }

        public static void Navigate(Uri uri)
        {
            Run(() => Frame.NavigateNow(uri));
        }

        public static void Close()
        {
            Run(() => PhoneApplicationService.Current.RaiseClosing());
        }

        /// <summary>Switching away: the page's OnNavigatedFrom, then Deactivated.</summary>
        public static void Deactivate()
        {
            Run(() =>
            {
                if (Page != null)
                    Page.NavigatedFrom(new NavigationEventArgs(null, new Uri("app://external/", UriKind.Absolute)));
                PhoneApplicationService.Current.RaiseDeactivated();
            });
            Away = true;
        }

        /// <summary>Coming back: Activated, then the page's OnNavigatedTo.</summary>
        public static void Activate()
        {
            Away = false;
            Run(() =>
            {
                PhoneApplicationService.Current.RaiseActivated();
                if (Page != null)
                    Page.NavigatedTo(new NavigationEventArgs(Page, Frame.CurrentSource) { NavigationMode = NavigationMode.Back });
            });
        }

        /// <summary>The hardware back key; answers false when it closes the app (on the first page).</summary>
        public static bool BackKey()
        {
            bool stays = true;
            Run(() =>
            {
                CancelEventArgs e = new CancelEventArgs();
                if (Page != null)
                    Page.BackKey(e);
                if (e.Cancel)
                    return;
                if (Frame.CanGoBack)
                    Frame.GoBackNow();
                else
                    stays = false;
            });
            return stays;
        }

        public static bool Rotate(PageOrientation orientation)
        {
            bool turned = false;
            Run(() => turned = Page != null && Page.Rotate(orientation));
            return turned;
        }

        /// <summary>A tap on a button, hyperlink, switch or menu item.</summary>
        public static void Click(ButtonBase button)
        {
            Run(button.PerformClick);
        }

        public static void Click(ApplicationBarIconButton button)
        {
            Run(button.PerformClick);
        }

        /// <summary>A tap anywhere else: the touch events, each bubbling up from the element.</summary>
        public static void Touch(UIElement element)
        {
            Press(element);
            Release(element);
        }

        /// <summary>The finger put down: the touch's first events.</summary>
        public static void Press(UIElement element)
        {
            Run(() =>
            {
                element.RaiseRouted("ManipulationStarted", new ManipulationStartedEventArgs());
                element.RaiseRouted("MouseLeftButtonDown", new MouseButtonEventArgs());
            });
        }

        /// <summary>The finger lifted: the touch's last events.</summary>
        public static void Release(UIElement element)
        {
            Run(() =>
            {
                element.RaiseRouted("MouseLeftButtonUp", new MouseButtonEventArgs());
                element.RaiseRouted("ManipulationCompleted", new ManipulationCompletedEventArgs());
                element.RaiseRouted("Tap", new GestureEventArgs());
            });
        }

        public static void Tap(UIElement element)
        {
            Run(() => element.RaiseRouted("Tap", new GestureEventArgs()));
        }

        public static void Key(UIElement element, Key key)
        {
            Run(() =>
            {
                element.RaiseRouted("KeyDown", new KeyEventArgs(key));
                element.RaiseRouted("KeyUp", new KeyEventArgs(key));
            });
        }

        /// <summary>The text of the page a web browser shows.</summary>
        public static string Text(WebBrowser browser)
        {
            return browser.Text;
        }

        internal static void Show(string line)
        {
            Screen(line);
        }

        internal static MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button)
        {
            MessageBoxResult result = answers.Count > 0 ? answers.Dequeue() : MessageBoxResult.OK;
            if (button == MessageBoxButton.OK)
                result = MessageBoxResult.OK;
            Show("MessageBox \"" + caption + "\": " + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + " -> " + result);
            return result;
        }

        internal static void ShowUnhandled(Exception e)
        {
            Show("unhandled exception: " + e);
        }

        internal static void ShowIndicator(Func<string> line, bool shown)
        {
            lock (indicators)
            {
                indicators.Remove(line);
                if (shown)
                    indicators.Add(line);
            }
        }
    }
}
