/*
 * Shows the Wi-Fi IP configuration and lets the user keep DHCP or enter static addresses, then
 * writes the choice to the native layer through Con. The constructor calls UpdateIpAdddr(true),
 * which reads the link status and current IP info, stores them in iWlanStatus and bDhcpStatus, and
 * sets the checkbox and text boxes. Done checks the status, validates static entries and compares
 * them with the native values. It then either goes back at once or shows a progress indicator,
 * hides the app bar and starts the worker. DoWork copies the text boxes through the dispatcher,
 * waits until the copy is done, calls WlanSetIpInfo and pauses. Completion hides the indicator and
 * navigates back.
 */
using System;
using System.Net;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Phone.Controls;
using System.ComponentModel;
using System.Threading;
using Quavilor.Phone.Native;

namespace WirelessManager.page_wifi
{
    public partial class IpSetting : PhoneApplicationPage
    {
        /// <summary>
        /// The indicator is created on the first save that needs a write and reused after that.
        /// </summary>
        private ProgressIndicator progressIndIpAddr = null;
        /// <summary>
        /// Handlers are attached only when the worker is created, so tapping Done again does not
        /// attach them a second time.
        /// </summary>
        private BackgroundWorker backgroundWorkerIp = null;

        // 연결 상태 여부 저장, 초기값 비정상
        private int iWlanStatus = int.MinValue;
        /// <summary>
        /// This holds the DHCP mode last reported by the native layer, which Done compares with the
        /// checkbox to detect that nothing changed.
        /// </summary>
        private bool bDhcpStatus = true;

        // Constructor
        public IpSetting()
        {
            // This must come before UpdateIpAdddr, which uses the checkbox and text boxes.
            InitializeComponent();
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(IpSetting_OrientationChanged);
            // The starting orientation goes into a shared static field used by the orientation
            // effects.
            WirelessManager.Effects.GlobalOrientation.lastOrientation = Orientation;
            /* Set ApplicationBar */
            CreateAppBarButton();

            // Passing true lets the checkbox follow the native DHCP mode on first display.
            UpdateIpAdddr(true);
        }

        // event handler for orientation change
        private void IpSetting_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            WirelessManager.Effects.WirelessManagerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        private void appbar_buttonDone_Click(object sender, EventArgs e)
        {
            // A status below 2, including the int.MinValue set before any read, blocks saving and
            // only shows a message.
            if (iWlanStatus < 2)
            {
                MessageBox.Show(Res.ResContainer.WP7_WIRELESSMANAGER_WIFI_TURN_MESSAGE);
                return;
            }

            // Only static mode is validated, and all four fields, DNS included, must be complete
            // dotted quads.
            if (CheckBoxDhcpmode.IsChecked == false)
            {
                // 주소 형식을 체크하여 잘못된 입력인 경우는 저장을 하지 않고 창을 유지시킨다.
                if (!CheckValidIpAddress(TextBoxWifiIp.Text) || !CheckValidIpAddress(TextBoxWifiSubnet.Text) || !CheckValidIpAddress(TextBoxWifiGateway.Text) || !CheckValidIpAddress(TextBoxWifiDNS.Text))
                {
                    MessageBox.Show(Res.ResContainer.WP7_WIRELESSMANAGER_WIFI_IPINVALID);
                    return;
                }
            }

            // No write is needed when DHCP was on and is still checked, or when static was on and
            // the four fields equal the native values. Any switch between DHCP and static always
            // leads to a write.
            if ((bDhcpStatus == true && CheckBoxDhcpmode.IsChecked == true) || (bDhcpStatus == false && CheckBoxDhcpmode.IsChecked == false && !CheckIpChanges()))
            {
                // Any exception from GoBack is ignored, which leaves the page open.
                try { this.NavigationService.GoBack(); }
                catch (Exception ex) { }
                return;
            }

            if (progressIndIpAddr == null)
                progressIndIpAddr = new ProgressIndicator();
            if (backgroundWorkerIp == null)
            {
                backgroundWorkerIp = new BackgroundWorker();
                backgroundWorkerIp.DoWork += new DoWorkEventHandler(backgroundWorkerIp_DoWork);
                backgroundWorkerIp.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerIp_RunWorkerCompleted);
            }

            progressIndIpAddr.ProgressType = ProgressTypes.ScrollingColor;
            progressIndIpAddr.Show();
            // Hiding the app bar removes Done and Cancel while the worker runs, so RunWorkerAsync
            // cannot be called again on a busy worker.
            ApplicationBar.IsVisible = false;
            // Focus moves to the page and away from any text box being edited.
            this.Focus();

            {
                backgroundWorkerIp.WorkerReportsProgress = false;
                backgroundWorkerIp.RunWorkerAsync();
            }
        }

        private void appbar_buttonCancel_Click(object sender, EventArgs e)
        {
            try
            {
                this.NavigationService.GoBack();
            }
            catch (Exception ex) { }
        }

        // When page is navigated to set data context to selected item in list
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        private void CheckBoxDhcpmode_Checked(object sender, RoutedEventArgs e)
        {
            // Passing false leaves the checkbox as it is and only refreshes the fields and status.
            // If the native mode is static, that refresh fills and enables the boxes.
            UpdateIpAdddr(false);

            // These lines run after the refresh, so they override the enabling done by its static
            // branch.
            TextBoxWifiIp.IsEnabled = false;
            TextBoxWifiSubnet.IsEnabled = false;
            TextBoxWifiGateway.IsEnabled = false;
            TextBoxWifiDNS.IsEnabled = false;

        }

        private void CheckBoxDhcpmode_Unchecked(object sender, RoutedEventArgs e)
        {
            // OK clears the four fields for manual entry. Cancel checks the box again, which
            // raises Checked and reloads the native values.
            MessageBoxResult resultMessage = MessageBox.Show(Res.ResContainer.WP7_WIRELESSMANAGER_WIFI_STATICIP_WARNING, Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_WARNING, MessageBoxButton.OKCancel);
            if (resultMessage == MessageBoxResult.OK)
            {
                // 주소 초기화 필요
                TextBoxWifiIp.Text = string.Empty;
                TextBoxWifiSubnet.Text = string.Empty;
                TextBoxWifiGateway.Text = string.Empty;
                TextBoxWifiDNS.Text = string.Empty;

                TextBoxWifiIp.IsEnabled = true;
                TextBoxWifiSubnet.IsEnabled = true;
                TextBoxWifiGateway.IsEnabled = true;
                TextBoxWifiDNS.IsEnabled = true;
            }
            else
            {
                CheckBoxDhcpmode.IsChecked = true;
            }
        }

        private bool CheckValidIpAddress(string IpAddr)
        {
            string[] strArr = new string[10];

            if (IpAddr.Length == 0)
                return false;

            strArr = IpAddr.Split('.');
            if (strArr.Length != 4)
                return false;

            for (int i = 0; i < 4; i++)
            {
                int number;
                if (!int.TryParse(strArr[i], out number))
                    return false;

                if (number < 0 || number > 255)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This is the same test, except that an empty string counts as valid here.
        /// </summary>
        private bool CheckValidOptionalAddress(string IpAddr)
        {
            string[] strArr = new string[10];

            if (IpAddr.Length == 0)
                return true;

            strArr = IpAddr.Split('.');
            if (strArr.Length != 4)
                return false;

            for (int i = 0; i < 4; i++)
            {
                int number;
                if (!int.TryParse(strArr[i], out number))
                    return false;

                if (number < 0 || number > 255)
                    return false;
            }

            return true;
        }

        private bool CheckIpChanges()
        {
            string sIp = "0.0.0.0";
            string sSubnet = "0.0.0.0";
            string sGateway = "0.0.0.0";
            string sDns = "0.0.0.0";
            string sWins = "0.0.0.0";
            bool bMode = true;

            Console.WriteLine("[WMGR] WiFi : CheckIpChanges : > WlanGetIpInfo()");
            Quavilor.Phone.Native.Con.WlanGetIpInfo(
                out sIp, out sSubnet, out sGateway, out sDns, out sWins, out bMode);
            Console.WriteLine("[WMGR] WiFi : CheckIpChanges : < WlanGetIpInfo()");

            if (TextBoxWifiIp.Text == sIp &&
                TextBoxWifiSubnet.Text == sSubnet &&
                TextBoxWifiGateway.Text == sGateway &&
                TextBoxWifiDNS.Text == sDns)
                return false;
            else
                return true;            
        }

        private void UpdateIpAdddr(bool bUpdateDhcp)
        {
            string sIp  = "0.0.0.0";
            string sSubnet  = "0.0.0.0";
            string sGateway  = "0.0.0.0";
            string sDns  = "0.0.0.0";
            string sWins  = "0.0.0.0";
            bool bMode  = true;

            {
                string sMac, sSsid;
                int iStatus, iRssi, iSecurity;

                Console.WriteLine("[WMGR] WiFi : IP : > WlanGetStatus()");
                // The status from this call is kept in iWlanStatus and later tested against 2 in
                // Done and 16 below.
                Quavilor.Phone.Native.Con.WlanGetStatus(out sMac, out sSsid, out iStatus, out iRssi, out iSecurity);
                Console.WriteLine("[WMGR] WiFi : IP : < WlanGetStatus()");

                Console.WriteLine("[WMGR] WiFi : IP : > WlanGetIpInfo()");
                Quavilor.Phone.Native.Con.WlanGetIpInfo(
                    out sIp, out sSubnet, out sGateway, out sDns, out sWins, out bMode);
                Console.WriteLine("[WMGR] WiFi : IP : < WlanGetIpInfo()");

                // 공통 상태 업데이트
                iWlanStatus = iStatus;
                bDhcpStatus = bMode;
            }

            // This branches on the native mode, not on the checkbox.
            if (bMode == true) // Dynamic IP Address
            {
                // Only the constructor's call sets the checkbox. The Checked handler passes false,
                // so setting the box here does not raise that handler from inside itself.
                if (bUpdateDhcp == true)
                {
                    CheckBoxDhcpmode.IsChecked = true;
                }
                TextBoxWifiIp.IsEnabled = false;
                TextBoxWifiSubnet.IsEnabled = false;
                TextBoxWifiGateway.IsEnabled = false;
                TextBoxWifiDNS.IsEnabled = false;

                // In DHCP mode the addresses are shown only when the status is at least 16, and
                // otherwise the boxes keep their earlier text. Static mode always shows them.
                if (iWlanStatus >= 16)
                {
                    TextBoxWifiIp.Text = sIp;                    // ip
                    TextBoxWifiSubnet.Text = sSubnet;            // subnet
                    TextBoxWifiGateway.Text = sGateway;          // gateway
                    TextBoxWifiDNS.Text = sDns;                  // dns
                }
            }
            else // Static IP Address
            {
                if (bUpdateDhcp == true)
                {
                    CheckBoxDhcpmode.IsChecked = false;
                }
                TextBoxWifiIp.IsEnabled = true;
                TextBoxWifiSubnet.IsEnabled = true;
                TextBoxWifiGateway.IsEnabled = true;
                TextBoxWifiDNS.IsEnabled = true;

                TextBoxWifiIp.Text = sIp;                    // ip
                TextBoxWifiSubnet.Text = sSubnet;            // subnet
                TextBoxWifiGateway.Text = sGateway;          // gateway
                TextBoxWifiDNS.Text = sDns;                  // dns
            }
        }

        /// <summary>
        /// This runs after DoWork finishes and navigates back without looking at e.
        /// </summary>
        private void backgroundWorkerIp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Console.WriteLine("[WMGR] WiFi : IP : >> backgroundWorkerIp_RunWorkerCompleted");

            // Hiding the indicator is queued on the dispatcher and not done inline.
            Dispatcher.BeginInvoke(delegate
            {
                Console.WriteLine("[WMGR] WiFi : IP : >> backgroundWorkerIp_RunWorkerCompleted BeginInvoke");
                progressIndIpAddr.Hide();
                Console.WriteLine("[WMGR] WiFi : IP : << backgroundWorkerIp_RunWorkerCompleted BeginInvoke");
            });

            Console.WriteLine("[WMGR] WiFi : IP : << backgroundWorkerIp_RunWorkerCompleted");
           
            // As in the other handlers, a failed GoBack is ignored.
            try { this.NavigationService.GoBack(); }
            catch (Exception ex) { }

        }

        // DO NOT ALLOW USING DIRECT UI HANDLING ON THIS THREAD !! 

        private void backgroundWorkerIp_DoWork(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("[WMGR] WiFi : IP : >> backgroundWorkerIp_DoWork");
            string Ip = "0.0.0.0";
            string Subnet = "0.0.0.0";
            string Gateway = "0.0.0.0";
            string Dns = "0.0.0.0";
            string Wins = "0.0.0.0";
            bool DhcpMode = true;

            // The dispatcher callback sets this flag once the values are copied, and the loop
            // below polls it.
            bool ReadyData = false;

            // The text boxes and checkbox belong to the UI thread, so their values are copied into
            // these captured locals through the dispatcher.
            Dispatcher.BeginInvoke(delegate
            {
                Console.WriteLine("[WMGR] WiFi : IP : >> backgroundWorkerIp_DoWork BeginInvoke");
                Ip = TextBoxWifiIp.Text;
                Subnet = TextBoxWifiSubnet.Text;
                Gateway = TextBoxWifiGateway.Text;
                Dns = TextBoxWifiDNS.Text;

                if (CheckBoxDhcpmode.IsChecked == true)
                {
                    DhcpMode = true;
                }
                else
                {
                    DhcpMode = false;
                }
                ReadyData = true;
                Console.WriteLine("[WMGR] WiFi : IP : << backgroundWorkerIp_DoWork BeginInvoke");
            });

            // The worker thread blocks here and checks every 100 ms until the UI-thread callback
            // has run.
            while (ReadyData == false)
            {
                Thread.Sleep(100);
                Console.WriteLine("[WMGR] WiFi : IP : << backgroundWorkerIp_DoWork check data");
            }
            
            // Set WiFi IP
            Quavilor.Phone.Native.Con.WlanSetIpInfo(
                Ip, Subnet, Gateway, Dns, Wins, DhcpMode);

            // add sleep to wait updating status
            System.Threading.Thread.Sleep(500);
            // This is reached after the 500 ms pause that follows the write, so completion and
            // GoBack come at least that long after WlanSetIpInfo returns.
            Console.WriteLine("[WMGR] WiFi : IP : << backgroundWorkerIp_DoWork");
        }

		/// <summary>
		/// Create appbar button & set language resource
		/// </summary>
		private void CreateAppBarButton()
		{
			// A new ApplicationBar replaces whatever the page had, so only these two buttons show.
			this.ApplicationBar = new ApplicationBar();

			// Common button 
			ApplicationBarIconButton appbottom_button_done = new ApplicationBarIconButton(new Uri("\\icons\\appbar.check.rest.png", UriKind.Relative));
			// Button labels come from the localized resource container.
			appbottom_button_done.Text = Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_DONE;
			appbottom_button_done.Click += new EventHandler(this.appbar_buttonDone_Click);
			this.ApplicationBar.Buttons.Add(appbottom_button_done);

			ApplicationBarIconButton appbottom_button_cancel = new ApplicationBarIconButton(new Uri("\\icons\\appbar.cancel.rest.png", UriKind.Relative));
			appbottom_button_cancel.Text = Res.ResContainer.WP7_WIRELESSMANAGER_COMMON_CANCEL;
			appbottom_button_cancel.Click += new EventHandler(this.appbar_buttonCancel_Click);
			this.ApplicationBar.Buttons.Add(appbottom_button_cancel);
		}

		//TextBox keyboard up
		private void TextWifiIp_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter moves focus down the list from IP to subnet, gateway and DNS. From DNS, focus
			// goes to the page.
			if (e.Key == Key.Enter)
			{
				if (sender == TextBoxWifiIp)
					TextBoxWifiSubnet.Focus();
				else if (sender == TextBoxWifiSubnet)
					TextBoxWifiGateway.Focus();
				else if (sender == TextBoxWifiGateway)
					TextBoxWifiDNS.Focus();
				else if (sender == TextBoxWifiDNS)
					this.Focus();
			}
		}
    }


}
