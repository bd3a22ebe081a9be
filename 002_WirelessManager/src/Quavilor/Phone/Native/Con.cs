/*
 * Reaches a native COM proxy through one lazily created instance of this class. The first call to
 * GetInstance registers the proxy DLL with ComBridge under a fixed class GUID, creates the COM
 * class and casts it to its interface. Every static helper goes through GetInstance and forwards
 * its arguments unchanged to the interface method of the same name, so the COM setup runs only
 * when a helper is first called. Callers use only the static methods and never hold the COM object
 * themselves.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Phone.InteropServices;

namespace Quavilor.Phone.Native
{
    // Handle for other C# Class at other namespace
    public class Con
    {
        // Class for Interface ( DLL wrapping )
        private COSecCONProxy m_CoClass;

        // Instance for Interface ( DLL wrapping )
        private ISecProxyCONInterface m_CoInterface;

        // Instance for getting singleton
        private static Con m_single;

        // For Singleton instance variable ( Private )
        private Con()
        {
        }

        // Get instance ( Implemente of Singleton )
        public static Con GetInstance()
        {
            // The first call builds and initializes the instance, and later calls return that same
            // object.
            if (m_single == null)
            {
                m_single = new Con();
                // Initialize runs before the instance is returned, so m_CoInterface is already set
                // when any forwarding method uses it.
                m_single.Initialize();  // Initailize
            }
            return m_single;
        }

        // Initialize ( COM binding + Get Interface )
        public void Initialize()
        {
            // Bind proxy COM
            ComBridge.RegisterComDll("WirelessManager_SecProxyClient.dll", new Guid("3E16DD96-1BB8-4ed4-A74F-EE16307A147E"));

            // Obtain the COM Object for interface
            m_CoClass = new COSecCONProxy();

            // Get instance for other function calling
            m_CoInterface = (ISecProxyCONInterface)m_CoClass;
        }

        // For Interface reload
        public ISecProxyCONInterface GetComInterface()
        {
            // This stays null until Initialize has run on this object.
            return m_CoInterface;
        }

        // static Interface
        public static ISecProxyCONInterface CallInterface()
        {
            // This is the same as GetInstance().GetComInterface(), so a caller holding the
            // interface has already triggered the COM registration.
            return Quavilor.Phone.Native.Con.GetInstance().GetComInterface();
        }

        // Static Method Call
        public static void WlanGetIpInfo(out string IpAddr, out string Subnet, out string Gateway, out string Dns, out string Wins, out bool DhcpMode)
        {
            // The COM method fills all six out values. Callers pass in their own defaults, but
            // those are overwritten whatever they were.
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().WlanGetIpInfo(
                out IpAddr, out Subnet, out Gateway, out Dns, out Wins, out DhcpMode);
        }
        public static void WlanSetIpInfo(string IpAddr, string Subnet, string Gateway, string Dns, string Wins, bool DhcpMode)
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().WlanSetIpInfo(
                IpAddr, Subnet, Gateway, Dns, Wins, DhcpMode);
        }
        public static void WlanGetStatus(out string macAddr, out string ssid, out int status, out int rssi, out int security)
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().WlanGetStatus(
                out macAddr, out ssid, out status, out rssi, out security);
        }
        /// <summary>
        /// The device number is passed through unchecked, and its meaning is set by the native
        /// side.
        /// </summary>
        public static void SetRadioState(int device, bool state)
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().SetRadioState(device, state);
        }
        public static void GetRadioState(int device, out bool state)
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().GetRadioState(device, out state);
        }
        public static void SetWirelessState(bool state)
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().SetWirelessState(state);
        }
        public static void GetWirelessState(out bool state)
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().GetWirelessState(out state);
        }
        public static void BluetoothOpenAudio()
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().BluetoothOpenAudio();
        }
        public static void BluetoothCloseAudio()
        {
            Quavilor.Phone.Native.Con.GetInstance().GetComInterface().BluetoothCloseAudio();
        }
    }
}
