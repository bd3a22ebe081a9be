// Stand-in for the handset: the native proxy's connectivity (Wi-Fi) class, answered by the handset
// stand-in (Handset.Device.Loaded). Compiled into the app, not into Handset.
namespace Quavilor.Phone.Native
{
    public class COSecCONProxy : ISecProxyCONInterface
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

        public void WlanGetIpInfo(out string IpAddr, out string Subnet, out string Gateway, out string Dns, out string Wins, out bool DhcpMode)
        {
            Current.WlanGetIpInfo(out IpAddr, out Subnet, out Gateway, out Dns, out Wins, out DhcpMode);
        }

        public void WlanSetIpInfo(string IpAddr, string Subnet, string Gateway, string Dns, string Wins, bool DhcpMode)
        {
            Current.WlanSetIpInfo(IpAddr, Subnet, Gateway, Dns, Wins, DhcpMode);
        }

        public void WlanGetStatus(out string macAddr, out string ssid, out int status, out int rssi, out int security)
        {
            Current.WlanGetStatus(out macAddr, out ssid, out status, out rssi, out security);
        }

        public void SetRadioState(int device, bool state)
        {
            Current.SetRadioState(device, state);
        }

        public void GetRadioState(int device, out bool state)
        {
            Current.GetRadioState(device, out state);
        }

        public void SetWirelessState(bool state)
        {
            Current.SetWirelessState(state);
        }

        public void GetWirelessState(out bool state)
        {
            Current.GetWirelessState(out state);
        }

        public void BluetoothOpenAudio()
        {
            Current.BluetoothOpenAudio();
        }

        public void BluetoothCloseAudio()
        {
            Current.BluetoothCloseAudio();
        }
    }
}
