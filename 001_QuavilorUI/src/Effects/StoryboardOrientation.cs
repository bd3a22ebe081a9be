/*
 * Turns a layout element with a StoryboardSingle DisappearRotateZ animation when the page
 * orientation changes, choosing a clockwise or counterclockwise 90 or 180 direction from the old
 * and new orientation. Through the out flag bNeedCallBase, Rotate tells the caller whether it must
 * do the normal orientation handling itself, which is the case whenever no animation was started.
 * OldOrientaion holds the last orientation and must be seeded by the caller, because nothing runs
 * while it is None. _isRunning blocks a second rotation until the storyboard reports
 * DisappearCompleted, which then raises RotateCompleted.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Quavilor.UI.Effects
{
    public class StoryboardOrientation
    {
        #region Fields

        private UIElement _layout;
        /// <summary>
        /// Set when an animation starts, and cleared in the DisappearCompleted handler or on the
        /// paths where nothing turns.
        /// </summary>
        private bool _isRunning = false;

        #endregion

        #region Properties

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public PageOrientation OldOrientaion { get; set; }

        #endregion

        #region Event

        private EventHandler _rotateCompleted;

        public event EventHandler RotateCompleted
        {
            add
            {
                _rotateCompleted = (EventHandler)Delegate.Combine(_rotateCompleted, value);
            }
            remove
            {
                _rotateCompleted = (EventHandler)Delegate.Remove(_rotateCompleted, value);
            }
        }

        #endregion

        #region Constructor

        public StoryboardOrientation(UIElement layout)
        {
            _layout = layout;
        }

        #endregion

        #region Methods

        /// <summary>
        /// opacity is passed unchanged to DisappearRotateZ. OldOrientaion is updated only on paths
        /// that start an animation, so the early returns leave it as it was; for example, Portrait
        /// to PortraitUp keeps Portrait.
        /// </summary>
        public void Rotate(PageOrientation orientation, out bool bNeedCallBase, double opacity = 0)
        {
            if (OldOrientaion == PageOrientation.None || OldOrientaion == orientation ||
                  orientation == PageOrientation.None || _layout == null)
            {
                bNeedCallBase = true;
                return;
            }

            // A call made during an animation is not queued. It returns true so the caller handles
            // the change directly, and OldOrientaion is not advanced.
            if (IsRunning)
            {
                bNeedCallBase = true;
                return; 
            }

            _isRunning = true;
            bNeedCallBase = false;

            StoryboardSingle storyboardSingle = new StoryboardSingle(_layout);
            // The flag is cleared before the handlers run, so a handler may call Rotate again.
            storyboardSingle.DisappearCompleted += (sender, e) =>
            {
                _isRunning = false;
                if (_rotateCompleted != null)
                {
                    _rotateCompleted(sender, e);
                }
            };

            // From Portrait to LandscapeRight the layout turns counterclockwise 90. From Landscape
            // to LandscapeRight it turns counterclockwise 180. From LandscapeRight to any portrait
            // value it turns clockwise 90.
            if (OldOrientaion == PageOrientation.Portrait || OldOrientaion == PageOrientation.PortraitDown
                || OldOrientaion == PageOrientation.PortraitUp)
            {
                if (orientation == PageOrientation.Landscape || orientation == PageOrientation.LandscapeLeft)
                {
                    storyboardSingle.DisappearRotateZ(RotateDirection.Clockwise90, opacity);
                }
                else if (orientation == PageOrientation.LandscapeRight)
                {
                    storyboardSingle.DisappearRotateZ(RotateDirection.CounterClockwise90, opacity);
                }
                else
                {
                    // From one portrait value to another nothing turns.
                    _isRunning = false;
                    bNeedCallBase = true;
                    return;
                }
            }
            else if (OldOrientaion == PageOrientation.Landscape || OldOrientaion == PageOrientation.LandscapeLeft) //90도
            {
                if (orientation == PageOrientation.LandscapeRight)
                {
                    storyboardSingle.DisappearRotateZ(RotateDirection.CounterClockwise180, opacity);
                }
                else if (orientation == PageOrientation.Landscape || orientation == PageOrientation.LandscapeLeft)
                {
                    // Landscape and LandscapeLeft face the same way, so nothing turns.
                    _isRunning = false;
                    bNeedCallBase = true;
                    return;
                }
                else
                {
                    storyboardSingle.DisappearRotateZ(RotateDirection.CounterClockwise90, opacity);
                }
            }
            else if (OldOrientaion == PageOrientation.LandscapeRight)
            {
                if (orientation == PageOrientation.Landscape || orientation == PageOrientation.LandscapeLeft)
                {
                    storyboardSingle.DisappearRotateZ(RotateDirection.Clockwise180, opacity);
                }
                else
                {
                    storyboardSingle.DisappearRotateZ(RotateDirection.Clockwise90, opacity);
                }
            }
            // Recorded only after an animation has been started, so the next call compares against
            // the orientation just turned to.
            OldOrientaion = orientation;
        }

        #endregion
    }
}
