/*
 * Lets the user tick stored GPRS connection profiles and delete them through an external
 * configuration program. On navigation the list binds to the shared GPRSProfileList collection. If
 * that collection is empty, the page restores it from isolated storage and removes the saved copy.
 * The delete button starts an indeterminate progress bar and leaves the real work to a 100 ms
 * DispatcherTimer tick, so the bar can show before the UI thread is occupied. The tick writes the
 * checked names to the registry, launches the program when GPRSProfileList allows it, and
 * navigates back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Native = Quavilor.Phone.Native;

namespace WirelessManager
{
    public partial class GPRSDelete : PhoneApplicationPage
    {
        /// <summary>
        /// Non-null while a deletion is pending, which also blocks repeated presses of the delete
        /// button.
        /// </summary>
        private DispatcherTimer timer;

        public GPRSDelete()
        {
            InitializeComponent();

            //  Build application bar
            BuildApplicationBar();
        }

        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();

            ApplicationBarIconButton appBarButton = new ApplicationBarIconButton(new Uri("icons/appbar.delete.rest.png", UriKind.Relative));
            appBarButton.Text = Res.ResContainer.WP7_WIRELESSMANAGER_APN_DELETE;
            appBarButton.Click += new EventHandler(OnAppBarButtonDeleteClick);
            this.ApplicationBar.Buttons.Add(appBarButton);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (GPRSProfileList.GPRSSettingsList != null && GPRSProfileList.GPRSSettingsList.Count > 0)
            {
                listBoxGPRSConnections.ItemsSource = GPRSProfileList.GPRSSettingsList;
            }
            else
            {
                // Fallback when the shared list is null or empty: the copy saved under this key is
                // loaded once and then deleted, so a later visit cannot reload it.
                IsolatedStorageSettings isolatedStore = IsolatedStorageSettings.ApplicationSettings;

                if (isolatedStore.Contains("TS_GPRS_PROFILE_LIST"))
                {
                    // The as-cast gives null if the stored value has another type, which leaves
                    // the list unbound.
                    GPRSProfileList.GPRSSettingsList = isolatedStore["TS_GPRS_PROFILE_LIST"] as ObservableCollection<GPRSConItems>;
                    listBoxGPRSConnections.ItemsSource = GPRSProfileList.GPRSSettingsList;
                    isolatedStore.Remove("TS_GPRS_PROFILE_LIST");
                    isolatedStore.Save();
                }
            }

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {

            base.OnNavigatedFrom(e);
        }

        private void OnAppBarButtonDeleteClick(object sender, EventArgs e)
        {
            // A second tap while the timer is pending is ignored.
            if (timer != null)
            {
                return;
            }

            PerfProgressBar.IsIndeterminate = true;



            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += new EventHandler(OnTimerTick);
            timer.Start();


        }

        /// <summary>
        /// The timer is stopped first so each tap produces exactly one deletion pass.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();


            // Each checked profile adds its name followed by a semicolon. Checking "A" and "C"
            // gives "A;C;", with a trailing separator.
            bool hasSelection = false;
            System.Text.StringBuilder profilesToDelete = new System.Text.StringBuilder();
            foreach (GPRSConItems gprsItem in GPRSProfileList.GPRSSettingsList)
            {
                if (gprsItem.isChecked)
                {
                    profilesToDelete.Append(gprsItem.ConnName);
                    profilesToDelete.Append(";");
                    hasSelection = true;
                }
            }

            // With nothing checked, the registry and the external program are left untouched, and
            // clearing timer lets the button work again.
            if (!hasSelection)
            {
                PerfProgressBar.IsIndeterminate = false;
                MessageBox.Show(Res.ResContainer.WP7_WIRELESSMANAGER_APN_NOPROFSELECTED);
                timer = null;
                PerfProgressBar.IsIndeterminate = false;
                return;
            }

            // The launch below passes only a command name, so the list of profiles reaches the
            // program through this registry value.
            Native.Win32.RegistrySetString(Native.Win32.HKEY_LOCAL_MACHINE, Native.Win32.REG_WM_ROOT,
                Native.Win32.REG_WM_GPRS_PROFILES_TO_DELETE, profilesToDelete.ToString());


            // CanLaunchExe is checked before and again after the launch. The confirmation appears
            // only if both checks pass.
            if (GPRSProfileList.CanLaunchExe())
            {

                GPRSProfileList.SetBusyFlag(Constants.SM_BUSY);
                Native.Win32.LaunchExe(@"\windows\ConfigXML.exe", "SM_DELETEGPRSPROFILES");

                if (GPRSProfileList.CanLaunchExe())
                {
                    MessageBox.Show(Res.ResContainer.WP7_WIRELESSMANAGER_APN_SELECTPROFDELETED,
                            Res.ResContainer.WP7_WIRELESSMANAGER_APN_SELECTPROFDELETED_CAPTION, MessageBoxButton.OK);
                }

            }

            // The page goes back whether or not the program was launched.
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

            // Clearing timer re-enables the delete button for the next visit.
            timer = null;
            PerfProgressBar.IsIndeterminate = false;


        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
