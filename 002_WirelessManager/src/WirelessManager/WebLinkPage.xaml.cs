/*
 * Shows either a web page or a bundled HTML resource in a WebBrowser, taking the target from the
 * static sTargetURL. On Loaded, LaunchBrowser tries to display that target; if it reports there is
 * nothing to show, the page navigates back. The Navigated handler makes the browser visible once a
 * navigation has completed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace WirelessManager
{
    public partial class WebLinkPage : PhoneApplicationPage
    {
        /// <summary>
        /// Static, so it keeps its value across page instances until something reassigns it.
        /// </summary>
        public static string sTargetURL;
        SettingsHelper settingsHelper;

        public WebLinkPage()
        {
            InitializeComponent();


            settingsHelper = new SettingsHelper();
            Loaded += new RoutedEventHandler(WebLinkPage_Loaded);

            myWebBrowser.Navigated += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(myWebBrowser_Navigated);
        }


        void myWebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                myWebBrowser.Visibility = System.Windows.Visibility.Visible;
            });
        }

        void WebLinkPage_Loaded(object sender, RoutedEventArgs e)
        {
            // True means the content was handed to the browser, or loading threw and the error was
            // logged; in both cases the page stays open.
            if (LaunchBrowser()) { return; }

            if (this.NavigationService.CanGoBack)
            {
                try
                {
                    this.NavigationService.GoBack();
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Returns false for null, empty, "about:blank" or an empty resource, which sends the page
        /// back. Otherwise it returns true, even if navigation threw.
        /// </summary>
        private bool LaunchBrowser()
        {
            if (String.IsNullOrEmpty(sTargetURL))
            {
                return false;
            }

            //  fix empty link
            if (sTargetURL.Equals("about:blank"))
            {
                return false;
            }

            if (sTargetURL.StartsWith("http://") || sTargetURL.StartsWith("https://"))
            {

                //  if url string start with 'http' we load it from web
                try
                {
                    myWebBrowser.Navigate(new Uri(sTargetURL));
                }
                catch (UriFormatException ufexc)
                {
                    System.Diagnostics.Debug.WriteLine(" invalid url format : " + sTargetURL);
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine("error loading help page from web");
                }

            }
            else
            {
                //  otherwise we read url string as resource in current folder
                try
                {


                    // Any other string is treated as a resource name, and its text is shown
                    // through NavigateToString rather than loaded by URI.
                    string localHtml = settingsHelper.ReadStringFromResource(sTargetURL);

                    if (!String.IsNullOrEmpty(localHtml))
                    {
                        myWebBrowser.NavigateToString(localHtml);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (UriFormatException ufexc)
                {
                    System.Diagnostics.Debug.WriteLine(" invalid url format : " + sTargetURL);
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Debug.WriteLine("error loading help page from resource");
                }



            }

            return true;
        }


        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }
    }
}
