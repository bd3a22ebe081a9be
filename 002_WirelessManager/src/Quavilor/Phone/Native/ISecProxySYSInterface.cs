/*
 * Binds a native COM interface whose only member, ChekcAPI, returns a result for an API ID.
 */
using System.Runtime.InteropServices;

namespace Quavilor.Phone.Native
{
    [Guid("E05255E0-ED8F-4898-B3C3-4F8C5E29A2C1")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISecProxySYSInterface
    {
        void ChekcAPI(
            uint apiID,
            [Out]out uint result);
    }
}
