/*
 * Holds one lazily created instance that registers the proxy COM DLL through ComBridge, creates
 * COSecSYSProxy and keeps it cast to ISecProxySYSInterface; CallInterface is the static shortcut
 * that builds the instance on first use and returns that interface.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Phone;
using Microsoft.Phone.InteropServices;

namespace Quavilor.Phone.Native
{
    public class Sys
    {
        private COSecSYSProxy m_CoClass;
        private ISecProxySYSInterface m_CoInterface;
        private static Sys m_single;

        private Sys() { }

        public static Sys GetInstance()
        {
            if (m_single == null)
            {
                m_single = new Sys();
                m_single.Initialize();
            }
            return m_single;
        }

        public void Initialize()
        {
            // The DLL is registered before the coclass is constructed on the next line.
            ComBridge.RegisterComDll("WirelessManager_SecProxyClient.dll", new Guid("A1EF1A51-6156-4882-A9D3-202881BC7A05"));
            m_CoClass = new COSecSYSProxy();
            m_CoInterface = (ISecProxySYSInterface)m_CoClass;
        }

        public ISecProxySYSInterface GetComInterface()
        {
            return m_CoInterface;
        }

        public static ISecProxySYSInterface CallInterface()
        {
            return GetInstance().GetComInterface();
        }
    }//public class Sys
}
