/*
 * Drives the app through Phone.Run scripts and checks the returned text: one test follows the
 * About page through its link page and back, the other checks rotation transitions and a call
 * item's pressed look. Splitting on "> show" leaves the text before the first show at index 0 and
 * the n-th screen at index n.
 */
using Xunit;

namespace Tests
{
    public class AboutAndEffectsTests
    {
        [Fact]
        public void AboutTurnsInShowsTheVersionAndTurnsOutBeforeGoingBack()
        {
            using (Phone phone = new Phone())
            {
                string output = phone.Run("menu about", "show", "wait 800", "show", "tap \"Open source announcement\"", "show",
                    "back", "back", "show", "wait 300", "show");
                string[] screens = output.Split("> show");
                // This screen is shown right after opening, so the title is still at opacity 0;
                // after 800 ms the second screen has the content and version.
                Assert.Contains("page /About.xaml (back stack 1)", screens[1]);
                Assert.Contains("StackPanel TitlePanel [opacity 0]", screens[1]);
                Assert.Contains("Grid ContentPanel\n      TextBlock tbVersion \"1.0.0.0\"", screens[2]);
                Assert.Contains("page /WebLinkPage.xaml (back stack 2)\n  Grid LayoutRoot\n    WebBrowser myWebBrowser: Open Source Announcement", screens[3]);
                // The back key on About waits for the leave animation.
                Assert.Contains("page /About.xaml (back stack 1)", screens[4]);
                Assert.Contains("page /MainPage.xaml (back stack 0)", screens[5]);
            }
        }

        [Fact]
        public void RotatingPlaysTheTransitionOfTheTurnAndACallItemShrinksWhilePressed()
        {
            using (Phone phone = new Phone())
            {
                phone.State.SetDword(Phone.HKLM, @"System\State\Phone", "Status", 0x10);
                phone.Set("PivotWifi", 0);
                string output = phone.Run("rotate LandscapeLeft", "wait 200", "rotate Portrait", "wait 200", "rotate LandscapeRight", "wait 200",
                    "rotate LandscapeLeft", "wait 200", "press stackPannelForwarding", "show", "release stackPannelForwarding", "show",
                    "menu about", "rotate Portrait");
                // LandscapeLeft is listed twice because the script turns to it twice, and each of
                // its two transitions must appear somewhere in the output.
                string[] turns = { "LandscapeLeft In90Clockwise", "Portrait In90Counterclockwise", "LandscapeRight In180Clockwise", "LandscapeLeft In180Counterclockwise" };
                foreach (string turn in turns)
                {
                    string[] pair = turn.Split(' ');
                    // For example, "> rotate LandscapeLeft" must be followed by "transition
                    // In90Clockwise" and, after the 200 ms wait, by that transition's completed
                    // line.
                    Assert.Contains("> rotate " + pair[0] + "\ntransition " + pair[1] + "\n> wait 200\ntransition " + pair[1] + " completed\n", output);
                }
                string[] screens = output.Split("> show");
                // While pressed, the item is dimmed to 0.3 and scaled to 0.97; once released, its
                // line must end right after the name.
                Assert.Contains("StackPanel stackPannelForwarding [opacity 0.3] [scale 0.97]\n", screens[1]);
                Assert.Contains("StackPanel stackPannelForwarding\n", screens[2]);
                Assert.Contains("! the page does not turn to Portrait", output);
            }
        }
    }
}
