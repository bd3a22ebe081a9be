// Stand-in for the phone platform: data binding of Silverlight for phone ({Binding Path, Mode,
// ElementName, Converter, RelativeSource}). A binding takes its value when it is set, when the
// DataContext or the element's place in the tree changes, when the page enters the frame and when
// the source raises PropertyChanged (or its dependency property changes); TwoWay writes back.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    /// <summary>
    /// Imitates the phone platform's binding classes: a BindingExpression finds its source, follows
    /// the dotted path through dependency properties or reflection, and listens only to the object
    /// that owns the last path segment, whereas Silverlight also listens to every earlier object on
    /// the path.
    /// </summary>
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }
    public enum RelativeSourceMode { None, TemplatedParent, Self }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class RelativeSource
    {
        public RelativeSource()
        {
        }

        public RelativeSource(RelativeSourceMode mode)
        {
            Mode = mode;
        }

        public RelativeSourceMode Mode { get; set; }
    }

    public class Binding
    {
        public Binding()
        {
            Mode = BindingMode.OneWay;
        }

        public Binding(string path) : this()
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public string ElementName { get; set; }
        public object Source { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public class BindingExpression
    {
        private readonly FrameworkElement target;
        private readonly DependencyProperty property;
        private object owner;
        private string member;

        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }

        /// <summary>True while the binding itself sets the target, so the value is not written back.</summary>
        internal bool Updating { get; private set; }

        internal void Refresh()
        {
            Detach();
            object source = ResolveSource();
            if (source == null)
                return;
            string path = ParentBinding.Path == null ? "" : ParentBinding.Path.Path;
            object value = source;
            owner = null;
            member = null;
            string[] parts = path.Length == 0 || path == "." ? new string[0] : path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (value == null)
                    return;
                owner = value;
                member = parts[i];
                value = Read(owner, member);
            }
            Attach();
            if (ParentBinding.Converter != null)
                value = ParentBinding.Converter.Convert(value, property.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            Updating = true;
            try
            {
                target.SetValue(property, value);
            }
            finally
            {
                Updating = false;
            }
        }

        internal void WriteBack(object value)
        {
            if (owner == null || member == null)
                return;
            if (ParentBinding.Converter != null)
                value = ParentBinding.Converter.ConvertBack(value, property.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            DependencyObject d = owner as DependencyObject;
            DependencyProperty dp = d == null ? null : DependencyProperty.Find(d.GetType(), member);
            if (dp != null)
            {
                d.SetValue(dp, value);
                return;
            }
            PropertyInfo info = owner.GetType().GetProperty(member);
            if (info != null && info.CanWrite)
                info.SetValue(owner, XamlValues.Convert(value, info.PropertyType));
        }

        private object ResolveSource()
        {
            if (ParentBinding.ElementName != null)
                return target.FindName(ParentBinding.ElementName);
            if (ParentBinding.RelativeSource != null)
                return ParentBinding.RelativeSource.Mode == RelativeSourceMode.Self ? target : (object)target.TemplatedParent;
            if (ParentBinding.Source != null)
                return ParentBinding.Source;
            return target.DataContext;
        }

        private static object Read(object source, string name)
        {
            DependencyObject d = source as DependencyObject;
            DependencyProperty dp = d == null ? null : DependencyProperty.Find(d.GetType(), name);
            if (dp != null)
                return d.GetValue(dp);
            PropertyInfo info = source.GetType().GetProperty(name);
            return info == null ? null : info.GetValue(source);
        }

        private void Attach()
        {
            if (owner is INotifyPropertyChanged)
                ((INotifyPropertyChanged)owner).PropertyChanged += OnSourcePropertyChanged;
            else if (owner is DependencyObject)
                ((DependencyObject)owner).ValueChanged += OnSourceValueChanged;
        }

        private void Detach()
        {
            if (owner is INotifyPropertyChanged)
                ((INotifyPropertyChanged)owner).PropertyChanged -= OnSourcePropertyChanged;
            else if (owner is DependencyObject)
                ((DependencyObject)owner).ValueChanged -= OnSourceValueChanged;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member)
                Threading.Dispatcher.Current.Invoke(Refresh);
        }

        private void OnSourceValueChanged(DependencyObject sender, DependencyProperty dp)
        {
            if (dp.Name == member && !Updating)
                Refresh();
        }
    }
}
