/*
 * Edits one GPRS connection profile, with an optional proxy and MMS profile, and saves them by
 * writing registry values and then launching ConfigXML.exe. When the page first loads it fills the
 * fields from profile objects in PhoneApplicationService state. A static tombstone object copies
 * every field on each navigation away and puts the values back on return. Its isInGPRSConnEditPage
 * flag tells Loaded and OnNavigatedTo which of the two does the filling. The back key, Cancel and
 * a successful save clear it. Save starts a short DispatcherTimer whose tick validates the input,
 * writes the registry and launches the executable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.ComponentModel;
using System.Windows.Threading;
using WirelessManager.Res;

using System.Xml.Serialization;
using Quavilor.Phone.Native;

namespace WirelessManager
{
    public partial class GPRSConnEdit : PhoneApplicationPage
    {
        /// <summary>
        /// True only for a page opened with a "bNewRec" query key and no "IsReadOnlyMode" key, or
        /// when restored from the tombstone data. It turns on the duplicate-name prompt in the Save
        /// handler and the extra blank-name checks in SaveGPRSProfile, SaveProxyProfile and
        /// SaveMMSProfile.
        /// </summary>
        private bool bNewRec;
        /// <summary>
        /// Disabled in OnGprsConnEditPageLoaded for profiles whose name is a GUID, so those can
        /// only be viewed.
        /// </summary>
        private ApplicationBarIconButton btnSave;
        private ApplicationBarIconButton btnCancel;
        /// <summary>
        /// Non-null from a Save click until the end of timer_Tick, so it doubles as the guard
        /// against a second save starting while one runs.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Static, so the stored field values and the page flag outlive any single page instance
        /// and are shared by every instance of this page.
        /// </summary>
        public static GPRSConnEdit_TombstoneDataClass GPRSConnEdit_TombstoneData = new GPRSConnEdit_TombstoneDataClass();

        /// <summary>
        /// The app bar and picker builders run after InitializeComponent because they use the
        /// XAML-created pickers. The Loaded and Unloaded handlers are attached last.
        /// </summary>
        public GPRSConnEdit()
        {

            bNewRec = false;


            InitializeComponent();

            BuildApplicationBar();
            InitializeProfileCategoryItems();
            InitializeAuthTypeItems();

            Loaded += new RoutedEventHandler(OnGprsConnEditPageLoaded);
            Unloaded += new RoutedEventHandler(OnGprsConnEditUnLoaded);
        }

        /// <summary>
        /// The item order is a contract. Index 0 (Internet) is what SaveGPRSProfile writes as
        /// AlwaysOn "1", and the load code maps AlwaysOn "1" to 0, an MMS match to 1 and anything
        /// else to 2.
        /// </summary>
        private void InitializeProfileCategoryItems()
        {
            listpickerProfileCategory.Items.Add(Constants.ProfileTypeInternet);
            listpickerProfileCategory.Items.Add(Constants.ProfileTypeMMS);
            listpickerProfileCategory.Items.Add(Constants.ProfileTypeOther);
        }

        /// <summary>
        /// Index 0, 1 and 2 must stay None, PAP and CHAP, because the load switch selects by these
        /// positions from the stored auth strings.
        /// </summary>
        private void InitializeAuthTypeItems()
        {
            listpickerAuthType.Items.Add(Constants.AuthTypeNone);
            listpickerAuthType.Items.Add(Constants.AuthTypePap);
            listpickerAuthType.Items.Add(Constants.AuthTypeChap);

        }

        /// <summary>
        /// Drops the app bar, its buttons and the timer reference when the page leaves the visual
        /// tree. BuildApplicationBar runs only from the constructor.
        /// </summary>
        private void OnGprsConnEditUnLoaded(object sender, RoutedEventArgs e)
        {
            this.ApplicationBar = null;
            this.btnSave = null;
            this.btnCancel = null;
            timer = null;
        }

        /// <summary>
        /// Builds a Done button wired to the save path and a Cancel button wired to
        /// OnAppBarButtonCancelClick. The icons are relative resource paths.
        /// </summary>
        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();

            this.btnSave = new ApplicationBarIconButton(new Uri("icons/appbar.check.rest.png", UriKind.Relative));
            this.btnSave.Text = ResContainer.WP7_WIRELESSMANAGER_COMMON_DONE;
            this.btnSave.Click += new EventHandler(OnAppBarButtonSaveClick);
            this.ApplicationBar.Buttons.Add(btnSave);

            this.btnCancel = new ApplicationBarIconButton(new Uri("icons/appbar.cancel.rest.png", UriKind.Relative));
            this.btnCancel.Text = ResContainer.WP7_WIRELESSMANAGER_COMMON_CANCEL;
            this.btnCancel.Click += new EventHandler(OnAppBarButtonCancelClick);
            this.ApplicationBar.Buttons.Add(btnCancel);

        }


        /// <summary>
        /// Fills the page only on its first Loaded event. The flag set below makes later Loaded
        /// events return at once, and OnNavigatedTo then restores the stored values instead.
        /// </summary>
        private void OnGprsConnEditPageLoaded(object sender, RoutedEventArgs e)
        {
            //Do nothing, if this is just an orientation change
            if (true == GPRSConnEdit_TombstoneData.isInGPRSConnEditPage)
                return;


            // Set before any filling, so OnNavigatedTo restores from the tombstone data on every
            // later arrival until the back key, Cancel or a successful save clears it.
            GPRSConnEdit_TombstoneData.isInGPRSConnEditPage = true;


            //An existing collection item is to be edited, verify this requirement
            //Preset Edit page with the list item values
            if (NavigationContext.QueryString.ContainsKey("IsReadOnlyMode"))
            {
                // TryGetValue runs only after ContainsKey has succeeded, so tvalue always holds
                // the query value here.
                string tvalue;
                NavigationContext.QueryString.TryGetValue("IsReadOnlyMode", out tvalue);
                // A substring test: "1" and also "10" select the prefill path, while "0" leaves
                // every field empty but still marks the record as not new.
                if (tvalue.Contains("1"))
                {
                    //bring the selected profile index 
                    GPRSConItems profileEntry = null;
                    // These state entries are put there by the page that opens this one. The "as"
                    // casts give null for a missing or differently typed entry, and each null
                    // entry skips its block below.
                    if (PhoneApplicationService.Current.State.ContainsKey("selectedGprsProfile"))
                    {
                        profileEntry = PhoneApplicationService.Current.State["selectedGprsProfile"]
                                as GPRSConItems;
                    }


                    ProxyConItems proxyEntry = null;
                    if (PhoneApplicationService.Current.State.ContainsKey("matchingProxyProfile"))
                    {
                        proxyEntry = PhoneApplicationService.Current.State["matchingProxyProfile"]
                                as ProxyConItems;
                    }


                    MMSConItems mmsEntry = null;
                    if (PhoneApplicationService.Current.State.ContainsKey("matchingMMSProfile"))
                    {
                        mmsEntry = PhoneApplicationService.Current.State["matchingMMSProfile"] as MMSConItems;
                    }


                    if (profileEntry != null)
                    {
                        EditConName.Text = profileEntry.ConnName;
                        APNEdit.Text = profileEntry.ApnName;

                        // The display constant for None is checked first. Otherwise the lowercase
                        // stored values "pap" and "chap" pick indexes 1 and 2, and any other
                        // string falls back to None at index 0.
                        if (profileEntry.AuthType == Constants.AuthTypeNone)
                        {
                            listpickerAuthType.SelectedIndex = 0;
                        }
                        else
                        {
                            switch (profileEntry.AuthType)
                            {
                                case "pap":
                                    listpickerAuthType.SelectedIndex = 1;
                                    break;
                                case "chap":
                                    listpickerAuthType.SelectedIndex = 2;
                                    break;
                                default:
                                    listpickerAuthType.SelectedIndex = 0;
                                    break;
                            }
                        }

                        EditName.Text = profileEntry.UserName;
                        EditPassword.Password = profileEntry.PassWord;


                        // The category is derived, not stored. AlwaysOn "1" selects Internet (0).
                        // Otherwise a matching MMS profile selects MMS (1), and anything else
                        // selects Other (2). So an always-on profile with an MMS match still shows
                        // as Internet.
                        if (profileEntry.AlwaysOn == "1")
                        {
                            listpickerProfileCategory.SelectedIndex = 0;
                        }
                        else if (mmsEntry != null)
                            listpickerProfileCategory.SelectedIndex = 1;
                        else
                            listpickerProfileCategory.SelectedIndex = 2;

                    }

                    if (proxyEntry != null)
                    {
                        EditProxyAddress.Text = proxyEntry.ProxyData;
                        EditProxyPort.Text = proxyEntry.PortData;
                        EditProxyDomain.Text = proxyEntry.DomainData;
                    }

                    if (mmsEntry != null)
                    {
                        EditMMSC.Text = mmsEntry.MMSCData;
                        // Reads the name of the active MMS profile from HKEY_CURRENT_USER. The
                        // label changes only when that name is non-null and equals the MMS entry's
                        // name exactly.
                        string sInternetName = null;
                        Win32.RegistryGetString(Win32.HKEY_CURRENT_USER,
                            @"Software\Microsoft\ShortMsg\MMS\Profiles", "Active", out sInternetName);
                        if ((sInternetName != null) && sInternetName == mmsEntry.ConnName)
                            LabelMMSC.Text = "MMSC (Activated)";
                    }
                    //For RO Mode, disable all editing controls
                    if (profileEntry!= null && Utils.IsGuid(profileEntry.ConnName))
                    {
                        EditConName.IsReadOnly = true;
                        APNEdit.IsReadOnly = true;
                        listpickerAuthType.IsEnabled = false;
                        EditName.IsReadOnly = true;
                        EditPassword.IsEnabled = false;
                        listpickerProfileCategory.IsEnabled = false;
                        EditProxyAddress.IsReadOnly = true;
                        EditProxyPort.IsReadOnly = true;
                        EditProxyDomain.IsReadOnly = true;
                        EditMMSC.IsReadOnly = true;
                        EditMMSC.IsReadOnly = true;
                        btnSave.IsEnabled = false;

                    }
                }
                // Returning here means a "bNewRec" key is ignored whenever "IsReadOnlyMode" is
                // also present.
                bNewRec = false;
                return;  //Row has been incapsulated; no more work needed
            }

            //A new record is to be created
            if (NavigationContext.QueryString.ContainsKey("bNewRec"))
            {
                // A new record starts with empty fields. With neither query key present, bNewRec
                // keeps its false value from the constructor.
                bNewRec = true;
                return;
            }
        }


        /// <summary>
        /// Runs on every navigation away, including to a picker's full-screen list. That way
        /// OnNavigatedTo always has current values to restore while the flag is set.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            //Preserve values of all input boxes when this page is navigated away
            GC.Collect();

            StoreTransientData();
            base.OnNavigatedFrom(e);
        }

        private void StoreTransientData()
        {
            // Both branches of the conditional read the same text box, so the name stored is
            // always the text as typed.
            string tszConnName = bNewRec ? EditConName.Text : EditConName.Text;
            GPRSConnEdit_TombstoneData.GprsProfileConnName = tszConnName;
            GPRSConnEdit_TombstoneData.GprsProfileApnName = APNEdit.Text;
            GPRSConnEdit_TombstoneData.GprsProfileAuthTypeSelectedIndex = listpickerAuthType.SelectedIndex;
            GPRSConnEdit_TombstoneData.GprsProfileUserName = EditName.Text;
            GPRSConnEdit_TombstoneData.GprsProfilePassword = EditPassword.Password;
            GPRSConnEdit_TombstoneData.GprsProfileProfCategorySelectedIndex = listpickerProfileCategory.SelectedIndex;

            //For Proxy profile
            GPRSConnEdit_TombstoneData.ProxyProfileProxyAddress = EditProxyAddress.Text;
            GPRSConnEdit_TombstoneData.ProxyProfilePort = EditProxyPort.Text;
            GPRSConnEdit_TombstoneData.ProxyProfileDomain = EditProxyDomain.Text;

            //For MMS profile
            GPRSConnEdit_TombstoneData.MMSProfileMMSC = EditMMSC.Text;

            // Stored so that a restored page knows whether it is a new record, since Loaded
            // returns early on return visits and never rereads the query string.
            GPRSConnEdit_TombstoneData.ts_bNewRec = bNewRec;
        }


        /// <summary>
        /// Clearing the flag before leaving makes the next opening of this page fill itself in
        /// Loaded from the query and state again, instead of restoring these stored values.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            //Need to notify profile list that this one is closed
            GPRSConnEdit_TombstoneData.isInGPRSConnEditPage = false;

            base.OnBackKeyPress(e);
        }


        /// <summary>
        /// The name is cleared first. On a first visit the flag is false, so the name stays empty
        /// until Loaded fills it or the user types.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            //Initialize with new record
            EditConName.Text = "";


            //Respect for previously preserved values for all input boxes
            if (GPRSConnEdit_TombstoneData.isInGPRSConnEditPage)
            {
                // Both branches restore the same name, so only bNewRec differs between them.
                if (GPRSConnEdit_TombstoneData.ts_bNewRec)
                {
                    EditConName.Text = GPRSConnEdit_TombstoneData.GprsProfileConnName;
                    bNewRec = true;
                }

                else
                {
                    EditConName.Text = GPRSConnEdit_TombstoneData.GprsProfileConnName;
                    bNewRec = false;
                }


                APNEdit.Text = GPRSConnEdit_TombstoneData.GprsProfileApnName;
                // Only picker indexes are stored, not items, so this restore relies on the item
                // order set up in the constructor.
                listpickerAuthType.SelectedIndex = GPRSConnEdit_TombstoneData.GprsProfileAuthTypeSelectedIndex;
                EditName.Text = GPRSConnEdit_TombstoneData.GprsProfileUserName;
                EditPassword.Password = GPRSConnEdit_TombstoneData.GprsProfilePassword;
                listpickerProfileCategory.SelectedIndex = GPRSConnEdit_TombstoneData.GprsProfileProfCategorySelectedIndex;

                //For Proxy profile
                EditProxyAddress.Text = GPRSConnEdit_TombstoneData.ProxyProfileProxyAddress;
                EditProxyPort.Text = GPRSConnEdit_TombstoneData.ProxyProfilePort;
                EditProxyDomain.Text = GPRSConnEdit_TombstoneData.ProxyProfileDomain;

                //MMS profile
                EditMMSC.Text = GPRSConnEdit_TombstoneData.MMSProfileMMSC;

                // Index 1 is the MMS type. The MMSC label, the text box and their panel follow the
                // picker through the converter binding on the panel, so the text box stays shown
                // for a later change of type.
                EditMMSC.Visibility = System.Windows.Visibility.Visible;//MMSC shown
            }
        }


        /// <summary>
        /// The work is deferred to a 100 ms timer tick so the indeterminate progress bar can start
        /// before the registry writes, the executable launch and the sleep in SaveCompleteProfile
        /// hold the UI thread.
        /// </summary>
        private void OnAppBarButtonSaveClick(Object sender, EventArgs e)
        {

            //Block re-entrance by multiple click
            if (null != timer)
                return;


            //Validate new profile name
            if (true == bNewRec)

                //Prompt the user if there's duplidate
            {
                // The typed name is trimmed before the compare, so " Net " counts as a duplicate
                // of an existing "Net". OK on the prompt goes on to overwrite, and Cancel aborts
                // before the timer is created.
                string connName = EditConName.Text.Trim();
                if (true == ApnAlreadyExists(connName))
                {
                    MessageBoxResult rc = MessageBox.Show(
                    ResContainer.WP7_WIRELESSMANAGER_APN_PROFILE_OVERWRITE_WARNING,
                    ResContainer.WP7_WIRELESSMANAGER_APN_PROFILE_OVERWRITE_WARNING_CAPTION,
                    MessageBoxButton.OKCancel);
                    if (rc == MessageBoxResult.Cancel)
                        return;
                }

            }
            // Moves focus to the page itself, away from whichever input box held it.
            Focus();

            PerfProgressBar.IsIndeterminate = true;

            MainScrollViewer.ScrollToVerticalOffset(0);
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }


        /// <summary>
        /// Walks the static GPRSProfileList.GPRSSettingsList and compares names with the
        /// case-sensitive string ==. So "net" does not match "Net", and an empty list returns
        /// false.
        /// </summary>
        bool ApnAlreadyExists(string connName)
        {
            bool rc = false;
            foreach (GPRSConItems item in GPRSProfileList.GPRSSettingsList)
                if (item.ConnName == connName)
                {
                    rc = true;
                    break;
                }

            return rc;
        }
        /// <summary>
        /// The flag is cleared even when the page can't go back. Any exception from GoBack is
        /// swallowed, which leaves the page where it is.
        /// </summary>
        private void OnAppBarButtonCancelClick(Object sender, EventArgs e)
        {
            GPRSConnEdit_TombstoneData.isInGPRSConnEditPage = false;
            if (NavigationService.CanGoBack)
            {
                try
                {
                    NavigationService.GoBack();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Launches ConfigXML.exe with SM_SETCOMPLETEPROFILES only when
        /// GPRSProfileList.CanLaunchExe allows it, and sets the busy flag before launching. The 200
        /// ms sleep on the UI thread runs in both cases, and the result is always true.
        /// </summary>
        private bool SaveCompleteProfile()
        {
            if (GPRSProfileList.CanLaunchExe())
            {
                GPRSProfileList.SetBusyFlag(Constants.SM_BUSY);
                //Launch ConfigXML.exe
                Win32.LaunchExe(@"\windows\ConfigXML.exe", @"SM_SETCOMPLETEPROFILES");
            }
            //Give it a little break
            System.Threading.Thread.Sleep(200);     //100ms is probably too little

            return true;
        }


        /// <summary>
        /// Stopping the timer first makes this a one-shot tick. The steps then run in a fixed
        /// order: mark a renamed profile for deletion, delete the old proxy, write the GPRS, proxy
        /// and MMS values, then launch the executable. The proxy and MMS writes run whatever
        /// SaveGPRSProfile returns, and only the launch and the success message depend on it.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();

            bool bRc = false;
            //This will wait until UI has interface updated and draws the progress bar 

            //Validate all inputs before submit
            if (true == AreAllInputsValid())
            {
                //Delete the modifyed profile before its name is changed
                //since it's probaly easier to remember its name
                if (false == bNewRec)
                {
                    GPRSConItems profileEntry = null;
                    if (PhoneApplicationService.Current.State.ContainsKey("selectedGprsProfile"))
                    {
                        profileEntry = PhoneApplicationService.Current.State["selectedGprsProfile"]
                                   as GPRSConItems;
                    }


                    // On a rename, for example from "Net1" to "Net2", the old name "Net1" is
                    // written to the profiles-to-delete value. An unchanged name writes nothing
                    // here.
                    if (profileEntry != null)
                        if (profileEntry.ConnName != EditConName.Text)
                            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                                Win32.REG_WM_GPRS_PROFILES_TO_DELETE, profileEntry.ConnName);

                }

                //Invalidate existing proxy profile
                //that was created along with selected GPRS profile
                DeleteProxyProfile();

                //Save GPRS profile
                bRc = SaveGPRSProfile();

                //Save Proxy profile
                SaveProxyProfile();

                //Save MMS profile
                SaveMMSProfile();


                //Ok now - save the whole profile to XML file
                if (true == bRc)
                {
                    // The flag is cleared only after GoBack returns without an exception, so a
                    // failed GoBack leaves the page in its restore state.
                    SaveCompleteProfile();
                    MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_APNCREATESUCCESS);
                    if (NavigationService.CanGoBack)
                    {
                        try
                        {
                            NavigationService.GoBack();
                            GPRSConnEdit_TombstoneData.isInGPRSConnEditPage = false;
                        }
                        catch (Exception)
                        { }
                    }
                }
            }

            //Preclude a second round of evaluation
            PerfProgressBar.IsIndeterminate = false;
            // Reset on every path, including failed validation, so Done can be pressed again after
            // the user corrects the input.
            timer = null;
        }

        /// <summary>
        /// Acts only when the page was opened with "IsReadOnlyMode" and a matching proxy sits in
        /// application state. The name is written with a trailing ';', so "Net-PROXY" becomes
        /// "Net-PROXY;". ConfigXML.exe is then launched with SM_DELETEPROXYPROFILES when
        /// CanLaunchExe(2) allows it.
        /// </summary>
        private void DeleteProxyProfile()
        {
            if (NavigationContext.QueryString.ContainsKey("IsReadOnlyMode"))
            {
                if (PhoneApplicationService.Current.State.ContainsKey("matchingProxyProfile"))
                {
                    ProxyConItems matchingProxyProfile =
                        PhoneApplicationService.Current.State["matchingProxyProfile"] as ProxyConItems;

                    string xmlInputString = matchingProxyProfile.ConnName + ";";
                    Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                        Win32.REG_WM_PROXY_PROFILES_TO_DELETE, xmlInputString);
                    //Validate the conditions to launch ConfigXML.exe
                    if (GPRSProfileList.CanLaunchExe(2))
                    {
                        GPRSProfileList.SetBusyFlag(Constants.SM_BUSY);
                        //Launch ConfigXML.exe
                        Win32.LaunchExe(@"\windows\ConfigXML.exe", @"SM_DELETEPROXYPROFILES");
                    }
                }
            }
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, so the user sees one
        /// message per attempt. The name and APN must not be blank once trimmed, the name and APN
        /// may hold at most 64 characters, the user name and password at most 16, the proxy address
        /// 45, and the proxy domain and MMSC 64 each.
        /// </summary>
        private bool AreAllInputsValid()
        {
            bool rc = true;

            if (EditConName.Text.Trim().Length <= 0 || APNEdit.Text.Trim().Length <= 0)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_CONNNAMEPROXYNAMEINVALID);
                return rc;
            }


            //Name other than GUID
            string szConnName = bNewRec ? EditConName.Text : EditConName.Text;

            // The length and character checks below use the untrimmed text. So " Net" passes the
            // blank test above but fails here on its leading space.
            if (szConnName.Length > 64)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_CONNNAMELONG);
                return rc;
            }

            // Allowed name characters are letters, digits and _ - . @ { } [ ]. For example "my
            // net" stops at the space, and "Net_2.0" passes.
            foreach (Char ch in szConnName)
            {
                if (false == (Char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' ||
                                ch == '.' || ch == '@' ||
                                ch == '}' || ch == '{' ||
                                 ch == ']' || ch == '['))
                {

                    rc = false;
                    MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_CONNNAMEINVALIDCHAR);
                    break;
                }
            }

            if (false == rc)
                return rc;

            if (APNEdit.Text.Length > 64)
            {

                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_APNNAMELONG);

                return rc;
            }


            // The APN allows only letters, digits, '-' and '.', so "internet.example" passes and
            // "web_apn" fails at '_'.
            foreach (Char ch in APNEdit.Text)
            {
                if (false == (Char.IsLetterOrDigit(ch) || ch == '-' || ch == '.'))
                {

                    rc = false;
                    MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_APNNAMEINVALIDCHAR);
                    break;
                }
            }
            if (false == rc)
                return rc;

            if (EditName.Text.Length > 16)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_USERNAMELONG);
                return rc;
            }

            // The user name accepts the same character set as the connection name. An empty user
            // name passes both the length and character checks.
            foreach (Char ch in EditName.Text)
            {
                if (false == (Char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' ||
                                ch == '.' || ch == '@' ||
                                ch == '}' || ch == '{' ||
                                ch == ']' || ch == '[' || ch == '-'
                                || ch == '_' || ch == '@'))
                {

                    rc = false;
                    MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_USERNAMEINVALIDCHAR);
                    break;
                }
            }
            if (false == rc)
                return rc;


            // The password is limited only by length, so any characters are accepted.
            if (EditPassword.Password.Length > 16)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_PASSWORDLONG);
                return rc;
            }

            if (EditProxyAddress.Text.Length > 45)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_PROXYADDRLONG);
                return rc;
            }

            // The port is checked only when a proxy address is given, and then only for digits. An
            // empty port passes because the loop has no characters to reject, and there is no
            // numeric range check.
            if (EditProxyAddress.Text.Length > 0)
            {
                foreach (Char ch in EditProxyPort.Text)
                {
                    if (false == Char.IsDigit(ch))
                    {

                        rc = false;
                        MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_PORTNUMINVALID);

                        break;
                    }

                }
                if (false == rc)
                    return rc;
            }


            if (EditProxyDomain.Text.Length > 64)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_PROXYDOMLONG);
                return rc;
            }


            if (EditMMSC.Text.Length > 64)
            {
                rc = false;
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_MMSCADDRLONG);
                return rc;
            }

            return rc;
        }

        /// <summary>
        /// Repeats the blank check from AreAllInputsValid, then writes name, APN, user name,
        /// password, auth type and AlwaysOn as separate values under REG_WM_ROOT in
        /// HKEY_LOCAL_MACHINE. It returns true whenever it gets past that first check.
        /// </summary>
        private bool SaveGPRSProfile()
        {
            // EditConName.Text is for new record, on edit it is disabled
            if ((bNewRec && EditConName.Text.Trim().Length <= 0) || (APNEdit.Text.Trim().Length <= 0))
            {
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_APN_CONNNAMEPROXYNAMEINVALID);
                return false;
            }
            string alwaysonstring = "0";

            //Name other than GUID
            string szConnName = bNewRec ? EditConName.Text : EditConName.Text;

            if (szConnName.Length > 0)
            {
                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                    Win32.REG_WM_GPRS_NAME, szConnName);
                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                    Win32.REG_WM_GPRS_APN, APNEdit.Text);
                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                    Win32.REG_WM_GPRS_UNAME, EditName.Text);
                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                    Win32.REG_WM_GPRS_PASSWORD, EditPassword.Password);

                //Replace the displayed 'None' auth type with the stored value 'none'
                if ((string)listpickerAuthType.SelectedItem == Constants.AuthTypeNone)
                {
                    // Inserting at 0 before removing the old index 1 keeps the selection at
                    // position 0. From here on the picker holds "none" as the item that is written
                    // to the registry.
                    listpickerAuthType.Items.Insert(0, "none");
                    listpickerAuthType.Items.RemoveAt(1);
                    listpickerAuthType.SelectedIndex = 0;
                }
                
                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                                Win32.REG_WM_GPRS_AUTH_TYPE, (string)listpickerAuthType.SelectedItem);

                // Only the Internet category at index 0 makes the profile always-on. MMS and Other
                // both write "0".
                if (listpickerProfileCategory.SelectedIndex == 0)//all-time profile
                    alwaysonstring = "1";
                else
                    alwaysonstring = "0";



                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT,
                    Win32.REG_WM_GPRS_ALWAYSON, alwaysonstring);
            }

            return true;
        }

        /// <summary>
        /// Writes a proxy only when a proxy address is given. It is named after the connection, so
        /// "Net" gives "Net-PROXY", and its APN value links it back to the connection name.
        /// </summary>
        private void SaveProxyProfile()
        {
            if (bNewRec)
            {
                if (EditConName.Text.Trim().Length <= 0)
                    return;

                if (EditProxyAddress.Text.Trim().Length <= 0)
                    return;

            }
            else
            {
                if (EditProxyAddress.Text.Trim().Length <= 0)
                    return;
            }


            //Name other than GUID
            string szConnName = bNewRec ? EditConName.Text : EditConName.Text;
            string szProxyName = bNewRec ? EditConName.Text + "-PROXY" : EditConName.Text + "-PROXY";

            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_PROXY_NAME, szProxyName);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_PROXY_ADDR,
                                            EditProxyAddress.Text);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_PROXY_PORT,
                                            EditProxyPort.Text);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_PROXY_APN,
                            szConnName);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_PROXY_DOMAIN,
                                            EditProxyDomain.Text);
        }

        /// <summary>
        /// Writes an MMS profile only when the MMSC panel is visible and an MMSC is given. The name
        /// is the connection name plus "MMS", so "Net" gives "NetMMS", and the message size is
        /// always written as "300".
        /// </summary>
        private void SaveMMSProfile()
        {
            string szProxyName = "";

            //MMSC name field is hidden for non-MMS profiles, no save dependency 
            if (MMSCStackPanel.Visibility == System.Windows.Visibility.Collapsed)
                return;

            if (bNewRec)
            {
                if (EditMMSC.Text.Trim().Length <= 0)
                    return;

                if (EditConName.Text.Trim().Length <= 0)
                    return;
            }
            else
            {
                if (EditMMSC.Text.Trim().Length <= 0)
                    return;
            }


            //Name other than GUID
            string szConnName = bNewRec ? EditConName.Text : EditConName.Text;
            string szMMSCName = string.Format("{0}{1}", szConnName, "MMS");
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_MMS_NAME, szMMSCName);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_MMS_MMSC,
                                            EditMMSC.Text);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_MMS_APN,
                                            szConnName);
            // Uses the same "-PROXY" naming as SaveProxyProfile, so the MMS profile points at the
            // proxy saved in the same tick. Without a proxy address it writes an empty proxy name.
            if (EditProxyAddress.Text.Trim().Length > 0)
                szProxyName = string.Format("{0}{1}", szConnName, "-PROXY");
            else
                szProxyName = "";
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_MMS_PROXY,
                            szProxyName);
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, Win32.REG_WM_ROOT, Win32.REG_WM_MMS_MSGSIZE,
                            "300");
        }

        //Text Box Enter keydown event support - tab to the next text box
        private void OnTextboxesKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter moves focus along a fixed chain: the name goes to MMSC when that panel is
            // visible, otherwise to APN. MMSC goes to APN, APN to user name, user name to
            // password, proxy address to domain, and domain to port. Enter in the port box does
            // nothing.
            TextBox tb = sender as TextBox;

            if (e.Key != Key.Enter || tb == null)
                return;

            // This is a separate if, so after handling the name box the else-if chain below is
            // still checked. None of its boxes match the name box.
            if (tb == EditConName)
            {
                if (MMSCStackPanel.Visibility == System.Windows.Visibility.Visible)
                {
                    EnsureVisible(LabelMMSC);
                    EditMMSC.Focus();
                }
                else
                {
                    EnsureVisible(LabelAPN);
                    APNEdit.Focus();
                }
            }

            if (tb == EditMMSC)
            {
                EnsureVisible(LabelAPN);
                APNEdit.Focus();
            }
            else if (tb == APNEdit)
            {
                EnsureVisible(LabelName);
                EditName.Focus();
            }
            else if (tb == EditName)
            {
                EnsureVisible(LabelPassword);
                EditPassword.Focus();
            }
            else if (tb == EditProxyAddress)
            {
                EnsureVisible(LabelProxyDomain);
                EditProxyDomain.Focus();
            }
            else if (tb == EditProxyDomain)
            {
                EnsureVisible(LabelProxyPort);
                EditProxyPort.Focus();
            }

        }

        //Password Box Enter keydown event support - tab to the proxy address box
        private void OnPasswordBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the password box jumps to the proxy address, the next input in the Enter
            // order.
            PasswordBox tb = sender as PasswordBox;

            if (e.Key != Key.Enter || tb == null)
                return;

            EnsureVisible(LabelProxyAddress);
            EditProxyAddress.Focus();

        }

        /// <summary>
        /// Scrolls so that the item's top edge sits at the top of the viewport, clamped to the
        /// scrollable range. For example, at offset 100 with the item 250 below the viewer's top,
        /// p.Y is -250 and the target is 350. With an extent of 800 and a viewport of 600, the
        /// maximum is 200, so it scrolls to 200.
        /// </summary>
        private void EnsureVisible(UIElement itemRoot)
        {
            // Calculate the position of the item inside the scrollviewer/stackpanel
            GeneralTransform t = MainScrollViewer.TransformToVisual(itemRoot);
            // The viewer's origin expressed in the item's coordinates, so -p.Y is how far the item
            // lies below the visible top. That distance is negative when the item lies above it.
            Point p = t.Transform(new Point(0, 0));

            // Compare the transform to the current position and it's bounds.
            double newVerticalPosition = MainScrollViewer.VerticalOffset + (-p.Y);
            double maxViewport = MainScrollViewer.ExtentHeight - MainScrollViewer.ViewportHeight;
            if (newVerticalPosition > maxViewport)
                newVerticalPosition = maxViewport;
            else if (newVerticalPosition < 0)
                newVerticalPosition = 0;

            // Move the ScrollViewer to the new position.
            MainScrollViewer.ScrollToVerticalOffset(newVerticalPosition);

        }
    }
}
