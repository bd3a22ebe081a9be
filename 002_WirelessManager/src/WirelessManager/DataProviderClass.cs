/*
 * Acts as a page view model that reads wireless-manager settings and operator profiles from the
 * device registry and drives the ConfigXML.exe helper. LoadData first reads the restriction,
 * automatic-APN and UI flags on the calling thread. A BackgroundWorker then runs LoadProfileList,
 * which refreshes XML files through LoadProfileListUpdator and fills ProfileItems from sales and
 * base profile keys; IsDataLoaded becomes true in the completion handler. Applying a profile takes
 * two steps: setting ActiveProfile launches the helper, then CheckProfilingComplete waits on a
 * registry flag, records the choice and raises PropertyChanged. Registry values under the
 * WirelessManager state key are the state this class shares with the helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MemoryDiagnostic;
using Microsoft.Phone.Info;
using System.Collections.ObjectModel;
using Microsoft.Phone.Shell;
using Quavilor.Phone.Native;
using Microsoft.Phone.Controls;
using Quavilor.UI;
using System.Threading;

namespace WirelessManager
{
    /// <summary>
    /// Raises PropertyChanged only for ActiveProfile; every other property changes without
    /// notifying.
    /// </summary>
    public class DataProviderClass : INotifyPropertyChanged
    {
        private BackgroundWorker backgroundWorkerLoadProfileList;
        /// <summary>
        /// Holds the pieces of the last version string split by LoadProfileListUpdator; only the
        /// first piece is read.
        /// </summary>
        private string[] ver;
        public List<ProfileInfo> ListDB = new List<ProfileInfo>();

        public DataProviderClass()
        {
            this.Items = new ObservableCollection<ListBoxItem>();
        }
        public ObservableCollection<ListBoxItem> Items
        { get; private set; }

        /// <summary>
        /// Stays null until the worker's first LoadProfileList run and is then replaced by a new
        /// collection on each load. Read it only after IsDataLoaded is true.
        /// </summary>
        public ObservableCollection<ProfileInfo> ProfileItems
        { get; private set; }
        public void LoadData()
        {
            Console.WriteLine("[WMGR] DataProvider : LoadData(+)");
            // Runs first, on the calling thread, because LoadProfileList on the worker reads
            // isNetworkOrRestrictListLockOn to decide whether base profiles are listed.
            LoadNetworkInformation();
            backgroundWorkerLoadProfileList = new BackgroundWorker();
            backgroundWorkerLoadProfileList.DoWork += new DoWorkEventHandler(backgroundWorkerLoadProfileList_DoWork);
            backgroundWorkerLoadProfileList.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerLoadProfileList_RunWorkerCompleted);
            backgroundWorkerLoadProfileList.RunWorkerAsync();
            Console.WriteLine("[WMGR] DataProvider : LoadData(-)");
        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception thrown here reaches the completion handler as
        /// e.Error instead of crashing the thread.
        /// </summary>
        void backgroundWorkerLoadProfileList_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadProfileList();
        }

        /// <summary>
        /// Runs after LoadProfileList returns or throws; when it returns, ProfileItems is fully built
        /// before IsDataLoaded is set.
        /// </summary>
        void backgroundWorkerLoadProfileList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed load still ends the wait for the list, and idle detection, turned off by
            // LoadProfileList, comes back on.
            if (e.Error != null)
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            // The auto-implemented setter raises no PropertyChanged, so bound views are not told
            // about this change.
            this.IsDataLoaded = true;
        }

        /// <summary>
        /// Reads OEMDeviceName from the registry on every get and returns false only on an exact,
        /// case-sensitive match with the list. For example, "SGH-i917" gives false, while
        /// "sgh-i917" gives true.
        /// </summary>
        public Boolean isSupportedModel
        {
            get
            {

                bool isSupportedModelParamVar = true;

                string modelName = "";
                string[] unSupportedModel = { "OMNIA7", "SGH-i917.", "SGH-i917", "SGH-i917R" };

                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE,
                    @"System\Platform\DeviceTargetingInfo", "OEMDeviceName", out modelName);

                foreach( string model in unSupportedModel )
                {
                    if (model == modelName)
                    {
                        isSupportedModelParamVar = false;
                    }
                }
                return isSupportedModelParamVar;
            }
            // The empty setter discards any value, so the result always comes from the registry
            // read in the getter.
            private set
            {
            }
        }
        /// <summary>
        /// Checks the phone status bits in a fixed priority order: radio off, then any SIM problem,
        /// then no or limited service, then searching. It returns the first matching mask, or 1 for
        /// in service. For example, a status with both the radio-off and no-SIM bits set returns
        /// SN_PHONERADIOOFF_BITMASK. Invalid and blocked SIM both collapse into
        /// SN_PHONENOSIM_BITMASK, and limited service collapses into SN_PHONENOSERVICE_BITMASK.
        /// </summary>
        public uint isRegisteredToNetwork()
        {
            Console.WriteLine("[WMGR] DataProvider : isRegisteredToNetwork(+)");
            uint returnVal = 0;
            uint phoneStatus = 0;
            Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, App.SN_RIL_PHONE_PATH,
                App.SN_RIL_PHONESTATUS_VALUE, out phoneStatus);
            if ((phoneStatus & App.SN_PHONERADIOOFF_BITMASK) == App.SN_PHONERADIOOFF_BITMASK)
                returnVal = App.SN_PHONERADIOOFF_BITMASK;
            else if (((phoneStatus & App.SN_PHONENOSIM_BITMASK) == App.SN_PHONENOSIM_BITMASK) ||
                ((phoneStatus & App.SN_PHONEINVALIDSIM_BITMASK) == App.SN_PHONEINVALIDSIM_BITMASK)
                || ((phoneStatus & App.SN_PHONEBLOCKEDSIM_BITMASK) == App.SN_PHONEBLOCKEDSIM_BITMASK))
                returnVal = App.SN_PHONENOSIM_BITMASK;
            else if (((phoneStatus & App.SN_PHONENOSERVICE_BITMASK) == App.SN_PHONENOSERVICE_BITMASK) ||
                (phoneStatus & App.SN_PHONELIMITEDSERVICE_BITMASK) == App.SN_PHONELIMITEDSERVICE_BITMASK)
                returnVal = App.SN_PHONENOSERVICE_BITMASK;
            else if ((phoneStatus & App.SN_PHONESEARCHINGFORSERVICE_BITMASK) == App.SN_PHONESEARCHINGFORSERVICE_BITMASK)
                returnVal = App.SN_PHONESEARCHINGFORSERVICE_BITMASK;
            else
                returnVal = 1; //IN Service

            Console.WriteLine("[WMGR] DataProvider : isRegisteredToNetwork(-)");
            return returnVal;
        }
        /// <summary>
        /// Starts from 0 and returns whatever the wrapper writes into the out value; no status from
        /// the Win32 call is examined.
        /// </summary>
        public uint RegistryGetDWORD(uint HKEY, string pwszPath, string valueName)
        {
            uint value = 0;
            Win32.RegistryGetDWORD(HKEY, pwszPath, valueName, out value);

            return value;
        }
        /// <summary>
        /// Returns the value it was given, not what was stored, so the result says nothing about
        /// whether the write took effect.
        /// </summary>
        public uint RegistrySetDWORD(uint HKEY, string pwszPath, string valueName, uint value)
        {
            Win32.RegistrySetDWORD(HKEY, pwszPath, valueName, value);

            return value;
        }
        public String RegistryGetString(uint HKEY, string pwszPath, string valueName)
        {
            string value = "";
            Win32.RegistryGetString(HKEY, pwszPath, valueName, out value);

            return value;
        }

        /// <summary>
        /// Returns true no matter what the write did.
        /// </summary>
        public Boolean RegistrySetString(uint HKEY, string pwszPath, string valueName, string value)
        {
            Win32.RegistrySetString(HKEY, pwszPath, valueName, value);

            return true;
        }
        /// <summary>
        /// App.OperatorList is a struct here, so each of its fields is assigned before it is
        /// returned by value. pData holds dwCount raw entries as delivered by the native call.
        /// </summary>
        public App.OperatorList GetOperatorList()
        {
            byte[] pData;
            uint dwCount;
            uint dwResult;
            RIL.GetOperatorList(out pData, out dwCount, out dwResult);

            App.OperatorList operatorList;
            operatorList.pData = pData;
            operatorList.dwCount = dwCount;
            operatorList.dwResult = dwResult;

            return operatorList;
        }
        /// <summary>
        /// The incoming pdwResult value is overwritten by the out argument, so the method returns
        /// only the native result code.
        /// </summary>
        public uint SetCurrentOperator(uint dwMode, IntPtr info, uint pdwResult)
        {
            Console.WriteLine("[WMGR] DataProvider : SetCurrentOperator(+)");
            RIL.SetCurrentOperator(dwMode, info, out pdwResult);
            Console.WriteLine("[WMGR] DataProvider : SetCurrentOperator(-)");
            return pdwResult;
        }
        /// <summary>
        /// Compares the XML list version bundled in the package with the one stored in the
        /// registry. Only when the bundled version is newer does it copy the listed files into
        /// \Windows\ with an "update" suffix, rerun ConfigXML.exe for the base network file if that
        /// file or the sales file was in the list, and store the new version. It always returns
        /// true.
        /// </summary>
        private Boolean LoadProfileListUpdator()
        {

            Console.WriteLine("[WMGR] DataProvider : LoadProfileListUpdator(+)");
            string strver = "0";
            Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "xmlListVersion", out strver);
            uint curVersion = 0;

            // A stored string without ".ver", including the default "0", counts as version 0, so
            // any bundled version above 0 triggers a copy.
            if (!strver.Contains(".ver"))
                curVersion = 0;
            else
            {
                // Splits on each of the characters '.', 'v', 'e' and 'r' rather than on the
                // substring; for example, "12.ver" yields ["12"], which gives version 12.
                ver = strver.Split(new Char[] { '.', 'v', 'e', 'r' }, StringSplitOptions.RemoveEmptyEntries);
                curVersion = System.Convert.ToUInt32(ver[0]);
            }

            Console.WriteLine("[WMGR] XML List Version :  " + strver);

            // The resource must have the numeric version on its first line and one file name on
            // each later line.
            Stream resourceStreamInfo = Application.GetResourceStream(new Uri("XML/_xmlList.txt", UriKind.Relative)).Stream;
            // The reader, and with it the stream, is disposed when this method returns or throws.
            using StreamReader xmlReader = new StreamReader(resourceStreamInfo);
            string line = xmlReader.ReadLine();
            // An empty resource gives a null line, which Convert turns into 0, so nothing is
            // copied. A non-numeric line throws, and the exception reaches the worker's completion
            // handler.
            uint resDataXmlVersion = System.Convert.ToUInt32(line);
            if (resDataXmlVersion > curVersion)
            {
                Console.WriteLine("[WMGR] LoadProfileListUpdator:"+resDataXmlVersion.ToString()+"->"+curVersion.ToString());
                List<string> CopyFilenames = new List<string>();
                bool isBaseXmlOverWritted = false;
                bool isSalesXmlOverWritted = false;
                while((line = xmlReader.ReadLine()) != null)
                {
                    CopyFilenames.Add(line);
                    Console.WriteLine("[WMGR] LoadProfileListUpdator XML : " + line);
                }

                string valueBase;
                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "BaseNetworkXml", out valueBase);

                string valueSales;
                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "SALESBASENETWORKXML", out valueSales);

                Console.WriteLine("[WMGR] DataProvider : LoadProfileListUpdator base:" + valueBase + "salse:" + valueSales);
                string copyFilename, copyFilenameBase;
                foreach (string line2 in CopyFilenames)
                {
                    copyFilename = string.Empty;
                    // A base network file is copied twice. For example, "abc_base_network.xml"
                    // becomes "\Windows\abc_base_network.xmlupdate" and
                    // "\Windows\ABC_BASE_WMGR_NETWORK.XMLupdate"; the second name is upper-cased
                    // by the Replace step.
                    if (line2.ToUpper().Contains("_BASE_NETWORK.XML"))
                    {
                        copyFilenameBase = line2.ToUpper().Replace("_BASE_NETWORK.XML", "_BASE_WMGR_NETWORK.XML");
                        Win32.CopyFile("\\Applications\\Install\\e373f78b-861f-4d1d-a62f-2e9c1e232a0c" + @"\Install\xml\" + line2, "\\Windows\\" + line2 + "update", 0);
                        Win32.CopyFile("\\Applications\\Install\\e373f78b-861f-4d1d-a62f-2e9c1e232a0c" + @"\Install\xml\" + line2, "\\Windows\\" + copyFilenameBase + "update", 0);
                    }
                    else
                    {
                        Win32.CopyFile("\\Applications\\Install\\e373f78b-861f-4d1d-a62f-2e9c1e232a0c" + @"\Install\xml\" + line2, "\\Windows\\" + line2 + "update", 0);
                    }
                    Console.WriteLine("[WMGR] Copying File :" + line2);

                    // The match is case-insensitive against the registered base and sales file
                    // names. A line equal to both only sets the base flag, but either flag leads
                    // to the same update below.
                    if (string.Compare(valueBase.ToUpper(), line2.ToUpper()) == 0)
                    {
                        isBaseXmlOverWritted = true;
                    }
                    else if (string.Compare(valueSales.ToUpper(), line2.ToUpper()) == 0)
                    {
                        isSalesXmlOverWritted = true;
                    }
                }
                Console.WriteLine("[WMGR] DataProvider : Copy file DONE ");
                if (isSalesXmlOverWritted || isBaseXmlOverWritted)
                {
                    Console.WriteLine("[WMGR] DataProvider : base xml updated ");
                    // Both flags act on valueBase, so a sales-file match also re-copies and
                    // reapplies the registered base file under its WMGR name.
                    copyFilename = valueBase.ToUpper().Replace("_BASE_NETWORK.XML", "_BASE_WMGR_NETWORK.XML");
                    Win32.CopyFile("\\Windows\\" + valueBase, "\\Windows\\" + copyFilename, 0);
                    // Clearing the flag before launching the helper means a 1 left over from an
                    // earlier run cannot end the wait below early.
                    Win32.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "UpdateBase", 0);
                    Win32.LaunchExe("\\Windows\\ConfigXML.exe", "BASENETXML " + copyFilename);
                    // Polls at most 10 times with 500 ms between checks, about 5 seconds. It moves
                    // on whether or not the helper set UpdateBase to 1.
                    for (int i = 0; i < 10; i++)
                    {
                        uint updateBase = 0;
                        Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "UpdateBase", out updateBase);
                        if (updateBase == 1)
                            break;
                        Thread.Sleep(500);
                    }
                }
                // Stores the version as, for example, "12.ver", in the format parsed above, so the
                // next run skips the copy until the bundled version rises.
                Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "xmlListVersion", resDataXmlVersion + ".ver");

            }

            Console.WriteLine("[WMGR] DataProvider : LoadProfileListUpdator(-)");
            return true;
        }
        
        /// <summary>
        /// Runs on the background worker. Idle detection is off while it runs and turned back on at
        /// the end, or by the completion handler if an exception is thrown first.
        /// </summary>
        private Boolean LoadProfileList()
        {
            LoadProfileListUpdator();
            Console.WriteLine("[WMGR] DataProvider : LoadProfileList(+)");
            // This is set only after the updater returns, so the file copies and the ConfigXML
            // wait above run under the previous idle mode.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            // A new collection is built, not the old one cleared, so anything still holding the
            // previous instance keeps the previous list.
            ProfileItems = new ObservableCollection<ProfileInfo>();
            string valueSales = string.Empty;
            Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager",
                "SalesProfileList", out valueSales);
            // The registry value holds subkey names separated by '%', and empty entries are
            // dropped; for example, "a%%b%" yields "a" and "b". Each name selects a subkey under
            // Operator\Base.
            String[] salesKeyArray = valueSales.Split(new Char[] { '%' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strkey in salesKeyArray)
            {
                bool isValidXml = true;
                string value = string.Empty;
                ProfileInfo profileInfo = new ProfileInfo();
                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\Operator\Base\" + strkey, "FileName", out value);
                profileInfo.FileName = value;
                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\Operator\Base\" + strkey, "OperatorName", out value);
                profileInfo.ProfileName = value;
                // The ".xml" test is case-sensitive, so an entry whose FileName contains only
                // ".XML" is skipped. Sales entries never get a CountryName, so it stays null.
                if (profileInfo.FileName.Contains(".xml"))
                {
                    for (int i = 0; i < ProfileItems.Count; i++)
                    {
                        // Two entries are duplicates only when both FileName and ProfileName are
                        // equal; the same file under another profile name is still added.
                        if (ProfileItems[i].FileName == profileInfo.FileName && ProfileItems[i].ProfileName == profileInfo.ProfileName)
                        {
                            Console.WriteLine("[WMGR] DataProvider : Existed | Skip to Add | Profile Name :" + profileInfo.ProfileName + "| File Name : " + profileInfo.FileName);
                            isValidXml = false;
                            break;
                        }
                    }
                    if (isValidXml)
                    {
                        Console.WriteLine("[WMGR] DataProvider : Added Profile Name :" + profileInfo.ProfileName + "| File Name : " + profileInfo.FileName);
                        ProfileItems.Add(profileInfo);
                    }
                }
            }
            // Base profiles are listed only when the restriction flag is off. That flag was read
            // by LoadNetworkInformation before the worker started.
            if (!isNetworkOrRestrictListLockOn)
            {
                // Load Base Network XML
                string value;
                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager",
                    "BaseProfileList", out value);
                String[] keyArray = value.Split(new Char[] { '%' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string strkey in keyArray)
                {
                    string value2 = string.Empty;
                    bool isValidXml = true;
                    ProfileInfo profileInfo = new ProfileInfo();
                    Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\Operator\Base\" + strkey, "FileName", out value2);
                    profileInfo.FileName = value2;
                    Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\Operator\Base\" + strkey, "OperatorName", out value2);
                    profileInfo.ProfileName = value2;
                    Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\Operator\Base\" + strkey, "CountryName", out value2);
                    profileInfo.CountryName = value2;

                    if (profileInfo.FileName.Contains(".xml"))
                    {
                        for (int i = 0; i < ProfileItems.Count; i++)
                        {
                            if (ProfileItems[i].FileName == profileInfo.FileName && ProfileItems[i].ProfileName == profileInfo.ProfileName)
                            {
                                Console.WriteLine("[WMGR] DataProvider : Existed | Skip to Add | Profile Name :" + profileInfo.ProfileName + "| File Name : " + profileInfo.FileName);
                                isValidXml = false;
                                break;
                            }
                            // If the file is already listed for a different country, the country
                            // is appended to the file name; for example, "x.xml" with "UK" becomes
                            // "x.xmlUK". The whole list is then searched for an exact match on
                            // that new name. Later iterations compare against the renamed value,
                            // and a listed sales entry, whose CountryName is null, counts as a
                            // different country.
                            if (ProfileItems[i].FileName == profileInfo.FileName && ProfileItems[i].CountryName != profileInfo.CountryName)
                            {
                                profileInfo.FileName = profileInfo.FileName + profileInfo.CountryName;
                                for (int j = 0; j < ProfileItems.Count; j++)
                                {
                                    if (ProfileItems[j].FileName == profileInfo.FileName && ProfileItems[j].ProfileName == profileInfo.ProfileName)
                                    {
                                        isValidXml = false;
                                        break;
                                    }
                                }
                            }

                        }
                        if (isValidXml)
                        {
                            Console.WriteLine("[WMGR] DataProvider : Added Profile Name :" + profileInfo.ProfileName + "| File Name : " + profileInfo.FileName);
                            ProfileItems.Add(profileInfo);
                        }
                    }
                }
            }
            // This line is reached only on a normal return.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            Console.WriteLine("[WMGR] DataProvider : LoadProfileList(-)");
            return true;

            
        }

        /// <summary>
        /// Loads the restriction flag, the automatic-settings UI flag and the automatic APN state
        /// from the registry into fields.
        /// </summary>
        public void LoadNetworkInformation()
        {
            if (!_isNetworkOrRestrictListLockOn)
            {
                // This flag is only ever raised. Once it is true it is not read again, so it stays
                // on for the life of this object even if the registry value returns to 0.
                _isNetworkOrRestrictListLockOn = (this.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "RestrictListOn") == 1 ? true : false);
            }
            // Unlike the restriction flag, this one is re-read on every call.
            _isAutoSettingUIOn = (this.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "ApnAutomaticApnUI") == 1 ? true : false);
            SetOrGetAutoSimStatus( true );
            
        }
        public bool IsDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// With isGet true, it loads AutomaticApnOn into _autoChangeIsEnabled, treating only 1 as
        /// enabled. With isGet false, it writes the field back as 1 or 0.
        /// </summary>
        public void SetOrGetAutoSimStatus( bool isGet)
        {
            if (isGet)
            {
                uint isAutoChangeEnabled = 0;
                Win32.RegistryGetDWORD(App.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "AutomaticApnOn", out isAutoChangeEnabled);
                _autoChangeIsEnabled = ( isAutoChangeEnabled == 1 ? true : false );
            }
            else
                Win32.RegistrySetDWORD(App.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "AutomaticApnOn", (uint)(_autoChangeIsEnabled?1:0));    
        
        }
        public bool isNetworkOrRestrictListLockOn
        {
            get
            {
                return _isNetworkOrRestrictListLockOn;
            }
        }
        public bool isAutoSettingUIOn
        {
            get
            {
                return _isAutoSettingUIOn;
            }
        }

        private bool _autoChangeIsEnabled;
        private bool _isNetworkOrRestrictListLockOn;
        private bool _isAutoSettingUIOn;

        /// <summary>
        /// The setter changes only the field; it is stored to the registry only by a later
        /// SetOrGetAutoSimStatus(false).
        /// </summary>
        public bool AutoChangeIsEnabled
        {
            get {
                return _autoChangeIsEnabled;
            }
            set {
                _autoChangeIsEnabled = value;
            }
        }

        private string _activeProfile;
        /// <summary>
        /// The getter re-reads ConfigXMLCurSet on every access, so _activeProfile only holds the
        /// last value read. The setter does not write ConfigXMLCurSet; CheckProfilingComplete does.
        /// </summary>
        public string ActiveProfile
        {
            get
            {
                Win32.RegistryGetString(Win32.HKEY_LOCAL_MACHINE,
                    @"System\State\Quavilor\Phone", "ConfigXMLCurSet", out _activeProfile);
                // Turns an escaped ampersand back into "&"; for example, "A&amp;B" becomes "A&B".
                _activeProfile = _activeProfile.Replace("&amp;", "&");
                return _activeProfile;
            }
            // Clears UpdateSpecific so a stale 1 cannot satisfy the wait, then launches the
            // helper. Follow it with CheckProfilingComplete using the same value.
            set
            {

                // Set DWORD
                Win32.RegistrySetDWORD(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "UpdateSpecific",0);

                // Launch ConfigXML.exe
                Win32.LaunchExe("\\Windows\\ConfigXML.exe", "SPECIFICXML " + value);
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling UpdateSpecific at most 20 times with 300 ms between
        /// checks, about 6 seconds. It then stores value and notifies views so they re-read
        /// ActiveProfile.
        /// </summary>
        public void CheckProfilingComplete(string value)
        {
            for (int i = 0; i < 20; i++)
            {
                uint updateSpecific = 0;
                Win32.RegistryGetDWORD(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone\WirelessManager", "UpdateSpecific", out updateSpecific);
                if (updateSpecific == 1)
                    break;
                Thread.Sleep(300);
            }
            // The value is recorded even when the wait ran out without the helper setting the
            // flag.
            Win32.RegistrySetString(Win32.HKEY_LOCAL_MACHINE, @"System\State\Quavilor\Phone", "ConfigXMLCurSet", value);
            NotifyPropertyChanged("ActiveProfile");
        }
        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify the page that a data property in view model has changed
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from leaving a null
            // handler between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Holds one profile entry for the list. Its setters skip assigning an equal value but
        /// raise no change notification.
        /// </summary>
        public class ProfileInfo
        {
            private string _ProfileName;
            private string _FileName;
            private string _CountryName;

            public string ProfileName
            {
                get { return _ProfileName; }
                set { if (value != _ProfileName) { _ProfileName = value; } }
            }
            public string FileName
            {
                get { return _FileName; }
                set { if (value != _FileName) { _FileName = value; } }
            }
            public string CountryName
            {
                get { return _CountryName; }
                set { if (value != _CountryName) { _CountryName = value; } }
            }
        }
    }
}
