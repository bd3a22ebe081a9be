/*
 * Declares a COM interface, reached through IUnknown and bound by its Guid, that exposes registry
 * DWORD and string reads and writes, Win32-style file calls on uint handles, and launching a
 * program. Every member returns void and passes its results back through out parameters; file work
 * starts with CreateFile, whose handle then goes to ReadFile, WriteFile or GetFileSize and is
 * released with CloseHandle.
 */
using System.Runtime.InteropServices;

namespace Quavilor.Phone.Native
{
    /// <summary>
    /// COM interface declared as its sibling ISecProxy interfaces are, with the registry, file and
    /// launch members that Win32 calls.
    /// </summary>
    [Guid("5B1C6F0E-2D4A-4c6e-9F3B-7A8E1D2C4B50")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISecProxyWin32Interface
    {
        /// <summary>
        /// For a ComImport interface the runtime maps members to vtable slots in declaration order,
        /// so reordering these members or inserting one between them breaks calls into the native
        /// object.
        /// </summary>
        void RegistryGetDWORD(
            [In]uint HKEY,
            [In]string pwszPath,
            [In]string valueName,
            [Out]out uint value);

        void RegistrySetDWORD(
            [In]uint HKEY,
            [In]string pwszPath,
            [In]string valueName,
            [In]uint value);

        void RegistryGetString(
            [In]uint HKEY,
            [In]string pwszPath,
            [In]string valueName,
            [Out]out string value);

        void RegistrySetString(
            [In]uint HKEY,
            [In]string pwszPath,
            [In]string valueName,
            [In]string value);

        void CreateFile(
            [In]string lpFileName,
            [In]uint dwDesiredAccess,
            [In]uint dwShareMode,
            [In]uint dwCreationDisposition,
            [In]uint dwFlagsAndAttributes,
            [Out]out uint phCreateFile);

        void CloseHandle(
            [In]uint hObject);

        /// <summary>
        /// lpBuffer is an out array, so the callee hands back a buffer rather than filling one the
        /// caller supplies.
        /// </summary>
        void ReadFile(
            [In]uint hFile,
            [Out]out byte[] lpBuffer,
            [In]uint nNumberOfBytesToRead,
            [Out]out uint lpNumberOfBytesRead);

        void WriteFile(
            [In]uint hFile,
            [In]byte[] lpBuffer,
            [In]uint nNumberOfBytesToWrite,
            [Out]out uint lpNumberOfBytesWritten);

        void GetFileSize(
            [In]uint hFile,
            [Out]out uint lpFileSizeHigh);

        void CopyFile(
            [In]string lpExistingFileName,
            [In]string lpNewFileName,
            [In]int bFailIfExists);

        void DeleteFile(
            [In]string lpFileName);

        void LaunchExe(
            [In]string szExe,
            [In]string szArg);
    }
}
