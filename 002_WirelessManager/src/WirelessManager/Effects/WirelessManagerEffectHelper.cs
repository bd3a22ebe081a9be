/*
 * Plays short press and release animations on a tapped element. Pressing fades it to 0.3 opacity
 * and shrinks it to 97 percent over 0.1 seconds. Releasing brings opacity and both scales back to
 * 1 over the same time. Each call builds a new Storyboard with three DoubleAnimations that target
 * the element's Opacity and the ScaleX and ScaleY of its RenderTransform. The sender must be a
 * FrameworkElement whose RenderTransform is a CompositeTransform, because the as-casts give null
 * for anything else.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace WirelessManager.Effects
{
    public class WirelessManagerEffectHelper
    {
        public static void EffectListBoxReleased(object sender)
        {
            DoubleAnimation opaA = new DoubleAnimation();
            DoubleAnimation scaleXA = new DoubleAnimation();
            DoubleAnimation scaleYA = new DoubleAnimation();

            FrameworkElement fe = sender as FrameworkElement;

            // Release starts from the element's current values rather than fixed ones, so a
            // release during an unfinished press carries on from where it reached. For example,
            // opacity 0.6 rises to 1 and scale 0.99 grows to 1.
            opaA.From = fe.Opacity;
            opaA.To = 1;
            opaA.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(opaA, sender as FrameworkElement);
            Storyboard.SetTargetProperty(opaA, new PropertyPath(FrameworkElement.OpacityProperty));

            scaleXA.From = (fe.RenderTransform as CompositeTransform).ScaleX;
            scaleXA.To = 1;
            scaleXA.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(scaleXA, fe.RenderTransform as CompositeTransform);
            Storyboard.SetTargetProperty(scaleXA, new PropertyPath(CompositeTransform.ScaleXProperty));


            scaleYA.From = (fe.RenderTransform as CompositeTransform).ScaleY;
            scaleYA.To = 1;
            scaleYA.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(scaleYA, fe.RenderTransform as CompositeTransform);
            Storyboard.SetTargetProperty(scaleYA, new PropertyPath(CompositeTransform.ScaleYProperty));



            Storyboard sb = new Storyboard();
            sb.Children.Add(opaA);
            sb.Children.Add(scaleXA);
            sb.Children.Add(scaleYA);

            // Begin returns at once; with the default HoldEnd fill behaviour, the element keeps
            // the final values after the storyboard ends.
            sb.Begin();
        }

        public static void EffectListBoxPressed(object sender)
        {
            DoubleAnimation opaA = new DoubleAnimation();
            DoubleAnimation scaleXA = new DoubleAnimation();
            DoubleAnimation scaleYA = new DoubleAnimation();

            FrameworkElement fe = sender as FrameworkElement;

            // Press always starts from 1, so if a release is still running, the element snaps to
            // full opacity and scale before fading again.
            opaA.From = 1;
            opaA.To = 0.3;
            opaA.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(opaA, fe);
            Storyboard.SetTargetProperty(opaA, new PropertyPath(FrameworkElement.OpacityProperty));

            scaleXA.From = 1;
            scaleXA.To = 0.97;
            scaleXA.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(scaleXA, (fe.RenderTransform as CompositeTransform));
            Storyboard.SetTargetProperty(scaleXA, new PropertyPath(CompositeTransform.ScaleXProperty));


            scaleYA.From = 1;
            scaleYA.To = 0.97;
            scaleYA.Duration = new Duration(TimeSpan.FromSeconds(0.1));
            Storyboard.SetTarget(scaleYA, (fe.RenderTransform as CompositeTransform));
            Storyboard.SetTargetProperty(scaleYA, new PropertyPath(CompositeTransform.ScaleYProperty));



            Storyboard sb = new Storyboard();
            sb.Children.Add(opaA);
            sb.Children.Add(scaleXA);
            sb.Children.Add(scaleYA);

            sb.Begin();
        }

    }
}
