/*
 * Binds a native COM object through an IUnknown-based interface covering Wi-Fi IP settings, Wi-Fi
 * status, radio and wireless on/off state, and Bluetooth audio. The runtime calls each member by
 * its slot position, so the declared order must match the native object exactly. Because no member
 * is marked PreserveSig, a failing HRESULT from the native side surfaces as a managed exception.
 */
using System.Runtime.InteropServices;

namespace Quavilor.Phone.Native
{
    [Guid("9ADD1CCA-FB7B-4f31-A496-9FC565DB0272")]    
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISecProxyCONInterface
    {
        void GetProxyVersion(
            [Out]out uint version);

        /// <summary>
        /// Occupies a slot so every later method keeps its position; removing it would shift each
        /// following call onto the wrong native function.
        /// </summary>
        void Reserved();

        void ChekcAPI(
            uint apiID,
            [Out]out uint result);

        void WlanGetIpInfo(
            [Out]out string IpAddr,
            [Out]out string Subnet,
            [Out]out string Gateway,
            [Out]out string Dns,
            [Out]out string Wins,
            [Out]out bool DhcpMode);
        
        void WlanSetIpInfo(
            [In]string IpAddr,
            [In]string Subnet,
            [In]string Gateway,
            [In]string Dns,
            [In]string Wins,
            [In]bool DhcpMode);
        
        void WlanGetStatus(
            [Out]out string macAddr,
            [Out]out string ssid,
            [Out]out int status,
            [Out]out int rssi,
            [Out]out int security);

        void SetRadioState(
            [In]int device,
            [In]bool state);

        void GetRadioState(
            [In]int device,
            [Out]out bool state);

        void SetWirelessState(
            [In] bool state);
        
        void GetWirelessState(
            [Out] out bool state);

        void BluetoothOpenAudio();

        void BluetoothCloseAudio();
    }    
}
