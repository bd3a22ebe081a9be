/*
 * Gives managed code one shared handle to a COM proxy object and forwards radio queries and
 * settings calls to it. GetInstance builds the single RIL object on first use and runs Initialize.
 * Initialize registers the native proxy DLL with ComBridge under a class id, creates the co-class
 * and casts it to ISecProxyRILInterface. Every static wrapper goes through GetInstance, so
 * whichever wrapper is called first pays for registration and creation. The wrappers add no logic:
 * arguments, out values and result codes pass straight through to the interface.
 */
using System;

using System.Runtime.InteropServices;
using Microsoft.Phone.InteropServices;                                                                                    // Use for ComBridge

namespace Quavilor.Phone.Native
{
    public class RIL
    {
        /// <summary>
        /// COM object created by Initialize, kept next to the interface cast from it.
        /// </summary>
        private COSecRILProxy m_CoClass;
        /// <summary>
        /// Interface view of m_CoClass that every wrapper calls; null until Initialize has run.
        /// </summary>
        private ISecProxyRILInterface m_CoInterface;

        /// <summary>
        /// The single shared instance; stays null until the first GetInstance call.
        /// </summary>
        private static RIL m_single;

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private RIL()
        {
        }

        #region initialize methods

        public static RIL GetInstance()
        {
            if (m_single == null)
            {
                m_single = new RIL();
                // Initialize runs right after construction. If it throws, m_single is already
                // assigned, so a later GetInstance returns that same instance without calling
                // Initialize again.
                m_single.Initialize();
            }
            return m_single;
        }

        public void Initialize()
        {
            // ComBridge needs the DLL registered under this class id before the co-class below can
            // be created.
            ComBridge.RegisterComDll(@"WirelessManager_SecProxyClient.dll", new Guid("89DE267C-9F5A-43f5-895C-B891F0F64C6E"));
            m_CoClass = new COSecRILProxy();
            // The cast goes through COM QueryInterface and throws InvalidCastException if the
            // object does not expose this interface.
            m_CoInterface = (ISecProxyRILInterface)m_CoClass;
        }

        /// <summary>
        /// Returns whatever the most recent Initialize call stored; a second Initialize replaces
        /// both fields with a fresh proxy.
        /// </summary>
        public ISecProxyRILInterface GetComInterface()
        {
            return m_CoInterface;
        }

        #endregion

        #region static methods

        /// <summary>
        /// For callers that want the raw interface; it creates the proxy on first use like every
        /// other wrapper.
        /// </summary>
        static public ISecProxyRILInterface CallInterface()
        {
            return RIL.GetInstance().GetComInterface();
        }

        static public void GetIMSI(out string IMSI)
        {
            RIL.GetInstance().GetComInterface().GetIMSI(out IMSI);
        }
        static public void GetIMEI(out string IMEI)
        {
            RIL.GetInstance().GetComInterface().GetIMEI(out IMEI);
        }
        /// <summary>
        /// The facility code is passed through unchanged; both the lock status and the result code
        /// come back from the native side.
        /// </summary>
        static public void GetLockingStatus(uint m_dwLockFacility, out uint pdwLockStatus, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().GetLockingStatus(m_dwLockFacility, out pdwLockStatus, out pdwResult);
        }
        static public void GetCallWaitingStatus(out uint pdwInfoClass, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().GetCallWaitingStatus(out pdwInfoClass, out pdwResult);
        }
        static public void SetCallWaitingStatus(uint dwInfoClass, uint dwStatus, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().SetCallWaitingStatus(dwInfoClass, dwStatus, out pdwResult);
        }
        /// <summary>
        /// The operator list arrives as raw bytes plus a count; nothing here parses the bytes.
        /// </summary>
        static public void GetOperatorList(out byte[] info, out uint pdwCount, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().GetOperatorList(out info, out pdwCount, out pdwResult);
        }
        /// <summary>
        /// The pointer is handed on unchanged; this method neither allocates nor frees what it
        /// points to.
        /// </summary>
        static public void SetCurrentOperator(uint dwMode, IntPtr info, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().SetCurrentOperator(dwMode, info, out pdwResult);
        }
        static public void GetCallForwardingSettings(uint dwReason, uint dwAddressID, out uint pdwStatus, out uint pdwNumType, out string pwszAddress, out uint pdwDelayTime, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().GetCallForwardingSettings(dwReason, dwAddressID, out  pdwStatus, out  pdwNumType, out  pwszAddress, out  pdwDelayTime, out  pdwResult);
        }
        static public void AddCallForwardingSettings(uint dwReason, uint dwInfoClass, string wszAddress, uint dwDelayTime, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().AddCallForwardingSettings(dwReason, dwInfoClass, wszAddress, dwDelayTime, out pdwResult);
        }
        static public void RemoveCallForwardingSettings(uint dwReason, uint dwInfoClass, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().RemoveCallForwardingSettings(dwReason, dwInfoClass, out pdwResult);
        }
        static public void RIL_Devspecific2DWORD(uint dwCmdID, out uint pdwParam1, out uint pdwParam2, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().RIL_Devspecific2DWORD(dwCmdID, out pdwParam1, out pdwParam2, out pdwResult);
        }
        static public void GetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, out uint pdwBarringStatus, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().GetCallBarringStatus(dwType, dwInfoClass, szPassword, out pdwBarringStatus, out pdwResult);
        }
        static public void SetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, uint dwBarringStatus, out uint pdwResult)
        {
            RIL.GetInstance().GetComInterface().SetCallBarringStatus(dwType, dwInfoClass, szPassword, dwBarringStatus, out pdwResult);
        }

        static public void GetAudioMute(out uint dwEnable)
        {
            RIL.GetInstance().GetComInterface().GetAudioMute(out dwEnable);
        }

        /// <summary>
        /// Unlike most wrappers here, this one has no result out parameter, so no status code
        /// reaches the caller.
        /// </summary>
        static public void SetAudioMute(uint dwEnable)
        {
            RIL.GetInstance().GetComInterface().SetAudioMute(dwEnable);
        }

        /// <summary>
        /// All three values come from the native side; nothing here checks the result code or the
        /// message.
        /// </summary>
        static public void PerformImeiCompare(out string strSalesCode, out uint dwResult, out string strErrorMessage)
        {
            RIL.GetInstance().GetComInterface().PerformImeiCompare(out strSalesCode, out dwResult, out strErrorMessage);
        }
        
        static public void CallBlockerUpdateInfo(string pwszUpdatedUserInfo, uint dwOpMode, out uint dwResult)
        {
            RIL.GetInstance().GetComInterface().CallBlockerUpdateInfo(pwszUpdatedUserInfo, dwOpMode,out dwResult);
        }

        #endregion
    }
}
