/*
 * Provides Windows-style constants (registry root handles, access rights, share modes, creation
 * dispositions, file attribute and flag bits) and registry value names, and forwards registry,
 * file and process calls to a COM object. A single lazily created instance registers the COM DLL
 * through ComBridge, creates COSecWin32Proxy and keeps it cast to ISecProxyWin32Interface. Every
 * static wrapper fetches that interface through GetInstance and passes its arguments on unchanged,
 * so the first wrapper call of any kind performs the registration and object creation. The
 * wrappers return void and hand back results only through out parameters. File work follows the
 * order CreateFile, then ReadFile, WriteFile or GetFileSize on the returned handle, then
 * CloseHandle.
 */
namespace Quavilor.Phone.Native
{
    public class Win32
    {
        /// <summary>
        /// Predefined registry root handles, passed as the HKEY argument of the registry wrappers,
        /// e.g. RegistryGetDWORD(HKEY_LOCAL_MACHINE, REG_WM_ROOT, REG_WM_BUSY_FLAG, out v).
        /// </summary>
        public static uint HKEY_CLASSES_ROOT    = 0x80000000;
        public static uint HKEY_CURRENT_USER    = 0x80000001;
        public static uint HKEY_LOCAL_MACHINE   = 0x80000002;
        public static uint HKEY_USERS           = 0x80000003;

        /// <summary>
        /// Access-right bits for dwDesiredAccess in CreateFile, combined with bitwise OR:
        /// GENERIC_READ | GENERIC_WRITE gives 0xC0000000. GENERIC_READ has the same number as
        /// HKEY_CLASSES_ROOT, so its meaning comes only from the parameter it is passed in.
        /// </summary>
        public static uint    GENERIC_READ    = 0x80000000;
        public static uint    GENERIC_WRITE    = 0x40000000;
        public static uint    GENERIC_EXECUTE    = 0x20000000;
        public static uint    GENERIC_ALL        = 0x10000000;

        //
        // Sharing Modes
        //

        public static uint    FILE_SHARE_READ                 = 0x00000001;
        public static uint    FILE_SHARE_WRITE                = 0x00000002;
        /// <summary>
        /// Share bits are ORed into dwShareMode, e.g. FILE_SHARE_READ | FILE_SHARE_WRITE gives 3.
        /// </summary>
        public static uint    FILE_SHARE_DELETE               = 0x00000004;

        //
        // File creation flags
        //

        public static uint    CREATE_NEW                      = 1;
        /// <summary>
        /// These are enumerated values, not bits, so pass exactly one as dwCreationDisposition;
        /// ORing them yields a different value, e.g. 1 | 2 gives 3, which is OPEN_EXISTING.
        /// </summary>
        public static uint    CREATE_ALWAYS                   = 2;
        public static uint    OPEN_EXISTING                   = 3;
        public static uint    OPEN_ALWAYS                     = 4;
        public static uint    TRUNCATE_EXISTING               = 5;
        public static uint    OPEN_FOR_LOADER                 = 6;

        // File Attributes

        public static uint    FILE_ATTRIBUTE_READONLY             = 0x00000001;
        public static uint    FILE_ATTRIBUTE_HIDDEN               = 0x00000002;
        public static uint    FILE_ATTRIBUTE_SYSTEM               = 0x00000004;
        public static uint    FILE_ATTRIBUTE_DIRECTORY            = 0x00000010;
        public static uint    FILE_ATTRIBUTE_ARCHIVE              = 0x00000020;
        public static uint    FILE_ATTRIBUTE_INROM                = 0x00000040;
        public static uint    FILE_ATTRIBUTE_NORMAL               = 0x00000080;
        public static uint    FILE_ATTRIBUTE_TEMPORARY            = 0x00000100;
        public static uint    FILE_ATTRIBUTE_SPARSE_FILE          = 0x00000200;
        /// <summary>
        /// MODULE_ATTR_NOT_TRUSTED uses the same bit, 0x200, as FILE_ATTRIBUTE_SPARSE_FILE, and the
        /// pairs at 0x400, 0x1000 and 0x2000 also share bits, so a bit test matches both names of a
        /// pair.
        /// </summary>
        public static uint    MODULE_ATTR_NOT_TRUSTED             = 0x00000200;
        public static uint    FILE_ATTRIBUTE_REPARSE_POINT        = 0x00000400;
        public static uint    MODULE_ATTR_NODEBUG                 = 0x00000400;
        public static uint    FILE_ATTRIBUTE_COMPRESSED           = 0x00000800;
        public static uint    FILE_ATTRIBUTE_OFFLINE              = 0x00001000;
        public static uint    FILE_ATTRIBUTE_ROMSTATICREF         = 0x00001000;
        public static uint    FILE_ATTRIBUTE_NOT_CONTENT_INDEXED  = 0x00002000;
        public static uint    FILE_ATTRIBUTE_ROMMODULE            = 0x00002000;
        public static uint    FILE_ATTRIBUTE_ENCRYPTED            = 0x00004000;

        //
        //  File creation flags must start at the high end since they
        //  are combined with the attributes
        //

        public static uint    FILE_FLAG_WRITE_THROUGH         = 0x80000000;
        /// <summary>
        /// Example of a combined value: FILE_FLAG_WRITE_THROUGH | FILE_ATTRIBUTE_NORMAL gives
        /// 0x80000080, with the flag in the top bits and the attribute in the low bits.
        /// </summary>
        public static uint    FILE_FLAG_OVERLAPPED            = 0x40000000;
        public static uint    FILE_FLAG_NO_BUFFERING          = 0x20000000;
        public static uint    FILE_FLAG_RANDOM_ACCESS         = 0x10000000;
        public static uint    FILE_FLAG_SEQUENTIAL_SCAN       = 0x08000000;
        public static uint    FILE_FLAG_DELETE_ON_CLOSE       = 0x04000000;
        public static uint    FILE_FLAG_BACKUP_SEMANTICS      = 0x02000000;
        public static uint    FILE_FLAG_POSIX_SEMANTICS       = 0x01000000;


        /// <summary>
        /// REG_WM_ROOT is a key path (the escaped backslash yields Software\Quavilor) suited to the
        /// pwszPath argument. The strings after it are value names, not paths.
        /// </summary>
        public static string REG_WM_ROOT			=	"Software\\Quavilor";
        public static string REG_WM_GPRS_NAME		=	"GprsProfileName";
        public static string REG_WM_GPRS_APN		=	"GprsApn";
        public static string REG_WM_GPRS_UNAME		=	"GprsUsername";
        public static string REG_WM_GPRS_PASSWORD	=	"GprsPassword";
        public static string REG_WM_GPRS_AUTH_TYPE	=	"GprsAuthType";
        public static string REG_WM_GPRS_ALWAYSON	=    "GprsAlwaysOn";
        public static string REG_WM_PROXY_NAME		=	"ProxyProfileName";
        public static string REG_WM_PROXY_ADDR		=	"ProxyAddress";
        public static string REG_WM_PROXY_PORT		=	"ProxyPort";
        public static string REG_WM_PROXY_APN		=	"ProxyAPN";
        public static string REG_WM_PROXY_DOMAIN	=	"ProxyDomain";
        public static string REG_WM_MMS_NAME		=	"MMSProfileName";
        public static string REG_WM_MMS_APN		    =	"MMSAPN";
        public static string REG_WM_MMS_MMSC		=	"MMSC";
        public static string REG_WM_MMS_PROXY		=	"MMSProxy";
        public static string REG_WM_MMS_MSGSIZE	    =	"MMSMessageSize";
        public static string REG_WM_GPRS_PROFILES_TO_DELETE	    =	"GprsProfileListToDelete";
        public static string REG_WM_PROXY_PROFILES_TO_DELETE	=	"ProxyProfileListToDelete";
        public static string REG_WM_MMS_PROFILES_TO_DELETE	    =   "MMSProfileListToDelete";
        public static string REG_WM_BUSY_FLAG                   =   "SM_Busy";

        /// <summary>
        /// m_single holds the one instance, created on the first GetInstance call. m_CoClass and
        /// m_CoInterface refer to the same COM object; the interface view is the one every wrapper
        /// uses.
        /// </summary>
        private static Win32 m_single = null;
        private COSecWin32Proxy m_CoClass;
        private ISecProxyWin32Interface m_CoInterface;

	    /// <summary>
	    /// Private and empty, so outside code cannot create instances, and the COM setup runs only
	    /// when GetInstance calls Initialize.
	    /// </summary>
	    private Win32()
    	{
    	}

	    /// <summary>
	    /// The first call creates and initializes the instance; later calls return that same object
	    /// without touching COM again.
	    /// </summary>
	    public static Win32 GetInstance()
	    {
		    if (m_single == null)
		    {
			    m_single = new Win32();
			    m_single.Initialize();
		    }
		    return m_single;
	    }

        /// <summary>
        /// Registration runs before COSecWin32Proxy is constructed so that the class can be
        /// resolved when it is created. Calling Initialize again repeats the registration and
        /// replaces both fields with a new COM object.
        /// </summary>
        public void Initialize()
        {
            Microsoft.Phone.InteropServices.ComBridge.RegisterComDll("WirelessManager_SecProxyClient.dll", new System.Guid("6992E452-12CB-4cb7-A9C8-5CC548159A69"));
            m_CoClass = new COSecWin32Proxy();
            // The cast throws InvalidCastException if the created object does not implement
            // ISecProxyWin32Interface.
            m_CoInterface = (ISecProxyWin32Interface)m_CoClass;
        }

        public ISecProxyWin32Interface GetComInterface()
        {
            return m_CoInterface;
        }

		public static ISecProxyWin32Interface CallInterface()
		{
			return GetInstance().GetComInterface();
		}

        /// <summary>
        /// Like the wrappers after it, this only forwards its arguments; value is filled in by the
        /// COM call.
        /// </summary>
        public static void RegistryGetDWORD(uint HKEY, string pwszPath, string valueName, out uint value)
        {
            GetInstance().GetComInterface().RegistryGetDWORD(HKEY, pwszPath, valueName, out value);
        }

        public static void RegistrySetDWORD(uint HKEY, string pwszPath, string valueName, uint value)
        {
            GetInstance().GetComInterface().RegistrySetDWORD(HKEY, pwszPath, valueName, value);
        }

        public static void RegistryGetString(uint HKEY, string pwszPath, string valueName, out string value)
        {
            GetInstance().GetComInterface().RegistryGetString(HKEY, pwszPath, valueName, out value);
        }

        public static void RegistrySetString(uint HKEY, string pwszPath, string valueName, string value)
        {
            GetInstance().GetComInterface().RegistrySetString(HKEY, pwszPath, valueName, value);
        }
        /// <summary>
        /// The new handle comes back as a uint in phCreateFile and is the hFile that ReadFile,
        /// WriteFile and GetFileSize expect. Release it with CloseHandle.
        /// </summary>
        public static void CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, uint dwCreationDisposition, uint dwFlagsAndAttributes, out uint phCreateFile)
        {
            GetInstance().GetComInterface().CreateFile(lpFileName, dwDesiredAccess, dwShareMode, dwCreationDisposition, dwFlagsAndAttributes, out phCreateFile);
        }

        public static void CloseHandle(uint hObject)
        {
            GetInstance().GetComInterface().CloseHandle(hObject);
        }
        /// <summary>
        /// lpBuffer is an out parameter, so the callee supplies the array. lpNumberOfBytesRead
        /// reports how many bytes were actually read, which can be fewer than nNumberOfBytesToRead.
        /// </summary>
        public static void ReadFile(uint hFile, out byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead)
        {
            GetInstance().GetComInterface().ReadFile(hFile, out lpBuffer, nNumberOfBytesToRead, out lpNumberOfBytesRead);
        }

        public static void WriteFile(uint hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten)
        {
            GetInstance().GetComInterface().WriteFile(hFile, lpBuffer, nNumberOfBytesToWrite, out lpNumberOfBytesWritten);
        }

        /// <summary>
        /// Takes a handle from CreateFile; the result reaches the caller only through
        /// lpFileSizeHigh.
        /// </summary>
        public static void GetFileSize(uint hFile, out uint lpFileSizeHigh)
        {
            GetInstance().GetComInterface().GetFileSize(hFile, out lpFileSizeHigh);
        }

        /// <summary>
        /// bFailIfExists is an int used as a BOOL-style flag: 0 is false, any nonzero value is
        /// true.
        /// </summary>
        public static void CopyFile(string lpExistingFileName, string lpNewFileName, int bFailIfExists)
        {
            GetInstance().GetComInterface().CopyFile(lpExistingFileName, lpNewFileName, bFailIfExists);
        }

        public static void DeleteFile(string lpFileName)
        {
            GetInstance().GetComInterface().DeleteFile(lpFileName);
        }

        public static void LaunchExe(string szExe, string szArg)
        {
            GetInstance().GetComInterface().LaunchExe(szExe, szArg);
        }
    }
}
