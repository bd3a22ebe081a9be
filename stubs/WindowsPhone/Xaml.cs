// Stand-in for the phone platform: the one plain XAML loader behind Application.LoadComponent and
// XamlReader.Load, over System.Xml and reflection. Elements become objects, attributes properties
// (with the few conversions the XAML uses) or event handlers on the root, property elements and
// content properties fill the rest; {StaticResource}, {Binding}, {TemplateBinding}, x:Name and
// x:Key are understood; DataTemplate and ControlTemplate content is kept and built on use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// This stub's XamlParseException carries only a message and an inner exception. The platform's
    /// XamlParseException also reports the line number and position of the fault, and the messages
    /// here never include them.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
    }

    public static class XamlReader
    {
        public static object Load(string xaml)
        {
            // A root with no namespace still loads here, because an empty namespace resolves like
            // the presentation one. The platform's XamlReader.Load requires the default xmlns
            // declaration on the root.
            return XamlLoader.Create(XDocument.Parse(xaml).Root, new XamlLoader.Context(null, null));
        }
    }
}

namespace System.Windows
{
    /// <summary>String and value conversions for XAML attributes, bindings and animations.</summary>
    internal static class XamlValues
    {
        public static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            try
            {
                return Convert(value, type);
            }
            catch (Exception)
            {
                return value;
            }
        }

        public static object Convert(object value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
                type = underlying;
            if (value == null || type.IsInstanceOfType(value) || type == typeof(object))
                return value;
            if (value is string)
                return FromString((string)value, type);
            if (type == typeof(string))
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (value is IConvertible && type.IsPrimitive)
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value;
        }

        public static object FromString(string s, Type type)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            if (type == typeof(string) || type == typeof(object))
                return s;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type == typeof(int))
                return int.Parse(s, invariant);
            if (type == typeof(double))
                return s == "Auto" ? double.NaN : double.Parse(s, invariant);
            if (type == typeof(Thickness))
            {
                double[] n = s.Split(',').Select(p => double.Parse(p, invariant)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Point))
            {
                string[] p = s.Split(',');
                return new Point(double.Parse(p[0], invariant), double.Parse(p[1], invariant));
            }
            if (type == typeof(Brush) || type == typeof(SolidColorBrush))
                return new SolidColorBrush(s);
            if (type == typeof(FontFamily))
                return new FontFamily(s);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(s, invariant);
            if (type == typeof(Duration))
                return s == "Automatic" ? Duration.Automatic : s == "Forever" ? Duration.Forever : new Duration(TimeSpan.Parse(s, invariant));
            if (type == typeof(KeyTime))
                return KeyTime.FromTimeSpan(TimeSpan.Parse(s, invariant));
            if (type == typeof(GridLength))
            {
                if (s == "Auto")
                    return GridLength.Auto;
                if (s.EndsWith("*"))
                    return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), invariant), GridUnitType.Star);
                return new GridLength(double.Parse(s, invariant));
            }
            if (type == typeof(PropertyPath))
                return new PropertyPath(s);
            if (type == typeof(Uri))
                return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
            // Types the platform converts from strings through its own converters, such as Color
            // or CornerRadius, reach this line and throw in this stub.
            throw new XamlParseException("Cannot convert '" + s + "' to " + type.Name + ".");
        }
    }

    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Default-namespace elements are looked up only in these namespaces of the platform
        /// assembly. Elements the platform maps there from other namespaces, such as Rectangle from
        /// System.Windows.Shapes or Run from System.Windows.Documents, are not found in this stub.
        /// </summary>
        private static readonly string[] presentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Input", "System.Windows.Data"
        };

        private static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        /// <summary>What one load shares: the root (its methods handle events), the namescope, the templated parent and the objects being built.</summary>
        internal sealed class Context
        {
            public Context(object root, NameScope scope)
            {
                Root = root;
                Scope = scope ?? new NameScope();
                Stack = new List<object>();
                Outer = new List<object>();
            }

            public object Root { get; private set; }
            public NameScope Scope { get; private set; }
            public Control TemplatedParent { get; set; }
            public List<object> Stack { get; private set; }
            /// <summary>The objects around a template where it was written, for its resources.</summary>
            public List<object> Outer { get; private set; }
            public object Instance { get; set; }
        }

        public static void Load(Stream stream, object component)
        {
            XElement root = XDocument.Load(stream).Root;
            Context context = new Context(component, null) { Instance = component };
            FrameworkElement element = component as FrameworkElement;
            if (element != null)
                element.NameScope = context.Scope;
            Create(root, context);
        }

        public static DependencyObject LoadTemplate(FrameworkTemplate template, Control templatedParent)
        {
            Context context = new Context(template.Context.Root, null) { TemplatedParent = templatedParent };
            context.Outer.AddRange(template.Context.Outer);
            context.Outer.AddRange(template.Context.Stack);
            object root = Create(template.Content, context);
            FrameworkElement element = root as FrameworkElement;
            if (element != null)
                element.NameScope = context.Scope;
            return root as DependencyObject;
        }

        public static object Create(XElement element, Context context)
        {
            object instance = context.Instance;
            context.Instance = null;
            Type type = instance != null ? instance.GetType() : ResolveType(element.Name);
            if (instance == null && (type.IsEnum || type.IsPrimitive || type == typeof(string)))
                return XamlValues.FromString(element.Value.Trim(), type);
            object obj = instance ?? Activator.CreateInstance(type);
            FrameworkTemplate template = obj as FrameworkTemplate;
            if (template != null)
            {
                Context snapshot = new Context(context.Root, context.Scope);
                snapshot.Outer.AddRange(context.Outer);
                snapshot.Stack.AddRange(context.Stack);
                template.Context = snapshot;
                template.Content = element.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains("."));
                XAttribute targetType = element.Attribute("TargetType");
                if (targetType != null && template is ControlTemplate)
                    ((ControlTemplate)template).TargetType = ResolveTypeName(targetType.Value, element);
                return template;
            }
            FrameworkElement fe = obj as FrameworkElement;
            if (fe != null)
            {
                if (fe.NameScope == null)
                    fe.NameScope = context.Scope;
                if (context.TemplatedParent != null)
                    fe.TemplatedParent = context.TemplatedParent;
            }
            if (obj is Storyboard)
                ((Storyboard)obj).NameScope = context.Scope;
            context.Stack.Add(obj);
            try
            {
                XAttribute name = element.Attribute(XName.Get("Name", X)) ?? element.Attribute("Name");
                if (name != null)
                {
                    context.Scope.Register(name.Value, obj);
                    if (fe != null)
                        fe.Name = name.Value;
                    else if (obj is VisualStateGroup)
                        ((VisualStateGroup)obj).Name = name.Value;
                    else if (obj is VisualState)
                        ((VisualState)obj).Name = name.Value;
                }
                foreach (XAttribute attribute in element.Attributes())
                {
                    // Attributes of any other namespace are set like properties here. The
                    // platform's parser skips those whose prefix mc:Ignorable names, such as
                    // d:DesignWidth. In this stub those attributes, and mc:Ignorable itself, throw
                    // as unknown properties.
                    if (attribute.IsNamespaceDeclaration || attribute.Name.NamespaceName == X || attribute == name)
                        continue;
                    SetAttribute(obj, attribute, context);
                }
                foreach (XNode node in element.Nodes())
                {
                    XElement child = node as XElement;
                    if (child != null && child.Name.LocalName.Contains("."))
                        SetPropertyElement(obj, child, context);
                    else if (child != null)
                        AddContent(obj, Create(child, context), child);
                    else if (node is XText && ((XText)node).Value.Trim().Length > 0)
                        AddContent(obj, ((XText)node).Value.Trim(), null);
                }
            }
            finally
            {
                context.Stack.RemoveAt(context.Stack.Count - 1);
            }
            return obj;
        }

        private static void SetAttribute(object obj, XAttribute attribute, Context context)
        {
            string local = attribute.Name.LocalName;
            int dot = local.IndexOf('.');
            if (dot > 0)
            {
                string ns = attribute.Name.NamespaceName.Length == 0 ? Presentation : attribute.Name.NamespaceName;
                Type owner = ResolveType(XName.Get(local.Substring(0, dot), ns));
                SetAttached(obj, owner, local.Substring(dot + 1), Evaluate(attribute.Value, attribute.Parent, context));
                return;
            }
            EventInfo e = obj.GetType().GetEvent(local);
            if (e != null)
            {
                MethodInfo handler = FindHandler(context.Root, attribute.Value);
                if (handler == null)
                    throw new XamlParseException("The handler " + attribute.Value + " of " + local + " was not found on " + context.Root + ".");
                e.AddEventHandler(obj, Delegate.CreateDelegate(e.EventHandlerType, context.Root, handler));
                return;
            }
            Setter setter = obj as Setter;
            if (setter != null && local == "Property")
            {
                Style style = context.Stack.OfType<Style>().LastOrDefault();
                setter.PropertyName = attribute.Value;
                setter.Property = style == null || style.TargetType == null ? null : DependencyProperty.Find(style.TargetType, attribute.Value);
                return;
            }
            string text = attribute.Value;
            if (IsMarkup(text))
            {
                string kind;
                List<KeyValuePair<string, string>> args = ParseMarkup(text, out kind);
                if (kind == "Binding" || kind == "TemplateBinding")
                {
                    FrameworkElement fe = obj as FrameworkElement;
                    DependencyProperty dp = DependencyProperty.Find(obj.GetType(), local);
                    if (fe != null && dp != null)
                        fe.SetBinding(dp, MakeBinding(kind, args, attribute.Parent, context));
                    else if (kind == "Binding")
                        throw new XamlParseException("Cannot bind " + local + " of " + obj.GetType().Name + ".");
                    return;
                }
            }
            PropertyInfo property = FindProperty(obj.GetType(), local);
            if (property == null)
                throw new XamlParseException("The property " + local + " was not found on " + obj.GetType().Name + ".");
            object value = property.PropertyType == typeof(Type) ? ResolveTypeName(text, attribute.Parent) : Evaluate(text, attribute.Parent, context);
            property.SetValue(obj, XamlValues.Convert(value, property.PropertyType));
        }

        private static void SetAttached(object obj, Type owner, string property, object value)
        {
            MethodInfo setter = owner.GetMethod("Set" + property, BindingFlags.Public | BindingFlags.Static);
            if (setter == null)
                throw new XamlParseException("The attached property " + owner.Name + "." + property + " was not found.");
            setter.Invoke(null, new[] { obj, XamlValues.Convert(value, setter.GetParameters()[1].ParameterType) });
        }

        private static void SetPropertyElement(object obj, XElement element, Context context)
        {
            string local = element.Name.LocalName;
            int dot = local.IndexOf('.');
            Type owner = ResolveType(XName.Get(local.Substring(0, dot), element.Name.NamespaceName));
            string name = local.Substring(dot + 1);
            List<XElement> children = element.Elements().ToList();
            if (!owner.IsInstanceOfType(obj))
            {
                MethodInfo getter = owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
                if (getter != null && typeof(IList).IsAssignableFrom(getter.ReturnType))
                {
                    IList list = (IList)getter.Invoke(null, new[] { obj });
                    foreach (XElement child in children)
                        list.Add(Create(child, context));
                }
                else
                    SetAttached(obj, owner, name, Create(children.Single(), context));
                return;
            }
            PropertyInfo property = FindProperty(obj.GetType(), name);
            if (property == null)
                throw new XamlParseException("The property " + name + " was not found on " + obj.GetType().Name + ".");
            object current = property.GetValue(obj);
            if (current is IDictionary || (current is IList && !(children.Count == 1 && property.CanWrite && property.PropertyType.IsAssignableFrom(ResolveType(children[0].Name)))))
            {
                foreach (XElement child in children)
                    AddContent(current, Create(child, context), child);
                return;
            }
            object value = children.Count == 0 ? (object)element.Value.Trim() : Create(children.Single(), context);
            property.SetValue(obj, XamlValues.Convert(value, property.PropertyType));
        }

        private static void AddContent(object obj, object value, XElement element)
        {
            IDictionary dictionary = obj as IDictionary;
            if (dictionary != null)
            {
                dictionary.Add(KeyOf(value, element), value);
                return;
            }
            ContentPropertyAttribute content = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (content == null)
            {
                if (obj is IList)
                {
                    ((IList)obj).Add(value);
                    return;
                }
                throw new XamlParseException(obj.GetType().Name + " takes no content.");
            }
            PropertyInfo property = FindProperty(obj.GetType(), content.Name);
            object current = property.GetValue(obj);
            if (current is IList && !(property.CanWrite && property.PropertyType.IsInstanceOfType(value)))
                ((IList)current).Add(value);
            else
                property.SetValue(obj, XamlValues.Convert(value, property.PropertyType));
        }

        private static object KeyOf(object value, XElement element)
        {
            string key = element == null ? null : ((string)element.Attribute(XName.Get("Key", X)) ?? (string)element.Attribute(XName.Get("Name", X)));
            if (key != null)
                return key;
            if (value is Style)
                return ((Style)value).TargetType;
            throw new XamlParseException("A resource needs an x:Key.");
        }

        private static object Evaluate(string text, XElement element, Context context)
        {
            // A value that starts with the escape {} is returned with the escape still on it. The
            // platform's parser drops those two characters, so {}{0} stays {}{0} here rather than
            // becoming {0}.
            if (!IsMarkup(text))
                return text;
            string kind;
            List<KeyValuePair<string, string>> args = ParseMarkup(text, out kind);
            switch (kind)
            {
                case "StaticResource":
                    return FindResource(args[0].Value, context);
                case "Null":
                    return null;
                case "RelativeSource":
                    return new RelativeSource((RelativeSourceMode)Enum.Parse(typeof(RelativeSourceMode), args[0].Value));
                case "Binding":
                case "TemplateBinding":
                    return MakeBinding(kind, args, element, context);
            }
            throw new XamlParseException("The markup extension " + kind + " is not known.");
        }

        private static Binding MakeBinding(string kind, List<KeyValuePair<string, string>> args, XElement element, Context context)
        {
            Binding binding = new Binding();
            if (kind == "TemplateBinding")
                binding.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
            foreach (KeyValuePair<string, string> arg in args)
            {
                switch (arg.Key ?? "Path")
                {
                    case "Path": binding.Path = new PropertyPath(arg.Value); break;
                    case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), arg.Value); break;
                    case "ElementName": binding.ElementName = arg.Value; break;
                    case "Converter": binding.Converter = (IValueConverter)Evaluate(arg.Value, element, context); break;
                    case "ConverterParameter": binding.ConverterParameter = Evaluate(arg.Value, element, context); break;
                    case "RelativeSource": binding.RelativeSource = (RelativeSource)Evaluate(arg.Value, element, context); break;
                    case "Source": binding.Source = Evaluate(arg.Value, element, context); break;
                    // Binding settings that the platform's Binding accepts in XAML beyond these,
                    // such as StringFormat, FallbackValue or TargetNullValue, throw here.
                    default: throw new XamlParseException("The binding property " + arg.Key + " is not known.");
                }
            }
            return binding;
        }

        private static object FindResource(string key, Context context)
        {
            foreach (List<object> objects in new[] { context.Stack, context.Outer })
                for (int i = objects.Count - 1; i >= 0; i--)
                {
                    ResourceDictionary resources = objects[i] is FrameworkElement ? ((FrameworkElement)objects[i]).Resources
                        : objects[i] is Application ? ((Application)objects[i]).Resources : objects[i] as ResourceDictionary;
                    if (resources != null && resources.Contains(key))
                        return resources[key];
                }
            if (Application.Current != null && Application.Current.Resources.Contains(key))
                return Application.Current.Resources[key];
            throw new XamlParseException("Cannot find a Resource with the Name/Key " + key + ".");
        }

        private static bool IsMarkup(string text)
        {
            return text.StartsWith("{") && !text.StartsWith("{}") && text.EndsWith("}");
        }

        /// <summary>"{Binding A, Mode=OneWay, Converter={StaticResource c}}": the kind, then (name or null, value) pairs.</summary>
        private static List<KeyValuePair<string, string>> ParseMarkup(string text, out string kind)
        {
            string inner = text.Substring(1, text.Length - 2).Trim();
            int space = inner.IndexOfAny(new[] { ' ', ',' });
            kind = space < 0 ? inner : inner.Substring(0, space);
            if (kind.Contains(":"))
                kind = kind.Substring(kind.IndexOf(':') + 1);
            string rest = space < 0 ? "" : inner.Substring(space + 1);
            List<KeyValuePair<string, string>> args = new List<KeyValuePair<string, string>>();
            // Values are split only on commas outside braces. Single quotes, which the platform's
            // markup syntax uses to keep commas inside a value, are not understood here. So
            // ConverterParameter='a,b' is cut at its comma, and the unkeyed remainder b' is then
            // taken as the Path.
            int depth = 0, start = 0;
            for (int i = 0; i <= rest.Length; i++)
            {
                if (i < rest.Length && rest[i] == '{')
                    depth++;
                else if (i < rest.Length && rest[i] == '}')
                    depth--;
                else if (i == rest.Length || (rest[i] == ',' && depth == 0))
                {
                    string part = rest.Substring(start, i - start).Trim();
                    start = i + 1;
                    if (part.Length == 0)
                        continue;
                    int equals = part.IndexOf('=');
                    int brace = part.IndexOf('{');
                    if (equals > 0 && (brace < 0 || equals < brace))
                        args.Add(new KeyValuePair<string, string>(part.Substring(0, equals).Trim(), part.Substring(equals + 1).Trim()));
                    else
                        args.Add(new KeyValuePair<string, string>(null, part));
                }
            }
            return args;
        }

        private static MethodInfo FindHandler(object root, string name)
        {
            for (Type type = root == null ? null : root.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 2);
                if (method != null)
                    return method;
            }
            return null;
        }

        /// <summary>The most derived public property of that name (a hiding property wins).</summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        private static Type ResolveTypeName(string name, XElement context)
        {
            int colon = name.IndexOf(':');
            XNamespace ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(name.Substring(0, colon));
            return ResolveType(ns + name.Substring(colon + 1));
        }

        private static Type ResolveType(XName name)
        {
            lock (types)
            {
                Type type;
                if (types.TryGetValue(name, out type))
                    return type;
                string ns = name.NamespaceName;
                if (ns == Presentation || ns.Length == 0)
                {
                    Assembly platform = typeof(UIElement).Assembly;
                    foreach (string candidate in presentationNamespaces)
                        if ((type = platform.GetType(candidate + "." + name.LocalName)) != null)
                            break;
                }
                else if (ns.StartsWith("clr-namespace:"))
                {
                    // The assembly= part of a clr-namespace is dropped, and every assembly already
                    // loaded is searched instead. The platform's parser loads the named assembly,
                    // so a type from an assembly not yet loaded is not found here.
                    string clr = ns.Substring("clr-namespace:".Length).Split(';')[0];
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                        if ((type = assembly.GetType(clr + "." + name.LocalName)) != null)
                            break;
                }
                if (type == null)
                    throw new XamlParseException("The type " + name + " was not found.");
                types[name] = type;
                return type;
            }
        }
    }
}
