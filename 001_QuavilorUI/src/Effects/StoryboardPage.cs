using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace Quavilor.UI.Effects
{
	/// <summary>
	/// Base for a two-element page transition. IsEntered and IsRunning together allow only one
	/// Enter or Leave in flight and only alternating Enter/Leave calls.
	/// </summary>
	public abstract class StoryboardPage
	{
		bool _isRunning = false;
		UIElement _title;
		UIElement _content;
		protected bool IsEntered { get; set; }
		public bool IsRunning { get { return _isRunning; } }
		public UIElement Title { get { return _title; } }
		public UIElement Content { get { return _content; } }
		
		protected StoryboardPage(UIElement title, UIElement content)
		{
			_title = title;
			_content = content;
		}

		#region Create
		public static StoryboardPage CreateStoryboardPage_TurnPage(UIElement title, UIElement content)
		{
			return new StoryboardPage_TurnPage(title, content);
		}

		public static StoryboardPage CreateStoryboardPage_BottomUp(UIElement title, UIElement content)
		{
			return new StoryboardPage_BottomUp(title, content);
		}
		#endregion

		/// <summary>
		/// Snaps both elements to their hidden start state; skipped once entered so a visible page
		/// is not reset.
		/// </summary>
		public void Init()
		{
			if (IsEntered)
				return;

			Storyboard sb = MakeInitStoryboard();

			if (sb == null)
				return;

			sb.Begin();
		}

		public void Enter(double milisecondsDelay = 200)
		{
			if (IsEntered)
				return;

			// Checked before building, because subclasses target both elements unconditionally.
			if (Title == null || Content == null )
				return;

			if (IsRunning )
				return;

			Storyboard sb = MakeEnterStoryboard();

			if (sb == null)
				return;

			// Both flags are set before Begin, so a second Enter or Leave during the 300 ms
			// animation is ignored rather than restarted.
			this._isRunning = true;
			IsEntered = true;

			// The handler is attached to a fresh storyboard each call, so it never fires twice.
			// IsRunning is still true while Entered handlers run, so calling Leave from them
			// returns without effect.
			sb.Completed += (sender, e) =>
			{
				if (Entered != null)
					Entered(sender, e);

				this._isRunning = false;
			};

			// Default 200 ms delay plus the 0.3 s animation means Entered fires about 500 ms after
			// the call.
			sb.BeginTime = TimeSpan.FromMilliseconds(milisecondsDelay);

			sb.Begin();
		}

		public void Leave()
		{
			if (!IsEntered)
				return;

			if (Title == null || Content == null)
				return;

			if (IsRunning)
				return;

			Storyboard sb = MakeLeaveStoryboard();

			if (sb == null)
				return;

			this._isRunning = true;
			IsEntered = false;

			// As in Enter, IsRunning clears only after Leaved handlers return, so Enter from a
			// handler is ignored.
			sb.Completed += (sender, e) =>
			{
				if(Leaved != null )
					Leaved(sender, e);
				
				this._isRunning = false;
			};

			sb.Begin();
		}

		/// <summary>
		/// TitleUI와 ContentUI의 초기 상태를 정의하는 Storyboard를 반환한다.
		///		예를 들어 TitleUI를 왼쪽으로 90도 기울이고, ContentUI의 Opacity를 0으로 둔다.
		/// </summary>
		/// <returns>Storyboard</returns>
		protected abstract Storyboard MakeInitStoryboard();

		/// <summary>
		/// TitleUI와 ContentUI가 Page로 Enter됐을 때의 상태를 정의하는 Storyboard를 반환한다.
		///		예를 들어 TitleUI와 ContentUI을 원래 위치에 정렬시킨다.
		/// </summary>
		/// <returns>Storyboard</returns>
		protected abstract Storyboard MakeEnterStoryboard();

		/// <summary>
		/// TitleUI와 ContentUI가 Page로 Leave됐을 때의 상태를 정의하는 Storyboard를 반환한다.
		///		예를 들어 TitleUI를 왼쪽으로 90도 기울이고, ContentUI의 Opacity를 0으로 둔다.
		/// </summary>
		/// <returns>Storyboard</returns>
		protected abstract Storyboard MakeLeaveStoryboard();

		public event EventHandler Entered;
		public event EventHandler Leaved;
	}
}
