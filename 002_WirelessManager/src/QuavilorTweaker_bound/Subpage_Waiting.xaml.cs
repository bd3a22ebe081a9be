/*
 * Reads and changes the phone's call waiting setting through a RIL interface, using two background
 * workers so the calls stay off the UI thread. The constructor starts the read worker, whose
 * completion handler sets the switch from the returned class bits. Tapping the switch starts the
 * set worker with the new state. Both workers write the shared fields dwData and pdwResult, which
 * the completion handlers read afterwards on the dispatcher; a result of 3 shows an error and
 * resets navigation to the main page's call pivot, and while a worker runs the progress bar shows
 * and the switch is disabled.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Phone.Controls;
using Quavilor.Phone.Native;
using BackStackExtensions;

namespace QuavilorTweaker_bound
{
    public partial class Subpage_Waiting : PhoneApplicationPage
    {
        /// <summary>
        /// Obtained once in the constructor; when it is null no read or set call is ever started
        /// from this page.
        /// </summary>
        private ISecProxyRILInterface tempRILInterface;
        private uint RIL_INFOCLASS_VOICE = 0x00000001;
        private uint RIL_SVCSTAT_DISABLED = 0x00000001;
        private uint RIL_SVCSTAT_ENABLED = 0x00000002;
        private uint RIL_INFOCLASS_NONE = 0x00000000;
        /// <summary>
        /// Status returned by the last get or set call; both completion handlers treat the value 3
        /// as failure.
        /// </summary>
        private uint pdwResult = 0;
        /// <summary>
        /// Information class bits from the last read; bit 1 is tested as the voice class.
        /// </summary>
        private uint dwData = 0;

        private BackgroundWorker backgroundWorker;
        private BackgroundWorker backgroundWorkerBegin;

        ProgressIndicator progress;

        /// <summary>
        /// The current status is read as soon as the page is built. Without a RIL interface no read
        /// is started and the switch stays disabled with its default state.
        /// </summary>
        public Subpage_Waiting()
        {
            InitializeComponent();
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(Subpage_Waiting_OrientationChanged);
            WirelessManager.Effects.GlobalOrientation.lastOrientation = this.Orientation;
            if (progress == null)
            {
                progress = new ProgressIndicator();
            }
            if (backgroundWorker == null)
            {
                backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            }
            if (backgroundWorkerBegin == null)
            {
                backgroundWorkerBegin = new BackgroundWorker();
                backgroundWorkerBegin.DoWork += new DoWorkEventHandler(backgroundWorkerBegin_DoWork);
                backgroundWorkerBegin.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerBegin_RunWorkerCompleted);
                backgroundWorkerBegin.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerBegin_ProgressChanged);
            }
            progress.ProgressType = ProgressTypes.ProgressBar;
            this.backgroundWorker.WorkerReportsProgress = false;
            tempRILInterface = RIL.CallInterface();
            if (tempRILInterface != null)
            {
                progress.Text = WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_NETWORK_READING;
                this.ShowProgress();
                this.backgroundWorkerBegin.RunWorkerAsync();
            }
            else
            {
                this.WaitingSwitch.IsEnabled = false;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        void Subpage_Waiting_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            WirelessManager.Effects.WirelessManagerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        private void ShowProgress()
        {
            progress.Show();
            // Disabling the switch stops a second click from calling RunWorkerAsync on a worker
            // that is still busy, which BackgroundWorker rejects with an exception.
            this.WaitingSwitch.IsEnabled = false;
        }

        private void HideProgress()
        {
            progress.Hide();
            this.WaitingSwitch.IsEnabled = true;
        }

        private void backgroundWorkerBegin_DoWork(object sender, DoWorkEventArgs e)
        {
            // Fills dwData and pdwResult on the worker thread; the one-second sleep keeps the
            // progress bar up at least that long before the completion handler runs.
            tempRILInterface.GetCallWaitingStatus(out dwData, out pdwResult);
            System.Threading.Thread.Sleep(1000);
        }

        private void backgroundWorkerBegin_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.progress.ProgressBar.Value = e.ProgressPercentage;
            });
        }

        private void backgroundWorkerBegin_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.HideProgress();
                // On failure dwData is ignored and the switch state is not updated from it.
                if (pdwResult == 3)
                {
                    MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_GET, WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        // Any exception from the reset is swallowed, so the page simply stays open
                        // after the message.
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Only the voice bit is tested: dwData of 3 sets the switch on, while dwData
                    // of 2 sets it off.
                    if ((dwData & RIL_INFOCLASS_VOICE) == 1)
                    {
                        this.WaitingSwitch.IsChecked = true;
                        this.WaitingSwitch.Content = WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                    }
                    else
                    {
                        this.WaitingSwitch.IsChecked = false;
                        this.WaitingSwitch.Content = WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    }
                }
            });
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The set call runs on this worker. The switch state was read on the UI thread and
            // handed in as the argument, and pdwResult is set before the completion handler
            // checks it.
            if ((bool)e.Argument)
            {
                tempRILInterface.SetCallWaitingStatus(RIL_INFOCLASS_NONE, RIL_SVCSTAT_ENABLED, out pdwResult);
            }
            else
            {
                tempRILInterface.SetCallWaitingStatus(RIL_INFOCLASS_NONE, RIL_SVCSTAT_DISABLED, out pdwResult);
            }
            System.Threading.Thread.Sleep(1000);
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.progress.ProgressBar.Value = e.ProgressPercentage;
            });
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                this.HideProgress();
                // On success nothing is updated, since the switch already shows the state chosen
                // in WaitingSwitch_Click.
                if (pdwResult == 3)
                {
                    MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        private void WaitingSwitch_Click(object sender, RoutedEventArgs e)
        {
            // The label changes at once, before the set call finishes; on failure it is not
            // reverted, and the page resets navigation instead.
            if (this.WaitingSwitch.IsChecked == true)
            {
                this.WaitingSwitch.Content = WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
            }
            else
            {
                this.WaitingSwitch.Content = WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
            }
            progress.Text = WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
            this.ShowProgress();
            // Comparing IsChecked with true turns the nullable value into a plain bool, so a null
            // state is sent as false.
            this.backgroundWorker.RunWorkerAsync(this.WaitingSwitch.IsChecked == true);
        }
    }
}
