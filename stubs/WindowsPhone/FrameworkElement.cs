// Stand-in for the phone platform: UIElement and FrameworkElement of Silverlight for phone, with a
// plain layout (sizes are the Height/Width set, else what the children add up to).
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        /// <summary>
        /// A negative width or height is kept as given here; Silverlight's Size constructor throws
        /// ArgumentException for it.
        /// </summary>
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), null);
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), null);
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }
        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }

        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event EventHandler<GestureEventArgs> Tap;

        /// <summary>
        /// This is the current ActualWidth and ActualHeight, with no Measure pass and no margin; in
        /// Silverlight DesiredSize comes from Measure and includes the margin.
        /// </summary>
        public Size DesiredSize
        {
            get { return new Size(((FrameworkElement)this).ActualWidth, ((FrameworkElement)this).ActualHeight); }
        }

        /// <summary>
        /// Always gives a fresh MatrixTransform and ignores the argument and both elements'
        /// positions; Silverlight gives the transform between the two elements as laid out.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            return new MatrixTransform();
        }

        /// <summary>
        /// No measuring or arranging happens here; it only applies pending templates and raises
        /// LayoutUpdated over this element's subtree, whereas Silverlight runs a synchronous
        /// measure and arrange pass.
        /// </summary>
        public void UpdateLayout()
        {
            Threading.Dispatcher.Current.RaiseLayoutUpdated(this);
        }

        /// <summary>Raises a bubbling input event on this element and then on each parent.</summary>
        internal void RaiseRouted(string name, RoutedEventArgs e)
        {
            e.OriginalSource = this;
            for (UIElement element = this; element != null; element = VisualTreeHelper.GetParent(element) as UIElement)
            {
                switch (name)
                {
                    case "MouseLeftButtonDown": if (element.MouseLeftButtonDown != null) element.MouseLeftButtonDown(element, (MouseButtonEventArgs)e); break;
                    case "MouseLeftButtonUp": if (element.MouseLeftButtonUp != null) element.MouseLeftButtonUp(element, (MouseButtonEventArgs)e); break;
                    case "ManipulationStarted": if (element.ManipulationStarted != null) element.ManipulationStarted(element, (ManipulationStartedEventArgs)e); break;
                    case "ManipulationCompleted": if (element.ManipulationCompleted != null) element.ManipulationCompleted(element, (ManipulationCompletedEventArgs)e); break;
                    case "KeyDown": if (element.KeyDown != null) element.KeyDown(element, (KeyEventArgs)e); break;
                    case "KeyUp": if (element.KeyUp != null) element.KeyUp(element, (KeyEventArgs)e); break;
                    case "Tap": if (element.Tap != null) element.Tap(element, (GestureEventArgs)e); break;
                }
                if (e is IHandled && ((IHandled)e).Handled)
                    break;
            }
        }
    }

    [ContentProperty("Content")]
    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null) { Inherits = true });
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(OnStyleChanged));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);

        private ResourceDictionary resources;
        private bool loaded;

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }

        /// <summary>
        /// Name is a plain property here with no NameProperty behind it; in Silverlight it is a
        /// dependency property.
        /// </summary>
        public string Name { get; set; }

        /// <summary>The logical parent: the panel, content owner, items control or templated parent.</summary>
        public DependencyObject Parent { get; private set; }

        /// <summary>The control whose template built this element.</summary>
        internal Controls.Control TemplatedParent { get; set; }

        /// <summary>The namescope this element was created in (XAML root or template root).</summary>
        internal NameScope NameScope { get; set; }

        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                    resources = new ResourceDictionary();
                return resources;
            }
            set { resources = value; }
        }

        /// <summary>
        /// This is worked out on each read from Height, else from the children (for example, a
        /// vertical StackPanel with children 20 and 30 high reports 50). Margin, MinHeight,
        /// MaxHeight and a stretching parent play no part; Silverlight reports the size from the
        /// last arrange pass, which is 0 before the first layout.
        /// </summary>
        public double ActualHeight
        {
            get
            {
                if (Visibility == Visibility.Collapsed)
                    return 0;
                if (!double.IsNaN(Height))
                    return Height;
                return MeasureChildren(true);
            }
        }

        /// <summary>
        /// This follows the same rule as ActualHeight: Width when set, else the children. For
        /// example, children 40 and 60 wide side by side in a vertical StackPanel give 60, with no
        /// layout pass.
        /// </summary>
        public double ActualWidth
        {
            get
            {
                if (Visibility == Visibility.Collapsed)
                    return 0;
                if (!double.IsNaN(Width))
                    return Width;
                return MeasureChildren(false);
            }
        }

        /// <summary>Children stacked vertically add their heights; any other arrangement takes the largest.</summary>
        private double MeasureChildren(bool height)
        {
            double total = 0;
            bool stacked = this is Controls.StackPanel && ((Controls.StackPanel)this).Orientation == Controls.Orientation.Vertical;
            int count = VisualTreeHelper.GetChildrenCount(this);
            for (int i = 0; i < count; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(this, i) as FrameworkElement;
                if (child == null)
                    continue;
                double size = height ? child.ActualHeight : child.ActualWidth;
                total = (stacked == height) ? total + size : Math.Max(total, size);
            }
            return total;
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;

        internal bool IsLoaded
        {
            get { return loaded; }
        }

        public object FindName(string name)
        {
            for (DependencyObject element = this; element is FrameworkElement; element = ((FrameworkElement)element).Parent)
            {
                NameScope scope = ((FrameworkElement)element).NameScope;
                object found = scope == null ? null : scope.Find(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            BindingExpression expression = new BindingExpression(this, dp, binding);
            if (Bindings == null)
                Bindings = new Dictionary<DependencyProperty, BindingExpression>();
            Bindings[dp] = expression;
            expression.Refresh();
            return expression;
        }

        internal void SetParent(DependencyObject parent)
        {
            if (Parent == parent)
                return;
            Parent = parent;
            RefreshBindings(this);
        }

        internal override DependencyObject InheritanceParent
        {
            get { return Parent; }
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == DataContextProperty)
                RefreshBindings(this);
        }

        private static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.ClearStyleValues();
            for (Style style = e.NewValue as Style; style != null; style = style.BasedOn)
                foreach (Setter setter in style.Setters)
                {
                    DependencyProperty dp = setter.Property ?? DependencyProperty.Find(d.GetType(), setter.PropertyName);
                    if (dp != null && d.ReadLocalValue(dp) == DependencyProperty.UnsetValue)
                        d.SetStyleValue(dp, setter.Value);
                }
        }

        /// <summary>Re-evaluates every binding in the element's logical subtree.</summary>
        internal static void RefreshBindings(DependencyObject element)
        {
            if (element.Bindings != null)
                foreach (BindingExpression expression in new List<BindingExpression>(element.Bindings.Values))
                    expression.Refresh();
            foreach (DependencyObject child in LogicalChildren(element))
                RefreshBindings(child);
        }

        internal static IEnumerable<DependencyObject> LogicalChildren(DependencyObject element)
        {
            int count = element is UIElement ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(element, i);
        }

        /// <summary>Raises Loaded on the element and then on its subtree, as the element enters the frame.</summary>
        internal static void RaiseLoaded(DependencyObject element)
        {
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null)
            {
                fe.loaded = true;
                Controls.Control control = fe as Controls.Control;
                if (control != null)
                    control.ApplyTemplate();
                if (fe.Loaded != null)
                    fe.Loaded(fe, new RoutedEventArgs { OriginalSource = fe });
            }
            foreach (DependencyObject child in new List<DependencyObject>(LogicalChildren(element)))
                RaiseLoaded(child);
        }

        internal static void RaiseUnloaded(DependencyObject element)
        {
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null)
            {
                fe.loaded = false;
                if (fe.Unloaded != null)
                    fe.Unloaded(fe, new RoutedEventArgs { OriginalSource = fe });
            }
            foreach (DependencyObject child in new List<DependencyObject>(LogicalChildren(element)))
                RaiseUnloaded(child);
        }

        internal void RaiseLayoutUpdated()
        {
            if (LayoutUpdated != null)
                LayoutUpdated(this, EventArgs.Empty);
        }
    }

    /// <summary>The names of one XAML root or template root.</summary>
    internal class NameScope
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public void Register(string name, object element)
        {
            names[name] = element;
        }

        public object Find(string name)
        {
            object element;
            return names.TryGetValue(name, out element) ? element : null;
        }
    }

    internal interface IHandled
    {
        bool Handled { get; set; }
    }
}
