/*
 * Reads and changes four voice call forwarding rules (unconditional, mobile busy, no reply,
 * unreachable) through the radio interface returned by RIL.CallInterface, and shows each rule as a
 * switch, a number button and an entry grid. A reader thread queries the rules while holding a
 * static lock, then posts the results to the UI thread. That UI update sets every control and
 * keeps one bit of a registry DWORD in step with the unconditional rule. Each switch or send
 * button starts one of eight BackgroundWorkers, which removes or adds a single rule, sleeps for a
 * second and returns the radio result code. The completion handler then updates the UI and the
 * page's cached status, and a result of 0x03 shows an error and resets navigation to the main
 * page.
 */
using Microsoft.Phone.Controls;
using Quavilor.Phone.Native;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.Threading;
using BackStackExtensions;
using Phone.Controls;
using WirelessManager.Res;

namespace WirelessManager
{
    public partial class Subpage_Forwarding : PhoneApplicationPage
    {
        /// <summary>
        /// Information class and service status values passed to, or compared with, the radio
        /// interface. A status returned by a query is matched against the disabled and enabled
        /// values held here.
        /// </summary>
        readonly uint RIL_INFOCLASS_VOICE = 1;
        readonly uint RIL_SVCSTAT_DISABLED = 1;
        readonly uint RIL_SVCSTAT_ENABLED = 2;
        /// <summary>
        /// Reason codes that pick which forwarding rule a Get, Add or Remove call acts on. Each
        /// region below uses exactly one of them.
        /// </summary>
        readonly uint RIL_FWDREASON_UNCONDITIONAL = 1;
        readonly uint RIL_FWDREASON_MOBILEBUSY = 2;
        readonly uint RIL_FWDREASON_NOREPLY = 3;
        readonly uint RIL_FWDREASON_UNREACHABLE = 4;

        /// <summary>
        /// Bit that the page sets in the registry Status value while unconditional forwarding is on
        /// and clears while it is off. The path and value name follow, and all registry access here
        /// goes through HKEY_LOCAL_MACHINE.
        /// </summary>
        readonly uint SN_PHONECALLFORWARDINGONLINE1_BITMASK = 0x0400;
        readonly string SN_PHONECALLFORWARDINGLINE1_PATH = @"System\State\Phone";
        readonly string SN_PHONECALLFORWARDINGLINE1_VALUE = @"Status";

        /// <summary>
        /// Both interfaces are obtained once in the constructor and used by the read, the workers
        /// and the UI handlers. Only the RIL one decides whether a read starts.
        /// </summary>
        private ISecProxyRILInterface tempRILInterface;
        private ISecProxyWin32Interface tempWin32Interface;
        /// <summary>
        /// Forwarding addresses filled by ReadThread through out parameters, one per rule. Only the
        /// UI lambda posted by ReadThread reads them, and only when the matching result is 0x01 and
        /// the status is enabled.
        /// </summary>
        string pwszAddressAll = "";
        string pwszAddressAnswer = "";
        string pwszAddressReach = "";
        string pwszAddressBusy = "";
        /// <summary>
        /// Scratch string in which a plus-prefixed number is built before it is put on a number
        /// button.
        /// </summary>
        string strTempAddress = "";

        /// <summary>
        /// Copy of the registry Status value. Every handler that touches the bit fetches it again
        /// first, so the bit arithmetic works on the current registry content.
        /// </summary>
        uint dwReg = 0;

        /// <summary>
        /// dwDefaultDelayTime is a const and therefore static, which lets these instance field
        /// initializers use it. The queries then overwrite these values.
        /// </summary>
        uint pdwDelayTimeAll = dwDefaultDelayTime;
        uint pdwDelayTimeAnswer = dwDefaultDelayTime;
        uint pdwDelayTimeReach = dwDefaultDelayTime;
        uint pdwDelayTimeBusy = dwDefaultDelayTime;
        /// <summary>
        /// Result code of the last query for each rule. The UI treats 0x01 as a good read and 0x03
        /// as an error. All start at 0, and the three conditional ones keep their previous value
        /// whenever ReadThread skips their queries.
        /// </summary>
        uint pdwResultAll = 0;
        uint pdwResultAnswer = 0;
        uint pdwResultReach = 0;
        uint pdwResultBusy = 0;
        /// <summary>
        /// Cached status of each rule, compared with RIL_SVCSTAT_ENABLED. The switch handlers use
        /// it to decide whether unchecking needs a network remove, and the completion handlers set
        /// it after a change succeeds.
        /// </summary>
        uint pdwStatusAll = 0;
        uint pdwStatusAnswer = 0;
        uint pdwStatusReach = 0;
        uint pdwStatusBusy = 0;
        /// <summary>
        /// Number type returned with each address. A value of 0x01 makes the UI put a plus sign in
        /// front of the address.
        /// </summary>
        uint pdwNumTypeAll = 0;
        uint pdwNumTypeAnswer = 0;
        uint pdwNumTypeReach = 0;
        uint pdwNumTypeBusy = 0;
        const uint dwDefaultDelayTime = 20;

        /// <summary>
        /// One indicator shared by the read and by every add or remove request. Whichever of them
        /// completes first hides it.
        /// </summary>
        private ProgressIndicator progress;

        /// <summary>
        /// One worker per rule and direction. A running add or remove for one rule therefore does
        /// not block a request for another rule. IsBusy stops a second request on the same worker.
        /// </summary>
        private BackgroundWorker backgroundWorkerRemoveAll;
        private BackgroundWorker backgroundWorkerRemoveAnswer;
        private BackgroundWorker backgroundWorkerRemoveReach;
        private BackgroundWorker backgroundWorkerRemoveBusy;
        private BackgroundWorker backgroundWorkerAddAll;
        private BackgroundWorker backgroundWorkerAddAnswer;
        private BackgroundWorker backgroundWorkerAddReach;
        private BackgroundWorker backgroundWorkerAddBusy;

        /// <summary>
        /// Each read, in the constructor or after the unconditional rule is removed, replaces this
        /// reference with a new thread.
        /// </summary>
        private Thread readSetting;
        /// <summary>
        /// Static, so every instance of this page shares it, and reads started by two instances run
        /// one after the other.
        /// </summary>
        private static object readLock;

        private IsolatedStorageSettings StorageSetting;

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Hides the indicator when leaving the page. Nothing here stops a read or worker that
            // is still running, and its posted UI update still runs later.
            progress.Hide();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }


        /// <summary>
        /// Sets up the indicator, the eight workers and the phone-number keyboards. If the radio
        /// interface is available, it then shows the indicator, disables the switches and starts
        /// the first read on a background thread.
        /// </summary>
        public Subpage_Forwarding()
        {
            InitializeComponent();

            // The shared lock is created on first construction and then reused by all later
            // instances.
            if (readLock == null)
            {
                readLock = new object();
            }

            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(Subpage_Forwarding_OrientationChanged);
            // Records the current orientation in a static holder before any orientation change
            // arrives.
            WirelessManager.Effects.GlobalOrientation.lastOrientation = this.Orientation;

            StorageSetting = IsolatedStorageSettings.ApplicationSettings;

            if (progress == null)
            {
                progress = new ProgressIndicator();
            }
            // The indicator is shown as a bar. The progress handlers below write a percentage into
            // it.
            progress.ProgressType = ProgressTypes.ProgressBar;


            if (backgroundWorkerRemoveAll == null)
            {
                // Each worker is wired to its DoWork, completion and progress handlers only here.
                // The click handlers just call RunWorkerAsync.
                backgroundWorkerRemoveAll = new BackgroundWorker();
                backgroundWorkerRemoveAll.DoWork += new DoWorkEventHandler(backgroundWorkerRemoveAll_DoWork);
                backgroundWorkerRemoveAll.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerRemoveAll_RunWorkerCompleted);
                backgroundWorkerRemoveAll.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerRemoveAll_ProgressChanged);
            }
            if (backgroundWorkerRemoveAnswer == null)
            {
                backgroundWorkerRemoveAnswer = new BackgroundWorker();
                backgroundWorkerRemoveAnswer.DoWork += new DoWorkEventHandler(backgroundWorkerRemoveAnswer_DoWork);
                backgroundWorkerRemoveAnswer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerRemoveAnswer_RunWorkerCompleted);
                backgroundWorkerRemoveAnswer.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerRemoveAnswer_ProgressChanged);
            }
            if (backgroundWorkerRemoveReach == null)
            {
                backgroundWorkerRemoveReach = new BackgroundWorker();
                backgroundWorkerRemoveReach.DoWork += new DoWorkEventHandler(backgroundWorkerRemoveReach_DoWork);
                backgroundWorkerRemoveReach.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerRemoveReach_RunWorkerCompleted);
                backgroundWorkerRemoveReach.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerRemoveReach_ProgressChanged);
            }
            if (backgroundWorkerRemoveBusy == null)
            {
                backgroundWorkerRemoveBusy = new BackgroundWorker();
                backgroundWorkerRemoveBusy.DoWork += new DoWorkEventHandler(backgroundWorkerRemoveBusy_DoWork);
                backgroundWorkerRemoveBusy.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerRemoveBusy_RunWorkerCompleted);
                backgroundWorkerRemoveBusy.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerRemoveBusy_ProgressChanged);
            }

            if (backgroundWorkerAddAll == null)
            {
                backgroundWorkerAddAll = new BackgroundWorker();
                backgroundWorkerAddAll.DoWork += new DoWorkEventHandler(backgroundWorkerAddAll_DoWork);
                backgroundWorkerAddAll.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerAddAll_RunWorkerCompleted);
                backgroundWorkerAddAll.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerAddAll_ProgressChanged);
            }
            if (backgroundWorkerAddAnswer == null)
            {
                backgroundWorkerAddAnswer = new BackgroundWorker();
                backgroundWorkerAddAnswer.DoWork += new DoWorkEventHandler(backgroundWorkerAddAnswer_DoWork);
                backgroundWorkerAddAnswer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerAddAnswer_RunWorkerCompleted);
                backgroundWorkerAddAnswer.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerAddAnswer_ProgressChanged);
            }
            if (backgroundWorkerAddReach == null)
            {
                backgroundWorkerAddReach = new BackgroundWorker();
                backgroundWorkerAddReach.DoWork += new DoWorkEventHandler(backgroundWorkerAddReach_DoWork);
                backgroundWorkerAddReach.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerAddReach_RunWorkerCompleted);
                backgroundWorkerAddReach.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerAddReach_ProgressChanged);
            }
            if (backgroundWorkerAddBusy == null)
            {
                backgroundWorkerAddBusy = new BackgroundWorker();
                backgroundWorkerAddBusy.DoWork += new DoWorkEventHandler(backgroundWorkerAddBusy_DoWork);
                backgroundWorkerAddBusy.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerAddBusy_RunWorkerCompleted);
                backgroundWorkerAddBusy.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerAddBusy_ProgressChanged);
            }

            // Each text box gets its own InputScope whose only name is TelephoneNumber, so the
            // on-screen keyboard opens in its phone layout.
            System.Windows.Input.InputScope isPhoneNumber = new System.Windows.Input.InputScope();
            System.Windows.Input.InputScopeName isPhoneNumberName = new System.Windows.Input.InputScopeName();
            isPhoneNumberName.NameValue = System.Windows.Input.InputScopeNameValue.TelephoneNumber;
            isPhoneNumber.Names.Add(isPhoneNumberName);
            System.Windows.Input.InputScope isPhoneNumber2 = new System.Windows.Input.InputScope();
            System.Windows.Input.InputScopeName isPhoneNumberName2 = new System.Windows.Input.InputScopeName();
            isPhoneNumberName2.NameValue = System.Windows.Input.InputScopeNameValue.TelephoneNumber;
            isPhoneNumber2.Names.Add(isPhoneNumberName2);
            System.Windows.Input.InputScope isPhoneNumber3 = new System.Windows.Input.InputScope();
            System.Windows.Input.InputScopeName isPhoneNumberName3 = new System.Windows.Input.InputScopeName();
            isPhoneNumberName3.NameValue = System.Windows.Input.InputScopeNameValue.TelephoneNumber;
            isPhoneNumber3.Names.Add(isPhoneNumberName3);
            System.Windows.Input.InputScope isPhoneNumber4 = new System.Windows.Input.InputScope();
            System.Windows.Input.InputScopeName isPhoneNumberName4 = new System.Windows.Input.InputScopeName();
            isPhoneNumberName4.NameValue = System.Windows.Input.InputScopeNameValue.TelephoneNumber;
            isPhoneNumber4.Names.Add(isPhoneNumberName4);
            textBox_fwdAll.InputScope = isPhoneNumber;
            textBox_fwdAns.InputScope = isPhoneNumber2;
            textBox_fwdReach.InputScope = isPhoneNumber3;
            textBox_fwdBusy.InputScope = isPhoneNumber4;

            // Only the RIL interface is checked for null. When it is null, no read starts, no
            // indicator appears and the switches keep their state from the markup.
            tempWin32Interface = Win32.CallInterface();
            tempRILInterface = RIL.CallInterface();
            if (tempRILInterface != null)
            {
                progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_READING;
                progress.Show();

                // The switches stay disabled until the results are posted. This keeps the user
                // from toggling a rule whose state is not yet known.
                this.ForwardingAllSwitch.IsEnabled = false;
                this.ForwardingAnswerSwitch.IsEnabled = false;
                this.ForwardingBusySwitch.IsEnabled = false;
                this.ForwardingReachSwitch.IsEnabled = false;

                // The radio queries block, so they run on a separate thread. The lambda that this
                // thread posts to the dispatcher is what enables the switches again.
                readSetting = new Thread(ReadThread);
                readSetting.Start();
            }
        }

        void Subpage_Forwarding_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            WirelessManager.Effects.WirelessManagerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        /// <summary>
        /// Queries the unconditional rule, and the three conditional rules only when the
        /// unconditional query returned 0x01 and reported the rule disabled. While unconditional
        /// forwarding is on, the conditional fields therefore keep earlier values. Any exception
        /// from a radio call is swallowed and the remaining queries are skipped. The UI update is
        /// posted after the lock has been released.
        /// </summary>
        public void ReadThread()
        {
            lock (readLock)
            {
                try
                {
                    // Results are written straight into the shared fields through out parameters.
                    // The posted lambda reads them later on the UI thread.
                    tempRILInterface.GetCallForwardingSettings(RIL_FWDREASON_UNCONDITIONAL, RIL_INFOCLASS_VOICE, out pdwStatusAll, out pdwNumTypeAll, out pwszAddressAll, out pdwDelayTimeAll, out pdwResultAll);
                    if (pdwResultAll == 0x01 && pdwStatusAll == RIL_SVCSTAT_DISABLED)
                    {
                        tempRILInterface.GetCallForwardingSettings(RIL_FWDREASON_MOBILEBUSY, RIL_INFOCLASS_VOICE, out pdwStatusBusy, out pdwNumTypeBusy, out pwszAddressBusy, out pdwDelayTimeBusy, out pdwResultBusy);
                        tempRILInterface.GetCallForwardingSettings(RIL_FWDREASON_NOREPLY, RIL_INFOCLASS_VOICE, out pdwStatusAnswer, out pdwNumTypeAnswer, out pwszAddressAnswer, out pdwDelayTimeAnswer, out pdwResultAnswer);
                        tempRILInterface.GetCallForwardingSettings(RIL_FWDREASON_UNREACHABLE, RIL_INFOCLASS_VOICE, out pdwStatusReach, out pdwNumTypeReach, out pwszAddressReach, out pdwDelayTimeReach, out pdwResultReach);                        
                    }
                }
                catch
                {
                }
            }

            // Runs on the UI thread and decides the whole screen from the fields. An error in any
            // of the four results is checked before anything else, so one failed query sends the
            // user back even when the others succeeded.
            Dispatcher.BeginInvoke(() =>
                {
                    progress.Hide();

                    // Example: unconditional result 0x01 and busy result 0x03 still show the read
                    // error and leave the page, because this check comes first.
                    if (pdwResultBusy == 0x03 || pdwResultAnswer == 0x03 || pdwResultReach == 0x03 || pdwResultAll == 0x03)
                    {
                        MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_GET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                        try
                        {
                            // Any exception from this navigation reset is ignored, and the user
                            // then stays on this page with the switches still disabled.
                            this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (pdwResultAll == 0x01) // unconditional read
                    {
                        // Results other than 0x01 and 0x03 for the unconditional rule match
                        // neither branch, and the switches then stay disabled as the constructor
                        // left them. The registry value is read before the status branch, so
                        // either branch can bring the bit in line with the network.
                        tempWin32Interface.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, out dwReg);
                        // Any status other than enabled, including a disabled status or an
                        // unexpected value, takes the off branch.
                        if (pdwStatusAll == RIL_SVCSTAT_ENABLED)
                        {
                            ForwardingAllSwitch.IsChecked = true;
                            ForwardingAllSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                            ForwardAllGrid.Visibility = Visibility.Collapsed;
                            button_fwdNumAll.Visibility = Visibility.Visible;
                            // Number type 0x01 puts a plus sign in front: an address of 12345 is
                            // shown as +12345. Any other type shows the address as returned.
                            if (pdwNumTypeAll == 0x01)
                            {
                                this.strTempAddress = "+";
                                this.strTempAddress += pwszAddressAll;
                                button_fwdNumAll.Content = this.strTempAddress;
                            }
                            else
                            {
                                button_fwdNumAll.Content = pwszAddressAll;
                            }

                            // The mask is added only when the bit is clear, so the addition acts
                            // as a bitwise set. For example, 0x0001 becomes 0x0401 and is written
                            // back, while 0x0401 is left alone and not written.
                            if ((dwReg & SN_PHONECALLFORWARDINGONLINE1_BITMASK) == 0)
                            {
                                dwReg += SN_PHONECALLFORWARDINGONLINE1_BITMASK;
                                tempWin32Interface.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, dwReg);
                            }


                            // While unconditional forwarding is on, only its own switch stays
                            // usable. The switches, text boxes, send buttons and number buttons of
                            // the other three rules are all disabled.
                            this.ForwardingAllSwitch.IsEnabled = true;
                            this.ForwardingAnswerSwitch.IsEnabled = false;
                            this.ForwardingReachSwitch.IsEnabled = false;
                            this.ForwardingBusySwitch.IsEnabled = false;
                            this.textBox_fwdAns.IsEnabled = false;
                            this.textBox_fwdReach.IsEnabled = false;
                            this.textBox_fwdBusy.IsEnabled = false;
                            this.button_fwdAns.IsEnabled = false;
                            this.button_fwdReach.IsEnabled = false;
                            this.button_fwdBusy.IsEnabled = false;
                            this.button_fwdNumAns.IsEnabled = false;
                            this.button_fwdNumReach.IsEnabled = false;
                            this.button_fwdNumBusy.IsEnabled = false;
                        }
                        else
                        {
                            // Unconditional forwarding is off here. Every switch is enabled, and
                            // each conditional rule is then drawn from its own result and status.
                            ForwardingAllSwitch.IsChecked = false;
                            ForwardingAllSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                            ForwardAllGrid.Visibility = Visibility.Collapsed;
                            button_fwdNumAll.Visibility = Visibility.Collapsed;
                            this.ForwardingAllSwitch.IsEnabled = true;
                            this.ForwardingBusySwitch.IsEnabled = true;
                            this.ForwardingAnswerSwitch.IsEnabled = true;
                            this.ForwardingReachSwitch.IsEnabled = true;

                            // Subtracted only when the bit is set, so this acts as a bitwise
                            // clear. For example, 0x0401 becomes 0x0001 and is written back.
                            if ((dwReg & SN_PHONECALLFORWARDINGONLINE1_BITMASK) == SN_PHONECALLFORWARDINGONLINE1_BITMASK)
                            {
                                dwReg -= SN_PHONECALLFORWARDINGONLINE1_BITMASK;
                                tempWin32Interface.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, dwReg);
                            }

                            // A conditional rule whose result is not 0x01 leaves its switch, grid
                            // and number button untouched.
                            if (pdwResultBusy == 0x01)
                            {
                                // Enabled shows the number button with the forwarding address. Any
                                // other status turns the switch off and hides both the grid and
                                // the button.
                                if (pdwStatusBusy == RIL_SVCSTAT_ENABLED)
                                {
                                    ForwardingBusySwitch.IsChecked = true;
                                    ForwardingBusySwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                                    ForwardBusyGrid.Visibility = Visibility.Collapsed;
                                    button_fwdNumBusy.Visibility = Visibility.Visible;
                                    if (pdwNumTypeBusy == 0x01)
                                    {
                                        this.strTempAddress = "+";
                                        this.strTempAddress += pwszAddressBusy;
                                        button_fwdNumBusy.Content = this.strTempAddress;
                                    }
                                    else
                                    {
                                        button_fwdNumBusy.Content = pwszAddressBusy;
                                    }
                                }
                                else
                                {
                                    ForwardingBusySwitch.IsChecked = false;
                                    ForwardingBusySwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                                    ForwardBusyGrid.Visibility = Visibility.Collapsed;
                                    button_fwdNumBusy.Visibility = Visibility.Collapsed;
                                }
                            }
                            // Same layout as the busy rule, driven by the no-reply results.
                            if (pdwResultAnswer == 0x01)
                            {
                                if (pdwStatusAnswer == RIL_SVCSTAT_ENABLED)
                                {
                                    ForwardingAnswerSwitch.IsChecked = true;
                                    ForwardingAnswerSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                                    ForwardAnsGrid.Visibility = Visibility.Collapsed;
                                    button_fwdNumAns.Visibility = Visibility.Visible;
                                    if (pdwNumTypeAnswer == 0x01)
                                    {
                                        this.strTempAddress = "+";
                                        this.strTempAddress += pwszAddressAnswer;
                                        button_fwdNumAns.Content = this.strTempAddress;
                                    }
                                    else
                                    {
                                        button_fwdNumAns.Content = pwszAddressAnswer;
                                    }
                                }
                                else
                                {
                                    ForwardingAnswerSwitch.IsChecked = false;
                                    ForwardingAnswerSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                                    ForwardAnsGrid.Visibility = Visibility.Collapsed;
                                    button_fwdNumAns.Visibility = Visibility.Collapsed;
                                }
                            }
                            // Same layout again, driven by the unreachable results.
                            if (pdwResultReach == 0x01)
                            {
                                if (pdwStatusReach == RIL_SVCSTAT_ENABLED)
                                {
                                    ForwardingReachSwitch.IsChecked = true;
                                    ForwardingReachSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                                    ForwardReachGrid.Visibility = Visibility.Collapsed;
                                    button_fwdNumReach.Visibility = Visibility.Visible;
                                    if (pdwNumTypeReach == 0x01)
                                    {
                                        this.strTempAddress = "+";
                                        this.strTempAddress += pwszAddressReach;
                                        button_fwdNumReach.Content = this.strTempAddress;
                                    }
                                    else
                                    {
                                        button_fwdNumReach.Content = pwszAddressReach;
                                    }
                                }
                                else
                                {
                                    ForwardingReachSwitch.IsChecked = false;
                                    ForwardingReachSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                                    ForwardReachGrid.Visibility = Visibility.Collapsed;
                                    button_fwdNumReach.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            );
        }

        #region Unconditional
        /// <summary>
        /// Writes the reported percentage into the shared bar. The write goes through the
        /// dispatcher so it always happens on the UI thread.
        /// </summary>
        void backgroundWorkerRemoveAll_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    progress.ProgressBar.Value = e.ProgressPercentage;
                }
            );
        }

        /// <summary>
        /// The outcome is this request's own result. Only 0x03 counts as failure, and every other
        /// value is handled as success.
        /// </summary>
        void backgroundWorkerRemoveAll_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unboxes the uint that DoWork stored. DoWork catches every exception and always
            // assigns Result, so the cast has a uint to work on.
            Dispatcher.BeginInvoke(() =>
                {
                    progress.Hide();

                    if ((uint)e.Result == 0x03)
                    {
                        MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                        try
                        {
                            this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // On success only the text and visibility are reset. IsChecked stays as
                        // the user's click left it.
                        ForwardingAllSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                        ForwardAllGrid.Visibility = Visibility.Collapsed;
                        button_fwdNumAll.Visibility = Visibility.Collapsed;
                        this.ForwardingAllSwitch.IsEnabled = true;
                        this.ForwardingAnswerSwitch.IsEnabled = true;
                        this.ForwardingBusySwitch.IsEnabled = true;
                        this.ForwardingReachSwitch.IsEnabled = true;

                        // Fetches the registry value again so the clear works on its current
                        // content rather than on the copy from the last read.
                        tempWin32Interface.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, out dwReg);

                        if ((dwReg & SN_PHONECALLFORWARDINGONLINE1_BITMASK) == SN_PHONECALLFORWARDINGONLINE1_BITMASK)
                        {
                            dwReg -= SN_PHONECALLFORWARDINGONLINE1_BITMASK;
                            tempWin32Interface.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, dwReg);
                        }
                        // Marking the cache disabled means a later uncheck of this switch takes
                        // the UI-only path instead of sending another remove.
                        this.pdwStatusAll = RIL_SVCSTAT_DISABLED;

                        // Starts a fresh read, because the conditional rules were not queried
                        // while unconditional forwarding was on and their switches need real
                        // values. The switches are disabled again until that read posts its
                        // results.
                        progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_READING;
                        progress.Show();

                        this.ForwardingAllSwitch.IsEnabled = false;
                        this.ForwardingAnswerSwitch.IsEnabled = false;
                        this.ForwardingBusySwitch.IsEnabled = false;
                        this.ForwardingReachSwitch.IsEnabled = false;

                        readSetting = new Thread(ReadThread);
                        readSetting.Start();
                    }
                }
            );
        }

        /// <summary>
        /// The radio call runs on the worker thread, which then sleeps one second before
        /// RunWorkerCompleted fires. The completion handler reads this request's own result.
        /// </summary>
        void backgroundWorkerRemoveAll_DoWork(object sender, DoWorkEventArgs e)
        {
            // Starts at 0 so that e.Result holds a boxed uint even when the radio call throws.
            uint pdwResult = 0;
            try
            {
                // Each request keeps its own result, so two requests at once cannot read each
                // other's.
                tempRILInterface.RemoveCallForwardingSettings(RIL_FWDREASON_UNCONDITIONAL, RIL_INFOCLASS_VOICE, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            // The sleep keeps IsBusy true, and the indicator up, for at least a second after the
            // radio call returns.
            Thread.Sleep(1000);
        }
        #endregion

        #region Answer
        /// <summary>
        /// Progress handler for the no-reply remove, with the same dispatch as the unconditional
        /// one.
        /// </summary>
        void backgroundWorkerRemoveAnswer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.ProgressBar.Value = e.ProgressPercentage;
            }
            );
        }

        /// <summary>
        /// Unlike the unconditional remove, success here only resets this rule's controls and
        /// cached status. There is no registry change and no new read.
        /// </summary>
        void backgroundWorkerRemoveAnswer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.Hide();
                if ((uint)e.Result == 0x03)
                {
                    MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // IsChecked is left as the click set it, and only the label, grid and number
                    // button are reset.
                    ForwardingAnswerSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    ForwardAnsGrid.Visibility = Visibility.Collapsed;
                    button_fwdNumAns.Visibility = Visibility.Collapsed;
                    // All four switches are enabled after a conditional remove. This is consistent
                    // only because the unconditional switch is off whenever a conditional switch
                    // is usable.
                    this.ForwardingAllSwitch.IsEnabled = true;
                    this.ForwardingAnswerSwitch.IsEnabled = true;
                    this.ForwardingBusySwitch.IsEnabled = true;
                    this.ForwardingReachSwitch.IsEnabled = true;
                    // Keeps the cache in step with the network so that the next uncheck does not
                    // send a second remove.
                    this.pdwStatusAnswer = RIL_SVCSTAT_DISABLED;
                }
            }
            );
        }

        /// <summary>
        /// Same pattern as the unconditional remove, with the no-reply reason and the same
        /// one-second sleep after the result is stored.
        /// </summary>
        void backgroundWorkerRemoveAnswer_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                // A thrown exception leaves pdwResult at 0, and the completion handler reads the
                // stored value.
                tempRILInterface.RemoveCallForwardingSettings(RIL_FWDREASON_NOREPLY, RIL_INFOCLASS_VOICE, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            Thread.Sleep(1000);
        }
        #endregion

        #region Unreachable
        /// <summary>
        /// Progress handler for the unreachable remove.
        /// </summary>
        void backgroundWorkerRemoveReach_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.ProgressBar.Value = e.ProgressPercentage;
            }
            );
        }

        /// <summary>
        /// Completion of the unreachable remove: 0x03 shows the set error and leaves the page, and
        /// any other value resets this rule's controls.
        /// </summary>
        void backgroundWorkerRemoveReach_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.Hide();
                if ((uint)e.Result == 0x03)
                {
                    MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Only this rule's label, grid and number button change, and the other rules'
                    // number buttons keep their content.
                    ForwardingReachSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    ForwardReachGrid.Visibility = Visibility.Collapsed;
                    button_fwdNumReach.Visibility = Visibility.Collapsed;
                    this.ForwardingAllSwitch.IsEnabled = true;
                    this.ForwardingAnswerSwitch.IsEnabled = true;
                    this.ForwardingBusySwitch.IsEnabled = true;
                    this.ForwardingReachSwitch.IsEnabled = true;
                    // The cached status makes the next uncheck a UI-only change.
                    this.pdwStatusReach = RIL_SVCSTAT_DISABLED;
                }
            }
            );
        }

        /// <summary>
        /// Removes the unreachable rule. The result is stored before the one-second sleep, and the
        /// completion handler reads it from there.
        /// </summary>
        void backgroundWorkerRemoveReach_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                tempRILInterface.RemoveCallForwardingSettings(RIL_FWDREASON_UNREACHABLE, RIL_INFOCLASS_VOICE, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            // The worker stays busy during the sleep, so a repeat uncheck in that second takes the
            // UI-only path.
            Thread.Sleep(1000);
        }
        #endregion

        #region Busy
        /// <summary>
        /// Progress handler for the busy remove.
        /// </summary>
        void backgroundWorkerRemoveBusy_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.ProgressBar.Value = e.ProgressPercentage;
            }
            );
        }

        /// <summary>
        /// Completion of the busy remove, which follows the same two outcomes as the other
        /// conditional removes.
        /// </summary>
        void backgroundWorkerRemoveBusy_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.Hide();
                if ((uint)e.Result == 0x03)
                {
                    MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Success path: this rule's controls go to their off look and every switch is
                    // enabled again.
                    ForwardingBusySwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    ForwardBusyGrid.Visibility = Visibility.Collapsed;
                    button_fwdNumBusy.Visibility = Visibility.Collapsed;
                    this.ForwardingAllSwitch.IsEnabled = true;
                    this.ForwardingAnswerSwitch.IsEnabled = true;
                    this.ForwardingBusySwitch.IsEnabled = true;
                    this.ForwardingReachSwitch.IsEnabled = true;
                    // The cached status is what the busy switch handler checks before sending a
                    // remove.
                    this.pdwStatusBusy = RIL_SVCSTAT_DISABLED;
                }
            }
            );
        }

        /// <summary>
        /// Removes the busy rule with the same result handling and one-second sleep as the other
        /// removes.
        /// </summary>
        void backgroundWorkerRemoveBusy_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                tempRILInterface.RemoveCallForwardingSettings(RIL_FWDREASON_MOBILEBUSY, RIL_INFOCLASS_VOICE, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            // Holds IsBusy true for the extra second before RunWorkerCompleted fires.
            Thread.Sleep(1000);
        }
        #endregion

        #region UnconditionalAdd
        /// <summary>
        /// Progress handler for the unconditional add.
        /// </summary>
        void backgroundWorkerAddAll_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    progress.ProgressBar.Value = e.ProgressPercentage;
                }
            );
        }

        /// <summary>
        /// On success, shows the typed number, locks the three conditional switches as a read
        /// would, sets the registry bit and caches the rule as enabled. A 0x03 result shows the set
        /// error and resets navigation.
        /// </summary>
        void backgroundWorkerAddAll_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    progress.Hide();
                    if ((uint)e.Result == 0x03)
                    {
                        MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                        try
                        {
                            this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // The button shows the text box content exactly as typed, with no plus
                        // handling. The next read rebuilds the label from the network's address
                        // and number type.
                        button_fwdNumAll.Content = textBox_fwdAll.Text;
                        ForwardAllGrid.Visibility = Visibility.Collapsed;
                        button_fwdNumAll.Visibility = Visibility.Visible;
                        this.ForwardingAllSwitch.IsEnabled = true;
                        // The conditional text boxes and buttons were already disabled when the
                        // switch was checked, so only the switches need locking here.
                        this.ForwardingAnswerSwitch.IsEnabled = false;
                        this.ForwardingBusySwitch.IsEnabled = false;
                        this.ForwardingReachSwitch.IsEnabled = false;

                        // The registry value is fetched again so the set works on its current
                        // content.
                        tempWin32Interface.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, out dwReg);

                        // Sets the bit only when it is clear. A value that already has the bit is
                        // not written again.
                        if ((dwReg & SN_PHONECALLFORWARDINGONLINE1_BITMASK) == 0)
                        {
                            dwReg += SN_PHONECALLFORWARDINGONLINE1_BITMASK;
                            tempWin32Interface.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, SN_PHONECALLFORWARDINGLINE1_PATH, SN_PHONECALLFORWARDINGLINE1_VALUE, dwReg);
                        }

                        // With the cache enabled, unchecking the switch later starts a network
                        // remove rather than only hiding controls.
                        this.pdwStatusAll = RIL_SVCSTAT_ENABLED;
                    }
                }
            );
        }

        /// <summary>
        /// e.Argument is the text box content that button_fwdAll_Click passed. It is cast to string
        /// for the radio call.
        /// </summary>
        void backgroundWorkerAddAll_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                // Delay 0 is passed here and for the busy and unreachable adds.
                tempRILInterface.AddCallForwardingSettings(RIL_FWDREASON_UNCONDITIONAL, RIL_INFOCLASS_VOICE, (string)e.Argument, 0, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            Thread.Sleep(1000);
        }
        #endregion

        #region AnswerAdd
        /// <summary>
        /// Progress handler for the no-reply add.
        /// </summary>
        void backgroundWorkerAddAnswer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.ProgressBar.Value = e.ProgressPercentage;
            }
            );
        }

        /// <summary>
        /// On success, shows the typed number and re-enables all four switches. Unlike the
        /// unconditional add, there is no registry change.
        /// </summary>
        void backgroundWorkerAddAnswer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.Hide();
                if ((uint)e.Result == 0x03)
                {
                    MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Shows the text exactly as typed. A later read may replace it with the
                    // network's form of the address.
                    button_fwdNumAns.Content = textBox_fwdAns.Text;
                    ForwardAnsGrid.Visibility = Visibility.Collapsed;
                    button_fwdNumAns.Visibility = Visibility.Visible;
                    this.ForwardingAllSwitch.IsEnabled = true;
                    this.ForwardingAnswerSwitch.IsEnabled = true;
                    this.ForwardingBusySwitch.IsEnabled = true;
                    this.ForwardingReachSwitch.IsEnabled = true;
                    // The cached status lets a later uncheck send a remove for this rule.
                    this.pdwStatusAnswer = RIL_SVCSTAT_ENABLED;
                }
            }
            );
        }

        /// <summary>
        /// Adds the no-reply rule for the number passed as the worker argument.
        /// </summary>
        void backgroundWorkerAddAnswer_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                // Only the no-reply add passes a delay, the default of 20. The other adds pass 0.
                tempRILInterface.AddCallForwardingSettings(RIL_FWDREASON_NOREPLY, RIL_INFOCLASS_VOICE, (string)e.Argument, dwDefaultDelayTime, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            Thread.Sleep(1000);
        }
        #endregion

        #region UnreachableAdd
        /// <summary>
        /// Progress handler for the unreachable add.
        /// </summary>
        void backgroundWorkerAddReach_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.ProgressBar.Value = e.ProgressPercentage;
            }
            );
        }

        /// <summary>
        /// Completion of the unreachable add, with the same error and success handling as the
        /// no-reply add.
        /// </summary>
        void backgroundWorkerAddReach_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.Hide();
                if ((uint)e.Result == 0x03)
                {
                    MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)

                    {
                    }
                }
                else
                {
                    // The typed text becomes the button label, and the grid gives way to the
                    // button.
                    button_fwdNumReach.Content = textBox_fwdReach.Text;
                    ForwardReachGrid.Visibility = Visibility.Collapsed;
                    button_fwdNumReach.Visibility = Visibility.Visible;
                    this.ForwardingAllSwitch.IsEnabled = true;
                    this.ForwardingAnswerSwitch.IsEnabled = true;
                    this.ForwardingBusySwitch.IsEnabled = true;
                    this.ForwardingReachSwitch.IsEnabled = true;
                    // The cache now says enabled, so unchecking will start a remove.
                    this.pdwStatusReach = RIL_SVCSTAT_ENABLED;
                }
            }
            );
        }

        /// <summary>
        /// Adds the unreachable rule with the number from the worker argument.
        /// </summary>
        void backgroundWorkerAddReach_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                // Delay 0 is passed for this reason.
                tempRILInterface.AddCallForwardingSettings(RIL_FWDREASON_UNREACHABLE, RIL_INFOCLASS_VOICE, (string)e.Argument, 0, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            Thread.Sleep(1000);
        }
        #endregion

        #region BusyAdd
        /// <summary>
        /// Progress handler for the busy add.
        /// </summary>
        void backgroundWorkerAddBusy_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.ProgressBar.Value = e.ProgressPercentage;
            }
           );
        }

        /// <summary>
        /// Completion of the busy add, with the same handling as the other conditional adds.
        /// </summary>
        void backgroundWorkerAddBusy_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                progress.Hide();
                if ((uint)e.Result == 0x03)
                {
                    MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_NETWORK_ERROR_SET, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
                    try
                    {
                        this.NavigationService.Reset(new Uri("/MainPage.xaml?DefaultPivot=PivotItemCall", UriKind.Relative));
                    }
                    catch (Exception)

                    {
                    }
                }
                else
                {
                    // The typed text becomes the button label, and the grid gives way to the
                    // button.
                    button_fwdNumBusy.Content = textBox_fwdBusy.Text;
                    ForwardBusyGrid.Visibility = Visibility.Collapsed;
                    button_fwdNumBusy.Visibility = Visibility.Visible;
                    this.ForwardingAllSwitch.IsEnabled = true;
                    this.ForwardingAnswerSwitch.IsEnabled = true;
                    this.ForwardingBusySwitch.IsEnabled = true;
                    this.ForwardingReachSwitch.IsEnabled = true;
                    // The cache now says enabled, so the busy switch's uncheck path will send a
                    // remove.
                    this.pdwStatusBusy = RIL_SVCSTAT_ENABLED;
                }
            }
            );
        }

        /// <summary>
        /// Adds the busy rule with the number from the worker argument.
        /// </summary>
        void backgroundWorkerAddBusy_DoWork(object sender, DoWorkEventArgs e)
        {
            uint pdwResult = 0;
            try
            {
                // Delay 0 is passed for this reason.
                tempRILInterface.AddCallForwardingSettings(RIL_FWDREASON_MOBILEBUSY, RIL_INFOCLASS_VOICE, (string)e.Argument, 0, out pdwResult);
            }
            catch
            {
            }
            e.Result = pdwResult;
            Thread.Sleep(1000);
        }
        #endregion

        #region Event
        /// <summary>
        /// Checking the switch only opens the entry grid and locks the other rules; nothing is sent
        /// until the send button is pressed. Unchecking re-enables the other rules' controls and
        /// sends a remove only when the cache says the rule is on and no remove is already running.
        /// </summary>
        private void ForwardingAllSwitch_Click(object sender, RoutedEventArgs e)
        {
            if (ForwardingAllSwitch.IsChecked == true)
            {
                this.ForwardingAllSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                // Locks every control of the three conditional rules while an unconditional number
                // is being entered or is active.
                this.ForwardingAnswerSwitch.IsEnabled = false;
                this.ForwardingReachSwitch.IsEnabled = false;
                this.ForwardingBusySwitch.IsEnabled = false;
                this.textBox_fwdAns.IsEnabled = false;
                this.textBox_fwdReach.IsEnabled = false;
                this.textBox_fwdBusy.IsEnabled = false;
                this.button_fwdAns.IsEnabled = false;
                this.button_fwdReach.IsEnabled = false;
                this.button_fwdBusy.IsEnabled = false;
                this.button_fwdNumAns.IsEnabled = false;
                this.button_fwdNumReach.IsEnabled = false;
                this.button_fwdNumBusy.IsEnabled = false;
                // The entry grid replaces the number button so the user can type a number and send
                // it.
                this.ForwardAllGrid.Visibility = Visibility.Visible;
                this.button_fwdNumAll.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The other rules' controls are enabled at once, before any remove result arrives.
                this.ForwardingAnswerSwitch.IsEnabled = true;
                this.ForwardingReachSwitch.IsEnabled = true;
                this.ForwardingBusySwitch.IsEnabled = true;
                this.textBox_fwdAns.IsEnabled = true;
                this.textBox_fwdReach.IsEnabled = true;
                this.textBox_fwdBusy.IsEnabled = true;
                this.button_fwdAns.IsEnabled = true;
                this.button_fwdReach.IsEnabled = true;
                this.button_fwdBusy.IsEnabled = true;
                this.button_fwdNumAns.IsEnabled = true;
                this.button_fwdNumReach.IsEnabled = true;
                this.button_fwdNumBusy.IsEnabled = true;
                // Example: with the status cached as enabled and the worker idle, a remove is
                // sent. With the status disabled, for example a switch checked but never sent,
                // only the UI is reset.
                if (this.pdwStatusAll == RIL_SVCSTAT_ENABLED && !this.backgroundWorkerRemoveAll.IsBusy)
                {
                    this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                    this.progress.Show();
                    // RunWorkerAsync throws if this worker is still busy, which it is if the switch
                    // is clicked again within the one-second wait; then only the UI is reset.
                    this.backgroundWorkerRemoveAll.RunWorkerAsync();
                }
                else
                {
                    // UI-only path: this rule's label goes to off and both the grid and the number
                    // button are hidden.
                    this.ForwardingAllSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    this.ForwardAllGrid.Visibility = Visibility.Collapsed;
                    this.button_fwdNumAll.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same pattern as the unconditional switch, but checking or unchecking leaves the other
        /// rules' controls alone.
        /// </summary>
        private void ForwardingAnswerSwitch_Click(object sender, RoutedEventArgs e)
        {
            if (this.ForwardingAnswerSwitch.IsChecked == true)
            {
                this.ForwardingAnswerSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                this.ForwardAnsGrid.Visibility = Visibility.Visible;
                this.button_fwdNumAns.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A remove is sent only for a rule the cache holds as enabled and only while its
                // remove worker is idle.
                if (this.pdwStatusAnswer == RIL_SVCSTAT_ENABLED && !this.backgroundWorkerRemoveAnswer.IsBusy)
                {
                    this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                    this.progress.Show();
                    this.backgroundWorkerRemoveAnswer.RunWorkerAsync();
                }
                else
                {
                    this.ForwardingAnswerSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    this.ForwardAnsGrid.Visibility = Visibility.Collapsed;
                    this.button_fwdNumAns.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Switch for the unreachable rule, following the same check and uncheck pattern.
        /// </summary>
        private void ForwardingReachSwitch_Click(object sender, RoutedEventArgs e)
        {
            if (this.ForwardingReachSwitch.IsChecked == true)
            {
                this.ForwardingReachSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                this.ForwardReachGrid.Visibility = Visibility.Visible;
                this.button_fwdNumReach.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The remove is sent only when the cached status is enabled and the worker is
                // idle; otherwise only the UI is reset.
                if (this.pdwStatusReach == RIL_SVCSTAT_ENABLED && !this.backgroundWorkerRemoveReach.IsBusy)
                {
                    this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                    this.progress.Show();
                    this.backgroundWorkerRemoveReach.RunWorkerAsync();
                }
                else
                {
                    this.ForwardingReachSwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    this.ForwardReachGrid.Visibility = Visibility.Collapsed;
                    this.button_fwdNumReach.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Switch for the busy rule, following the same check and uncheck pattern.
        /// </summary>
        private void ForwardingBusySwitch_Click(object sender, RoutedEventArgs e)
        {
            if (this.ForwardingBusySwitch.IsChecked == true)
            {
                this.ForwardingBusySwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_ON;
                this.ForwardBusyGrid.Visibility = Visibility.Visible;
                this.button_fwdNumBusy.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The remove is sent only when the cached status is enabled and the worker is
                // idle; otherwise only the UI is reset.
                if (this.pdwStatusBusy == RIL_SVCSTAT_ENABLED && !this.backgroundWorkerRemoveBusy.IsBusy)
                {
                    this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                    this.progress.Show();
                    this.backgroundWorkerRemoveBusy.RunWorkerAsync();
                }
                else
                {
                    this.ForwardingBusySwitch.Content = ResContainer.WP7_WIRELESSMANAGER_COMMON_OFF;
                    this.ForwardBusyGrid.Visibility = Visibility.Collapsed;
                    this.button_fwdNumBusy.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Sends only non-empty text and only while no add for this rule is running. The text goes
        /// to the worker as its argument, so DoWork never touches the text box from its own thread.
        /// </summary>
        private void button_fwdAll_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.textBox_fwdAll.Text) && !this.backgroundWorkerAddAll.IsBusy)
            {
                this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                this.progress.Show();
                this.backgroundWorkerAddAll.RunWorkerAsync(this.textBox_fwdAll.Text);
            }
        }

        /// <summary>
        /// Send button for the no-reply rule. Empty text or a busy worker makes the click do
        /// nothing.
        /// </summary>
        private void button_fwdAns_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.textBox_fwdAns.Text) && !this.backgroundWorkerAddAnswer.IsBusy)
            {
                this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                this.progress.Show();
                this.backgroundWorkerAddAnswer.RunWorkerAsync(this.textBox_fwdAns.Text);
            }
        }

        /// <summary>
        /// Send button for the unreachable rule, with the same guards.
        /// </summary>
        private void button_fwdReach_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.textBox_fwdReach.Text) && !this.backgroundWorkerAddReach.IsBusy)
            {
                this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                this.progress.Show();
                this.backgroundWorkerAddReach.RunWorkerAsync(this.textBox_fwdReach.Text);
            }
        }

        /// <summary>
        /// Send button for the busy rule, with the same guards.
        /// </summary>
        private void button_fwdBusy_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.textBox_fwdBusy.Text) && !this.backgroundWorkerAddBusy.IsBusy)
            {
                this.progress.Text = ResContainer.WP7_WIRELESSMANAGER_NETWORK_REQUEST;
                this.progress.Show();
                this.backgroundWorkerAddBusy.RunWorkerAsync(this.textBox_fwdBusy.Text);
            }

        }
        
        /// <summary>
        /// Copies the shown number, including any plus prefix, into the text box so it can be
        /// edited and sent again. Content must not be null for ToString to work, and in this class
        /// the button is made visible only right after its content is set.
        /// </summary>
        private void button_fwdNumAll_Click(object sender, RoutedEventArgs e)
        {
            this.textBox_fwdAll.Text = this.button_fwdNumAll.Content.ToString();
            this.ForwardAllGrid.Visibility = Visibility.Visible;
            this.button_fwdNumAll.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same edit flow for the no-reply number.
        /// </summary>
        private void button_fwdNumAns_Click(object sender, RoutedEventArgs e)
        {
            this.textBox_fwdAns.Text = this.button_fwdNumAns.Content.ToString();
            this.ForwardAnsGrid.Visibility = Visibility.Visible;
            this.button_fwdNumAns.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same edit flow for the unreachable number.
        /// </summary>
        private void button_fwdNumReach_Click(object sender, RoutedEventArgs e)
        {
            this.textBox_fwdReach.Text = this.button_fwdNumReach.Content.ToString();
            this.ForwardReachGrid.Visibility = Visibility.Visible;
            this.button_fwdNumReach.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same edit flow for the busy number.
        /// </summary>
        private void button_fwdNumBusy_Click(object sender, RoutedEventArgs e)
        {
            this.textBox_fwdBusy.Text = this.button_fwdNumBusy.Content.ToString();
            this.ForwardBusyGrid.Visibility = Visibility.Visible;
            this.button_fwdNumBusy.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
