// Stand-in for the phone platform: Application, resources, styles, templates, MessageBox and
// IsolatedStorageSettings of Silverlight for phone.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// MessageBox, the application object, resources, styles, templates and settings that the phone
    /// code uses. MessageBox.Show passes its text to PhoneStub.Shell, and Application.Current is
    /// the last Application constructed. XAML resources are read from an assembly's manifest
    /// resources and handed to XamlLoader. ApplicationSettings is loaded from the shell's settings
    /// file on first use and written back by Save.
    /// </summary>
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public sealed class MessageBox
    {
        private MessageBox()
        {
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return PhoneStub.Shell.ShowMessageBox(messageBoxText, caption, button);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Looked up by key; a missing key reads null.</summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key)
        {
            return ContainsKey(key);
        }
    }

    public abstract class SetterBase : DependencyObject
    {
    }

    [ContentProperty("Value")]
    public sealed class Setter : SetterBase
    {
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }

        /// <summary>The property's name as written, resolved on the styled element when not known earlier.</summary>
        internal string PropertyName { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        public Style()
        {
            Setters = new Collection<SetterBase>();
        }

        public Style(Type targetType) : this()
        {
            TargetType = targetType;
        }

        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public Collection<SetterBase> Setters { get; private set; }
    }

    /// <summary>The XAML content of a template, kept and built on use.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement Content { get; set; }
        internal XamlLoader.Context Context { get; set; }
    }

    public sealed class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent()
        {
            return Content == null ? null : XamlLoader.LoadTemplate(this, null);
        }
    }

    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }

        internal FrameworkElement Build(Control templatedParent)
        {
            return Content == null ? null : XamlLoader.LoadTemplate(this, templatedParent) as FrameworkElement;
        }
    }

    public class Application
    {
        private static Application current;
        private UIElement rootVisual;

        public Application()
        {
            current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
            Resources = new ResourceDictionary();
            // The theme resources are fixed values here, and the four text styles are empty Styles
            // with no setters; on the platform they follow the phone's theme and carry font, size
            // and brush setters.
            Resources["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            Resources["PhoneFontSizeNormal"] = 20.0;
            Resources["PhoneForegroundBrush"] = new SolidColorBrush("#FFFFFFFF");
            Resources["PhoneAccentBrush"] = new SolidColorBrush("#FF1BA1E2");
            Resources["PhoneTextNormalStyle"] = new Style(typeof(TextBlock));
            Resources["PhoneTextLargeStyle"] = new Style(typeof(TextBlock));
            Resources["PhoneTextSubtleStyle"] = new Style(typeof(TextBlock));
            Resources["PhoneTextTitle1Style"] = new Style(typeof(TextBlock));
            // The dark theme.
            Resources["PhoneLightThemeVisibility"] = Visibility.Collapsed;
        }

        public static Application Current
        {
            get { return current; }
        }

        public ResourceDictionary Resources { get; set; }
        public SilverlightHost Host { get; private set; }
        public List<object> ApplicationLifetimeObjects { get; private set; }

        public UIElement RootVisual
        {
            get { return rootVisual; }
            set { rootVisual = value; }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Loads the XAML resource "/Assembly;component/path" into <paramref name="component"/>.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Stream stream = OpenResource(resourceLocator, component.GetType().Assembly);
            if (stream == null)
                throw new XamlParseException("The resource " + resourceLocator + " was not found.");
            using (stream)
                XamlLoader.Load(stream, component);
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream stream = OpenResource(uriResource, current == null ? null : current.GetType().Assembly);
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }

        /// <summary>"/Assembly;component/path" names the assembly; a plain path is in <paramref name="fallback"/>.</summary>
        internal static Stream OpenResource(Uri uri, Assembly fallback)
        {
            string path = uri.OriginalString.TrimStart('/');
            Assembly assembly = fallback;
            int component = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (component >= 0)
            {
                assembly = FindAssembly(path.Substring(0, component));
                path = path.Substring(component + ";component/".Length);
            }
            if (assembly == null)
                return null;
            foreach (string name in assembly.GetManifestResourceNames())
                if (string.Equals(name, path, StringComparison.OrdinalIgnoreCase))
                    return assembly.GetManifestResourceStream(name);
            return null;
        }

        internal static Assembly FindAssembly(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (assembly.GetName().Name == name)
                    return assembly;
            try
            {
                return Assembly.Load(name);
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>An exception nothing caught on the UI loop: UnhandledException, then the host's screen.</summary>
        internal static void ReportUnhandled(Exception e)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(e, false);
            if (current != null && current.UnhandledException != null)
                current.UnhandledException(current, args);
            PhoneStub.Shell.ShowUnhandled(e);
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public sealed class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The application's settings, kept in the shell's settings file across runs.</summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        private static IsolatedStorageSettings applicationSettings;

        private IsolatedStorageSettings()
        {
        }

        /// <summary>Read from the settings file on the first use in a run.</summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    string file = PhoneStub.Shell.SettingsFile;
                    if (file != null && File.Exists(file))
                    {
                        XElement root = XElement.Load(file);
                        Type[] known = root.Elements("type").Select(e => Type.GetType(e.Value, true)).ToArray();
                        using (XmlReader reader = root.Elements().Last().CreateReader())
                            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>), known).ReadObject(reader))
                                applicationSettings.Add(pair.Key, pair.Value);
                    }
                }
                return applicationSettings;
            }
        }

        public bool Contains(string key)
        {
            return ContainsKey(key);
        }

        /// <summary>Writes the values with their types to the settings file.</summary>
        public void Save()
        {
            // Without a settings file from the shell, Save writes nothing and the values last only
            // for this run, while the platform's Save always keeps them in isolated storage.
            string file = PhoneStub.Shell.SettingsFile;
            if (file == null)
                return;
            Type[] known = Values.Where(v => v != null).Select(v => v.GetType()).Distinct().ToArray();
            XElement root = new XElement("settings", known.Select(t => new XElement("type", t.AssemblyQualifiedName)));
            using (XmlWriter writer = root.CreateWriter())
                new DataContractSerializer(typeof(Dictionary<string, object>), known).WriteObject(writer, new Dictionary<string, object>(this));
            root.Save(file);
        }
    }
}
