/*
 * Drives the network-profile pivot. The automatic-APN toggle copies its state to
 * App.DataProvider.AutoChangeIsEnabled, writes AutomaticApnOn to the registry and keeps
 * ActiveProfile enabled only while automatic mode is off. ActiveProfile_Click locks the pivot
 * behind a progress bar and runs a background worker that waits for data loading to finish before
 * opening the profile list, after which the pivot is unlocked.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Quavilor.Phone.Native;

namespace WirelessManager
{
    /// <summary>
    /// 네트워크 프로파일 페이지
    /// </summary>
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// 네트워크 프로파일 활성화 토글 체크
        /// </summary>
        private void NeworkProfile_ToggleSwitch_Checked(object sender, RoutedEventArgs e)
        {
            App.DataProvider.AutoChangeIsEnabled = this.NeworkProfile_ToggleSwitch.IsChecked.Value;

            // Checking writes AutomaticApnOn = 1 and also overwrites PROFILE_IMSI_MMG; the
            // Unchecked handler writes 0 and leaves PROFILE_IMSI_MMG as it is.
            Win32.RegistrySetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "AutomaticApnOn", 1);
            Win32.RegistrySetString(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "PROFILE_IMSI_MMG", "");
            // ActiveProfile is usable only while automatic mode is off; these two handlers keep it
            // the opposite of the toggle.
            ActiveProfile.IsEnabled = false;
        }

        /// <summary>
        /// 네트워크 프로파일 활성화 토글 언체크
        /// </summary>
        private void NeworkProfile_ToggleSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            App.DataProvider.AutoChangeIsEnabled = this.NeworkProfile_ToggleSwitch.IsChecked.Value;

            Win32.RegistrySetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "AutomaticApnOn", 0);

            ActiveProfile.IsEnabled = true;
        }

        /// <summary>
        /// 액티베이션 프로파일 (메뉴) 핸들러
        /// </summary>
        private void ActiveProfile_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("[WMGR] >> ActiveProfile_Click(+)");
            // The pivot stays dimmed and disabled with the progress bar shown until
            // BackgroundWorker_RunWorkerCompleted restores them.
            PivotWirelessManager.Opacity = 0.7;
            PivotWirelessManager.IsEnabled = false;
            ProfileListProgressBar.Visibility = Visibility.Visible;

            // The worker is created and wired once on the first click, so later clicks reuse it
            // without adding duplicate handlers.
            if (ActiveProfile_BackgroundWorker == null)
            {
                ActiveProfile_BackgroundWorker = new BackgroundWorker();
                ActiveProfile_BackgroundWorker.DoWork += new DoWorkEventHandler(ActiveProfile_BackgroundWorker_DoWork);
                ActiveProfile_BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            }
            ActiveProfile_BackgroundWorker.RunWorkerAsync();

            Console.WriteLine("[WMGR] >> ActiveProfile_Click(-)");
        }

        /// <summary>
        /// 백백운드 워커 핸들러. 액티베이션 프로파일 페이지 이동.
        /// </summary>
        private void ActiveProfile_BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A do-while, so the worker always sleeps at least 150 ms even when data is already
            // loaded, then rechecks every 150 ms with no upper limit until IsDataLoaded turns
            // true.
            do
            {
                Thread.Sleep(150);
            }
            while (App.DataProvider.IsDataLoaded == false);

            // BeginInvoke queues the navigation onto the UI thread and returns at once, so the
            // worker completes without waiting for the navigation.
            this.Dispatcher.BeginInvoke(() =>
            {
                try
                {

                    this.NavigationService.Navigate(new Uri("/page_profile/NetworkProfileList.xaml", UriKind.Relative));

                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// 백백운드 워커 리턴 핸들러
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Undoes the three changes made in ActiveProfile_Click.
            this.Dispatcher.BeginInvoke(() =>
            {
                ProfileListProgressBar.Visibility = Visibility.Collapsed;
                PivotWirelessManager.Opacity = 1;
                PivotWirelessManager.IsEnabled = true;
            });
        }

        /// <summary>
        /// APN 편집 페이지 핸들러
        /// </summary>
        private void EditApn_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("[WMGR] >> EditApn_Click(+)");

            try
            {
                this.NavigationService.Navigate(new Uri("/page_profile/GPRSProfileList.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
            }
            Console.WriteLine("[WMGR] << EditApn_Click(-)");
        }


    }
}
