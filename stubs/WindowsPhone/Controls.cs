// Stand-in for the phone platform: the controls of Silverlight for phone (System.Windows.Controls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Phone controls keep their properties as dependency properties and set a parent link on each
    /// child they show. Panels, borders and user controls parent their child elements, and a
    /// control builds its template once in ApplyTemplate. An items control mirrors its own items or
    /// ItemsSource in ItemCollection and rebuilds its container list on every change. Selector
    /// keeps SelectedIndex, SelectedItem and SelectionChanged in step.
    /// </summary>
    public enum Orientation { Vertical, Horizontal }
    public enum TextWrapping { NoWrap, Wrap }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }
    public enum SelectionMode { Single, Multiple, Extended }
    public enum GridUnitType { Auto, Pixel, Star }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(OnTemplateChanged));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), null);
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), null);

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }

        /// <summary>The root built from the template (or the built-in parts), once applied.</summary>
        internal FrameworkElement TemplateRoot { get; private set; }

        /// <summary>
        /// This always returns true and only records the control as the dispatcher's focused one,
        /// even when IsEnabled is false; the platform's Focus returns false for a control that
        /// cannot take focus.
        /// </summary>
        public bool Focus()
        {
            Threading.Dispatcher.Current.Focused = this;
            return true;
        }

        /// <summary>Builds the template's visual tree once, then calls OnApplyTemplate.</summary>
        public bool ApplyTemplate()
        {
            if (TemplateRoot != null)
                return false;
            FrameworkElement root = Template != null ? Template.Build(this) : BuildDefaultTemplate();
            if (root == null)
                return false;
            TemplateRoot = root;
            root.SetParent(this);
            OnTemplateRootChanged();
            OnApplyTemplate();
            return true;
        }

        public virtual void OnApplyTemplate()
        {
        }

        internal virtual FrameworkElement BuildDefaultTemplate()
        {
            return null;
        }

        internal virtual void OnTemplateRootChanged()
        {
        }

        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = (Control)d;
            if (control.TemplateRoot == null)
                return;
            control.TemplateRoot.SetParent(null);
            control.TemplateRoot = null;
            control.ApplyTemplate();
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(OnContentChanged));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        /// <summary>What shows the content when there is no template: the element itself or the data template's root.</summary>
        internal FrameworkElement ContentVisual { get; private set; }

        /// <summary>The item this control is the container of, in an items control.</summary>
        internal object ItemOfContainer { get; set; }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContentControl)d).UpdateContentVisual();
        }

        internal override void OnTemplateRootChanged()
        {
            UpdateContentVisual();
        }

        private void UpdateContentVisual()
        {
            FrameworkElement old = ContentVisual;
            ContentVisual = null;
            if (old != null && old.Parent == this)
                old.SetParent(null);
            if (TemplateRoot != null)
                return;
            object content = Content;
            if (content is FrameworkElement)
                ContentVisual = (FrameworkElement)content;
            else if (content != null && ContentTemplate != null)
            {
                ContentVisual = ContentTemplate.LoadContent() as FrameworkElement;
                if (ContentVisual != null)
                    ContentVisual.DataContext = content;
            }
            if (ContentVisual != null)
            {
                ContentVisual.SetParent(this);
                if (IsLoaded)
                    RaiseLoaded(ContentVisual);
            }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(OnContentChanged));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is FrameworkElement)
                ((FrameworkElement)e.OldValue).SetParent(null);
            if (e.NewValue is FrameworkElement)
                ((FrameworkElement)e.NewValue).SetParent(d);
        }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly Panel owner;

        internal UIElementCollection(Panel owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement item = this[index];
            base.RemoveItem(index);
            owner.Detach(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            owner.Detach(this[index]);
            base.SetItem(index, item);
            owner.Attach(item);
        }

        protected override void ClearItems()
        {
            List<UIElement> old = new List<UIElement>(this);
            base.ClearItems();
            foreach (UIElement item in old)
                owner.Detach(item);
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);

        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

        internal void Attach(UIElement item)
        {
            FrameworkElement fe = item as FrameworkElement;
            if (fe == null)
                return;
            fe.SetParent(this);
            if (IsLoaded)
                RaiseLoaded(fe);
        }

        internal void Detach(UIElement item)
        {
            FrameworkElement fe = item as FrameworkElement;
            if (fe == null || fe.Parent != this)
                return;
            if (IsLoaded)
                RaiseUnloaded(fe);
            fe.SetParent(null);
        }
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), null);

        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type) : this()
        {
            Value = value;
            GridUnitType = type;
        }

        public static GridLength Auto
        {
            get { return new GridLength(1, GridUnitType.Auto); }
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);

        public Grid()
        {
            RowDefinitions = new Collection<RowDefinition>();
            ColumnDefinitions = new Collection<ColumnDefinition>();
        }

        public Collection<RowDefinition> RowDefinitions { get; private set; }
        public Collection<ColumnDefinition> ColumnDefinitions { get; private set; }

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(OnChildChanged));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Border), null);

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is FrameworkElement)
                ((FrameworkElement)e.OldValue).SetParent(null);
            if (e.NewValue is FrameworkElement)
                ((FrameworkElement)e.NewValue).SetParent(d);
        }
    }

    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty InputScopeProperty = DependencyProperty.Register("InputScope", typeof(InputScope), typeof(TextBox), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), null);

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public InputScope InputScope { get { return (InputScope)GetValue(InputScopeProperty); } set { SetValue(InputScopeProperty, value); } }
        public TextWrapping TextWrapping { get { return (TextWrapping)GetValue(TextWrappingProperty); } set { SetValue(TextWrappingProperty, value); } }
    }

    public sealed class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(""));

        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value ?? ""); } }
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    [ContentProperty("Content")]
    public class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), null);
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), null);

        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }

        public double VerticalOffset { get; private set; }

        public double ExtentHeight
        {
            get { return ContentVisual == null ? 0 : ContentVisual.ActualHeight; }
        }

        public double ViewportHeight
        {
            get { return ActualHeight; }
        }

        /// <summary>
        /// Only negative offsets are clamped here; the platform also keeps VerticalOffset within
        /// the scrollable height, so in this stub a value past the end stays as given.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            VerticalOffset = Math.Max(0, offset);
        }
    }

    public class ProgressBar : RangeBase
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), null);

        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }

    /// <summary>
    /// The items of an items control: its own list, or a mirror of ItemsSource kept in step with
    /// the source's collection changes.
    /// </summary>
    public sealed class ItemCollection : IList, INotifyCollectionChanged
    {
        private readonly List<object> items = new List<object>();
        private readonly ItemsControl owner;
        private IEnumerable source;

        internal ItemCollection(ItemsControl owner)
        {
            this.owner = owner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal void SetSource(IEnumerable value)
        {
            if (source is INotifyCollectionChanged)
                ((INotifyCollectionChanged)source).CollectionChanged -= OnSourceChanged;
            source = value;
            if (source is INotifyCollectionChanged)
                ((INotifyCollectionChanged)source).CollectionChanged += OnSourceChanged;
            Resync();
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Resync();
        }

        private void Resync()
        {
            items.Clear();
            if (source != null)
                foreach (object item in source)
                    items.Add(item);
            Changed();
        }

        private void Changed()
        {
            owner.OnItemsChangedInternal();
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void CheckWritable()
        {
            if (source != null)
                throw new InvalidOperationException("Operation not supported while ItemsSource is in use.");
        }

        public object this[int index]
        {
            get { return items[index]; }
            set { CheckWritable(); items[index] = value; Changed(); }
        }

        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return source != null; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return items; } }

        public int Add(object value) { CheckWritable(); items.Add(value); Changed(); return items.Count - 1; }
        public void Insert(int index, object value) { CheckWritable(); items.Insert(index, value); Changed(); }
        public void Remove(object value) { CheckWritable(); if (items.Remove(value)) Changed(); }
        public void RemoveAt(int index) { CheckWritable(); items.RemoveAt(index); Changed(); }
        public void Clear() { CheckWritable(); items.Clear(); Changed(); }
        public bool Contains(object value) { return items.Contains(value); }
        public int IndexOf(object value) { return items.IndexOf(value); }
        public void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public sealed class ItemContainerGenerator
    {
        private readonly ItemsControl owner;

        internal ItemContainerGenerator(ItemsControl owner)
        {
            this.owner = owner;
        }

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < owner.Containers.Count ? owner.Containers[index] : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            return ContainerFromIndex(owner.Items.IndexOf(item));
        }

        public int IndexFromContainer(DependencyObject container)
        {
            return owner.Containers.IndexOf(container);
        }

        public object ItemFromContainer(DependencyObject container)
        {
            int index = IndexFromContainer(container);
            return index < 0 ? null : owner.Items[index];
        }
    }

    /// <summary>Where an items control's template shows the item containers.</summary>
    public sealed class ItemsPresenter : FrameworkElement
    {
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(OnContainerLookChanged));
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ItemsControl), new PropertyMetadata(OnContainerLookChanged));

        internal readonly List<DependencyObject> Containers = new List<DependencyObject>();

        public ItemsControl()
        {
            Items = new ItemCollection(this);
            ItemContainerGenerator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items { get; private set; }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public Style ItemContainerStyle { get { return (Style)GetValue(ItemContainerStyleProperty); } set { SetValue(ItemContainerStyleProperty, value); } }

        protected virtual bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }

        /// <summary>
        /// A ContentControl is this stub's container for a plain item, where the platform's
        /// ItemsControl returns a ContentPresenter.
        /// </summary>
        protected virtual DependencyObject GetContainerForItemOverride()
        {
            return new ContentControl();
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ItemsControl)d).Items.SetSource((IEnumerable)e.NewValue);
        }

        private static void OnContainerLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ItemsControl control = (ItemsControl)d;
            for (int i = 0; i < control.Containers.Count; i++)
                control.Prepare(control.Containers[i], control.Items[i]);
        }

        /// <summary>Rebuilds the containers after the items changed, keeping those of items that stay.</summary>
        internal void OnItemsChangedInternal()
        {
            Dictionary<object, DependencyObject> old = new Dictionary<object, DependencyObject>(ReferenceEqualityComparer.Instance);
            for (int i = 0; i < Containers.Count; i++)
            {
                object item = ItemOf(Containers[i]);
                if (item != null && !old.ContainsKey(item))
                    old[item] = Containers[i];
            }
            List<DependencyObject> kept = new List<DependencyObject>();
            Containers.Clear();
            foreach (object item in Items)
            {
                DependencyObject container;
                if (item != null && old.TryGetValue(item, out container))
                {
                    old.Remove(item);
                    Containers.Add(container);
                    continue;
                }
                container = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
                Containers.Add(container);
                Prepare(container, item);
                if (container is FrameworkElement)
                {
                    ((FrameworkElement)container).SetParent(this);
                    if (IsLoaded)
                        RaiseLoaded(container);
                }
            }
            foreach (DependencyObject container in old.Values)
                if (container is FrameworkElement && ((FrameworkElement)container).Parent == this)
                {
                    if (IsLoaded)
                        RaiseUnloaded(container);
                    ((FrameworkElement)container).SetParent(null);
                }
            OnItemsChanged();
        }

        private void Prepare(DependencyObject container, object item)
        {
            FrameworkElement fe = container as FrameworkElement;
            if (fe != null && ItemContainerStyle != null && fe.ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue)
                fe.SetStyleValue(StyleProperty, ItemContainerStyle);
            if (container == item)
                return;
            ContentControl control = container as ContentControl;
            if (control != null)
            {
                control.ItemOfContainer = item;
                control.ContentTemplate = ItemTemplate;
                control.Content = item;
            }
        }

        internal object ItemOf(DependencyObject container)
        {
            ContentControl control = container as ContentControl;
            return control != null && control.ItemOfContainer != null ? control.ItemOfContainer : container;
        }

        internal virtual void OnItemsChanged()
        {
        }
    }

    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(OnIsSelectedChanged));

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBox owner = ((ListBoxItem)d).Parent as ListBox;
            if (owner != null)
                owner.OnContainerSelected((ListBoxItem)d, (bool)e.NewValue);
        }
    }

    public class ListBox : Selector
    {
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListBox), null);

        public ListBox()
        {
            SelectedItems = new List<object>();
        }

        public SelectionMode SelectionMode { get { return (SelectionMode)GetValue(SelectionModeProperty); } set { SetValue(SelectionModeProperty, value); } }
        public IList SelectedItems { get; private set; }

        /// <summary>
        /// The body is empty, so nothing scrolls here, unlike the platform, which brings the item's
        /// container into view.
        /// </summary>
        public void ScrollIntoView(object item)
        {
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }

        /// <summary>The plain template: a Border whose namescope holds the ScrollViewer named ScrollViewer.</summary>
        internal override FrameworkElement BuildDefaultTemplate()
        {
            Border border = new Border();
            ScrollViewer viewer = new ScrollViewer { Name = "ScrollViewer", Content = new ItemsPresenter() };
            border.NameScope = new NameScope();
            border.NameScope.Register("ScrollViewer", viewer);
            border.Child = viewer;
            return border;
        }

        internal void OnContainerSelected(ListBoxItem container, bool selected)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == null)
                return;
            if (selected && !SelectedItems.Contains(item))
                SelectedItems.Add(item);
            if (!selected)
                SelectedItems.Remove(item);
            if (SelectionMode == SelectionMode.Single && selected)
                SelectedItem = item;
        }

        internal override void OnSelectionApplied(object oldItem, object newItem)
        {
            if (SelectionMode != SelectionMode.Single)
                return;
            SelectedItems.Clear();
            if (newItem != null)
                SelectedItems.Add(newItem);
            for (int i = 0; i < Containers.Count; i++)
            {
                ListBoxItem container = Containers[i] as ListBoxItem;
                if (container != null)
                    container.IsSelected = i == SelectedIndex;
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class RangeBase : Control
    {
        /// <summary>
        /// Value is stored as set, with no coercion into Minimum..Maximum, unlike the platform's
        /// RangeBase, which keeps Value within that range.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), null);
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), null);
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(100.0));

        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>What a tap does: the button's own reaction, then Click.</summary>
        protected virtual void OnClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal void PerformClick()
        {
            OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }

        /// <summary>
        /// Both false and null raise Unchecked here; the platform raises Indeterminate for null, an
        /// event this stub does not declare.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton button = (ToggleButton)d;
            RoutedEventHandler handler = (bool?)e.NewValue == true ? button.Checked : button.Unchecked;
            if (handler != null)
                handler(button, new RoutedEventArgs { OriginalSource = button });
        }
    }

    /// <summary>
    /// SelectedIndex and SelectedItem kept in step; SelectionChanged on every change, including to
    /// -1 when the selected item leaves the items.
    /// </summary>
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(OnSelectedItemChanged));

        private bool syncing;

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>True for a list that always has its first item selected once it has items.</summary>
        internal virtual bool SelectsFirstItem
        {
            get { return false; }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.syncing)
                return;
            int index = (int)e.NewValue;
            selector.Apply(index >= 0 && index < selector.Items.Count ? selector.Items[index] : null, index, selector.SelectedItem, (int)e.OldValue);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.syncing)
                return;
            selector.Apply(e.NewValue, selector.Items.IndexOf(e.NewValue), e.OldValue, selector.SelectedIndex);
        }

        private void Apply(object item, int index, object oldItem, int oldIndex)
        {
            if (index < 0)
                item = null;
            if (item == null)
                index = -1;
            syncing = true;
            try
            {
                SetValue(SelectedIndexProperty, index);
                SetValue(SelectedItemProperty, item);
            }
            finally
            {
                syncing = false;
            }
            OnSelectionApplied(oldItem, item);
            if ((!ReferenceEquals(oldItem, item) || oldIndex != index) && SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(oldItem == null ? new object[0] : new[] { oldItem }, item == null ? new object[0] : new[] { item }));
            if (index == -1 && SelectsFirstItem && Items.Count > 0)
                Apply(Items[0], 0, null, -1);
        }

        internal virtual void OnSelectionApplied(object oldItem, object newItem)
        {
        }

        internal override void OnItemsChanged()
        {
            object item = SelectedItem;
            int index = Items.IndexOf(item);
            if (item != null && index < 0)
                Apply(null, -1, item, SelectedIndex);
            else if (item != null && index != SelectedIndex)
            {
                syncing = true;
                SetValue(SelectedIndexProperty, index);
                syncing = false;
            }
            else if (item == null && SelectsFirstItem && Items.Count > 0)
                Apply(Items[0], 0, null, -1);
        }
    }
}
