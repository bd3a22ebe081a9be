/*
 * Animates the page's rotation when the phone's orientation changes. The turn direction depends on
 * both the new orientation and the one stored on the previous change. GlobalOrientation keeps that
 * previous orientation as shared static state. EffectOrientationChanged reads it, builds a
 * RotateTransition for the page shown in the root frame, starts it, and then stores the new
 * orientation for the next call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace WirelessManager.Effects
{
    public static class GlobalOrientation
    {
        /// <summary>
        /// Holds the enum's default value until the first orientation change stores a real one.
        /// </summary>
        public static PageOrientation lastOrientation
        {
            get;
            set;
        }
    }

    public class WirelessManagerOrientationHelper
    {
        public static void EffectOrientationChanged(object sender, OrientationChangedEventArgs e)
        {


            PageOrientation currentOrientation = e.Orientation;
            RotateTransition rotateTransition = new RotateTransition();

            switch (currentOrientation)
            {
                case PageOrientation.LandscapeLeft:

                    // Moving straight from one landscape side to the other needs a half turn
                    // instead of a quarter turn.
                    if (GlobalOrientation.lastOrientation == PageOrientation.LandscapeRight)
                    {
                        rotateTransition.Mode = RotateTransitionMode.In180Counterclockwise;
                    }
                    else
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Clockwise;
                    }
                    break;

                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:

                    // Coming back from LandscapeLeft turns the opposite way from the other cases.
                    if (GlobalOrientation.lastOrientation == PageOrientation.LandscapeLeft)
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Counterclockwise;
                    }
                    else
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Clockwise;
                    }
                    break;


                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:

                    // Only a previous PortraitUp gives a quarter turn here. Any other previous
                    // value, including the initial default, gives a half turn.
                    if (GlobalOrientation.lastOrientation == PageOrientation.PortraitUp)
                    {
                        rotateTransition.Mode = RotateTransitionMode.In90Counterclockwise;
                    }
                    else
                    {
                        rotateTransition.Mode = RotateTransitionMode.In180Clockwise;
                    }
                    break;


                // For any other orientation the mode keeps the RotateTransition default, and the
                // transition still runs.
                default:
                    break;
            }
            // Execute the transition
            PhoneApplicationPage currentPage = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
            ITransition transition = rotateTransition.GetTransition(currentPage);
            transition.Completed += delegate
            {
                transition.Stop();
            };



            transition.Begin();

            // Stored after the transition starts, so the next change compares against this
            // orientation.
            GlobalOrientation.lastOrientation = currentOrientation;

        }
    }
}
