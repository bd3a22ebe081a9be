/*
 * Runs the app itself on the shell's UI loop and moves through About pages that differ only in
 * their p query. It checks how the back stack extension methods read and rewrite the frame's back
 * stack. Every navigation is followed by a pump so it finishes before the stack is read.
 */
using System;
using System.Linq;
using System.Windows.Navigation;
using BackStackExtensions;
using PhoneStub;
using Xunit;

namespace Tests
{
    /// <summary>The back stack extensions on the app's own frame, in this process.</summary>
    [Collection("UI loop")]
    public class BackStackTests
    {
        private static Uri About(int n)
        {
            return new Uri("/About.xaml?p=" + n, UriKind.Relative);
        }

        private static void Go(Uri uri)
        {
            Shell.Navigate(uri);
            Shell.Pump(20);
        }

        private static string Stack(NavigationService service)
        {
            // Substring(12) drops "/About.xaml?", so an entry reads as "p=3"; entries are listed
            // newest first.
            return string.Join(" ", service.BackStack.Select(e => e.Source.OriginalString.Substring(12)));
        }

        [Fact]
        public void ExtensionsClearFindReplaceAndTellTheBackStack()
        {
            using (Phone phone = new Phone())
            {
                Handset.Device.Load(phone.Folder);
                Shell.Run(() => new WirelessManager.App());
                NavigationService service = Shell.Frame.NavigationService;
                for (int n = 1; n <= 4; n++)
                    Go(About(n));
                Assert.Equal("p=3 p=2 p=1", Stack(service));
                Assert.Equal(About(1), service.GetFirstPage());
                Assert.True(service.Contains(About(2), false));
                Assert.True(service.Contains(About(4), false));
                // The second argument allows a partial match: the bare path matches no entry
                // exactly, but every entry starts with it.
                Assert.False(service.Contains(new Uri("/About.xaml", UriKind.Relative), false));
                Assert.True(service.Contains(new Uri("/About.xaml", UriKind.Relative), true));

                // A page not on the stack leaves the stack untouched: the Try form returns false,
                // while ClearToPage throws.
                Assert.False(service.TryClearToPage(About(9), false));
                Assert.Equal("p=3 p=2 p=1", Stack(service));
                Assert.Throws<InvalidOperationException>(() => service.ClearToPage(About(9), true));

                // Clearing to p=3 goes back to it and drops what was above it, here only the
                // current p=4.
                Assert.True(service.TryClearToPage(About(3), false));
                Shell.Pump(20);
                Assert.Equal(About(3), service.Source);
                Assert.Equal("p=2 p=1", Stack(service));

                // A partial match goes to the deepest page that starts with it.
                service.ClearToPage(new Uri("/About.xaml?p", UriKind.Relative), true);
                Shell.Pump(20);
                Assert.Equal(About(1), service.Source);
                Assert.Equal("", Stack(service));

                Go(About(2));
                // Replace swaps the current page: p=5 takes p=2's place, and p=2 is not kept below
                // it.
                service.Replace(About(5));
                Shell.Pump(20);
                Assert.Equal(About(5), service.Source);
                Assert.Equal("p=1", Stack(service));

                Go(About(6));
                Go(About(7));
                // Clear returns to the first page, p=1, and empties the stack.
                service.Clear();
                Shell.Pump(20);
                Assert.Equal(About(1), service.Source);
                Assert.Equal("", Stack(service));
            }
        }
    }
}
