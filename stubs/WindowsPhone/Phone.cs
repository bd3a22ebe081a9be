// Stand-in for the phone platform: Microsoft.Phone (pages, frame and navigation, pivot, web
// browser, application bar, lifetime service, device properties), the phone toolkit controls,
// Microsoft.Phone.InteropServices and Microsoft.Xna.Framework.Game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class JournalEntry
    {
        internal JournalEntry(Uri source, Microsoft.Phone.Controls.PhoneApplicationPage page)
        {
            Source = source;
            Page = page;
        }

        public Uri Source { get; private set; }
        internal Microsoft.Phone.Controls.PhoneApplicationPage Page { get; private set; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public event NavigatedEventHandler Navigated;

        public Uri Source { get { return frame.CurrentSource; } set { Navigate(value); } }
        public Uri CurrentSource { get { return frame.CurrentSource; } }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }

        public JournalEntry RemoveBackEntry()
        {
            return frame.RemoveBackEntry();
        }

        internal void RaiseNavigated(NavigationEventArgs e)
        {
            if (Navigated != null)
                Navigated(this, e);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : UserControl
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.Portrait));
        public static readonly DependencyProperty SupportedOrientationsProperty = DependencyProperty.Register("SupportedOrientations", typeof(SupportedPageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(SupportedPageOrientation.Portrait));

        public PhoneApplicationPage()
        {
            State = new Dictionary<string, object>();
        }

        public PageOrientation Orientation { get { return (PageOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public SupportedPageOrientation SupportedOrientations { get { return (SupportedPageOrientation)GetValue(SupportedOrientationsProperty); } set { SetValue(SupportedOrientationsProperty, value); } }
        public ApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IDictionary<string, object> State { get; private set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null)
                BackKeyPress(this, e);
        }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            if (OrientationChanged != null)
                OrientationChanged(this, e);
        }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void BackKey(CancelEventArgs e) { OnBackKeyPress(e); }

        /// <summary>Turns the page when it supports the orientation; answers whether it did.</summary>
        internal bool Rotate(PageOrientation orientation)
        {
            bool portrait = (orientation & PageOrientation.Portrait) != 0;
            SupportedPageOrientation needed = portrait ? SupportedPageOrientation.Portrait : SupportedPageOrientation.Landscape;
            if ((SupportedOrientations & needed) == 0 || Orientation == orientation)
                return false;
            Orientation = orientation;
            OnOrientationChanged(new OrientationChangedEventArgs(orientation));
            return true;
        }
    }

    /// <summary>
    /// The root frame. Navigate queues the navigation on the UI loop: the page is found as the XAML
    /// resource at the URI's path in the application's assembly and created from its x:Class.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly List<JournalEntry> backStack = new List<JournalEntry>();

        public PhoneApplicationFrame()
        {
            NavigationService = new NavigationService(this);
            PhoneStub.Shell.Frame = this;
        }

        public NavigationService NavigationService { get; private set; }
        public Uri CurrentSource { get; private set; }
        public Uri Source { get { return CurrentSource; } set { Navigate(value); } }
        public bool CanGoBack { get { return backStack.Count > 0; } }

        /// <summary>The most recent entry first.</summary>
        public IEnumerable<JournalEntry> BackStack
        {
            get
            {
                for (int i = backStack.Count - 1; i >= 0; i--)
                    yield return backStack[i];
            }
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        internal PhoneApplicationPage CurrentPage
        {
            get { return Content as PhoneApplicationPage; }
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.Current.BeginInvoke(() => NavigateNow(source));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            Dispatcher.Current.BeginInvoke(() =>
            {
                if (CanGoBack)
                    GoBackNow();
            });
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0)
                return null;
            JournalEntry entry = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return entry;
        }

        internal void NavigateNow(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                page = CreatePage(source);
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                NavigationFailedEventArgs args = new NavigationFailedEventArgs(source, e);
                if (NavigationFailed != null)
                    NavigationFailed(this, args);
                if (!args.Handled)
                    Application.ReportUnhandled(e);
                return;
            }
            PhoneApplicationPage old = CurrentPage;
            if (old != null)
                backStack.Add(new JournalEntry(CurrentSource, old));
            // No Navigating event or OnNavigatingFrom call happens before the switch, so a
            // navigation can't be cancelled here, unlike the phone frame.
            Show(page, source, old, NavigationMode.New);
        }

        internal void GoBackNow()
        {
            JournalEntry entry = RemoveBackEntry();
            Show(entry.Page, entry.Source, CurrentPage, NavigationMode.Back);
        }

        private void Show(PhoneApplicationPage page, Uri source, PhoneApplicationPage old, NavigationMode mode)
        {
            NavigationEventArgs args = new NavigationEventArgs(page, source) { NavigationMode = mode };
            page.NavigationService = NavigationService;
            if (old != null)
                old.NavigatedFrom(args);
            Content = page;
            CurrentSource = source;
            page.NavigatedTo(args);
            if (Navigated != null)
                Navigated(this, args);
            NavigationService.RaiseNavigated(args);
            if (old != null)
                RaiseUnloaded(old);
            RefreshBindings(page);
            RaiseLoaded(page);
        }

        private PhoneApplicationPage CreatePage(Uri source)
        {
            string text = source.OriginalString;
            int query = text.IndexOf('?');
            string path = query < 0 ? text : text.Substring(0, query);
            Dictionary<string, string> queryString = new Dictionary<string, string>();
            if (query >= 0)
                foreach (string pair in text.Substring(query + 1).Split('&'))
                {
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                        queryString[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
            Assembly assembly = Application.Current.GetType().Assembly;
            string typeName = null;
            using (Stream stream = Application.OpenResource(new Uri(path, UriKind.Relative), assembly))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML was found at the location '" + path + "'.");
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    reader.MoveToContent();
                    typeName = reader.GetAttribute("Class", "http://schemas.microsoft.com/winfx/2006/xaml");
                }
            }
            Type type = assembly.GetType(typeName, true);
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationContext = new NavigationContext(queryString);
            return page;
        }
    }

    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class Pivot : Selector
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), null);

        public Pivot()
        {
            // With nothing selected, the first item is selected when the page is loaded.
            Loaded += (sender, e) =>
            {
                if (SelectedIndex == -1 && Items.Count > 0)
                    SelectedIndex = 0;
            };
        }

        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PivotItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PivotItem();
        }
    }

    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    /// <summary>Shows the page it navigates to as text on the host's screen.</summary>
    public sealed class WebBrowser : Control
    {
        public event EventHandler<NavigationEventArgs> Navigated;

        internal string Html { get; private set; }

        public void Navigate(Uri uri)
        {
            // No page is fetched; the page becomes a single link to the URI and Navigated is
            // raised, unlike the phone's WebBrowser, which loads the page and also raises
            // Navigating, LoadCompleted and NavigationFailed.
            Html = "<a href=\"" + uri + "\">" + uri + "</a>";
            RaiseNavigated(uri);
        }

        public void NavigateToString(string html)
        {
            Html = html;
            RaiseNavigated(null);
        }

        /// <summary>The page's text without its tags.</summary>
        internal string Text
        {
            get
            {
                if (Html == null)
                    return null;
                string text = Regex.Replace(Html, "<(script|style|head)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                text = Regex.Replace(text, "<[^>]+>", " ");
                return Regex.Replace(System.Net.WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
            }
        }

        private void RaiseNavigated(Uri uri)
        {
            Dispatcher.Current.BeginInvoke(() =>
            {
                if (Navigated != null)
                    Navigated(this, new NavigationEventArgs(null, uri));
            });
        }
    }

    public class ListPicker : Selector
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), null);

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        internal override bool SelectsFirstItem
        {
            get { return true; }
        }
    }

    public class ToggleSwitch : ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), null);

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    public class PerformanceProgressBar : ProgressBar
    {
    }

    public class MenuItem : ButtonBase
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(MenuItem), null);

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    public class ContextMenu : ItemsControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MenuItem();
        }
    }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), null);

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            return (ContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
            if (value != null)
                value.SetParent(element);
        }
    }

    public enum RotateTransitionMode
    {
        In90Counterclockwise, In90Clockwise, In180Counterclockwise, In180Clockwise,
        Out90Counterclockwise, Out90Clockwise, Out180Counterclockwise, Out180Clockwise
    }

    /// <summary>
    /// Only Completed, Begin and Stop are declared; the toolkit's ITransition also has Pause,
    /// Resume, Seek, SkipToFill and state members.
    /// </summary>
    public interface ITransition
    {
        event EventHandler Completed;
        void Begin();
        void Stop();
    }

    public class RotateTransition
    {
        public RotateTransitionMode Mode { get; set; }

        /// <summary>Turns the element in from the mode's angle to upright over 0.35 s.</summary>
        public ITransition GetTransition(UIElement element)
        {
            return new Transition(element, Mode);
        }

        private sealed class Transition : ITransition
        {
            private readonly UIElement element;
            private readonly RotateTransitionMode mode;
            private readonly Storyboard storyboard = new Storyboard();

            internal Transition(UIElement element, RotateTransitionMode mode)
            {
                this.element = element;
                this.mode = mode;
                DoubleAnimation turn = new DoubleAnimation { To = 0, Duration = new Duration(TimeSpan.FromSeconds(0.35)) };
                Storyboard.SetTarget(turn, element);
                Storyboard.SetTargetProperty(turn, new PropertyPath("(UIElement.Projection).(PlaneProjection.RotationZ)"));
                storyboard.Children.Add(turn);
                storyboard.Completed += (sender, e) =>
                {
                    PhoneStub.Shell.Show("transition " + mode + " completed");
                    if (Completed != null)
                        Completed(this, e);
                };
            }

            public event EventHandler Completed;

            public void Begin()
            {
                // The angle comes from the mode's name: In90Clockwise starts at +90 and
                // Out180Counterclockwise at −180, and every mode turns from there to 0, unlike the
                // toolkit, whose Out modes turn away from upright.
                bool counter = mode.ToString().Contains("Counterclockwise");
                double angle = mode.ToString().Contains("180") ? 180 : 90;
                element.Projection = new PlaneProjection { RotationZ = counter ? -angle : angle };
                PhoneStub.Shell.Show("transition " + mode);
                storyboard.Begin();
            }

            public void Stop()
            {
                storyboard.Stop();
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class ApplicationBarIconButton
    {
        public ApplicationBarIconButton()
        {
            IsEnabled = true;
        }

        public ApplicationBarIconButton(Uri iconUri) : this()
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }

        public event EventHandler Click;

        internal void PerformClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBar
    {
        public ApplicationBar()
        {
            Buttons = new List<object>();
            // Opacity stays at 0 and there are no menu items or Mode, unlike the phone's
            // ApplicationBar, whose Opacity starts at 1.
            IsVisible = true;
        }

        public IList Buttons { get; private set; }
        public bool IsVisible { get; set; }
        public double Opacity { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), null);

        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    /// <summary>Declared in App.xaml; the shell raises its lifetime events.</summary>
    public class PhoneApplicationService
    {
        private static PhoneApplicationService current;

        public PhoneApplicationService()
        {
            current = this;
            State = new Dictionary<string, object>();
        }

        public static PhoneApplicationService Current
        {
            get { return current; }
        }

        public IDictionary<string, object> State { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        /// <summary>DeviceName answers the handset's name; other properties are not known here.</summary>
        public static object GetValue(string propertyName)
        {
            object value;
            if (!TryGetValue(propertyName, out value))
                throw new ArgumentOutOfRangeException("propertyName");
            return value;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = propertyName == "DeviceName" ? PhoneStub.Shell.DeviceName : null;
            return propertyValue != null;
        }
    }
}

namespace Microsoft.Phone.InteropServices
{
    /// <summary>Native COM classes are compiled in here, so registering one does nothing.</summary>
    public static class ComBridge
    {
        public static void RegisterComDll(string componentDllName, Guid classId)
        {
        }
    }

    public static class Devices
    {
        public static void Initialize()
        {
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        /// <summary>Ends the application once the current handler returns.</summary>
        public void Exit()
        {
            Dispatcher.Current.Stopping = true;
        }

        public void Dispose()
        {
        }
    }
}
