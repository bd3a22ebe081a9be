using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using WirelessManager.Res;
using System.IO;
using System.Xml;
using Quavilor.Phone.Native;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace WirelessManager
{
    public partial class GPRSProfileList : PhoneApplicationPage
    {
        // for timer
        DispatcherTimer timerForGprsSettings = null;
        /// <summary>
        /// Each timer polls the shared busy flag for one export; OnNavigatedFrom stops and drops
        /// any that are still running.
        /// </summary>
        DispatcherTimer timerForProxySettings = null;
        DispatcherTimer timerForMMSSettings = null;


        public GPRSProfileList()
        {
            // Clears the shared busy flag to 0 so a value left set elsewhere does not make
            // CanLaunchExe wait its full 15 seconds.
            InitializeComponent();
            
            // Set the BusyFlag to 0
            SetBusyFlag(Constants.SM_NOTBUSY);

            // The application bar is built on Loaded and kept hidden until the first GPRS export
            // has been read.
            this.Loaded += new RoutedEventHandler(OnGprsProfileListPageLoaded);
        }

        private void OnGprsProfileListPageLoaded(object sender, RoutedEventArgs e)
        {
            BuildApplicationBar();
        }
        private void BuildApplicationBar()
        {
            // Create Application Bar
            if (this.ApplicationBar == null)
            {
                /// Add fixed buttons
                this.ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
                Microsoft.Phone.Shell.ApplicationBarIconButton Button_Add = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("icons/appbar.add.rest.png", UriKind.Relative));
                Button_Add.Text = ResContainer.WP7_WIRELESSMANAGER_APN_ADD;
                Button_Add.Click += new EventHandler(this.OnAppBarAddButtonClick);
                this.ApplicationBar.Buttons.Add(Button_Add);

                Microsoft.Phone.Shell.ApplicationBarIconButton Button_Delete = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("icons/appbar.delete.rest.png", UriKind.Relative));
                Button_Delete.Text = ResContainer.WP7_WIRELESSMANAGER_APN_DELETE;
                Button_Delete.Click += new EventHandler(this.OnAppBarDeleteButtonClick);
                this.ApplicationBar.Buttons.Add(Button_Delete);
            }
            //At initial page Loading, hide Application bar
            this.ApplicationBar.IsVisible = false;
        }

        // When page is navigated to set data context to selected item in list
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Clears the whole shared phone state, including the selected, proxy and MMS profiles
            // stored here for the edit page, so that State.Add does not meet a key left from a
            // previous visit.
            ClearPhoneState();
            
            /* Start the progress bar */
            DisplayBusyInformation();

            /* Bind Items to LitBox */
            listBoxGPRSSettings.ItemsSource = GPRSSettingsList;
            // Starts the export; the list is filled later in OnGprsSettingTimerTick once the tool
            // clears the busy flag.
            AddGPRSSettingsToLB();

            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stop the timers 
            if (timerForGprsSettings != null)
            {
                // Stopping the timers keeps a tick from running after the page has left, where it
                // could read files or navigate again.
                timerForGprsSettings.Stop();
                timerForGprsSettings = null;
            }

            if (timerForProxySettings != null)
            {
                timerForProxySettings.Stop();
                timerForProxySettings = null;
            }

            if (timerForMMSSettings != null)
            {
                timerForMMSSettings.Stop();
                timerForMMSSettings = null;
            }
            
            if (this.ApplicationBar != null)
            {
                // The bar is shown again only after the next export completes.
                this.ApplicationBar.IsVisible = false;
            }
            
            base.OnNavigatedFrom(e);
        }
        
        private void ClearPhoneState()
        {
            PhoneApplicationService.Current.State.Clear();
        }

        private void GetMMSSettings()
        {
            // Launch exe to get the MMS Profile settigns
            if (CanLaunchExe() == true)
            {
                // The flag is set before launch so the first tick sees the tool as busy even if it
                // has not started yet.
                SetBusyFlag(Constants.SM_BUSY);
                Win32.LaunchExe("\\windows\\ConfigXML.exe", "SM_GETALLMMSPROFILES");
            
                // Setup a timer 
                timerForMMSSettings = new DispatcherTimer();
                timerForMMSSettings.Interval = TimeSpan.FromMilliseconds(200);
                timerForMMSSettings.Tick += new EventHandler(OnMMSSettingTimerTick);
                timerForMMSSettings.Start();
            }
        }
        
        /* This add the GPRS Profiles to the 'GPRSSettingsList', which is binded to the 
         * 'listBoxGPRSSettings'
         */
        private void AddGPRSSettingsToLB()
        {
            // CanLaunchExe blocks the UI thread for up to 15 seconds; if the tool stays busy,
            // nothing is launched and the progress bar keeps running.
            if (CanLaunchExe() == true)
            {
                SetBusyFlag(Constants.SM_BUSY);
                // The tool writes both the GPRS and MMS output files; the tick handler reads both
                // once the flag drops.
                Win32.LaunchExe("\\windows\\ConfigXML.exe", "SM_GETALLGPRSMMSPROFILES");

                // Setup a timer 
                timerForGprsSettings = new DispatcherTimer();
                timerForGprsSettings.Interval = TimeSpan.FromMilliseconds(200);
                timerForGprsSettings.Tick += new EventHandler(OnGprsSettingTimerTick);
                timerForGprsSettings.Start();
            }
            
            return;
        }

        // Update GPRS setting profiles
        private bool UpdateGprsSetting()
        {
            // Returns true whenever any bytes were read, even if parsing finds no profiles.
            bool foundProfiles = false;
            string resultFromOutputFile = null;
            
            byte[] resultFromRead;
            uint bytesRead = 0;
            uint outputFileSize = 0;
            uint inputFileHandle = 0;

            // Open the output file for reading
            Win32.CreateFile("\\windows\\SettingsManager_GprsOutputFile.txt",
                Win32.GENERIC_READ, Win32.FILE_SHARE_READ, Win32.OPEN_EXISTING,
                Win32.FILE_ATTRIBUTE_NORMAL, out inputFileHandle);

            // Read the result from the output file
            if (inputFileHandle != 0)
            {
                // The buffer is sized from the whole file; an empty file gives bytesRead 0, so
                // nothing is parsed.
                Win32.GetFileSize(inputFileHandle, out outputFileSize);
                resultFromRead = new byte[outputFileSize];

                Win32.ReadFile(inputFileHandle, out resultFromRead, outputFileSize, out bytesRead);
                if (bytesRead > 0)
                {
                    // The last byte is dropped as a terminator; for a 120-byte file, bytes 0 to
                    // 118 are decoded.
                    resultFromOutputFile = UTF8Encoding.UTF8.GetString(resultFromRead, 0, resultFromRead.Length - 1);
                }

                // Close all the Handles
                Win32.CloseHandle(inputFileHandle);
            }

            // A null result means the file was missing or empty; the list is then left as it was.
            if (resultFromOutputFile != null)
            {
                // Result from the output file
                ParseAndPopulateGPRSProfiles(resultFromOutputFile);
                foundProfiles = true;
            }
            
            return foundProfiles;
        }

        private void OnGprsSettingTimerTick(object sender, EventArgs e)
        {
            UInt32 flag = Constants.SM_BUSY;
            bool foundProfiles = false;
            
            /* Check the BusyFlag - EXE is still doing I/O operation */
            Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_BUSY_FLAG, out flag);
            // Any value other than 1 counts as finished, so a tick can also end the wait when the
            // flag was never set.
            if (flag == Constants.SM_BUSY) 
                return;

            // Finally stop the timer
            (sender as DispatcherTimer).Stop();

            // The MMS list is cleared before reloading, because ParseAndPopulateMMSProfiles only
            // appends.
            if (MMSSettingsList.Count > 0)
                MMSSettingsList.Clear();

            // Get the MMS Settings
            UpdateMMSSetting();

            // Parse and Populate GPRS Settings
            foundProfiles = UpdateGprsSetting();
            // A failed read offers one retry with a 4-second wait, using the GPRS-only export, and
            // restarts the same timer.
            if (foundProfiles == false)
            {
                // No profile found 
                // Can make mistake if read too fast before configdm update the file
                // Sometimes even only return System entry, so try to give one more chance
                MessageBoxResult result = MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_APN_NOPROFFOUND_MSG, 
                                                          ResContainer.WP7_WIRELESSMANAGER_APN_NOPROFFOUND, 
                                                          MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                { 
                    if (CanLaunchExe(4) == true)
                    {
                        SetBusyFlag(Constants.SM_BUSY);
                        // This export is GPRS only, so the next tick reads the MMS list again from
                        // the file the first export wrote.
                        Win32.LaunchExe("\\windows\\ConfigXML.exe", "SM_GETALLGPRSPROFILES");

                        // Setup the timer again
                        timerForGprsSettings.Start();
                    }
                    else
                    {
                        HideBusyInformation();
                    }
                }
                else
                {
                    // No retry: the busy display ends with the list as it is.
                    HideBusyInformation();
                }
            }

            // Show the Application bar
            if (this.ApplicationBar != null)
            {
                // The bar is shown even when no profile was found and the retry was declined.
                this.ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Rebuilds GPRSSettingsList from the export. Depth 2 characteristics open a profile, and a
        /// depth 3 end tag closes one. Parm values found in between are held in the locals until
        /// then.
        /// </summary>
        private void ParseAndPopulateGPRSProfiles(string result)
        {
            string connName = "";
            string gprsAPN = "";
            string user = "";
            string password = "";
            string authType = "";
            string alwaysOn = "";

            // Clear ObservableCollection items
            if (GPRSSettingsList.Count > 0)
                GPRSSettingsList.Clear();
            
            // Hide Busy Information
            HideBusyInformation();

            // Create stream Reader
            XmlReader reader = System.Xml.XmlReader.Create(new StringReader(result));

            // Parse XML and fill the list boxes
            while (reader.Read())
            {
                // MoveToFirstAttribute takes the first attribute as the profile name, so the name
                // must come first in the element.
                if (reader.Name == "characteristic" && reader.Depth == 2 &&
                    reader.NodeType == XmlNodeType.Element)
                {
                    // New Connection name
                    reader.MoveToFirstAttribute();
                    // "@WAP" is removed so the name matches the APN names in the MMS and proxy
                    // lists; for example, "inet@WAP" becomes "inet".
                    connName = reader.Value.Replace("@WAP", "");                    
                }

                // Only parms with exactly two attributes (name and value) are read here.
                if (reader.Name == "parm" && reader.AttributeCount == 2)
                {
                    string attribValue = reader.GetAttribute("name");
                    if (attribValue.ToUpper() == "AUTHTYPE")
                    {
                        authType = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "USERNAME")
                    {
                        user = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "PASSWORD")
                    {
                        password = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "GPRSINFOACCESSPOINTNAME")
                    {
                        gprsAPN = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "ALWAYSON")
                    {
                        alwaysOn = reader.GetAttribute("value");
                    }
                }

                // An entry is added on each depth 3 end tag, so a profile with two nested depth 3
                // characteristics adds two entries, and the second has the fields cleared by the
                // first.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "characteristic"
                    && reader.Depth == 3)
                {
                    // End just fill in the ListBox ITEMS
                    GPRSConItems conItem;

                    // ALWAYSON "1" marks an internet profile; the others are split by whether an
                    // MMS profile uses the name.
                    if (alwaysOn == "1")
                    { 
                        // It is Internet setting
                        conItem = new GPRSConItems(connName,
                                                   false,
                                                   gprsAPN,
                                                   user,
                                                   password,
                                                   authType,
                                                   alwaysOn,
                                                   Constants.ProfileTypeInternet);                        
                    }
                    else
                    {
                        // It is MMS or other setting
                        // the MMS attributes are filled from the corresponding MMS list
                        // in FillProxyAndMMSCOfSelectedGprsProfile();                    
                        if (IsApnUsedByMMSProfile(connName))
                        {
                            // The MMS list must be filled before this check;
                            // OnGprsSettingTimerTick calls UpdateMMSSetting first for that reason.
                            conItem = new GPRSConItems(connName,
                                                       false,
                                                       gprsAPN,
                                                       user,
                                                       password,
                                                       authType,
                                                       alwaysOn,
                                                       Constants.ProfileTypeMMS);                            
                        }
                        else 
                        {
                            conItem = new GPRSConItems(connName,
                                                       false,
                                                       gprsAPN,
                                                       user,
                                                       password,
                                                       authType,
                                                       alwaysOn,
                                                       Constants.ProfileTypeOther);                            
                        }
                    }
                    // Add it to Collection
                    GPRSSettingsList.Add(conItem);
                    // Clear all temporary holding
                    connName = "";
                    gprsAPN = "";
                    user = "";
                    password = "";
                    authType = "";
                    alwaysOn = "";
                }
            }
        }
        
        /// <summary>
        /// Case-sensitive exact match against the MMS ApnName values.
        /// </summary>
        private bool IsApnUsedByMMSProfile(string connName)
        {
            bool found = false;
            foreach (MMSConItems item in MMSSettingsList)
            {
                if (item.ApnName == connName)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        private void OnListBoxGPRSSettingsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex becomes -1 when the list is cleared, and this event fires for that
            // too.
            if (listBoxGPRSSettings.SelectedIndex == -1)
                return;

            /* Start the progress bar */
            DisplayBusyInformation();
            
            // Save the selected item in the Phone State
            selectedGprsItem =  GPRSSettingsList[listBoxGPRSSettings.SelectedIndex];
            // State.Add throws on a duplicate key; OnNavigatedTo clears State first so a second
            // selection after coming back works.
            PhoneApplicationService.Current.State.Add("selectedGprsProfile", selectedGprsItem);

            // A GUID-named profile can be viewed but not edited; the edit page still opens
            // read-only after this message.
            if (Utils.IsGuid(selectedGprsItem.ConnName) == true)
            {
                MessageBox.Show(ResContainer.WP7_WIRELESSMANAGER_APN_CANNOTEDITPROFILE, 
                                ResContainer.WP7_WIRELESSMANAGER_APN_CANNOTEDITPROFILE_TITLE,
                                MessageBoxButton.OK);
            }

            /* From this point onwards, Get the proxy settings so the Proxy and MMSC settings are available
             * when the user decides to edit the selected GPRS setting
             */
            if (ProxySettingsList.Count > 0)
                ProxySettingsList.Clear();

            // The proxy and MMS export must finish before the edit page opens, so navigation waits
            // for OnProxySettingTimerTick.
            if (CanLaunchExe() == true)
            {
                SetBusyFlag(Constants.SM_BUSY);
                Win32.LaunchExe("\\windows\\ConfigXML.exe", "SM_GETPROXYANDMMSPROFILES");

                // Setup a timer 
                timerForProxySettings = new DispatcherTimer();
                timerForProxySettings.Interval = TimeSpan.FromMilliseconds(200);
                timerForProxySettings.Tick += new EventHandler(OnProxySettingTimerTick);
                timerForProxySettings.Start();
            }
        }
        
        private void DisplayBusyInformation()
        {
            /* Start the progress bar */
            perfProgressBar.IsIndeterminate = true;

            /* Disable the List Box */
            listBoxGPRSSettings.IsEnabled = false;           
        }
        
        private void HideBusyInformation()
        {
            perfProgressBar.IsIndeterminate = false;
            listBoxGPRSSettings.IsEnabled = true;           
        }

        private void UpdateProxySetting()
        {
            string resultFromOutputFile = null;

            byte[] resultFromRead;
            uint bytesRead = 0;
            uint outputFileSize = 0;
            uint inputFileHandle = 0;

            // Open the output file for reading
            Win32.CreateFile("\\windows\\SettingsManager_ProxyOutputFile.txt",
                Win32.GENERIC_READ, Win32.FILE_SHARE_READ, Win32.OPEN_EXISTING,
                Win32.FILE_ATTRIBUTE_NORMAL, out inputFileHandle);

            // Read the result from the output file
            if (inputFileHandle != 0)
            {
                Win32.GetFileSize(inputFileHandle, out outputFileSize);
                resultFromRead = new byte[outputFileSize];

                Win32.ReadFile(inputFileHandle, out resultFromRead, outputFileSize, out bytesRead);
                if (bytesRead > 0)
                {
                    // Same layout as the GPRS file: the final byte is dropped before decoding.
                    resultFromOutputFile = UTF8Encoding.UTF8.GetString(resultFromRead, 0, resultFromRead.Length - 1);
                }

                // Close all the Handles
                Win32.CloseHandle(inputFileHandle);
            }

            if (resultFromOutputFile != null)
            {
                // Result from the output file
                ParseAndPopulateProxyProfiles(resultFromOutputFile);
            }
        }

        private void OnProxySettingTimerTick(object sender, EventArgs e)
        {
            UInt32 flag = Constants.SM_BUSY;

            /* Check the BusyFlag - EXE is still doing I/O operation */
            Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_BUSY_FLAG, out flag);
            if (flag == Constants.SM_BUSY)
                return;

            // Finally stop the timer
            (sender as DispatcherTimer).Stop();

            // Parse and Populate Proxy settings
            UpdateProxySetting();

            // The MMS list is cleared before reloading, because ParseAndPopulateMMSProfiles only
            // appends.
            if (MMSSettingsList.Count > 0)
                MMSSettingsList.Clear();

            // Also get the MMS Settings
            UpdateMMSSetting();

            // This must run after both lists are reloaded, because matching is done by ApnName
            // against the selected profile.
            FillProxyAndMMSCOfSelectedGprsProfile();
        }

        private void UpdateMMSSetting()
        {
            string resultFromOutputFile = null;

            byte[] resultFromRead;
            uint bytesRead = 0;
            uint outputFileSize = 0;
            uint inputFileHandle = 0;

            // Open the output file for reading
            Win32.CreateFile("\\windows\\SettingsManager_MMSOutputFile.txt",
                Win32.GENERIC_READ, Win32.FILE_SHARE_READ, Win32.OPEN_EXISTING,
                Win32.FILE_ATTRIBUTE_NORMAL, out inputFileHandle);

            // Read the result from the output file
            if (inputFileHandle != 0)
            {
                Win32.GetFileSize(inputFileHandle, out outputFileSize);
                resultFromRead = new byte[outputFileSize];

                Win32.ReadFile(inputFileHandle, out resultFromRead, outputFileSize, out bytesRead);
                if (bytesRead > 0)
                {
                    // Same layout as the other output files: the final byte is dropped.
                    resultFromOutputFile = UTF8Encoding.UTF8.GetString(resultFromRead, 0, resultFromRead.Length - 1);
                }

                // Close all the Handles
                Win32.CloseHandle(inputFileHandle);
            }

            if (resultFromOutputFile != null)
            {
                // Result from the output file
                ParseAndPopulateMMSProfiles(resultFromOutputFile);
            }
        }

        private void OnMMSSettingTimerTick(object sender, EventArgs e)
        {
            UInt32 flag = Constants.SM_BUSY;

            /* Check the BusyFlag - EXE is still doing I/O operation */
            Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_BUSY_FLAG, out flag);
            if (flag == Constants.SM_BUSY)
                return;

            // Finally stop the timer
            (sender as DispatcherTimer).Stop();

            if (MMSSettingsList.Count > 0)
                MMSSettingsList.Clear();

            // Parse and Populate MMS settings
            UpdateMMSSetting();
        }

        private void FillProxyAndMMSCOfSelectedGprsProfile()
        {
            //
            // Depending upon the selected Gprs Profile, get the Proxy and MMSC settings
            // and save them in the phone state, so that they are available in the 
            // GPRS Edit page
            // Match profiles based on ApnName of the Proxy or MMSC and the connName of selected GPRS APN
            //
            ProxyConItems matchingProxyProfile = null;
            MMSConItems matchingMmsProfile = null;
            
            // selectedGprsItem is null if no selection has been made since the last navigation to
            // the edit page.
            if (selectedGprsItem == null)
            {
                return;
            }

            // Searching for the intended Proxy profile
            foreach (ProxyConItems Item in ProxySettingsList)
            {
                if (Item.ApnName == selectedGprsItem.ConnName)
                {
                    matchingProxyProfile = Item;
                   
                    break;
                }
            }

            if (matchingProxyProfile != null)
            {
                // Only a match is stored; the edit page gets no key when there is no match.
                PhoneApplicationService.Current.State.Add("matchingProxyProfile", matchingProxyProfile);
            }

            // Searching for the intended MMS profile
            foreach (MMSConItems Item in MMSSettingsList)
            {
                if (Item.ApnName == selectedGprsItem.ConnName)
                {
                    matchingMmsProfile = Item;

                    break;
                }
            }

            if (matchingMmsProfile != null)
            {
                PhoneApplicationService.Current.State.Add("matchingMMSProfile", matchingMmsProfile);
            }

            // Reset so that a later proxy tick cannot navigate again for the same selection.
            selectedGprsItem = null;

            // Page navigate to the GPRS edit page
            try
            {
                // Navigate may throw if a navigation is already in progress; the error is ignored
                // and the page stays.
                NavigationService.Navigate(new Uri("/page_profile/GPRSConnEdit.xaml?IsReadOnlyMode=1", UriKind.Relative));
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Appends to MMSSettingsList without clearing it; callers clear it first. Depth 3
        /// characteristics mark each MMS profile.
        /// </summary>
        private void ParseAndPopulateMMSProfiles(string result)
        {
            string connName = "";
            string mmsAPN = "";
            string proxyIp = "";
            string messageSize = "";
            string mmscAddress = "";

            // Create stream Reader
            XmlReader reader = System.Xml.XmlReader.Create(new StringReader(result));

            // Parse the profiles
            while (reader.Read())
            {
                if (reader.Name == "characteristic" && reader.Depth == 3 &&
                    reader.NodeType == XmlNodeType.Element)
                {
                    // New Connection name
                    reader.MoveToFirstAttribute();
                    connName = reader.Value;
                }

                // MMS parms have three attributes, unlike GPRS and proxy parms, which have two.
                if (reader.Name == "parm" && reader.AttributeCount == 3)
                {
                    string attribValue = reader.GetAttribute("name");
                    if (attribValue.ToUpper() == "MS")
                    {
                        messageSize = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "TO-NAPID")
                    {
                        mmsAPN = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "TO-PROXY")
                    {
                        proxyIp = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "ADDR")
                    {
                        mmscAddress = reader.GetAttribute("value");
                    }
                }

                // Start and end are both at depth 3, so each MMS profile is closed by its own end
                // tag.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "characteristic"
                    && reader.Depth == 3)
                {
                    MMSConItems MMSProfile = new MMSConItems(connName,
                                                             mmsAPN,
                                                             proxyIp,
                                                             mmscAddress,
                                                             messageSize);
                    MMSSettingsList.Add(MMSProfile);

                    // Clear all temporary holding
                    connName = "";
                    proxyIp = "";
                    mmsAPN = "";
                    mmscAddress = "";
                    messageSize = "";
                }
            }
        }
        
        /// <summary>
        /// Appends to ProxySettingsList; OnListBoxGPRSSettingsSelectionChanged clears it before
        /// each export.
        /// </summary>
        private void ParseAndPopulateProxyProfiles(string result)
        {
            string connName = "";
            string proxyIP = "";
            string proxyPort = "";
            string proxyApn = "";
            string domainKey = "";
            bool addThisProfile = false;
            
            // Create stream Reader
            XmlReader reader = System.Xml.XmlReader.Create(new StringReader(result));
            
            // Parse the profiles
            while (reader.Read())
            {
                if (reader.Name == "characteristic" && reader.Depth == 2 && 
                    reader.NodeType == XmlNodeType.Element)
                {
                    // New Connection name
                    reader.MoveToFirstAttribute();
                    connName = reader.Value;
                    
                    // Exclude only profiles containing both "wdsglobal" and "PPG" in the connName
                    if (!(connName.Contains("wdsglobal")) || 
                        !(connName.Contains("PPG")))
                    {
                        // A profile is skipped only when its name contains both substrings,
                        // case-sensitive; "wdsglobal" alone still adds it.
                        addThisProfile = true;
                    }
                }

                if (reader.Name == "parm" && reader.AttributeCount == 2)
                {
                    string attribValue = reader.GetAttribute("name");
                    if (attribValue.ToUpper() == "PXADDR")
                    {
                        proxyIP = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "TO-NAPID")
                    {
                        proxyApn = reader.GetAttribute("value");
                    }
                    else if (attribValue.ToUpper() == "PORTNBR")
                    {
                        proxyPort = reader.GetAttribute("value");
                    }
                    else if( attribValue.ToUpper() == "DOMAIN")
                    {
                        domainKey = reader.GetAttribute("value");
                    }
                }
                
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "characteristic" 
                    && reader.Depth == 2)
                {
                    if (addThisProfile)
                    {
                        // Remove the @WAP and @wap strings from the APN name
                        proxyApn = proxyApn.Replace("@WAP", "");
                        proxyApn = proxyApn.Replace("@wap", "");


                        ProxyConItems proxyProfile = new ProxyConItems(connName,
                                                                       proxyIP,
                                                                       proxyPort,
                                                                       proxyApn,
                                                                       domainKey);
                        ProxySettingsList.Add(proxyProfile);
                    }

                    // Clear all temporary holding, for skipped profiles too, so no value carries
                    // over into the next profile.
                    connName = "";
                    proxyIP = "";
                    proxyPort = "";
                    proxyApn = "";
                    domainKey = "";
                    addThisProfile = false;
                }
            }
        }
        
        ////////////////////////////////////////////////////
        /// Application Bar Add, Delete Button Action Tasks 
        ////////////////////////////////////////////////////
        private void OnAppBarAddButtonClick(object sender, EventArgs e)
        {
            try
            {
                // bNewRec=1 opens the edit page for a new record instead of the selected profile.
                NavigationService.Navigate(new Uri("/page_profile/GPRSConnEdit.xaml?bNewRec=1", UriKind.Relative));
            }
            catch (System.Exception) { }
        }
        
        private void OnAppBarDeleteButtonClick(object sender, EventArgs e)
        {
            try
            {
                NavigationService.Navigate(new Uri("/page_profile/GPRSDelete.xaml?fromGprsProfileListPage=1", UriKind.Relative));
            }
            catch (System.Exception) { }
        }
        
        ////////////////////////////////////////////////////
        /// Utility functions for this page 
        ////////////////////////////////////////////////////
        public static ObservableCollection<GPRSConItems> GPRSSettingsList = new ObservableCollection<GPRSConItems>();
        /// <summary>
        /// The lists are static, so their contents stay across page instances and the edit page
        /// reads the same collections.
        /// </summary>
        public static ObservableCollection<ProxyConItems> ProxySettingsList = new ObservableCollection<ProxyConItems>();
        public static ObservableCollection<MMSConItems> MMSSettingsList = new ObservableCollection<MMSConItems>();

        // Check if it is current selected GPRS profile which is being updated
        public GPRSConItems selectedGprsItem;
        
        /**
         * Checks if ConfigDM can launch without multiple launch issue
         * Checks currently for a maximum of 15 secs
         */
        public static bool CanLaunchExe()
        {    
            // About 150 polls at 100 ms each. The loop runs on the calling thread, which is the UI
            // thread here, so the UI freezes while waiting.
            int waitDurationInMilliseconds = 15000;
            bool canLaunch = false;

            // Keep polling the configdm busy flag every 100 ms
            for (int i = 0; i < (waitDurationInMilliseconds); i = (i + 100))
            {
                if (IsConfigDMBusy() == false)
                {
                    // Yes it can launch exe now
                    canLaunch = true;

                    break;
                }

                if (canLaunch == false)
                {
                    // Wait before checking again
                    Thread.Sleep(100);
                }
            }

            return canLaunch;
        }
        
        /**
        * Checks if ConfigDM can launch, without multiple launch issue
        * Checks for maximum of 'waitDuration' seconds
        */
        public static bool CanLaunchExe(int waitDurationInSeconds)
        {
            // Waits for waitDurationInSeconds × 10 polls; for 4, that is 40 polls, about 4
            // seconds. Zero or a negative value returns false without polling.
            bool canLaunch = false;
            
            // Keep polling the configdm busy flag every 100 ms
            for (int i = 0; i < (waitDurationInSeconds * 1000); i = (i + 100))
            {
                if (IsConfigDMBusy() == false)
                {
                    // Yes it can launch exe now
                    canLaunch = true;

                    break;
                }
                
                if (canLaunch == false)
                {
                    // Wait before checking again
                    Thread.Sleep(100);
                }
            }

            return canLaunch;
        }
        
        /**
        * Check if configdm is busy
        * Returns 
        * true  - If the busy flag is set
        * false - Otherwise
        */
        public static Boolean IsConfigDMBusy()
        {
            // Only a value of exactly 1 counts as busy.
            UInt32 flag;
            Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                                    Win32.REG_WM_BUSY_FLAG, out flag);
            if (flag == Constants.SM_BUSY)
               return true;
           
            return false;
        }

        // set the value of reg_wm_busy_flag
       public static void SetBusyFlag(uint flag)
        {
            // This writes the shared flag that the tool clears when it is done; the page sets it
            // to 1 before each launch.
            Win32.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                                    Win32.REG_WM_BUSY_FLAG, flag);
        }
    }
}
