// Stand-in for the phone platform: storyboards and animations of Silverlight for phone. Plainly:
// Begin resolves every child's target, and after BeginTime plus the longest child the UI loop sets
// each child's final value on its target and raises Completed. Stop cancels.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows
{
    public struct Duration
    {
        private readonly TimeSpan? timeSpan;
        private readonly bool forever;

        public Duration(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
            forever = false;
        }

        private Duration(bool forever)
        {
            timeSpan = null;
            this.forever = forever;
        }

        public static Duration Automatic { get { return new Duration(false); } }
        public static Duration Forever { get { return new Duration(true); } }
        public bool HasTimeSpan { get { return timeSpan.HasValue; } }
        /// <summary>
        /// An Automatic or Forever duration gives TimeSpan.Zero in this stub; Silverlight throws
        /// InvalidOperationException when TimeSpan is read from a duration that has no time span.
        /// </summary>
        public TimeSpan TimeSpan { get { return timeSpan ?? TimeSpan.Zero; } }
    }

    public sealed class PropertyPath
    {
        /// <summary>
        /// pathParameters is ignored in this stub, so an indexed path such as "(0).(1)" keeps its
        /// digits as property names; Silverlight puts the matching parameter in place of each
        /// index.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
        }

        public PropertyPath(object parameter)
        {
            DependencyProperty = parameter as DependencyProperty;
            Path = DependencyProperty != null ? DependencyProperty.Name : Convert.ToString(parameter);
        }

        public string Path { get; private set; }
        internal DependencyProperty DependencyProperty { get; private set; }

        /// <summary>
        /// Walks "(UIElement.Projection).(PlaneProjection.RotationY)" or "Opacity" from
        /// <paramref name="root"/> to the object and property it ends at.
        /// </summary>
        internal bool Resolve(DependencyObject root, out DependencyObject owner, out DependencyProperty property)
        {
            owner = root;
            property = DependencyProperty;
            if (property != null)
                return true;
            List<string> segments = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= Path.Length; i++)
            {
                if (i == Path.Length || (Path[i] == '.' && depth == 0))
                {
                    segments.Add(Path.Substring(start, i - start).Trim('(', ')', ' '));
                    start = i + 1;
                }
                else if (Path[i] == '(')
                    depth++;
                else if (Path[i] == ')')
                    depth--;
            }
            for (int i = 0; i < segments.Count; i++)
            {
                string name = segments[i];
                int dot = name.LastIndexOf('.');
                if (dot >= 0)
                    name = name.Substring(dot + 1);
                property = owner == null ? null : DependencyProperty.Find(owner.GetType(), name);
                if (property == null)
                    return false;
                if (i < segments.Count - 1)
                    owner = owner.GetValue(property) as DependencyObject;
            }
            return true;
        }
    }

    public sealed class VisualStateManager
    {
        private static readonly Dictionary<FrameworkElement, Collection<VisualStateGroup>> groups = new Dictionary<FrameworkElement, Collection<VisualStateGroup>>();

        public static Collection<VisualStateGroup> GetVisualStateGroups(FrameworkElement obj)
        {
            Collection<VisualStateGroup> list;
            if (!groups.TryGetValue(obj, out list))
                groups[obj] = list = new Collection<VisualStateGroup>();
            return list;
        }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        public VisualStateGroup()
        {
            States = new Collection<VisualState>();
        }

        public string Name { get; set; }
        public Collection<VisualState> States { get; private set; }
    }

    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Media.Animation.Storyboard Storyboard { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }

        public double Ease(double normalizedTime)
        {
            // Every easing in this stub returns the time unchanged, whatever its class, Exponent,
            // Power or EasingMode; in Silverlight each easing bends the curve, so CubicEase in
            // EaseIn gives t cubed.
            return normalizedTime;
        }
    }

    public sealed class CubicEase : EasingFunctionBase { }
    public sealed class QuinticEase : EasingFunctionBase { }
    public sealed class ExponentialEase : EasingFunctionBase { public double Exponent { get; set; } }
    public sealed class PowerEase : EasingFunctionBase { public double Power { get; set; } }

    public struct KeyTime
    {
        private readonly TimeSpan timeSpan;

        private KeyTime(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
        }

        public static KeyTime FromTimeSpan(TimeSpan timeSpan)
        {
            return new KeyTime(timeSpan);
        }

        public TimeSpan TimeSpan { get { return timeSpan; } }

        public static implicit operator KeyTime(TimeSpan timeSpan)
        {
            return new KeyTime(timeSpan);
        }
    }

    public abstract class Timeline : DependencyObject
    {
        public TimeSpan? BeginTime { get; set; }
        public Duration Duration { get; set; }

        public event EventHandler Completed;

        internal DependencyObject Target { get; set; }
        internal string TargetName { get; set; }
        internal PropertyPath TargetProperty { get; set; }

        /// <summary>How long the timeline runs once begun; a plain animation defaults to one second.</summary>
        internal virtual TimeSpan Length
        {
            // Forever also counts as one second in this stub, so the timeline completes; in
            // Silverlight a Forever timeline never ends.
            get { return Duration.HasTimeSpan ? Duration.TimeSpan : TimeSpan.FromSeconds(1); }
        }

        internal virtual bool HasFinalValue
        {
            get { return false; }
        }

        internal virtual object FinalValue
        {
            get { return null; }
        }

        internal void RaiseCompleted()
        {
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        private Dispatcher.Scheduled scheduled;

        public Storyboard()
        {
            Children = new Collection<Timeline>();
        }

        public Collection<Timeline> Children { get; private set; }

        /// <summary>The namescope TargetName is looked up in (that of the XAML the storyboard came from).</summary>
        internal NameScope NameScope { get; set; }

        public static void SetTarget(Timeline element, DependencyObject value) { element.Target = value; }
        public static void SetTargetName(Timeline element, string name) { element.TargetName = name; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path; }

        /// <summary>
        /// The storyboard's own Duration is never read: a child with BeginTime 0.2 s and Duration
        /// 0.3 s beside a default one-second child gives 1 s. In Silverlight an explicit storyboard
        /// Duration cuts the children short or lengthens the run.
        /// </summary>
        internal override TimeSpan Length
        {
            get
            {
                TimeSpan longest = TimeSpan.Zero;
                foreach (Timeline child in Children)
                {
                    TimeSpan end = (child.BeginTime ?? TimeSpan.Zero) + child.Length;
                    if (end > longest)
                        longest = end;
                }
                return longest;
            }
        }

        public void Begin()
        {
            Stop();
            List<Action> finals = new List<Action>();
            foreach (Timeline child in Children)
            {
                DependencyObject target = ResolveTarget(child);
                DependencyObject owner;
                DependencyProperty property;
                if (target == null || child.TargetProperty == null || !child.TargetProperty.Resolve(target, out owner, out property))
                    throw new InvalidOperationException("Cannot resolve TargetProperty " + (child.TargetProperty == null ? "" : child.TargetProperty.Path) + " on the specified object.");
                if (child.HasFinalValue)
                {
                    object value = child.FinalValue;
                    // The final value is stored as a local value, so it overwrites what the app
                    // set and stays after Stop; in Silverlight an animated value sits above the
                    // local value, and Stop removes it.
                    finals.Add(() => owner.SetValue(property, XamlValues.Convert(value, property.PropertyType)));
                }
            }
            scheduled = Dispatcher.Current.Schedule((BeginTime ?? TimeSpan.Zero) + Length, () =>
            {
                scheduled = null;
                foreach (Action final in finals)
                    final();
                RaiseCompleted();
            });
        }

        public void Stop()
        {
            if (scheduled != null)
                scheduled.Cancel();
            scheduled = null;
        }

        private DependencyObject ResolveTarget(Timeline child)
        {
            if (child.Target != null)
                return child.Target;
            string name = child.TargetName ?? TargetName;
            if (name == null)
                return Target;
            object found = NameScope == null ? null : NameScope.Find(name);
            return found as DependencyObject;
        }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }

        internal override bool HasFinalValue
        {
            // With only By, or only From, nothing is set in this stub; Silverlight animates from
            // the current value by By, or from From back to the base value.
            get { return To.HasValue || (From.HasValue && By.HasValue); }
        }

        internal override object FinalValue
        {
            get { return To ?? From + By; }
        }
    }

    /// <summary>A key frame: the value an animation reaches at a key time.</summary>
    public abstract class KeyFrame : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        internal abstract object Reached { get; }
    }

    public abstract class DoubleKeyFrame : KeyFrame
    {
        public double Value { get; set; }
        internal override object Reached { get { return Value; } }
    }

    public sealed class LinearDoubleKeyFrame : DoubleKeyFrame { }
    public sealed class DiscreteDoubleKeyFrame : DoubleKeyFrame { }
    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame { public IEasingFunction EasingFunction { get; set; } }

    [ContentProperty("Value")]
    public abstract class ObjectKeyFrame : KeyFrame
    {
        public object Value { get; set; }
        internal override object Reached { get { return Value; } }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }

    /// <summary>An animation through key frames: it lasts until the latest key time and ends at that frame's value.</summary>
    [ContentProperty("KeyFrames")]
    public abstract class KeyFrameAnimation<TFrame> : Timeline where TFrame : KeyFrame
    {
        protected KeyFrameAnimation()
        {
            KeyFrames = new Collection<TFrame>();
        }

        public Collection<TFrame> KeyFrames { get; private set; }

        internal override TimeSpan Length
        {
            // An explicit Duration on a key-frame animation is ignored in this stub; Silverlight
            // runs for that Duration instead.
            get { return Last == null ? TimeSpan.Zero : Last.KeyTime.TimeSpan; }
        }

        internal override bool HasFinalValue
        {
            get { return Last != null; }
        }

        internal override object FinalValue
        {
            get { return Last.Reached; }
        }

        private TFrame Last
        {
            get
            {
                TFrame last = null;
                foreach (TFrame frame in KeyFrames)
                    if (last == null || frame.KeyTime.TimeSpan >= last.KeyTime.TimeSpan)
                        last = frame;
                return last;
            }
        }
    }

    public sealed class DoubleAnimationUsingKeyFrames : KeyFrameAnimation<DoubleKeyFrame> { }
    public sealed class ObjectAnimationUsingKeyFrames : KeyFrameAnimation<ObjectKeyFrame> { }
}
