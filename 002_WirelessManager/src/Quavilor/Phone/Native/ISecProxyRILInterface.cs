/*
 * Binds a native COM object through an IUnknown-based interface for SIM and device identity,
 * facility locks, call waiting, forwarding and barring, operator lists and selection, audio mute,
 * and configuration buffers. Members are called by slot position, so their order must match the
 * native object. Most calls report a result code through a pdwResult or dwResult out value. A
 * failing HRESULT, which is separate from those codes, becomes a managed exception because no
 * member is marked PreserveSig.
 */
using System.Runtime.InteropServices;

namespace Quavilor.Phone.Native
{
    [Guid("CA785B58-3211-46ee-B2B8-13F0CFA18C17")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface ISecProxyRILInterface
    {
        void GetProxyVersion(
            [Out]out uint version);

        /// <summary>
        /// Keeps a slot so later members stay aligned with the native layout.
        /// </summary>
        void Reserved();

        void ChekcAPI(
            uint apiID,
            [Out]out uint result);

        void GetIMSI(
            [Out]out string IMSI);

        void GetIMEI(
            [Out]out string IMEI);

        void GetLockingStatus(
            [In]uint m_dwLockFacility,
            [Out]out uint pdwLockStatus,
            [Out]out uint pdwResult);

        void GetCallWaitingStatus(
            [Out]out uint pdwInfoClass,
            [Out]out uint pdwResult);

        void SetCallWaitingStatus(
            [In]uint dwInfoClass,
            [In]uint dwStatus,
            [Out]out uint pdwResult);

        /// <summary>
        /// Returns the operator data as a SAFEARRAY copied into a managed byte array, along with an
        /// entry count and a result code. DataProviderClass.GetOperatorList packs these three
        /// values into App.OperatorList.
        /// </summary>
        void GetOperatorList(
            [Out]
            [MarshalAs(UnmanagedType.SafeArray)]
            out byte[] info,
            [Out] out uint pdwCount,
            [Out] out uint pdwResult);

        /// <summary>
        /// Passes info straight through as a raw pointer, so the caller owns that memory and must
        /// keep it valid for the whole call.
        /// </summary>
        void SetCurrentOperator(
            [In] uint dwMode,
            [In] System.IntPtr info,
            [Out] out uint pdwResult);

        void GetCallForwardingSettings(
            [In] uint dwReason,
            [In] uint dwAddressID,
            [Out] out uint pdwStatus,
            [Out] out uint pdwNumType,
            [Out] out string pwszAddress,
            [Out] out uint pdwDelayTime,
            [Out]out uint pdwResult);

        void AddCallForwardingSettings(
            [In] uint dwReason,
            [In] uint dwInfoClass,
            [In] string wszAddress,
            [In] uint dwDelayTime,
            [Out] out uint pdwResult);

        void RemoveCallForwardingSettings(
            [In] uint dwReason,
            [In] uint dwInfoClass,
            [Out] out uint pdwResult);

        void RIL_Devspecific2DWORD(
            [In] uint dwCmdID,
            [Out] out uint pdwParam1,
            [Out] out uint pdwParam2,
            [Out] out uint pdwResult);

        void GetCallBarringStatus(
            [In] uint dwType,
            [In] uint dwInfoClass,
            [In] string szPassword,
            [Out] out uint pdwBarringStatus,
            [Out] out uint pdwResult);

        void SetCallBarringStatus(
            [In] uint dwType,
            [In] uint dwInfoClass,
            [In] string szPassword,
            [In] uint dwBarringStatus,
            [Out] out uint pdwResult);

        void GetAudioMute(
            [Out] out uint dwEnable);

        void SetAudioMute(
            [In] uint dwEnable);

        void Hangup();

        void PerformImeiCompare(
            [Out]out string strSalesCode,
            [Out]out uint dwResult,
            [Out]out string strErrorMessage);

        void SetLockingStatus(
            [In] uint m_dwLockFacility,
            [In] string pPasswd,
            [Out] out uint m_dwStatus,
            [Out] out uint pdwResult);

        void CallBlockerUpdateInfo(
            [In] string pwszUpdatedUserInfo,
            [In] uint dwOpMode,
            [Out] out uint dwResult);

        /// <summary>
        /// Unlike GetOperatorList, this buffer has no SafeArray attribute, so default array
        /// marshaling applies to it.
        /// </summary>
        void GetCBConfig(
            [Out] out uint dwTotal,
            [Out] out uint dwSize,
            [Out] out byte[] lpBuffer);

        void SetCBConfig(
            [In]uint dwTotal,
            [In]uint dwSize,
            [In] byte[] lpBuffer);
    }
}
