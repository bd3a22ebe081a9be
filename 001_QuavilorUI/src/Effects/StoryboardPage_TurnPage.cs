/*
 * Builds page-turn storyboards that swing Title and Content about their vertical axis through a
 * PlaneProjection. Init sets each element at once to RotationY -104, with its pivot at the left
 * edge and zero opacity. Enter rotates both back to 0 and fades them in over 300 ms, and Leave
 * rotates them back to -104 while fading out. Each XAML string is parsed, then its animations are
 * bound by index, so the XAML order and the SetTarget calls must match. If either element has no
 * PlaneProjection, the factories return null and the base class skips the step.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Quavilor.UI.Effects
{
	public class StoryboardPage_TurnPage : StoryboardPage
	{
		public StoryboardPage_TurnPage(UIElement title, UIElement content)
			: base(title, content)
		{
		}

		/// <summary>
		/// Four eased animations, RotationY then opacity, first for Title and then for Content.
		/// They have no From, so they start wherever Init or Leave left the element.
		/// </summary>
		const string _enter =
		@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
			<DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""1.0"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
			<DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""1.0"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
		</Storyboard>";

		/// <summary>
		/// Mirrors _enter back to the Init angle. The opacity fades run linearly because they carry
		/// no easing function.
		/// </summary>
		const string _leave =
		@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
			<DoubleAnimation Duration=""0:0:0.3"" To=""-104"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
       	    <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
			<DoubleAnimation Duration=""0:0:0.3"" To=""-104"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
       	    <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
		</Storyboard>";

		/// <summary>
		/// Three zero-duration setters per element. CenterOfRotationX 0 puts the pivot at the left
		/// edge instead of the middle, and neither Enter nor Leave changes it, so it holds for
		/// later turns.
		/// </summary>
		const string _init =
		@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
        	<DoubleAnimation Duration=""0"" To=""-104"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationY)""/>
            <DoubleAnimation Duration=""0"" To=""0"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.CenterOfRotationX)""/>
            <DoubleAnimation Duration=""0"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
            <DoubleAnimation Duration=""0"" To=""-104"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.RotationY)""/>
            <DoubleAnimation Duration=""0"" To=""0"" Storyboard.TargetProperty=""(UIElement.Projection).(PlaneProjection.CenterOfRotationX)""/>
            <DoubleAnimation Duration=""0"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
		</Storyboard>";

		protected override Storyboard MakeInitStoryboard()
		{
			// The property paths go through UIElement.Projection as a PlaneProjection, so both
			// elements must carry one; otherwise null makes the base class skip the step.
			if (StoryboardHelper.GetPlaneProjection(Title) == null ||
				StoryboardHelper.GetPlaneProjection(Content) == null)
			{
				return null;
			}

			Storyboard sb = XamlReader.Load(_init) as Storyboard;

			// Children 0-2 belong to Title and 3-5 to Content, following the order in _init.
			Storyboard.SetTarget(sb.Children[0] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[1] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[2] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[3] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[4] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[5] as DoubleAnimation, Content);

			return sb;
		}

		protected override Storyboard MakeEnterStoryboard()
		{
			if (StoryboardHelper.GetPlaneProjection(Title) == null ||
				StoryboardHelper.GetPlaneProjection(Content) == null)
			{
				return null;
			}

			Storyboard sb = XamlReader.Load(_enter) as Storyboard;

			// Enter has two animations per element: 0-1 for Title, 2-3 for Content.
			Storyboard.SetTarget(sb.Children[0] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[1] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[2] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[3] as DoubleAnimation, Content);
			
			return sb;
		}

		protected override Storyboard MakeLeaveStoryboard()
		{
			if (StoryboardHelper.GetPlaneProjection(Title) == null ||
				StoryboardHelper.GetPlaneProjection(Content) == null)
			{
				return null;
			}

			Storyboard sb = XamlReader.Load(_leave) as Storyboard;
			
			// Same two-per-element split as Enter, matching the order in _leave.
			Storyboard.SetTarget(sb.Children[0] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[1] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[2] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[3] as DoubleAnimation, Content);

			return sb;
		}
	}
}
