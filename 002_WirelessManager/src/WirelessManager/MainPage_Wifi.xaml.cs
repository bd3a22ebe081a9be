using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using System.Threading;
using System.IO.IsolatedStorage;
using Quavilor.Phone.Native;


using WirelessManager.Effects;
using WirelessManager.Res;

namespace WirelessManager
{
    /// <summary>
    /// 메인 페이지의 WiFi Pivot item code. 
    /// partial class로써 WiFi Pivot item에 대한 유틸성 코드 부분.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        public void UpdateWiFiStatus()
        {
            // Wifi Mode : Station mode
            System.String ipaddr = "0.0.0.0";
            System.String netmask = "0.0.0.0";
            System.String defgw = "0.0.0.0";
            System.String dns1 = "0.0.0.0";
            System.String dns2 = "0.0.0.0";
            System.Boolean dhcp = true;
            System.String macaddress;
            System.String ssid;
            int state;
            int c_chan;
            int freq;

            Console.WriteLine("[WMGR] WiFi : > WlanGetStatus()");
            // Called on the UI thread, both from the pivot switch and from the polling worker
            // through the Dispatcher.
            Con.WlanGetStatus(out macaddress, out ssid, out state, out c_chan, out freq);
            Console.WriteLine("[WMGR] WiFi : < WlanGetStatus()");

            // Update : Wifi State
            String old_state = TextBlockWifiStatus.Text;
            // The text is set only when it changes, which avoids a redundant layout pass every 2
            // seconds.
            if (old_state != ConvertStatus(state))
            {
                TextBlockWifiStatus.Text = ConvertStatus(state);
            }



            // Parsing macaddress
            string strMac = macaddress.Substring(0, 2) + ":";
            strMac += macaddress.Substring(2, 2) + ":";
            strMac += macaddress.Substring(4, 2) + ":";
            strMac += macaddress.Substring(6, 2) + ":";
            strMac += macaddress.Substring(8, 2) + ":";
            strMac += macaddress.Substring(10, 2);

            // Update : Wifi Mac
            String old_strMac = TextBlockWifiMac.Text;
            if (old_strMac != strMac)
            {
                TextBlockWifiMac.Text = strMac;
            }

            wlanStatus = state;

            // station 이상일 때 IP 업데이트
            if (state >= 16)
            {
                Console.WriteLine("[WMGR] WiFi : > WlanGetIpInfo()");
                Con.WlanGetIpInfo(out ipaddr, out netmask, out defgw, out dns1, out dns2, out dhcp);
                Console.WriteLine("[WMGR] WiFi : < WlanGetIpInfo()");

                // Update : IP
                if (TextBlockWifiIp.Text != ipaddr)
                {
                    TextBlockWifiIp.Text = ipaddr;
                }
            }
            else
            {
                // Update : IP
                if (TextBlockWifiIp.Text != "0.0.0.0")
                {
                    TextBlockWifiIp.Text = "0.0.0.0";
                }
            }
        }

        /// <summary>
        /// WiFi 상태 값을 표시 문자열로 변환해 줌.
        /// </summary>
        private string ConvertStatus(int status)
        {
            string textState = " ";
            // WiFi app은 AP mode를 지원하지 않으므로, 
            // station 모드에 대한 조건 만으로 판단

            if (status >= 16)
            {
                textState = ResContainer.WP7_WIRELESSMANAGER_WIFI_CONNECTED;
            }
            else if (status >= 2)
            {

                textState = ResContainer.WP7_WIRELESSMANAGER_WIFI_ON;//"사용 가능";
            }
            else
            {
                textState = ResContainer.WP7_WIRELESSMANAGER_WIFI_OFF;
            }
            return textState;
        }

        private void EditIp_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("[WMGR] WiFi : EditIp_Click(+)");
            try
            {
                this.NavigationService.Navigate(new Uri("/page_wifi/IpSetting.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
            }
            Console.WriteLine("[WMGR] WiFi : EditIp_Click(-)");
    
        }


        /// <summary>
        /// WiFi가 Auto on할때 기다리기 위한 thread
        /// </summary>
        private BackgroundWorker backgroundWorkerWifi;

        /// <summary>
        /// WiFi Staus 갱신을 위한 BackgroundWorker run
        /// </summary>
        public void RunWiFiCheckProc()
        {
            // background worker thread run
            if (backgroundWorkerWifi == null)
            {
                backgroundWorkerWifi = new BackgroundWorker();
                backgroundWorkerWifi.DoWork += new DoWorkEventHandler(backgroundWorkerWifi_DoWork);
                backgroundWorkerWifi.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerWifi_RunWorkerCompleted);

                backgroundWorkerWifi.WorkerReportsProgress = false;
                backgroundWorkerWifi.RunWorkerAsync();
            }


        }//void RunWiFiCheckProc()


        /// <summary>
        ///  BackgroundWorker 리턴 핸들러. 현재 아무 동작도 수행하지 않음.
        /// </summary>
        private void backgroundWorkerWifi_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }//backgroundWorkerWifi_RunWorkerCompleted

        /// <summary>
        /// BackgroundWorker 핸들러. WiFi Status 확인.
        /// </summary>
        private void backgroundWorkerWifi_DoWork(object sender, DoWorkEventArgs e)
        {
            // Endless loop: every 2 seconds it queues a status refresh onto the UI thread, but
            // only while the Wi-Fi pivot is selected. Because the loop never ends,
            // RunWorkerCompleted never fires.
            while (true)
            {
                // 화면 켜진 이후에 WiFi Pivit 등록에 따른 주기적인 Wifi 상태 확인
                // WiFi Pivot 상태 확인
                if (bWifiPivot)
                {
                    Console.WriteLine("[WMGR] WiFi : >> backgroundWorkerWifi_DoWork"); 
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.UpdateWiFiStatus();
                    });
                }//if (bWifiPivot)

              
                Thread.Sleep(2000);
            }



        }// private void backgroundWorkerWifi_DoWork(object sender, DoWorkEventArgs b)


    }
}
