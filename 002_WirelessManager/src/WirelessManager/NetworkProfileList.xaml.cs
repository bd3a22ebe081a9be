/*
 * Shows the network profiles from App.DataProvider, marks the active one, and switches to another
 * profile once the user confirms a warning. On Loaded, the item whose ProfileName equals
 * ActiveProfile is selected with isJustLoaded set, so SelectionChanged records its index instead
 * of dimming the list. A tap asks for confirmation. Cancel restores the recorded selection; OK
 * dims the list, shows a progress bar and runs a BackgroundWorker. The worker posts the switch
 * back to the UI thread, which sets the active profile, disables the list, clears the data context
 * and navigates back.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using System.Windows.Resources;
using WirelessManager.Effects;
using WirelessManager.Res;

namespace WirelessManager
{
    public partial class NetworkProfileList : PhoneApplicationPage
    {
        private BackgroundWorker NetworkProfile_BackgroundWorker;
        /// <summary>
        /// Set just before a selection made in code, so the next SelectionChanged restores state
        /// rather than counting as a user choice.
        /// </summary>
        private bool isJustLoaded = false;
        /// <summary>
        /// Index of the active profile as last recorded; stays -1 until a selection is recorded.
        /// </summary>
        private int currentSelectedItem = -1;

        public NetworkProfileList()
        {
            DataContext = App.DataProvider;
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(NetworkProfileList_Loaded);

        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        void NetworkProfileList_Loaded(object sender, RoutedEventArgs e)
        {

            // If several items match, each one is selected in turn and the last stays selected.
            foreach (DataProviderClass.ProfileInfo item in ProfileList.Items)
            {

                if (App.DataProvider.ActiveProfile == item.ProfileName)
                {
                    isJustLoaded = true;
                    ProfileList.SelectedItem = item;
                }
            }
            // The list is enabled whether or not any item matched.
            ProfileList.IsEnabled = true;
        }

        private void NetworkProfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


            // This swallows only the selection made by Loaded, or put back after a cancelled
            // change, and records its index. Every other change dims the list until the switch
            // finishes.
            if (isJustLoaded)
            {
                isJustLoaded = false;
                currentSelectedItem = ((ListBox)sender).SelectedIndex;

                return;
            }


            ProfileList.Opacity = 0.7;


        }

        void NetworkProfile_BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The work is posted to the Dispatcher because it reads ProfileList and navigates,
            // which must happen on the UI thread. The worker thread returns immediately, so
            // RunWorkerCompleted can fire before this block runs.
            Dispatcher.BeginInvoke(() =>
            {

                // The list's SelectedIndex indexes ProfileItems directly, so the list must show
                // ProfileItems in the same order.
                App.DataProvider.ActiveProfile = App.DataProvider.ProfileItems[ProfileList.SelectedIndex].FileName;

                App.DataProvider.CheckProfilingComplete(App.DataProvider.ProfileItems[ProfileList.SelectedIndex].ProfileName);

                ProfileList.IsEnabled = false;
                // Clearing DataContext detaches this page's bindings from the shared
                // App.DataProvider before leaving.
                this.DataContext = null;
                if (this.NavigationService.CanGoBack)
                {
                    try
                    {
                        this.NavigationService.GoBack();
                    }
                    catch (Exception ex)
                    {
                    }
                }


            });
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {

                // Hides the progress bar that ProfileList_Tap showed.
                ProfileListProgressBar.Visibility = System.Windows.Visibility.Collapsed;


            });

        }

        private void ProfileList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            // Warning 
            MessageBoxResult result = MessageBox.Show(Res.ResContainer.WP7_WIRELESSMANAGER_APN_WARNING_MSG,
                                                    Res.ResContainer.WP7_WIRELESSMANAGER_APN_WARNING,
                                                     MessageBoxButton.OKCancel);


            if (result == MessageBoxResult.Cancel)
            {
                // The active profile stays, so its selection comes back and the list is undimmed.
                if (ProfileList.SelectedIndex != currentSelectedItem)
                {
                    isJustLoaded = true;
                    ProfileList.SelectedIndex = currentSelectedItem;
                }
                ProfileList.Opacity = 1;
                return;
            }

            ProfileList.Opacity = 0.7;
            ProfileListProgressBar.Visibility = System.Windows.Visibility.Visible;

            // The worker is created once per page instance and reused on later confirmed taps.
            if (NetworkProfile_BackgroundWorker == null)
            {
                NetworkProfile_BackgroundWorker = new BackgroundWorker();
                NetworkProfile_BackgroundWorker.DoWork += new DoWorkEventHandler(NetworkProfile_BackgroundWorker_DoWork);
                NetworkProfile_BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            }

            NetworkProfile_BackgroundWorker.RunWorkerAsync();

        }

    }
}
