/*
 * Holds fixed device paths for the GPRS, proxy and MMS output files and the ConfigXML executable,
 * the busy-flag values 1 and 0, and the profile-category and authentication-type strings. The
 * localized strings are read from ResContainer when the class is first initialized.
 */
using WirelessManager.Res;

namespace WirelessManager
{
    public static class Constants
    {
        public const string GprsOutputFileName = "\\windows\\SettingsManager_GprsOutputFile.txt";
        public const string ProxyOutputFileName = "\\windows\\SettingsManager_ProxyOutputFile.txt";
        public const string MMSOutputFileName = "\\windows\\SettingsManager_MMSOutputFile.txt";

        public const string ConfigXmlExe = "\\windows\\ConfigXML.exe";

        /// <summary>
        /// Declared as uint so they match the uint value parameter of Win32.RegistrySetDWORD and
        /// the out value of RegistryGetDWORD.
        /// </summary>
        public const uint SM_BUSY = 1;
        public const uint SM_NOTBUSY = 0;

        public static string ProfileTypeInternet = ResContainer.WP7_WIRELESSMANAGER_APN_PROFILECATEGORY_INTERNET;
        public static string ProfileTypeMMS = ResContainer.WP7_WIRELESSMANAGER_APN_PROFILECATEGORY_MMS;
        public static string ProfileTypeOther = ResContainer.WP7_WIRELESSMANAGER_APN_PROFILECATEGORY_OTHER;

        /// <summary>
        /// Only the "none" label comes from resources and changes with the language; "pap" and
        /// "chap" are fixed lowercase literals.
        /// </summary>
        public static string AuthTypeNone = ResContainer.WP7_WIRELESSMANAGER_AUTHTYPE_NONE;
        public static string AuthTypePap = "pap";
        public static string AuthTypeChap = "chap";
    }
}
