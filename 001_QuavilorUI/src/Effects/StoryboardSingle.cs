/*
 * Runs one-shot entrance and exit animations on a single UIElement. Each call parses Storyboard
 * XAML from a string, targets the stored element and starts it after an optional delay in
 * milliseconds. Every public animation method returns at once when the target is null or an
 * earlier animation on the same instance is still running. The shared _isRunning flag is set when
 * an animation starts and cleared only in a storyboard Completed handler. AppearMoveIn runs only
 * after a DisappearMoveOut has armed it, and the StoryboardHelper extensions supply the
 * PlaneProjection that the rotation methods animate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

// Windows Phone Storyboard helper

namespace Quavilor.UI.Effects
{
    public class StoryboardSingle
    {
        /// <summary>
        /// Set by DisappearMoveOut and reset by AppearMoveIn, so each move-out allows exactly one
        /// move-in. It is set as soon as the move-out starts, not when it finishes.
        /// </summary>
        bool _needInSB = false;
        UIElement _target;
        /// <summary>
        /// Stays true from the start of an animation until its final storyboard's Completed handler
        /// runs. Those handlers raise DisappearCompleted or AppearCompleted before clearing it, so
        /// an animation requested from inside one of these event handlers sees IsRunning as true
        /// and is ignored.
        /// </summary>
        bool _isRunning = false;

        public UIElement Target
        {
            get { return _target; }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Both events are raised from storyboard Completed handlers with the storyboard as sender:
        /// DisappearCompleted by the Disappear methods, AppearCompleted by the Appear methods.
        /// </summary>
        public event EventHandler DisappearCompleted;
        public event EventHandler AppearCompleted;

        /// <summary>
        /// target may be null; every animation method then returns immediately and raises no event.
        /// </summary>
        public StoryboardSingle(UIElement target)
        {
            _target = target;
        }

        /// <summary>
        /// Over 0.3 s, slides the element 300 units right with a quintic ease-in, 50 units down
        /// with an ease-out, and fades its opacity to 0.
        /// </summary>
        public void DisappearMoveOut(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;

            string _moveOutX = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <DoubleAnimation Duration=""0:0:0.3"" To=""300"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateX)"" >
                    <DoubleAnimation.EasingFunction>
                        <QuinticEase EasingMode=""EaseIn""/>
                    </DoubleAnimation.EasingFunction>
                </DoubleAnimation>
                <DoubleAnimation Duration=""0:0:0.3"" To=""50"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)"">
                    <DoubleAnimation.EasingFunction>
                        <PowerEase EasingMode=""EaseOut""/>
                    </DoubleAnimation.EasingFunction>
                </DoubleAnimation>
       	        <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
                    <DoubleAnimation.EasingFunction>
                        <PowerEase EasingMode=""EaseOut""/>
                    </DoubleAnimation.EasingFunction>
                </DoubleAnimation>
            </Storyboard>";

            // Kept so the Completed handler can put the original RenderTransform back, which
            // removes the translation the animation applied.
            var oldTransform = Target.RenderTransform;

            // XamlReader.Load needs the default presentation xmlns on the root element to resolve
            // Storyboard and the animation types.
            Storyboard MoveOutX = (Storyboard)XamlReader.Load(_moveOutX);
            MoveOutX.Completed += (sender, e) =>
            {
                // Opacity is not restored here; the storyboard holds its end value of 0.
                Target.RenderTransform = oldTransform;

                if (DisappearCompleted != null)
                {
                    DisappearCompleted(sender, e);
                }

                _isRunning = false;
            };

            Storyboard.SetTarget(MoveOutX, Target);
            // The property paths go through CompositeTransform, so a fresh one is installed. It
            // also makes the slide start from a zero offset whatever transform was there before.
            Target.RenderTransform = new CompositeTransform();

            // BeginTime delays the start: with milisecondsDelay 200 the slide begins 0.2 s after
            // Begin and, lasting 0.3 s, completes at 0.5 s.
            MoveOutX.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            MoveOutX.Begin();

            // Arms AppearMoveIn right after Begin. A move-in requested during the move-out is
            // still refused by the IsRunning check until the move-out completes.
            _needInSB = true;
        }

        /// <summary>
        /// Side the element enters from in AppearMoveIn: Left starts it at X -300, Right at +300.
        /// </summary>
        public enum BeginPosition { Left, Right, };

        /// <summary>
        /// Reverses DisappearMoveOut over 0.4 s: X goes from -300 or +300 to 0 with an exponential
        /// ease-out, while Y goes from -75 to 0 and opacity from 0 to 1 with a cubic ease-in.
        /// Without a preceding DisappearMoveOut, or on a second call, nothing happens and no event
        /// is raised.
        /// </summary>
        public void AppearMoveIn(BeginPosition position, double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            string _moveInStr = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
		        <DoubleAnimationUsingKeyFrames  BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateX)"">
                    <EasingDoubleKeyFrame KeyTime=""0"" Value=""-300"">
    				    <EasingDoubleKeyFrame.EasingFunction>
	    				    <ExponentialEase EasingMode=""EaseOut""/>
		    		    </EasingDoubleKeyFrame.EasingFunction>
                    </EasingDoubleKeyFrame>
                    <EasingDoubleKeyFrame KeyTime=""00:00:00.4"" Value=""0"">
    				    <EasingDoubleKeyFrame.EasingFunction>
	    				    <ExponentialEase EasingMode=""EaseOut""/>
		    		    </EasingDoubleKeyFrame.EasingFunction>
                    </EasingDoubleKeyFrame>
                </DoubleAnimationUsingKeyFrames>
		        <DoubleAnimationUsingKeyFrames BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)"">
                    <EasingDoubleKeyFrame KeyTime=""0"" Value=""-75"">
       				    <EasingDoubleKeyFrame.EasingFunction>
    					    <CubicEase EasingMode=""EaseIn""/>
					    </EasingDoubleKeyFrame.EasingFunction>
                    </EasingDoubleKeyFrame>
                    <EasingDoubleKeyFrame KeyTime=""00:00:00.4"" Value=""0"">
       				    <EasingDoubleKeyFrame.EasingFunction>
    					    <CubicEase EasingMode=""EaseIn""/>
					    </EasingDoubleKeyFrame.EasingFunction>
                    </EasingDoubleKeyFrame>
                </DoubleAnimationUsingKeyFrames>
                <DoubleAnimationUsingKeyFrames BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
                    <EasingDoubleKeyFrame KeyTime=""0"" Value=""0"">
       				    <EasingDoubleKeyFrame.EasingFunction>
    					    <CubicEase EasingMode=""EaseIn""/>
					    </EasingDoubleKeyFrame.EasingFunction>
                    </EasingDoubleKeyFrame>
                    <EasingDoubleKeyFrame KeyTime=""00:00:00.4"" Value=""1"">
       				    <EasingDoubleKeyFrame.EasingFunction>
    					    <CubicEase EasingMode=""EaseIn""/>
					    </EasingDoubleKeyFrame.EasingFunction>
                    </EasingDoubleKeyFrame>
                </DoubleAnimationUsingKeyFrames>
            </Storyboard>";

            if (_needInSB)
            {
                _isRunning = true;
                _needInSB = false;
                // Captured so the Completed handler restores the transform the element had when
                // the move-in began.
                var oldTransform = Target.RenderTransform;

                Storyboard MoveInX = (Storyboard)XamlReader.Load(_moveInStr);

                // Only key frame 0 of the first child (the TranslateX track) is negated, turning
                // the -300 start into 300; the Y and opacity tracks stay as written.
                if (position == BeginPosition.Right)
                {
                    // Invert
                    (((DoubleAnimationUsingKeyFrames)MoveInX.Children[0]).KeyFrames[0] as EasingDoubleKeyFrame).Value = -((((DoubleAnimationUsingKeyFrames)MoveInX.Children[0]).KeyFrames[0] as EasingDoubleKeyFrame).Value);
                }

                MoveInX.Completed += (sender, e) =>
                {
                    Target.RenderTransform = oldTransform;

                    if (AppearCompleted != null)
                    {
                        AppearCompleted(sender, e);
                    }

                    _isRunning = false;
                };

                Storyboard.SetTarget(MoveInX, Target);
                Target.RenderTransform = new CompositeTransform();

                MoveInX.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
                MoveInX.Begin();
            }
        }

        /// <summary>
        /// Shrinks the element to nothing by animating ScaleX and ScaleY to 0 over 0.3 s. The new
        /// CompositeTransform is not swapped back on completion, so the element stays at scale 0
        /// and its earlier RenderTransform is gone.
        /// </summary>
        public void DisappearZAxis(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;

            string _zAxis = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
            	<DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.ScaleX)"" />
            	<DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.ScaleY)"" />
            </Storyboard>";

            Storyboard ZAxis = (Storyboard)XamlReader.Load(_zAxis);
            ZAxis.Completed += (sender, e) =>
            {
                if (DisappearCompleted != null)
                {
                    DisappearCompleted(sender, e);
                }

                _isRunning = false;
            };

            Storyboard.SetTarget(ZAxis, Target);
            Target.RenderTransform = new CompositeTransform();
            // Origin 0.5,0.5 makes the scale act about the element's centre instead of its
            // top-left corner.
            Target.RenderTransformOrigin = new Point(0.5, 0.5);

            ZAxis.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            ZAxis.Begin();
        }

        /// <summary>
        /// Grows the element linearly from scale 0 to 1 about its centre over 0.3 s, on a new
        /// CompositeTransform that stays in place afterwards at scale 1.
        /// </summary>
        public void AppearZAxis(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;

            string _zAxis = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
		        <DoubleAnimationUsingKeyFrames  BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.ScaleX)"">
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.0"" Value=""0""/>
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.3"" Value=""1""/>
                </DoubleAnimationUsingKeyFrames>
		        <DoubleAnimationUsingKeyFrames  BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.ScaleY)"">
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.0"" Value=""0""/>
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.3"" Value=""1""/>
                </DoubleAnimationUsingKeyFrames>
            </Storyboard>";

            Storyboard ZAxis = (Storyboard)XamlReader.Load(_zAxis);
            ZAxis.Completed += (sender, e) =>
            {
                if (AppearCompleted != null)
                {
                    AppearCompleted(sender, e);
                }

                _isRunning = false;
            };

            Storyboard.SetTarget(ZAxis, Target);
            Target.RenderTransform = new CompositeTransform();
            Target.RenderTransformOrigin = new Point(0.5, 0.5);

            ZAxis.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            ZAxis.Begin();
        }

        /// <summary>
        /// Fades opacity to 0 over 0.5 s and, at the same 0.5 s mark, collapses the element so it
        /// no longer takes layout space.
        /// </summary>
        public void DisappearOpacity(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;

            string _opacityOutXaml = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
        	    <DoubleAnimation Duration=""0:0:0.5"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
        	    <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Visibility)"">
        		    <DiscreteObjectKeyFrame KeyTime=""0:0:0.5"">
        			    <DiscreteObjectKeyFrame.Value>
        				    <Visibility>Collapsed</Visibility>
        			    </DiscreteObjectKeyFrame.Value>
        		    </DiscreteObjectKeyFrame>
        	    </ObjectAnimationUsingKeyFrames>
            </Storyboard>";

            Storyboard _opacityOutSB = (Storyboard)XamlReader.Load(_opacityOutXaml);
            _opacityOutSB.Completed += (sender, e) =>
            {
                if (DisappearCompleted != null)
                {
                    DisappearCompleted(sender, e);
                }

                _isRunning = false;
            };

            Storyboard.SetTarget(_opacityOutSB, Target);
            _opacityOutSB.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            _opacityOutSB.Begin();
        }

        /// <summary>
        /// Sets Visibility to Visible at the storyboard's start, after any delay, then fades
        /// opacity to 1 over 0.5 s, so an element collapsed by DisappearOpacity shows again.
        /// </summary>
        public void AppearOpacity(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;


            string _opacityInXaml = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
        	    <ObjectAnimationUsingKeyFrames Storyboard.TargetProperty=""(UIElement.Visibility)"">
        		    <DiscreteObjectKeyFrame KeyTime=""0:0:0.0"">
        			    <DiscreteObjectKeyFrame.Value>
        				    <Visibility>Visible</Visibility>
        			    </DiscreteObjectKeyFrame.Value>
        		    </DiscreteObjectKeyFrame>
        	    </ObjectAnimationUsingKeyFrames>
        	    <DoubleAnimation Duration=""0:0:0.5"" To=""1"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
            </Storyboard>";

            Storyboard _opacityInSB = (Storyboard)XamlReader.Load(_opacityInXaml);
            _opacityInSB.Completed += (sender, e) =>
            {
                if (AppearCompleted != null)
                {
                    AppearCompleted(sender, e);
                }

                _isRunning = false;
            };

            Storyboard.SetTarget(_opacityInSB, Target);
            _opacityInSB.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            _opacityInSB.Begin();
        }

        /// <summary>
        /// Tilts the element about its horizontal axis, from RotationX 0 to 90 over 0.2 s, leaving
        /// it edge-on; the projection keeps that end value afterwards.
        /// </summary>
        public void DisappearRotateX(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            // GetPlaneProjection attaches a new PlaneProjection when Projection is null. It
            // returns null only when some other projection type is present, and then nothing is
            // animated and _isRunning stays false.
            if (Target.GetPlaneProjection() == null)
            {
                return;
            }

            string _rotateXXaml = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <DoubleAnimationUsingKeyFrames BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationX)"">
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.0"" Value=""0""/>
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.2"" Value=""90""/>
                </DoubleAnimationUsingKeyFrames>
            </Storyboard>";

            _isRunning = true;

            Storyboard storyBoard = (Storyboard)XamlReader.Load(_rotateXXaml);
            storyBoard.Completed += (sender, e) =>
            {
                if (DisappearCompleted != null)
                {
                    DisappearCompleted(sender, e);
                }

                _isRunning = false;
            };

            Storyboard.SetTarget(storyBoard, Target);
            storyBoard.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            storyBoard.Begin();
        }

        /// <summary>
        /// Reverses DisappearRotateX using two storyboards. A zero-length one snaps RotationX to
        /// -90, and only after it completes does the main one turn the element from -90 to 0 over
        /// 0.2 s.
        /// </summary>
        public void AppearRotateX(double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            if (Target.GetPlaneProjection() == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;

            string _preStoryboard = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
        	    <DoubleAnimation Duration=""0:0:0.0"" To=""-90"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationX)""/>
            </Storyboard>";

            string _rotateXXaml = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <DoubleAnimationUsingKeyFrames BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationX)"">
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.0"" Value=""-90""/>
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.2"" Value=""0""/>
                </DoubleAnimationUsingKeyFrames>
            </Storyboard>";

            Storyboard _preSB = (Storyboard)XamlReader.Load(_preStoryboard);
            // The main storyboard is built inside this Completed handler, so it starts from the
            // -90 that the first storyboard has just set.
            Storyboard.SetTarget(_preSB, Target);
            _preSB.Completed += (sender, e) =>
            {
                Storyboard storyBoard = (Storyboard)XamlReader.Load(_rotateXXaml);
                storyBoard.Completed += (sender2, e2) =>
                {
                    if (AppearCompleted != null)
                    {
                        AppearCompleted(sender2, e2);
                    }

                    _isRunning = false;
                };

                Storyboard.SetTarget(storyBoard, Target);
                // The delay applies only to this second storyboard, so during the delay the
                // element already sits at -90 degrees, edge-on.
                storyBoard.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
                storyBoard.Begin();
            };

            // Started without a BeginTime, so the snap happens right away; _isRunning stays true
            // across both storyboards.
            _preSB.Begin();
            
        }

        /// <summary>
        /// Spins the element in the plane of the screen while fading it to the given opacity, both
        /// over 0.3 s. With the default opacity of 0 it vanishes; other values leave it partly
        /// visible.
        /// </summary>
        public void DisappearRotateZ(RotateDirection direction, double opacity = 0, double milisecondsDelay = 0)
        {
            if (Target == null)
            {
                return;
            }

            // Read before GetPlaneProjection can attach a new PlaneProjection. If it was null,
            // completion removes the attached projection and the rotation with it; an existing
            // PlaneProjection is the very object animated and keeps its end rotation.
            var oldProjection = Target.Projection;

            if (Target.GetPlaneProjection() == null)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            _isRunning = true;

            // The single key frame at 0.3 s has no start frame, so RotationZ moves linearly from
            // its current value to the frame's value; the 0 written here is overwritten below.
            string _rotateZXaml = @"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <DoubleAnimationUsingKeyFrames BeginTime=""00:00:00"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationZ)"">
                    <LinearDoubleKeyFrame KeyTime=""00:00:00.3"" Value=""0""/>
                </DoubleAnimationUsingKeyFrames>
       	        <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
                    <DoubleAnimation.EasingFunction>
                        <CubicEase EasingMode=""EaseIn""/>
                    </DoubleAnimation.EasingFunction>
                </DoubleAnimation>
            </Storyboard>";

            Storyboard storyBoard = (Storyboard)XamlReader.Load(_rotateZXaml);

            storyBoard.Completed += (sender, e) =>
            {
                if (DisappearCompleted != null)
                {
                    DisappearCompleted(sender, e);
                }

                Target.Projection = oldProjection;
                _isRunning = false;
            };

            // Children[0] is the RotationZ track and Children[1] the opacity animation, by their
            // order in the XAML; reordering the XAML breaks these casts.
            Storyboard.SetTarget(storyBoard, Target);

            (storyBoard.Children[1] as DoubleAnimation).To = opacity;

            // Clockwise90 ends at -90 and Clockwise180 at -180, CounterClockwise90 at 90, and
            // CounterClockwise180 falls to the else branch at 180.
            if (direction == RotateDirection.Clockwise90)
            {
                (((DoubleAnimationUsingKeyFrames)storyBoard.Children[0]).KeyFrames[0] as LinearDoubleKeyFrame).Value = -90;
            }
            else if (direction == RotateDirection.Clockwise180)
            {
                (((DoubleAnimationUsingKeyFrames)storyBoard.Children[0]).KeyFrames[0] as LinearDoubleKeyFrame).Value = -180;
            }
            else if (direction == RotateDirection.CounterClockwise90)
            {
                (((DoubleAnimationUsingKeyFrames)storyBoard.Children[0]).KeyFrames[0] as LinearDoubleKeyFrame).Value = 90;
            }
            else
            {
                (((DoubleAnimationUsingKeyFrames)storyBoard.Children[0]).KeyFrames[0] as LinearDoubleKeyFrame).Value = 180;
            }

            storyBoard.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);
            storyBoard.Begin();
        }
    }

    /// <summary>
    /// Chooses the end angle of DisappearRotateZ, which maps each member to a signed RotationZ
    /// value.
    /// </summary>
    public enum RotateDirection { Clockwise90, CounterClockwise90, Clockwise180, CounterClockwise180 };

    public static class StoryboardHelper
    {
        /// <summary>
        /// Returns the element's existing PlaneProjection, or creates and attaches one when
        /// Projection is null. Any other projection type is left untouched and null is returned,
        /// which the rotation methods treat as a reason to skip.
        /// </summary>
        public static PlaneProjection GetPlaneProjection(this UIElement element)
        {
            if (element == null) return null;

            var origin = element.Projection;
            PlaneProjection result = null;

            if (origin is PlaneProjection)
            {
                return origin as PlaneProjection;
            }

            if (origin == null)
            {
                result = new PlaneProjection();

                element.Projection = result;
            }

            return result;
        }

        /// <summary>
        /// Unlike GetPlaneProjection, this replaces a RenderTransform of any other type, or none,
        /// with a new CompositeTransform and discards the earlier transform. It returns null only
        /// for a null element.
        /// </summary>
        public static CompositeTransform GetCompositeTransform(this UIElement element)
        {
            if (element == null) return null;

            var origin = element.RenderTransform;
            CompositeTransform result = null;

            if (origin is CompositeTransform)
            {
                return origin as CompositeTransform;
            }

            result = new CompositeTransform();

            element.RenderTransform = result;

            return result;
        }

    }
}
