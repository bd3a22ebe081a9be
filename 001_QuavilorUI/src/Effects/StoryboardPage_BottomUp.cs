/*
 * Builds slide-and-fade storyboards for the base page class. Init puts Title 200 to the right and
 * 70 up and Content 200 down, both transparent. Enter eases both back to zero offset and full
 * opacity over 300 ms, and Leave slides both 200 down while fading out. Each storyboard is parsed
 * from a XAML string, then each child animation is bound to Title or Content by its index, so XAML
 * order and SetTarget calls must stay in step. If either element lacks a CompositeTransform, every
 * factory returns null and the base class skips the transition.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Quavilor.UI.Effects
{
	public class StoryboardPage_BottomUp : StoryboardPage
	{
		public StoryboardPage_BottomUp(UIElement title, UIElement content)
			: base(title, content)
		{
		}
		/// <summary>
		/// Five animations: the first three move Title's X and Y offsets to 0 and its opacity to 1,
		/// and the last two do Y and opacity for Content. None sets From, so each starts from the
		/// current value; for example, after Leave, Title moves from Y 200 back to 0.
		/// </summary>
		const string _enter =
		@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
			<DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateX)"">
				<DoubleAnimation.EasingFunction>
					<ExponentialEase EasingMode=""EaseOut""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""1.0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
            <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""1.0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
		</Storyboard>";
		/// <summary>
		/// Four ease-in animations, two per element, take the Y offset to 200 and opacity to 0. X
		/// is not animated and stays at the 0 that Enter left.
		/// </summary>
		const string _leave =
		@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
            <DoubleAnimation Duration=""0:0:0.3"" To=""200"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""200"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
            <DoubleAnimation Duration=""0:0:0.3"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)"">
				<DoubleAnimation.EasingFunction>
					<CubicEase EasingMode=""EaseIn""/>
				</DoubleAnimation.EasingFunction>
			</DoubleAnimation>
		</Storyboard>";

		/// <summary>
		/// Zero-length animations set the start values at once, in the same property order as
		/// _enter.
		/// </summary>
		const string _init =
		@"<Storyboard xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
        	<DoubleAnimation Duration=""0"" To=""200"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateX)""/>
            <DoubleAnimation Duration=""0"" To=""-70"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)""/>
            <DoubleAnimation Duration=""0"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
            <DoubleAnimation Duration=""0"" To=""200"" Storyboard.TargetProperty=""(UIElement.RenderTransform).(CompositeTransform.TranslateY)""/>
            <DoubleAnimation Duration=""0"" To=""0"" Storyboard.TargetProperty=""(UIElement.Opacity)""/>
		</Storyboard>";

		protected override Storyboard MakeInitStoryboard()
		{
			// The property paths need a CompositeTransform as each element's RenderTransform;
			// without one, null tells the base class to skip the step.
			if (StoryboardHelper.GetCompositeTransform(Title) == null ||
				StoryboardHelper.GetCompositeTransform(Content) == null)
			{
				return null;
			}

			Storyboard sb = XamlReader.Load(_init) as Storyboard;

			// Indexes 0-2 target Title and 3-4 target Content, matching the element order in
			// _init.
			Storyboard.SetTarget(sb.Children[0] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[1] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[2] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[3] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[4] as DoubleAnimation, Content);

			return sb;
		}

		protected override Storyboard MakeEnterStoryboard()
		{
			if (StoryboardHelper.GetCompositeTransform(Title) == null ||
				StoryboardHelper.GetCompositeTransform(Content) == null)
			{
				return null;
			}

			Storyboard sb = XamlReader.Load(_enter) as Storyboard;

			// Same split as Init: the first three children animate Title, the last two Content.
			Storyboard.SetTarget(sb.Children[0] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[1] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[2] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[3] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[4] as DoubleAnimation, Content);

			return sb;
		}

		protected override Storyboard MakeLeaveStoryboard()
		{
			if (StoryboardHelper.GetCompositeTransform(Title) == null ||
				StoryboardHelper.GetCompositeTransform(Content) == null)
			{
				return null;
			}

			Storyboard sb = XamlReader.Load(_leave) as Storyboard;

			// Leave has only four children, so indexes 0-1 go to Title and 2-3 to Content.
			Storyboard.SetTarget(sb.Children[0] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[1] as DoubleAnimation, Title);
			Storyboard.SetTarget(sb.Children[2] as DoubleAnimation, Content);
			Storyboard.SetTarget(sb.Children[3] as DoubleAnimation, Content);

			return sb;
		}
	}
}
