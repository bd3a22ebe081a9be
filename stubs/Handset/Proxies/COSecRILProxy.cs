// Stand-in for the handset: the native proxy's radio class, answered by the handset stand-in
// (Handset.Device.Loaded). Compiled into the app, not into Handset.
using System;

namespace Quavilor.Phone.Native
{
    public class COSecRILProxy : ISecProxyRILInterface
    {
        private static global::Handset.Device Current
        {
            get { return global::Handset.Device.Loaded; }
        }

        public void GetProxyVersion(out uint version)
        {
            Current.GetProxyVersion(out version);
        }

        public void Reserved()
        {
        }

        public void ChekcAPI(uint apiID, out uint result)
        {
            Current.ChekcAPI(apiID, out result);
        }

        public void GetIMSI(out string IMSI)
        {
            Current.GetIMSI(out IMSI);
        }

        public void GetIMEI(out string IMEI)
        {
            Current.GetIMEI(out IMEI);
        }

        public void GetLockingStatus(uint m_dwLockFacility, out uint pdwLockStatus, out uint pdwResult)
        {
            Current.GetLockingStatus(m_dwLockFacility, out pdwLockStatus, out pdwResult);
        }

        public void GetCallWaitingStatus(out uint pdwInfoClass, out uint pdwResult)
        {
            Current.GetCallWaitingStatus(out pdwInfoClass, out pdwResult);
        }

        public void SetCallWaitingStatus(uint dwInfoClass, uint dwStatus, out uint pdwResult)
        {
            Current.SetCallWaitingStatus(dwInfoClass, dwStatus, out pdwResult);
        }

        public void GetOperatorList(out byte[] info, out uint pdwCount, out uint pdwResult)
        {
            Current.GetOperatorList(out info, out pdwCount, out pdwResult);
        }

        public void SetCurrentOperator(uint dwMode, IntPtr info, out uint pdwResult)
        {
            Current.SetCurrentOperator(dwMode, info, out pdwResult);
        }

        public void GetCallForwardingSettings(uint dwReason, uint dwAddressID, out uint pdwStatus, out uint pdwNumType, out string pwszAddress, out uint pdwDelayTime, out uint pdwResult)
        {
            Current.GetCallForwardingSettings(dwReason, dwAddressID, out pdwStatus, out pdwNumType, out pwszAddress, out pdwDelayTime, out pdwResult);
        }

        public void AddCallForwardingSettings(uint dwReason, uint dwInfoClass, string wszAddress, uint dwDelayTime, out uint pdwResult)
        {
            Current.AddCallForwardingSettings(dwReason, dwInfoClass, wszAddress, dwDelayTime, out pdwResult);
        }

        public void RemoveCallForwardingSettings(uint dwReason, uint dwInfoClass, out uint pdwResult)
        {
            Current.RemoveCallForwardingSettings(dwReason, dwInfoClass, out pdwResult);
        }

        public void RIL_Devspecific2DWORD(uint dwCmdID, out uint pdwParam1, out uint pdwParam2, out uint pdwResult)
        {
            Current.RIL_Devspecific2DWORD(dwCmdID, out pdwParam1, out pdwParam2, out pdwResult);
        }

        public void GetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, out uint pdwBarringStatus, out uint pdwResult)
        {
            Current.GetCallBarringStatus(dwType, dwInfoClass, szPassword, out pdwBarringStatus, out pdwResult);
        }

        public void SetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, uint dwBarringStatus, out uint pdwResult)
        {
            Current.SetCallBarringStatus(dwType, dwInfoClass, szPassword, dwBarringStatus, out pdwResult);
        }

        public void GetAudioMute(out uint dwEnable)
        {
            Current.GetAudioMute(out dwEnable);
        }

        public void SetAudioMute(uint dwEnable)
        {
            Current.SetAudioMute(dwEnable);
        }

        public void Hangup()
        {
            Current.Hangup();
        }

        public void PerformImeiCompare(out string strSalesCode, out uint dwResult, out string strErrorMessage)
        {
            Current.PerformImeiCompare(out strSalesCode, out dwResult, out strErrorMessage);
        }

        public void SetLockingStatus(uint m_dwLockFacility, string pPasswd, out uint m_dwStatus, out uint pdwResult)
        {
            Current.SetLockingStatus(m_dwLockFacility, pPasswd, out m_dwStatus, out pdwResult);
        }

        public void CallBlockerUpdateInfo(string pwszUpdatedUserInfo, uint dwOpMode, out uint dwResult)
        {
            Current.CallBlockerUpdateInfo(pwszUpdatedUserInfo, dwOpMode, out dwResult);
        }

        public void GetCBConfig(out uint dwTotal, out uint dwSize, out byte[] lpBuffer)
        {
            Current.GetCBConfig(out dwTotal, out dwSize, out lpBuffer);
        }

        public void SetCBConfig(uint dwTotal, uint dwSize, byte[] lpBuffer)
        {
            Current.SetCBConfig(dwTotal, dwSize, lpBuffer);
        }
    }
}
