/*
 * Moves two elements past each other with PlaneProjection offsets: one 0.3-second storyboard
 * drives the first element's GlobalOffsetY to Distance and the second's to -Distance, while both
 * swing sideways and in depth at the halfway mark. Build it with both targets and a distance, then
 * call ChangeUpDown. Each element's previous Projection is put back on completion, so the offsets
 * do not remain afterwards. One run per instance is active at a time; calls made during a run are
 * ignored.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace Quavilor.UI.Effects
{
    /// <summary>
    /// Contains double storyboards
    /// </summary>
    public class StoryboardDouble
    {
        /// <summary>
        /// Non-null exactly while a run is active; together with _isRunning it blocks a second call
        /// until completion.
        /// </summary>
        private Storyboard _sb;
        private bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Target control 1
        /// </summary>
        private UIElement _target1;

        /// <summary>
        /// Target Control
        /// </summary>
        public UIElement Target1
        {
            get { return _target1; }
        }

        private UIElement _target2;
        public UIElement Target2
        {
            get { return _target2; }
        }

        /// <summary>
        /// Final GlobalOffsetY for Target1; Target2 gets its negative.
        /// </summary>
        private double _distance;
        public double Distance
        {
            get { return _distance; }            
        }

        public event EventHandler ChangeUpDownCompleted;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target1">Target Control 1</param>
        /// <param name="target2">Target Control 2</param>
        /// <param name="distance">Distance to change Y</param>
        public StoryboardDouble(UIElement target1, UIElement target2, double distance)
        {
            _target1 = target1;
            _target2 = target2;
            _distance = distance;
        }

        public void ChangeUpDown()
        {
            // Without both targets the call does nothing and no completion event is raised.
            if (Target1 == null || Target2 == null)
                return;

            if (_sb != null)
                return;

            if (IsRunning == true)
                return;

            _isRunning = true;

            // Saved so the completion handler can restore whatever the elements had before, null
            // included.
            Projection oldProjection1 = Target1.Projection;
            Projection oldProjection2 = Target2.Projection;

            // The code below depends on this order: children 0 to 2 animate Y, X and Z of the
            // first target, children 3 to 5 the same for the second. The Y values are replaced
            // from Distance; X (20 then 0, -20 then 0) and Z (-100 then 0, 100 then 0) keep their
            // XAML values, so the two elements part sideways and in depth and return to zero there
            // at the end.
            _sb = XamlReader.Load(@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
        	    <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.GlobalOffsetY)"">
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.150"" Value=""35""/>
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.300"" Value=""70""/>
        	    </DoubleAnimationUsingKeyFrames>
        	    <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.GlobalOffsetX)"">
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.150"" Value=""20""/>
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.300"" Value=""0""/>
        	    </DoubleAnimationUsingKeyFrames>
        	    <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.GlobalOffsetZ)"">
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.150"" Value=""-100""/>
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.300"" Value=""0""/>
        	    </DoubleAnimationUsingKeyFrames>
        	    <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.GlobalOffsetY)"">
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.150"" Value=""-35""/>
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.300"" Value=""-70""/>
        	    </DoubleAnimationUsingKeyFrames>
        	    <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.GlobalOffsetX)"">
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.150"" Value=""-20""/>
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.300"" Value=""0""/>
        	    </DoubleAnimationUsingKeyFrames>
        	    <DoubleAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.GlobalOffsetZ)"">
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.150"" Value=""100""/>
        		    <EasingDoubleKeyFrame KeyTime=""0:0:0.300"" Value=""0""/>
        	    </DoubleAnimationUsingKeyFrames>
            </Storyboard>") as Storyboard;


            // The only place that clears _sb and _isRunning, so the next swap is allowed only
            // after this runs. They are cleared before ChangeUpDownCompleted, so a handler may
            // start the next swap.
            _sb.Completed += (sender, e) =>
                {
                    Target1.Projection = oldProjection1;
                    Target2.Projection = oldProjection2;
                    _sb = null;
                    _isRunning = false;
                    if (ChangeUpDownCompleted != null)
                        ChangeUpDownCompleted(sender, e);
                };

            // Child i and child i + 3 animate the same axis, so one loop binds both targets.
            for (int index = 0; index < 3; index++)
            {
                Storyboard.SetTarget(_sb.Children[index] as DoubleAnimationUsingKeyFrames, Target1);
                Storyboard.SetTarget(_sb.Children[index + 3] as DoubleAnimationUsingKeyFrames, Target2);
            }

            (_sb.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value = Distance / 2;
            (_sb.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = Distance;

            (_sb.Children[3] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value = -Distance / 2;
            (_sb.Children[3] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = -Distance;
            

            // Fresh PlaneProjections go on after the storyboard is set up and before Begin, since
            // every property path runs through a PlaneProjection on UIElement.Projection.
            Target1.Projection = new PlaneProjection();
            Target2.Projection = new PlaneProjection();

            // Starting from zero offsets, e.g. Distance 80 moves Target1 to Y 40 at 0.15 s and 80
            // at 0.3 s, and Target2 to -40 and -80.
            _sb.Begin();
        }
    }
}
