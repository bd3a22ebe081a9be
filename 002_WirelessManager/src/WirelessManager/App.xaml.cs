/*
 * Defines the application object. It creates a TransitionFrame as the root frame, makes it the
 * root visual after the first navigation, and handles the app's lifetime events. On launch it
 * calls Game.Exit and shows a message for two device-name prefixes, or when isolated storage has
 * less than 5 MB free. On deactivation it saves the GPRS profile list, and the GPRS connection
 * edit state only while that page is active, to application settings; activation restores the edit
 * state. It also holds registry names and bitmasks and a lazily created shared DataProviderClass.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using Microsoft.Xna.Framework;
using Microsoft.Phone.InteropServices;
using System.IO.IsolatedStorage;

namespace WirelessManager
{
    public class App : System.Windows.Application
    {

       /// <summary>
       /// Plain value layouts for operator and locking results; dwResult carries the return value,
       /// as the inline comments say.
       /// </summary>
       public struct CurrentOperator
        {
            public uint dwResult;   //ret value
            public uint dwMode;
            public uint dwParams;
            public int iIndex;
        }

       public struct OperatorList
       {
           public byte[] pData;
           public uint dwCount;
           public uint dwResult;   // ret value
       }

       public struct PhoneLockingStatus
       {
           public uint fSimLocked;
           public uint fNwLocked;
           public uint fNwSubLocked;
           public uint fSvcLocked;
           public uint fCorpLocked;
           public uint fIsError;
           public uint fDone;
       }
        //registry handle defines
        public static uint HKEY_CLASSES_ROOT = 0x80000000;
        public static uint HKEY_CURRENT_USER = 0x80000001;
        public static uint HKEY_LOCAL_MACHINE = 0x80000002;
        public static uint HKEY_USERS = 0x80000003;

        public static string SN_RIL_PHONE_PATH = @"System\State\Phone";
        public static string SN_RIL_CURRENT_OPERATOR_VALUE = "Current Operator Name";
        public static string SN_RIL_PHONESTATUS_VALUE = "Status";

        /// <summary>
        /// Single-bit masks, for example 0x10 is 1&lt;&lt;4, meant to be ANDed against a status
        /// value.
        /// </summary>
        public static uint SN_PHONENOSIM_BITMASK = 0x00000002;	    // No SIM 0x1<<1
        public static uint SN_PHONEINVALIDSIM_BITMASK = 0x00000004;	    // Invalid SIM 0x1<<2
        public static uint SN_PHONEBLOCKEDSIM_BITMASK = 0x00000008;	    // Blocked SIM 0x1<<3
        public static uint SN_PHONERADIOOFF_BITMASK = 0x00000010;	    // Radio Off 0x1<<4
        public const string REG_szWirelessManagerRegKey = @"System\State\Quavilor\Phone\WirelessManager";
        public const string REG_szWirelessManagerOn = "WirelessManagerOn";
        
        public const string REG_szPivotWireless = "PivotWireless";
		public const string REG_szPivotWifi = "PivotWifi";
        public const string REG_szPivotCall = "PivotCall";
        public const string REG_szPivotNetwork = "PivotNetwork";
        public const string REG_szPivotApn = "PivotApn";
        public const string REG_szApnAutomaticApnUI = "ApnAutomaticApnUI";
        public const string REG_szPROFILE_IMSI_MMG = "PROFILE_IMSI_MMG";           
        public const string REG_szAutomaticApnOn = "AutomaticApnOn";
        public const string REG_szApnActiveApnUI = "ApnActiveApnUI";
        public const string REG_szApnEditApnUI = "ApnEditApnUI";
        public const string REG_szRestrictListOn = "RestrictListOn";
        public const string REG_szVersion = "Version";

        public static uint SN_PHONENOSERVICE_BITMASK = 0x00200000; // No Service        0x1<<21
        public static uint SN_PHONESEARCHINGFORSERVICE_BITMASK = 0x00400000;	// Searching For Service 0x1<<22
        public static uint SN_PHONELIMITEDSERVICE_BITMASK = 0x01000000; // Limited Service    0x1<<24
        
        /// <summary>
        /// Created on first access and then shared through the static field for the rest of the
        /// app's life.
        /// </summary>
        public static DataProviderClass DataProvider
        {
            get
            {
                if (dataProvider == null)
                {
                    dataProvider = new DataProviderClass();
                }
                return dataProvider;
            }
        }
        private static DataProviderClass dataProvider = null;

        /// <summary>
        /// Guards InitializePhoneApplication so the frame and its handlers are set up only once.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Guards InitializeComponent so App.xaml is loaded only once.
        /// </summary>
        private bool _contentLoaded;
        
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        // 응용 프로그램이 시작(새로 시작)될 때 실행합니다.
        // 이 코드는 응용 프로그램을 마지막으로 닫을 때 저장된 상태를 로드하는 데 사용할 수 없습니다.
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // DeviceName comes from the phone's extended device properties.
            string sDeviceName = DeviceExtendedProperties.GetValue("DeviceName").ToString();

            // Only the first 6 or 8 characters are compared, so any name starting with a prefix
            // matches. For example, "SGH-i917R" matches because only "SGH-i917" is checked;
            // Compare returns 0 on a match.
            if ((string.Compare(sDeviceName, 0, "OMNIA7", 0, 6) == 0) || (string.Compare(sDeviceName, 0, "SGH-i917", 0, 8) == 0))
            {
                 // Game.Exit from the XNA framework ends the app. The message is shown after the
                 // exit call, and the return skips the storage check.
                 Game g = new Game();
                 g.Exit();                    
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_WIRELESSMANAGER_WARNING_MSG_WIRELESSMGR);   // force application to exit and display message
                 return; // Error
            }
            using IsolatedStorageFile asi = IsolatedStorageFile.GetUserStoreForApplication();
            // 5 * 1024 * 1024 is 5,242,880 bytes; there is no return after this branch because the
            // method ends anyway.
            if (asi.AvailableFreeSpace < 5 * 1024 * 1024)
            {
                Game g = new Game();
                g.Exit();
                MessageBox.Show(WirelessManager.Res.ResContainer.WP7_COMMON_STORAGEERROR);
            }
        }

        // 응용 프로그램이 활성(포커스를 갖는) 상태로 올 때 실행합니다.
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // The edit state saved on deactivation is read back; "as" gives null if the stored
            // object is not a GPRSConnEdit_TombstoneDataClass.
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains("GPRSConnEdit_tombStoneData"))
            {
                GPRSConnEdit.GPRSConnEdit_TombstoneData = settings["GPRSConnEdit_tombStoneData"] as GPRSConnEdit_TombstoneDataClass;
            }


        }

        // 응용 프로그램이 비활성(다른 응용 프로그램을 실행하고 있음) 상태로 들어갈 때 실행합니다.
        // 응용 프로그램이 종료되면(예를 들어 사용자가 [뒤로]를 누른 경우) 이 이벤트는 발생하지 않습니다.
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // GPRSConnEdit상태에 대해 tombstone 저장
            DataProvider.SetOrGetAutoSimStatus(false);
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            // The old entry is removed first, so an edit state from an earlier deactivation never
            // survives when the page is no longer active.
            if (settings.Contains("GPRSConnEdit_tombStoneData"))
            {
                settings.Remove("GPRSConnEdit_tombStoneData");
            }

            if (GPRSConnEdit.GPRSConnEdit_TombstoneData.isInGPRSConnEditPage)
            { 
                settings["GPRSConnEdit_tombStoneData"] = GPRSConnEdit.GPRSConnEdit_TombstoneData;
            }

            //GPRSProfile tombstone data save
            if (settings.Contains("TS_GPRS_PROFILE_LIST"))
            {
                settings.Remove("TS_GPRS_PROFILE_LIST");
            }
            // The profile list is always saved, replacing any prior value, and Save writes the
            // settings to storage.
            settings["TS_GPRS_PROFILE_LIST"] = GPRSProfileList.GPRSSettingsList;                        
            settings.Save();
        }

        // 응용 프로그램이 닫힐 때 실행합니다.
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Makes the same SetOrGetAutoSimStatus(false) call as deactivation.
            DataProvider.SetOrGetAutoSimStatus(false);
        }

        // 탐색에 실패한 경우 코드가 실행됩니다.
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // Outside the debugger a failed navigation is simply ignored here.
            if (Debugger.IsAttached)
            {
                // Navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // 처리되지 않은 예외한 경우 코드가 실행됩니다.
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is never set, so outside the debugger the exception stays unhandled.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Device interop is initialised before the root frame is built.
            Microsoft.Phone.InteropServices.Devices.Initialize();

            // A TransitionFrame is used so that pages can run transition animations.
            RootFrame = new TransitionFrame();
            // RootVisual is assigned only after the first navigation completes, in
            // CompleteInitializePhoneApplication.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }
        
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // The handler detaches itself, so RootVisual is set on the first navigation only.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
           
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/WirelessManager;component/App.xaml", System.UriKind.Relative));
        }
    }
}
