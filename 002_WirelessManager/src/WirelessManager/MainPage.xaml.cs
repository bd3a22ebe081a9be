/*
 * Builds the main pivot page. At construction it reads registry switches under the WirelessManager
 * state key to disable or remove the Wi-Fi, call and network-profile pivots and individual APN
 * controls, and it blocks the back key until the page has loaded. Each time the page is navigated
 * to, it resets the GPRS busy flag, runs ConfigXML.exe to dump all GPRS profiles to a text file,
 * parses that XML to choose the edit or add label for the edit-APN button, and starts data loading
 * if it has not finished. Call-forwarding and call-waiting taps navigate only when the phone
 * reports network registration, and otherwise show an error box chosen by the returned status.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using Quavilor.Phone.Native;
using System.IO;
using System.Text;
using System.Collections.Generic;
using WirelessManager.Res;

using WirelessManager.Effects;
using System.Xml;

namespace WirelessManager
{
    /// <summary>
    /// 메인 페이지
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        // background worker
        private BackgroundWorker ActiveProfile_BackgroundWorker;

        // WiFi
        private int wlanStatus;
        /// <summary>
        /// Written on the UI thread by PivotWirelessManager_SelectionChanged and read by the Wi-Fi
        /// polling worker every two seconds to decide whether to queue a status refresh.
        /// </summary>
        private bool bWifiPivot;

        // 메인 페이지 로드 여부
        private bool isMaindPageLoaded = false;

        // Constructor
        public MainPage()
        {
            this.DataContext = App.DataProvider;
            this.InitializeComponent();
            // The two SetApplicationCondition calls must follow InitializeComponent, which assigns
            // the named pivot items and controls they disable or remove.
            this.SetApplicationCondition();
            this.SetApplicationCondition_APN();

            // orientation 변경시 핸들러
            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(MainPage_OrientationChanged);
            // Seeds the shared GlobalOrientation.lastOrientation with the page's starting
            // orientation before any OrientationChanged event can fire.
            GlobalOrientation.lastOrientation = this.Orientation;

            // MainPage 로드 되기 전에 뒤로가기 버튼 누르면 어플리케이션이 종료되는 것을 방지하기 위한 이벤트
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        /// <summary>
        /// MainPage 로드 완료 핸들러
        /// </summary>
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // From here on OnBackKeyPress stops cancelling the back key.
            this.isMaindPageLoaded = true;

            string doProcessFromTileFlip = null;
            // Only the exact value PivotItemCall changes the selection; a missing DefaultPivot key
            // or any other value leaves the pivot on its default item.
            if (this.NavigationContext.QueryString.TryGetValue("DefaultPivot", out doProcessFromTileFlip) && doProcessFromTileFlip.Equals("PivotItemCall"))
            {
                // The call pivot itself is selected, as the pivots before it may have been removed
                // in SetApplicationCondition.
                PivotWirelessManager.SelectedItem = PivotItemCall;
            }
        }

        /// <summary>
        /// 백버튼 핸들러 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Until MainPage_Loaded has set the flag, the back press is cancelled; after that the
            // event passes to the base handler unchanged. A null argument is passed through
            // without being touched.
            if (isMaindPageLoaded == false && e != null)
            {
                e.Cancel = true;
            }

            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// orientation 변경시 화면 효과 적용
        /// </summary>
        void MainPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            WirelessManagerOrientationHelper.EffectOrientationChanged(sender, e);
        }

        /// <summary>
        /// APN가 등록이 되어 있는지 확인 한다.
        /// </summary>
        /// <returns>true : APN 등록, false : APN 미등록</returns>
        private bool IsApnPresent()
        {

            // Stays false unless every step succeeds: both CanLaunchExe checks, opening the output
            // file, reading at least one byte and finding a profile in the parsed XML.
            bool isApnPresent = false;

            if (GPRSProfileList.CanLaunchExe(4))
            {
                // Set before ConfigXML.exe is launched and not cleared in this method.
                GPRSProfileList.SetBusyFlag(Constants.SM_BUSY);
                // The code below expects ConfigXML.exe to leave its answer in
                // SettingsManager_GprsOutputFile.txt, which is read only after the second
                // CanLaunchExe check passes.
                Win32.LaunchExe("\\windows\\ConfigXML.exe", "SM_GETALLGPRSPROFILES");
                if (GPRSProfileList.CanLaunchExe(5))
                {
                    string readDataInFile = null;

                    byte[] byBuff;
                    uint dwByteRead = 0;
                    uint dwFileSize = 0;
                    uint hFile = 0;
                    // hFile starts at 0 and is only used when the call leaves it non-zero, so a
                    // missing file simply yields no text.
                    Win32.CreateFile("\\windows\\SettingsManager_GprsOutputFile.txt", Win32.GENERIC_READ, Win32.FILE_SHARE_READ,
                        Win32.OPEN_EXISTING, Win32.FILE_ATTRIBUTE_NORMAL, out hFile);
                    if (hFile != 0) //core dll에 영향 줄이기 위해 판단하는 위치 변경-2011.07.12
                    {
                        Win32.GetFileSize(hFile, out dwFileSize);
                        byBuff = new byte[dwFileSize];

                        // byBuff is an out argument here, so the array decoded below is the one
                        // ReadFile hands back; the allocation above only gives the variable an
                        // initial value.
                        Win32.ReadFile(hFile, out byBuff, dwFileSize, out dwByteRead);//core dll에 영향 줄이기 위해 판단하는 위치 변경-2011.07.12
                        if (dwByteRead > 0)//core dll에 영향 줄이기 위해 판단하는 위치 변경-2011.07.12
                        {
                            // Decodes every byte except the last one: a 120-byte buffer is decoded
                            // from bytes 0 to 118. This runs only when ReadFile reported at least
                            // one byte.
                            readDataInFile = System.Text.Encoding.UTF8.GetString(byBuff, 0, byBuff.Length - 1);
                        }

                        // The handle is closed only on the path where it was opened, after
                        // reading.
                        Win32.CloseHandle(hFile);
                    }
                    // readDataInFile is still null when the file could not be opened or no bytes
                    // were read, which leaves the result false.
                    if (readDataInFile != null)
                    {
                        isApnPresent = this.QueryResponseContainsProfiles(readDataInFile);
                    }
                }
            }
            return isApnPresent;
        }

        /// <summary>
        /// APN가 등록이 되어 있는지 확인 한다.
        /// </summary>
        /// <param name="result">쿼리 응답</param>
        /// <returns>true : APN 등록, false : APN 미등록</returns>
        private bool QueryResponseContainsProfiles(string result)
        {

            bool isApnPresent = false;

            // XmlReader.Read throws XmlException on malformed text; nothing here catches it, so
            // such an exception reaches IsApnPresent and OnNavigatedTo.
            XmlReader reader = XmlReader.Create(new StringReader(result));
            // Walks the document node by node and stops at the first profile found; if the end of
            // the text is reached first, the result stays false.
            while (reader.Read())
            {

                if (reader.Name == "characteristic" && reader.Depth == 2 && reader.NodeType == XmlNodeType.Element)
                {
                    reader.MoveToFirstAttribute();
                    reader.Value.Replace("@WAP", "");
                }

                if (reader.Name == "parm" && reader.AttributeCount == 2)
                {

                    string attributeName = reader.GetAttribute("name");

                    if (attributeName.ToUpper() == "AUTHTYPE")
                    {
                        reader.GetAttribute("value");
                    }
                    else if (attributeName.ToUpper() == "USERNAME")
                    {
                        reader.GetAttribute("value");
                    }
                    else if (attributeName.ToUpper() == "PASSWORD")
                    {
                        reader.GetAttribute("value");
                    }
                    else if (attributeName.ToUpper() == "GPRSINFOACCESSPOINTNAME")
                    {
                        reader.GetAttribute("value");
                    }
                    else if (attributeName.ToUpper() == "ALWAYSON")
                    {
                        reader.GetAttribute("value");
                    }
                }

                // A closing characteristic tag at depth 3, the fourth nesting level counting the
                // root as depth 0, is the only thing that marks a profile as present. A
                // self-closing characteristic element produces no EndElement node, so it does not
                // count.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "characteristic" && reader.Depth == 3)
                {
                    isApnPresent = true;
                    break;
                }
            }

            return isApnPresent;
        }

        /// <summary>
        /// 페이지 선택 변경 핸들러
        /// </summary>
        private void PivotWirelessManager_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting the Wi-Fi pivot refreshes its status at once, then makes sure the polling
            // worker exists; RunWiFiCheckProc starts that worker only the first time, so later
            // selections just turn polling back on through bWifiPivot.
            if (PivotWirelessManager.SelectedItem == PivotItemWifi)
            {
                this.UpdateWiFiStatus();
                this.RunWiFiCheckProc();

                bWifiPivot = true;
            }
            else
            {
                // wifi pivot 체크
                bWifiPivot = false;
            }
        }

        /// <summary>
        /// 어플리케이션 활성화 여부를 설정
        /// </summary>
        private void SetApplicationCondition()
        {
            Console.WriteLine("[WMGR] DataProvider : SetApplicationCondition(+)");

            uint dwWirelessManagerOn = 0;
            // Any value other than exactly 1, for example 0 or 2, leaves all three pivot items
            // visible but disabled; the later PivotWifi and PivotCall checks can still remove two
            // of them.
            dwWirelessManagerOn = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "WirelessManagerOn");
            Console.WriteLine("[WMGR] MainPage : REG_szWirelessManagerOn : {0}", dwWirelessManagerOn);
            if (dwWirelessManagerOn != 1)
            {
                PivotItemWifi.IsEnabled = false;
                PivotItemCall.IsEnabled = false;
                PivotItemNetworkProfile.IsEnabled = false;
            }
            // PivotWifi
            uint dwPivotWifi = 0;
            // The Wi-Fi pivot is kept only when PivotWifi is exactly 1.
            dwPivotWifi = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "PivotWifi");
            Console.WriteLine("[WMGR] MainPage : REG_szPivotWifi : {0}", dwPivotWifi);
            if (dwPivotWifi != 1)
            {
                PivotWirelessManager.Items.Remove(PivotItemWifi);
            }

            // PivotCall
            uint dwPivotCall = 0;
            dwPivotCall = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "PivotCall");
            Console.WriteLine("[WMGR] MainPage : REG_szPivotCall : {0}", dwPivotCall);
            // Same exact-1 rule as PivotWifi; any other value removes the call pivot from the
            // pivot's items.
            if (dwPivotCall != 1)
            {
                PivotWirelessManager.Items.Remove(PivotItemCall);
            }
            Console.WriteLine("[WMGR] MainPage : SetApplicationCondition(-)");
        }



        /// <summary>
        /// APN 가능 여부를 설정
        /// </summary>
        private void SetApplicationCondition_APN()
        {
            Console.WriteLine("[WMGR] MainPage : SetApplicationCondition_APN(+)");

            uint dwPivotAPN = 0;
            uint dwApnAutomaticApnUI = 0;
            uint dwApnActiveApnUI = 0;
            uint dwApnEditApnUI = 0;

            dwPivotAPN = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "PivotApn");
            dwApnAutomaticApnUI = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "ApnAutomaticApnUI");
            dwApnActiveApnUI = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "ApnActiveApnUI");
            dwApnEditApnUI = App.DataProvider.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, "System\\State\\Quavilor\\Phone\\WirelessManager", "ApnEditApnUI");
            Console.WriteLine("[WMGR] MainPage : dwPivotAPN : {0}", dwPivotAPN);
            Console.WriteLine("[WMGR] MainPage : dwApnAutomaticApnUI : {0}", dwApnAutomaticApnUI);
            Console.WriteLine("[WMGR] MainPage : dwApnActiveApnUI : {0}", dwApnActiveApnUI);
            Console.WriteLine("[WMGR] MainPage : dwApnEditApnUI : {0}", dwApnEditApnUI);

            // The APN switches use the opposite test from SetApplicationCondition: only 0 turns a
            // feature off, so a value of 2 keeps it, whereas PivotWifi set to 2 removes the Wi-Fi
            // pivot.
            if (dwPivotAPN == 0)
            {
                // APN 자체를 비허용
                PivotWirelessManager.Items.Remove(PivotItemNetworkProfile);
            }

            // With this switch at 0 the user cannot change the automatic-APN toggle, so its
            // handlers cannot run from user input.
            if (dwApnAutomaticApnUI == 0)
            {
                // Automatic APN 허용/비허용
                // 경우2) Network Profile chagne 를 비허용하고,
                //         Activation Profile 을 허용
                NeworkProfile_ToggleSwitch.IsEnabled = false;
            }

            // ActiveProfile.IsEnabled is also written by the automatic-APN toggle's Checked and
            // Unchecked handlers, so a later toggle change overrides this value.
            if (dwApnActiveApnUI == 0)
            {
                // Network Profile mode change
                ActiveProfile.IsEnabled = false;
            }

            if (dwApnEditApnUI == 0)
            {
                // Activation Profile 중에서  Edit APN을 허용/비허용
                // Removes the access point entry from the list, so EditApn_Click cannot be
                // reached.
                MainListBox_NetworkProfile.Items.Remove(List_EditAPN);
            }

            Console.WriteLine("[WMGR] MainPage : SetApplicationCondition_APN(-)");
        }

        /// <summary>
        /// 네트워크 오류에 따른 메시지 박스 출력
        /// </summary>   
        public void CallMessageBox(uint dwStatus)
        {
            // Each branch tests equality with one status constant rather than testing bits, so a
            // status that combines two of them matches no branch and is only logged.
            if (dwStatus == App.SN_PHONENOSIM_BITMASK)
            {
                Console.WriteLine("[WMGR] MainPage : CallMessageBox : SN_PHONENOSIM_BITMASK");
                MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR_SIM, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
            }
            else if (dwStatus == App.SN_PHONERADIOOFF_BITMASK)
            {
                Console.WriteLine("[WMGR] MainPage : CallMessageBox : SN_PHONERADIOOFF_BITMASK");
                MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR_FLIGHTMODE, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
            }
            else if (dwStatus == App.SN_PHONENOSERVICE_BITMASK)
            {
                Console.WriteLine("[WMGR] MainPage : CallMessageBox : SN_PHONENOSERVICE_BITMASK");
                MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR_NOSERVICE, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
            }
            else if (dwStatus == App.SN_PHONESEARCHINGFORSERVICE_BITMASK)
            {
                Console.WriteLine("[WMGR] MainPage : CallMessageBox : SN_PHONESEARCHINGFORSERVICE_BITMASK");
                MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR_SEARCHING, ResContainer.WP7_WIRELESSMANAGER_COMMON_ERROR, MessageBoxButton.OK);
            }
            else
            {
                Console.WriteLine("[WMGR] MainPage : CallMessageBox : nothing");

            }

        }


        /// <summary>
        /// About 클릭 핸들러
        /// </summary>
        private void ContextAbout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A navigation exception is caught and ignored, leaving the user on the main page.
                this.NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on every arrival at the page, including a return from the APN list, so the edit-APN
        /// button label is recomputed from a fresh ConfigXML.exe query each time.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Resetting the flag here, ahead of IsApnPresent, undoes the SM_BUSY left by the
            // previous check.
            GPRSProfileList.SetBusyFlag(Constants.SM_NOTBUSY);

            if (IsApnPresent())
            {
                EditAPN.Content = ResContainer.WP7_WIRELESSMANAGER_APN_EDIT_APN_BUTTON;
            }
            else
            {
                EditAPN.Content = ResContainer.WP7_WIRELESSMANAGER_APN_EDIT_APN_BUTTON_ADD;
            }

            // 데이터 로딩이 완료되지 않으면 다시 로딩 시작
            if (!App.DataProvider.IsDataLoaded)
            {
                // ActiveProfile_BackgroundWorker_DoWork waits on IsDataLoaded before it navigates
                // to the profile list.
                App.DataProvider.LoadData();
            }
        }

        /// <summary>
        /// 착신 전환 페이지 이동
        /// </summary>
        private void stackPannelForwarding_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Console.WriteLine("[WMGR] >> stackPannelForwarding_MouseLeftButtonUp(+)");

            uint isRegisteredToNetwork = 0;
            // 1 means registered; any other value is handed unchanged to CallMessageBox, which
            // shows a box only for the four known status constants.
            isRegisteredToNetwork = App.DataProvider.isRegisteredToNetwork();

            if (isRegisteredToNetwork == 1)
            {
                try
                {
                    this.NavigationService.Navigate(new Uri("/page_call/Subpage_Forwarding.xaml", UriKind.Relative));
                }
                catch (Exception) { }
            }
            else
            {
                this.CallMessageBox(isRegisteredToNetwork);
            }

            Console.WriteLine("[WMGR] << stackPannelForwarding_MouseLeftButtonUp(-)");
        }

        /// <summary>
        /// 통화 대기 페이지 이동
        /// </summary>
        private void stackPannelWating_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Console.WriteLine("[WMGR] >> stackPannelWating_MouseLeftButtonUp(+)");
            uint isRegisteredToNetwork = 0;
            isRegisteredToNetwork = App.DataProvider.isRegisteredToNetwork();

            if (isRegisteredToNetwork == 1)
            {
                try
                {
                    this.NavigationService.Navigate(new Uri("/page_call/Subpage_Waiting.xaml", UriKind.Relative));
                }
                catch (Exception) { }
            }
            else
            {
                this.CallMessageBox(isRegisteredToNetwork);
            }

            Console.WriteLine("[WMGR] << stackPannelWating_MouseLeftButtonUp(-)");
        }

        /// <summary>
        /// 터치 시작시 화면 표시 효과
        /// </summary>
        private void stackPannelForwarding_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            WirelessManagerEffectHelper.EffectListBoxPressed(sender);
        }

        /// <summary>
        /// 터치 종료시 화면 표시 효과
        /// </summary>
        private void stackPannelForwarding_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            WirelessManagerEffectHelper.EffectListBoxReleased(sender);
        }

        /// <summary>
        /// 터치 시작시 화면 표시 효과
        /// </summary>
        private void stackPannelWating_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            WirelessManagerEffectHelper.EffectListBoxPressed(sender);
        }

        /// <summary>
        /// 터치 종료시 화면 표시 효과
        /// </summary>
        private void stackPannelWating_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            WirelessManagerEffectHelper.EffectListBoxReleased(sender);
        }
    }
}
