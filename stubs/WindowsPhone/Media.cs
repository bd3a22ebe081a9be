// Stand-in for the phone platform: brushes, transforms, projections and the visual tree helper of
// Silverlight for phone. Nothing is drawn; the values are kept for the code and storyboards.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows.Media
{
    public class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        /// <summary>
        /// The colour is kept as a string here, unlike Silverlight, whose SolidColorBrush.Color is
        /// a Color structure and which has no constructor taking a string.
        /// </summary>
        public SolidColorBrush(string color)
        {
            Color = color;
        }

        /// <summary>The colour as written: a name such as Transparent or #AARRGGBB.</summary>
        public string Color { get; set; }

        public override string ToString()
        {
            return Color;
        }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }
    }

    public class ImageSource : DependencyObject
    {
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point)
        {
            // The point comes back unchanged whatever the transform, unlike Silverlight, which
            // maps it through the transform.
            return point;
        }
    }

    public class Transform : GeneralTransform
    {
    }

    public sealed class MatrixTransform : Transform
    {
    }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty CenterXProperty = DependencyProperty.Register("CenterX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty CenterYProperty = DependencyProperty.Register("CenterY", typeof(double), typeof(CompositeTransform), null);

        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double CenterX { get { return (double)GetValue(CenterXProperty); } set { SetValue(CenterXProperty, value); } }
        public double CenterY { get { return (double)GetValue(CenterYProperty); } set { SetValue(CenterYProperty, value); } }
    }

    public class Projection : DependencyObject
    {
    }

    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationXProperty = DependencyProperty.Register("RotationX", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Register("RotationY", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty RotationZProperty = DependencyProperty.Register("RotationZ", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty CenterOfRotationXProperty = DependencyProperty.Register("CenterOfRotationX", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.5));
        public static readonly DependencyProperty CenterOfRotationYProperty = DependencyProperty.Register("CenterOfRotationY", typeof(double), typeof(PlaneProjection), new PropertyMetadata(0.5));
        public static readonly DependencyProperty GlobalOffsetXProperty = DependencyProperty.Register("GlobalOffsetX", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty GlobalOffsetYProperty = DependencyProperty.Register("GlobalOffsetY", typeof(double), typeof(PlaneProjection), null);
        public static readonly DependencyProperty GlobalOffsetZProperty = DependencyProperty.Register("GlobalOffsetZ", typeof(double), typeof(PlaneProjection), null);

        public double RotationX { get { return (double)GetValue(RotationXProperty); } set { SetValue(RotationXProperty, value); } }
        public double RotationY { get { return (double)GetValue(RotationYProperty); } set { SetValue(RotationYProperty, value); } }
        public double RotationZ { get { return (double)GetValue(RotationZProperty); } set { SetValue(RotationZProperty, value); } }
        public double CenterOfRotationX { get { return (double)GetValue(CenterOfRotationXProperty); } set { SetValue(CenterOfRotationXProperty, value); } }
        public double CenterOfRotationY { get { return (double)GetValue(CenterOfRotationYProperty); } set { SetValue(CenterOfRotationYProperty, value); } }
        public double GlobalOffsetX { get { return (double)GetValue(GlobalOffsetXProperty); } set { SetValue(GlobalOffsetXProperty, value); } }
        public double GlobalOffsetY { get { return (double)GetValue(GlobalOffsetYProperty); } set { SetValue(GlobalOffsetYProperty, value); } }
        public double GlobalOffsetZ { get { return (double)GetValue(GlobalOffsetZProperty); } set { SetValue(GlobalOffsetZProperty, value); } }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return Children(reference).Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            IList<DependencyObject> children = Children(reference);
            return childIndex >= 0 && childIndex < children.Count ? children[childIndex] : null;
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            FrameworkElement element = reference as FrameworkElement;
            // Only the Parent property is followed, so anything that is not a FrameworkElement
            // gets null, unlike Silverlight, which walks the visual tree.
            return element == null ? null : element.Parent;
        }

        private static IList<DependencyObject> Children(DependencyObject reference)
        {
            List<DependencyObject> children = new List<DependencyObject>();
            Control control = reference as Control;
            // Children come from the stub's own properties in this order, so a control with a
            // template root yields only that root and hides its Content, Items or Children, unlike
            // Silverlight's rendered visual tree.
            if (control != null && control.TemplateRoot != null)
                children.Add(control.TemplateRoot);
            else if (reference is ItemsControl)
                children.AddRange(((ItemsControl)reference).Containers);
            else if (reference is ContentControl)
                AddIf(children, ((ContentControl)reference).ContentVisual);
            else if (reference is UserControl)
                AddIf(children, ((UserControl)reference).Content);
            else if (reference is Panel)
                children.AddRange(((Panel)reference).Children);
            else if (reference is Border)
                AddIf(children, ((Border)reference).Child);
            else if (reference is ItemsPresenter)
            {
                // An ItemsPresenter yields the containers of the nearest ItemsControl above it
                // directly, unlike Silverlight, whose ItemsPresenter has the items panel as its
                // one child.
                for (DependencyObject parent = GetParent(reference); parent != null; parent = GetParent(parent))
                    if (parent is ItemsControl)
                    {
                        children.AddRange(((ItemsControl)parent).Containers);
                        break;
                    }
            }
            return children;
        }

        private static void AddIf(List<DependencyObject> children, DependencyObject child)
        {
            if (child != null)
                children.Add(child);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}
