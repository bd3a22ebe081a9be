// Stand-in for the handset: the native proxy's Win32 class (registry, files, LaunchExe), answered
// by the handset stand-in (Handset.Device.Loaded). Compiled into the app, not into Handset.
namespace Quavilor.Phone.Native
{
    public class COSecWin32Proxy : ISecProxyWin32Interface
    {
        private static global::Handset.Device Current
        {
            get { return global::Handset.Device.Loaded; }
        }

        public void RegistryGetDWORD(uint HKEY, string pwszPath, string valueName, out uint value)
        {
            value = Current.GetDword(HKEY, pwszPath, valueName);
        }

        public void RegistrySetDWORD(uint HKEY, string pwszPath, string valueName, uint value)
        {
            Current.SetDword(HKEY, pwszPath, valueName, value);
        }

        public void RegistryGetString(uint HKEY, string pwszPath, string valueName, out string value)
        {
            value = Current.GetString(HKEY, pwszPath, valueName);
        }

        public void RegistrySetString(uint HKEY, string pwszPath, string valueName, string value)
        {
            Current.SetString(HKEY, pwszPath, valueName, value);
        }

        public void CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, uint dwCreationDisposition, uint dwFlagsAndAttributes, out uint phCreateFile)
        {
            Current.CreateFile(lpFileName, dwDesiredAccess, dwShareMode, dwCreationDisposition, dwFlagsAndAttributes, out phCreateFile);
        }

        public void CloseHandle(uint hObject)
        {
            Current.CloseHandle(hObject);
        }

        public void ReadFile(uint hFile, out byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead)
        {
            Current.ReadFile(hFile, out lpBuffer, nNumberOfBytesToRead, out lpNumberOfBytesRead);
        }

        public void WriteFile(uint hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten)
        {
            Current.WriteFile(hFile, lpBuffer, nNumberOfBytesToWrite, out lpNumberOfBytesWritten);
        }

        public void GetFileSize(uint hFile, out uint lpFileSizeHigh)
        {
            Current.GetFileSize(hFile, out lpFileSizeHigh);
        }

        public void CopyFile(string lpExistingFileName, string lpNewFileName, int bFailIfExists)
        {
            Current.CopyFile(lpExistingFileName, lpNewFileName, bFailIfExists);
        }

        public void DeleteFile(string lpFileName)
        {
            Current.DeleteFile(lpFileName);
        }

        public void LaunchExe(string szExe, string szArg)
        {
            Current.LaunchExe(szExe, szArg);
        }
    }
}
