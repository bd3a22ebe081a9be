/*
 * Shows the About page. A turn-page storyboard animates the title and content panels in when the
 * page loads, and the version text is filled from the executing assembly's full name. Pressing
 * back cancels the default navigation and plays the leave animation, and its Leaved event then
 * navigates back. The hyperlink sets a static target path on WebLinkPage and navigates there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Quavilor.UI.Effects;

namespace WirelessManager
{
    public partial class About : PhoneApplicationPage
    {
        StoryboardPage _sbPage = null;

        public About()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(About_Loaded);

            _sbPage = StoryboardPage.CreateStoryboardPage_TurnPage(this.TitlePanel, this.ContentPanel);
            _sbPage.Init();
            _sbPage.Leaved += delegate(object sender, EventArgs e)
            {
                if (NavigationService.CanGoBack)
                {
                    try
                    {
                        NavigationService.GoBack();
                    }
                    catch (Exception)
                    { }
                }
            };
        }

        void About_Loaded(object sender, RoutedEventArgs e)
        {
            // The storyboard was built and initialised in the constructor, so it is ready to play
            // here.
            _sbPage.Enter(200);
            this.tbVersion.Text = GetVersionFromAssembly();
        }

        public static string GetVersionFromAssembly()
        {
            string version = null;
            string fullname = null;
            try
            {
                fullname = System.Reflection.Assembly.GetExecutingAssembly().FullName;
                string v = fullname.Split(',')[1];
                version = v.Split('=')[1];
            }
            catch
            {
                version = "1.0.0.0";
            }
            return version;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // The back press is cancelled so the page stays while the leave animation runs; the
            // Leaved handler then calls GoBack.
            if (e != null)
                e.Cancel = true;

            _sbPage.Leave();

            base.OnBackKeyPress(e);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The target path goes to WebLinkPage through a static field, not the query string,
            // and is set before navigating.
            WebLinkPage.sTargetURL = "OSL/WirelessManager_OpenSourceAnnouncement.html";
            try
            {
                NavigationService.Navigate(new Uri("/WebLinkPage.xaml", UriKind.Relative));
            }
            catch (Exception)
            { }
        }
    }
}
