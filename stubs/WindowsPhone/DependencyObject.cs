// Stand-in for the phone platform: the dependency property system of Silverlight for phone.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(null, propertyChangedCallback) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
        /// <summary>Taken from the parent when not set locally (DataContext).</summary>
        internal bool Inherits { get; set; }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        private static readonly List<DependencyProperty> registered = new List<DependencyProperty>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata ?? new PropertyMetadata(null);
            object value = Metadata.DefaultValue;
            if (value == null && propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null)
                Metadata.DefaultValue = Activator.CreateInstance(propertyType);
        }

        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            DependencyProperty dp = new DependencyProperty(name, propertyType, ownerType, typeMetadata);
            lock (registered)
            {
                // As the platform does, one owner registers a name once.
                if (registered.Exists(r => r.OwnerType == ownerType && r.Name == name))
                    throw new ArgumentException("'" + name + "' is already registered by " + ownerType.Name + ".");
                registered.Add(dp);
            }
            return dp;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        /// <summary>
        /// The property named <paramref name="name"/> of <paramref name="type"/>: its public
        /// static NameProperty field first, then any registration on the type or a base type.
        /// </summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(DependencyProperty))
                    return (DependencyProperty)field.GetValue(null);
            }
            lock (registered)
            {
                for (Type t = type; t != null; t = t.BaseType)
                    foreach (DependencyProperty dp in registered)
                        if (dp.OwnerType == t && dp.Name == name)
                            return dp;
            }
            return null;
        }

        public override string ToString()
        {
            return OwnerType.Name + "." + Name;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> local = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, object> styled = new Dictionary<DependencyProperty, object>();
        internal Dictionary<DependencyProperty, BindingExpression> Bindings;

        /// <summary>Raised after the effective value of any property changed.</summary>
        internal event Action<DependencyObject, DependencyProperty> ValueChanged;

        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }

        public bool CheckAccess()
        {
            return Dispatcher.CheckAccess();
        }

        /// <summary>
        /// Only a local value, a style value, an inherited value and the default are consulted
        /// here; unlike Silverlight, no animation layer ranks above the local value.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (local.TryGetValue(dp, out value))
                return value;
            if (styled.TryGetValue(dp, out value))
                return value;
            if (dp.Metadata.Inherits)
            {
                DependencyObject parent = InheritanceParent;
                if (parent != null)
                    return parent.GetValue(dp);
            }
            return dp.Metadata.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return local.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression binding;
            // A local value replaces a one-way binding; a two-way binding writes it back.
            if (Bindings != null && Bindings.TryGetValue(dp, out binding) && !binding.Updating)
            {
                if (binding.ParentBinding.Mode == BindingMode.TwoWay)
                {
                    Store(local, dp, value);
                    binding.WriteBack(value);
                    return;
                }
                Bindings.Remove(dp);
            }
            Store(local, dp, value);
        }

        internal void SetStyleValue(DependencyProperty dp, object value)
        {
            Store(styled, dp, value);
        }

        internal void ClearStyleValues()
        {
            foreach (DependencyProperty dp in new List<DependencyProperty>(styled.Keys))
            {
                object old = GetValue(dp);
                styled.Remove(dp);
                Changed(dp, old, GetValue(dp));
            }
        }

        private void Store(Dictionary<DependencyProperty, object> layer, DependencyProperty dp, object value)
        {
            value = XamlValues.Coerce(value, dp.PropertyType);
            object old = GetValue(dp);
            layer[dp] = value;
            Changed(dp, old, GetValue(dp));
        }

        internal void Changed(DependencyProperty dp, object oldValue, object newValue)
        {
            if (Equals(oldValue, newValue))
                return;
            if (dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
            OnValueChanged(dp, oldValue, newValue);
            Action<DependencyObject, DependencyProperty> handler = ValueChanged;
            if (handler != null)
                handler(this, dp);
            Threading.Dispatcher.Current.LayoutDirty = true;
        }

        /// <summary>The framework's own reaction to a changed property.</summary>
        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
        }

        /// <summary>Where inherited properties come from: the logical parent.</summary>
        internal virtual DependencyObject InheritanceParent
        {
            get { return null; }
        }
    }
}
