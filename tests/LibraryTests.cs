/*
 * Runs the library's page, single-element, row-swap and orientation storyboards, its combo box,
 * image button, loading and multi-selector controls, and its theme, visual-tree and
 * number-separator helpers on one shared UI loop. Each test builds its objects and hands work to
 * Ui, which runs it on the loop, pumps the loop for a given number of milliseconds and then fails
 * if an unhandled-exception line reached the screen. The static constructor must run first: it
 * creates the Application whose resources later tests read and change, and routes screen output
 * into the shared error list. The helpers build fixtures whose events append to a log, so tests
 * can check both the final property values and how many completions fired, in order. A pump of 0
 * milliseconds is used where a test reads the state an action sets at once, before animation time
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using PhoneStub;
using Quavilor.UI;
using Quavilor.UI.Controls;
using Quavilor.UI.Effects;
using Quavilor.UI.ValueConverters;
using Xunit;

namespace Tests
{
    /// <summary>
    /// QuavilorUI's jobs in-process on the phone platform stand-in. Its UI loop and
    /// Application.Current are process-wide, so these tests share one collection and never overlap.
    /// </summary>
    [Collection("UI loop")]
    public class LibraryTests
    {
        /// <summary>
        /// Unhandled-exception lines collected from the UI loop; every test shares it, and Ui
        /// drains it after each pump so one call's errors never show up in a later assertion.
        /// </summary>
        private static readonly List<string> errors = new List<string>();

        /// <summary>
        /// Runs once before the class is first used, so the Application and the screen hook exist
        /// before any test body.
        /// </summary>
        static LibraryTests()
        {
            // The instance is not kept; tests reach the application's resources through
            // Application.Current, for example the theme and accent brush keys.
            new Application();
            // What the UI loop could not handle shows on the screen, whichever Application is current.
            Shell.Screen = line =>
            {
                // Only lines starting with "unhandled exception" are kept; all other screen output
                // is dropped.
                if (line.StartsWith("unhandled exception"))
                    errors.Add(line);
            };
        }

        /// <summary>Runs the action on the UI loop, lets it run for a while, and fails on anything thrown there.</summary>
        private static void Ui(Action action, int milliseconds = 550)
        {
            // The action runs on the UI loop, and its effects are visible only once the loop has
            // been pumped.
            Shell.Run(action);
            Shell.Pump(milliseconds);
            // The list is copied and cleared before asserting, so a failure here still leaves it
            // empty for the next call or test.
            string[] thrown = errors.ToArray();
            errors.Clear();
            Assert.Empty(thrown);
        }

        /// <summary>
        /// A direct cast: it throws InvalidCastException for a projection of another type, and a
        /// null projection comes back as null, which some tests assert.
        /// </summary>
        private static PlaneProjection P(UIElement element) => (PlaneProjection)element.Projection;

        /// <summary>
        /// The log gets "out" for each DisappearCompleted and "in" for each AppearCompleted, so a
        /// call that was ignored shows up as a missing entry.
        /// </summary>
        private static (Border box, StoryboardSingle sb, List<string> log) Single()
        {
            Border box = new Border();
            StoryboardSingle sb = new StoryboardSingle(box);
            List<string> log = new List<string>();
            sb.DisappearCompleted += (s, e) => log.Add("out");
            sb.AppearCompleted += (s, e) => log.Add("in");
            return (box, sb, log);
        }

        /// <summary>
        /// The title gets a PlaneProjection so P(title) can read its RotationY and
        /// CenterOfRotationX; the log records "entered" and "leaved" in the order the events fire.
        /// </summary>
        private static (StoryboardPage page, Border title, List<string> log) TurnPage()
        {
            Border title = new Border { Projection = new PlaneProjection() };
            StoryboardPage page = StoryboardPage.CreateStoryboardPage_TurnPage(title, new Border { Projection = new PlaneProjection() });
            List<string> log = new List<string>();
            page.Entered += (s, e) => log.Add("entered");
            page.Leaved += (s, e) => log.Add("leaved");
            return (page, title, log);
        }

        /// <summary>
        /// A height of 270 sets how many rows count as visible; the tests expect four turned rows
        /// at this height.
        /// </summary>
        private static MultiSelector Selector(SelectionMode mode, int items)
        {
            MultiSelector selector = new MultiSelector { SelectionMode = mode, Height = 270 };
            for (int i = 0; i < items; i++)
                selector.Items.Add("item " + i);
            return selector;
        }

        /// <summary>
        /// Returns, in ascending order, the indices of item containers that carry any projection,
        /// which the tests treat as the rows the appear animation has turned.
        /// </summary>
        private static int[] Turned(MultiSelector selector)
        {
            return Enumerable.Range(0, selector.Items.Count).Where(i => ((UIElement)selector.ItemContainerGenerator.ContainerFromIndex(i)).Projection != null).ToArray();
        }

        [Fact]
        public void PageTurnsAndSlidesInAndOut()
        {
            var (page, title, log) = TurnPage();
            // Init alone, with no time pumped, already hides the title and turns it to -104 about
            // its left edge.
            Ui(page.Init, 0);
            Assert.Equal((0.0, -104.0, 0.0), (title.Opacity, P(title).RotationY, P(title).CenterOfRotationX));
            // The second Enter arrives while the first is still running and is ignored, so only
            // one "entered" is logged.
            Ui(() => { page.Enter(); page.Enter(); });
            Assert.Equal(new[] { "entered" }, log);
            Assert.Equal((1.0, 0.0), (title.Opacity, P(title).RotationY));
            // Enter on a page that is already entered logs nothing, as the log at the Leave
            // assertion shows.
            Ui(() => page.Enter(), 0);
            // 350 ms is enough for Leave to finish, and it restores the hidden, turned state that
            // Init set.
            Ui(page.Leave, 350);
            Assert.Equal(new[] { "entered", "leaved" }, log);
            Assert.Equal((0.0, -104.0), (title.Opacity, P(title).RotationY));

            Border head = new Border(), body = new Border();
            // The bottom-up page moves a header and a body, using CompositeTransform render
            // transforms instead of projections.
            StoryboardPage bottomUp = StoryboardPage.CreateStoryboardPage_BottomUp(head, body);
            int entered = 0;
            bottomUp.Entered += (s, e) => entered++;
            Ui(bottomUp.Init, 0);
            CompositeTransform move = (CompositeTransform)head.RenderTransform;
            // After Init the header sits at (200, -70) and is transparent, and the body is pushed
            // down by 200.
            Assert.Equal((200.0, -70.0, 0.0, 200.0), (move.TranslateX, move.TranslateY, head.Opacity, ((CompositeTransform)body.RenderTransform).TranslateY));
            Ui(() => bottomUp.Enter());
            Assert.Equal((1, 0.0, 0.0, 1.0, 0.0), (entered, move.TranslateX, move.TranslateY, body.Opacity, ((CompositeTransform)body.RenderTransform).TranslateY));
        }

        [Fact]
        public void PageOnlyAlternatesEnterAndLeaveAndIgnoresCallsWhileRunning()
        {
            var (page, title, log) = TurnPage();
            // Leave before any Enter is ignored: no "leaved" is logged.
            Ui(page.Leave, 0);
            // The Leave queued right after Enter(0) arrives while Enter is running and is dropped;
            // Enter itself completes within the 350 ms pump.
            Ui(() => { page.Enter(0); page.Leave(); }, 350);
            Assert.Equal(new[] { "entered" }, log);
            // Init once entered does not reset the shown page.
            Ui(page.Init, 0);
            Assert.Equal(1.0, title.Opacity);
            // This handler calls Leave on every later Entered event.
            page.Entered += (s, e) => page.Leave();
            // Leave runs and logs "leaved"; the Enter queued behind it arrives mid-leave and is
            // ignored, so the next Enter comes from the following call.
            Ui(() => { page.Leave(); page.Enter(); }, 350);
            Ui(() => page.Enter());
            // Leave from an Entered handler is ignored: the page stays entered.
            Assert.Equal(new[] { "entered", "leaved", "entered" }, log);
            // An opacity of 1 confirms that the Leave from the handler was ignored and the page
            // stayed entered.
            Assert.Equal(1.0, title.Opacity);
        }

        [Fact]
        public void SingleElementMovesScalesFadesAndRotatesOutAndIn()
        {
            var move = Single();
            var z = Single();
            var fade = Single();
            var rx = Single();
            var rz = Single();
            // The move box has its own transform, and the assertions check that the very same
            // object is back after moving out and after moving in.
            Transform own = new MatrixTransform();
            move.box.RenderTransform = own;
            Ui(() =>
            {
                // AppearMoveIn directly after DisappearMoveOut, like AppearOpacity after
                // DisappearOpacity, comes while the disappear is running, so each log holds only
                // "out".
                move.sb.DisappearMoveOut();
                move.sb.AppearMoveIn(StoryboardSingle.BeginPosition.Left);
                z.sb.DisappearZAxis();
                fade.sb.DisappearOpacity();
                fade.sb.AppearOpacity();
                rx.sb.DisappearRotateX();
                // The element is left at an opacity equal to the 0.5 passed here, and its
                // projection is removed.
                rz.sb.DisappearRotateZ(RotateDirection.CounterClockwise90, 0.5);
            });
            foreach (var single in new[] { move, z, fade, rx, rz })
                Assert.Equal(new[] { "out" }, single.log);
            Assert.Equal((0.0, own), (move.box.Opacity, move.box.RenderTransform));
            // The Z-axis disappear scales the box to 0 through a CompositeTransform.
            Assert.Equal(0.0, ((CompositeTransform)z.box.RenderTransform).ScaleX);
            Assert.Equal((0.0, Visibility.Collapsed), (fade.box.Opacity, fade.box.Visibility));
            Assert.Equal(90.0, P(rx.box).RotationX);
            Assert.Equal((0.5, null), (rz.box.Opacity, rz.box.Projection));

            // Every appear now starts from a finished disappear, so each one runs and logs "in";
            // the RotateZ element is left out.
            Ui(() =>
            {
                move.sb.AppearMoveIn(StoryboardSingle.BeginPosition.Left);
                z.sb.AppearZAxis();
                fade.sb.AppearOpacity();
                rx.sb.AppearRotateX();
            });
            foreach (var single in new[] { move, z, fade, rx })
                Assert.Equal(new[] { "out", "in" }, single.log);
            Assert.Equal((1.0, own), (move.box.Opacity, move.box.RenderTransform));
            Assert.Equal(1.0, ((CompositeTransform)z.box.RenderTransform).ScaleX);
            Assert.Equal((1.0, Visibility.Visible), (fade.box.Opacity, fade.box.Visibility));
            Assert.Equal(0.0, P(rx.box).RotationX);
        }

        [Fact]
        public void MoveInNeedsAMoveOutAndCallsFromHandlersOrBetweenStagesAreIgnored()
        {
            var single = Single();
            // Without an earlier DisappearMoveOut, AppearMoveIn does nothing and raises no event.
            Ui(() => single.sb.AppearMoveIn(StoryboardSingle.BeginPosition.Right), 0);
            Assert.Empty(single.log);
            // A disappear started from the DisappearCompleted handler is ignored; if it ran,
            // DisappearOpacity would collapse the box.
            single.sb.DisappearCompleted += (s, e) => single.sb.DisappearOpacity();
            Ui(() => single.sb.DisappearMoveOut(), 350);
            Assert.Equal(new[] { "out" }, single.log);
            Assert.Equal(Visibility.Visible, single.box.Visibility);

            // AppearRotateX snaps to -90 first, then turns in: one running animation throughout.
            Ui(() => single.sb.AppearRotateX(), 100);
            Assert.Equal(-90.0, P(single.box).RotationX);
            // DisappearRotateX arrives while AppearRotateX is still running and is ignored: the
            // log gains only "in", and the rotation ends at 0.
            Ui(() => single.sb.DisappearRotateX(), 300);
            Assert.Equal(new[] { "out", "in" }, single.log);
            Assert.Equal(0.0, P(single.box).RotationX);
        }

        [Fact]
        public void RowsSwapOnceAtATimeAndTheLayoutRotates()
        {
            Border upper = new Border(), lower = new Border();
            // 96 is the distance each row travels: the upper row ends at +96 and the lower one at
            // -96.
            StoryboardDouble swap = new StoryboardDouble(upper, lower, 96);
            List<double> moved = new List<double>();
            PlaneProjection up = null, down = null;
            // The projections are read through variables captured during the swap, because both
            // projections are removed by the time the swap ends.
            swap.ChangeUpDownCompleted += (s, e) => moved.AddRange(new[] { up.GlobalOffsetY, down.GlobalOffsetY });
            // The second ChangeUpDown in the same action is ignored, so only one pair of offsets
            // is recorded.
            Ui(() => { swap.ChangeUpDown(); up = P(upper); down = P(lower); swap.ChangeUpDown(); }, 350);
            Assert.Equal(new[] { 96.0, -96.0 }, moved);
            Assert.Equal((null, null), (upper.Projection, lower.Projection));
            // Once the first swap has finished, a new one runs and adds a second pair, giving 4
            // values.
            Ui(() => { swap.ChangeUpDown(); up = P(upper); down = P(lower); }, 350);
            Assert.Equal(4, moved.Count);

            Border layout = new Border();
            StoryboardOrientation orientation = new StoryboardOrientation(layout) { OldOrientaion = PageOrientation.Portrait };
            bool callBase = true;
            List<double> turns = new List<double>();
            orientation.RotateCompleted += (s, e) => turns.Add(P(layout).RotationZ);
            // Portrait to Landscape is animated, so callBase comes back false; the layout turns
            // -90 and ends transparent with no projection.
            Ui(() => orientation.Rotate(PageOrientation.Landscape, out callBase), 350);
            Assert.False(callBase);
            Assert.Equal(new[] { -90.0 }, turns);
            Assert.Equal((0.0, null), (layout.Opacity, layout.Projection));
        }

        [Fact]
        public void RotateAnimatesOnlyARealChangeNotWhileRunningAndTurnsByTheWayItCame()
        {
            Border layout = new Border();
            StoryboardOrientation orientation = new StoryboardOrientation(layout);
            List<double> turns = new List<double>();
            orientation.RotateCompleted += (s, e) => turns.Add(P(layout).RotationZ);
            bool first = false, second = false, same = false;
            // With no OldOrientaion assigned, callBase comes back true and nothing turns.
            Ui(() => orientation.Rotate(PageOrientation.Landscape, out first), 0);
            Assert.True(first);
            orientation.OldOrientaion = PageOrientation.Landscape;
            // LandscapeRight is animated (false); Portrait arrives while that rotation is running,
            // comes back true, and leaves OldOrientaion at LandscapeRight.
            Ui(() =>
            {
                orientation.Rotate(PageOrientation.LandscapeRight, out first);
                orientation.Rotate(PageOrientation.Portrait, out second);
            }, 350);
            Assert.Equal((false, true, PageOrientation.LandscapeRight), (first, second, orientation.OldOrientaion));
            // Rotating to the orientation already held is no change: callBase is true and nothing
            // turns.
            Ui(() => orientation.Rotate(PageOrientation.LandscapeRight, out same), 0);
            Assert.True(same);
            // Worked turns: Landscape to LandscapeRight gives 180, back to Landscape gives -180,
            // and Landscape to PortraitUp gives 90, as the list asserts.
            Ui(() => orientation.Rotate(PageOrientation.Landscape, out first), 350);
            Ui(() => orientation.Rotate(PageOrientation.PortraitUp, out first), 350);
            Assert.Equal(new[] { 180.0, -180.0, 90.0 }, turns);
            // The phone reports LandscapeLeft; a portrait-to-portrait or LandscapeLeft-to-Landscape change turns nothing and blocks nothing.
            bool portrait = false;
            Ui(() => orientation.Rotate(PageOrientation.PortraitDown, out portrait), 0);
            Ui(() => orientation.Rotate(PageOrientation.LandscapeLeft, out first), 350);
            Ui(() => orientation.Rotate(PageOrientation.Landscape, out same), 0);
            Ui(() => orientation.Rotate(PageOrientation.LandscapeRight, out second), 350);
            Assert.Equal((true, false, true, false), (portrait, first, same, second));
            Assert.Equal(new[] { 180.0, -180.0, 90.0, -90.0, 180.0 }, turns);
        }

        [Fact]
        public void ComboBoxShowsTheFirstItemExpandsAndCollapsesOnAChoice()
        {
            ComboBox combo = new ComboBox();
            Button button = (Button)combo.FindName("button");
            ListBox list = (ListBox)combo.FindName("listbox");
            List<object> chosen = new List<object>();
            combo.SelectionChanged += (s, e) => chosen.AddRange(e.AddedItems.Cast<object>());
            // Setting ItemsSource shows the first item on the button and selects index 0 without
            // raising SelectionChanged.
            Ui(() => combo.ItemsSource = new[] { "GPRS", "MMS", "Wi-Fi" }, 0);
            Assert.Equal(("GPRS", 0), (button.Content, combo.SelectedIndex));
            Assert.Empty(chosen);

            Shell.Click(button);
            Ui(() => { }, 300);
            // The expanded height of 192 is the collapsed 48, asserted below, plus the list's 144.
            Assert.Equal((Visibility.Visible, 144.0, 192.0), (list.Visibility, list.Height, combo.ActualHeight));
            // Setting the index alone is not the choice; the touch on that row collapses the list
            // and reports "Wi-Fi" once through SelectionChanged.
            Shell.Run(() => list.SelectedIndex = 2);
            Shell.Touch((UIElement)list.ItemContainerGenerator.ContainerFromIndex(2));
            Ui(() => { }, 300);
            Assert.Equal((Visibility.Collapsed, 48.0, "Wi-Fi"), (list.Visibility, combo.ActualHeight, button.Content));
            Assert.Equal(new object[] { "Wi-Fi" }, chosen);

            // Clearing ItemsSource also clears the button's content.
            Ui(() => combo.ItemsSource = null, 0);
            Assert.Null(button.Content);
        }

        [Fact]
        public void ImageButtonTakesTheDarkImagesUnderTheDarkThemeAndPassesClickOn()
        {
            ImageButton imageButton = new ImageButton();
            ImageButtonBase inner = (ImageButtonBase)imageButton.FindName("imgBtn");
            ImageSource dark = new BitmapImage(), light = new BitmapImage(), pressed = new BitmapImage(), disabled = new BitmapImage();
            Ui(() =>
            {
                imageButton.NormalImage = dark;
                imageButton.PressedImage = pressed;
                imageButton.DisabledImage = disabled;
                imageButton.LightNormalImage = light;
                imageButton.LightPressedImage = light;
                imageButton.LightDisabledImage = light;
            }, 0);
            // Under the dark theme only the dark images reach the inner button; the light ones are
            // kept back.
            Assert.Equal((dark, pressed, disabled), (inner.NormalImage, inner.PressedImage, inner.DisabledImage));
            object sender = null;
            imageButton.Click += (s, e) => sender = s;
            // The click is raised on the outer control, with the inner button as sender.
            Shell.Click(inner);
            Assert.Same(inner, sender);
        }

        [Fact]
        public void UnderTheLightThemeOnlyTheLightImagesReachTheInnerButton()
        {
            // Making this resource Visible switches ThemeHelper to the light theme; the finally
            // block puts Collapsed back, because the Application is shared with the other tests.
            Application.Current.Resources["PhoneLightThemeVisibility"] = Visibility.Visible;
            try
            {
                ImageButton imageButton = new ImageButton();
                ImageButtonBase inner = (ImageButtonBase)imageButton.FindName("imgBtn");
                ImageSource dark = new BitmapImage(), light = new BitmapImage();
                Ui(() =>
                {
                    imageButton.LightNormalImage = light;
                    imageButton.NormalImage = dark;
                    imageButton.PressedImage = dark;
                    imageButton.LightDisabledImage = light;
                }, 0);
                Assert.False(ThemeHelper.IsDarkTheme());
                // The light images pass through, and PressedImage stays null because only a dark
                // pressed image was set.
                Assert.Equal((light, null, light), (inner.NormalImage, inner.PressedImage, inner.DisabledImage));
            }
            finally
            {
                Application.Current.Resources["PhoneLightThemeVisibility"] = Visibility.Collapsed;
            }
        }

        [Fact]
        public void LoadingShowsOneStyledBarAndStopRemovesIt()
        {
            LoadingControl loading = new LoadingControl();
            Panel panel = (Panel)loading.FindName("panel");
            UIElement shown = (UIElement)loading.FindName("Loading");
            // The second Start adds no second bar: the panel holds the bar at index 0 plus the
            // text block already present.
            Ui(() => { loading.Start(); loading.Start(); }, 0);
            Assert.Equal((Visibility.Visible, 2), (shown.Visibility, panel.Children.Count));
            ProgressBar bar = Assert.IsType<ProgressBar>(panel.Children[0]);
            Assert.Same(loading.Resources["PerformanceProgressBar"], bar.Style);
            Assert.Equal((true, false, Application.Current.Resources["PhoneAccentBrush"]), (bar.IsIndeterminate, bar.IsHitTestVisible, bar.Foreground));
            // Stop twice removes the single bar once, and TextVisible false collapses the label.
            Ui(() => { loading.Stop(); loading.Stop(); loading.TextVisible = false; }, 0);
            Assert.Equal((Visibility.Collapsed, 1), (shown.Visibility, panel.Children.Count));
            Assert.IsType<TextBlock>(panel.Children[0]);
            Assert.Equal(Visibility.Collapsed, ((UIElement)loading.FindName("tbLabel")).Visibility);
        }

        [Fact]
        public void StartWithoutTheStyleThrowsAndAddsNoBar()
        {
            LoadingControl loading = new LoadingControl();
            loading.Resources.Remove("PerformanceProgressBar");
            // Start is called directly, not through Ui, so the exception reaches the test; it is
            // thrown before any bar is added.
            Assert.Throws<InvalidOperationException>(loading.Start);
            Assert.Single(((Panel)loading.FindName("panel")).Children);
        }

        [Fact]
        public void MultiSelectorStylesByModeAppearsOnFirstLayoutAndDisappearsOnce()
        {
            // Both modes go through the same checks; only Multiple puts a CheckBox into each row.
            foreach (SelectionMode mode in new[] { SelectionMode.Single, SelectionMode.Multiple })
            {
                MultiSelector selector = Selector(mode, 6);
                int completed = 0;
                selector.DisappearAnimationCompleted += (s, e) => completed++;
                Ui(selector.UpdateLayout, 400);
                DependencyObject item = selector.ItemContainerGenerator.ContainerFromIndex(0);
                Panel row = (Panel)VisualTreeHelper.GetChild(item, 0);
                Assert.Equal(mode != SelectionMode.Single, row.Children.OfType<CheckBox>().Any());
                // 270 high with rows of 90: three full rows and one more turn in.
                Assert.Equal(new[] { 0, 1, 2, 3 }, Turned(selector));
                Assert.Equal(0.0, P((UIElement)item).RotationX);
                // DisappearAnimation raises its completed event exactly once and leaves the turned
                // rows at 90, the last of them at index 4.
                Ui(selector.DisappearAnimation, 450);
                Assert.Equal(1, completed);
                Assert.Equal(90.0, P((UIElement)selector.ItemContainerGenerator.ContainerFromIndex(4)).RotationX);
            }
        }

        [Fact]
        public void AppearWaitsForVisibleItemsEndsAtTheSelectedOnePlaysOnceUntilDisappear()
        {
            MultiSelector selector = Selector(SelectionMode.Single, 0);
            // A collapsed selector starts no appear on layout, so the first row gets no
            // projection.
            selector.Visibility = Visibility.Collapsed;
            Ui(() => { selector.Items.Add("first"); selector.UpdateLayout(); }, 0);
            Assert.Null(((UIElement)selector.ItemContainerGenerator.ContainerFromIndex(0)).Projection);
            selector.Visibility = Visibility.Visible;
            for (int i = 1; i < 6; i++)
                selector.Items.Add("item " + i);
            // With item 5 selected, the four turned rows end at the selected index instead of
            // starting at 0.
            selector.SelectedIndex = 5;
            Ui(selector.UpdateLayout, 400);
            Assert.Equal(new[] { 2, 3, 4, 5 }, Turned(selector));
            UIElement last = (UIElement)selector.ItemContainerGenerator.ContainerFromIndex(5);
            // Changing the rotation by hand and laying out again shows that the appear does not
            // replay: 45 stays.
            P(last).RotationX = 45;
            Ui(selector.UpdateLayout, 400);
            Assert.Equal(45.0, P(last).RotationX);
            // After a disappear, the next layout plays the appear again and brings the row back to
            // 0.
            Ui(selector.DisappearAnimation, 450);
            Ui(selector.UpdateLayout, 400);
            Assert.Equal(0.0, P(last).RotationX);

            MultiSelector still = Selector(SelectionMode.Single, 3);
            // With animation off, neither layout nor DisappearAnimation turns rows or raises the
            // completed event.
            still.AnimationEnabled = false;
            int completed = 0;
            still.DisappearAnimationCompleted += (s, e) => completed++;
            Ui(() => { still.UpdateLayout(); still.DisappearAnimation(); });
            Assert.Equal(0, completed);
            Assert.Empty(Turned(still));
        }

        [Fact]
        public void ThemeScrollViewerAndNumberSeparators()
        {
            // Dark is expected because the light-theme test restores PhoneLightThemeVisibility to
            // Collapsed.
            Assert.True(ThemeHelper.IsDarkTheme());
            ListBox list = new ListBox();
            list.UpdateLayout();
            // After layout has built the list's parts, the helper finds the viewer named
            // "ScrollViewer".
            Assert.Equal("ScrollViewer", VisualTreeHelperEx.GetScrollViewer(list).Name);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // The current culture is made invariant as well as the argument, so the separators do
            // not depend on the machine's culture whichever one the converter reads.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                AddNumberSeperatorConverter converter = new AddNumberSeperatorConverter();
                // Worked values: "1234567" gets thousands separators, "12.5" is shown with two
                // decimals as "12.50", and text that is not a number comes back unchanged.
                Assert.Equal(new object[] { "1,234,567", "12.50", "abc" },
                    new[] { "1234567", "12.5", "abc" }.Select(v => converter.Convert(v, typeof(string), null, CultureInfo.InvariantCulture)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
