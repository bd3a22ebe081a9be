// Stand-in for the handset: the radio (call forwarding, call waiting, ...) and Wi-Fi, answered from
// the [device], [radio] and [wifi] sections of handset.ini.
using System;
using System.Linq;

namespace Handset
{
    public partial class Device
    {
        public const uint ProxyVersion = 1;

        /// <summary>
        /// 1 = done, 3 = the network refused ([radio] Refuse = 1).
        /// </summary>
        private uint RadioResult
        {
            get { return GetNumber("radio", "Refuse", 0) == 1 ? 3u : 1u; }
        }

        private void Put(string section, string key, string value)
        {
            // Changes handset.ini without saving; the caller saves once.
            handset.Set(section, key, value);
        }

        public void GetProxyVersion(out uint version)
        {
            version = ProxyVersion;
        }

        public void ChekcAPI(uint apiID, out uint result)
        {
            result = 1;
        }

        #region Radio

        public void GetIMSI(out string imsi)
        {
            imsi = GetSetting("device", "IMSI");
        }

        public void GetIMEI(out string imei)
        {
            imei = GetSetting("device", "IMEI");
        }

        // The locking, barring, mute, IMEI compare, call blocker, device-specific and cell broadcast
        // calls are reached by nothing in the app: they answer the radio result and zero or empty.
        public void GetLockingStatus(uint facility, out uint status, out uint result)
        {
            status = 0;
            result = RadioResult;
        }

        public void SetLockingStatus(uint facility, string password, out uint status, out uint result)
        {
            status = 0;
            result = RadioResult;
        }

        /// <summary>
        /// infoClass 1 (voice) when waiting is on, else 0.
        /// </summary>
        public void GetCallWaitingStatus(out uint infoClass, out uint result)
        {
            lock (sync)
            {
                result = RadioResult;
                infoClass = result == 1 && GetNumber("radio", "Waiting", 0) == 1 ? 1u : 0u;
            }
        }

        /// <summary>
        /// status 2 turns waiting on, 1 off.
        /// </summary>
        public void SetCallWaitingStatus(uint infoClass, uint status, out uint result)
        {
            lock (sync)
            {
                result = RadioResult;
                if (result == 1 && (status == 1 || status == 2))
                {
                    SetSetting("radio", "Waiting", status == 2 ? "1" : "0");
                }
            }
        }

        public void GetOperatorList(out byte[] info, out uint count, out uint result)
        {
            info = new byte[0];
            count = 0;
            result = RadioResult;
        }

        public void SetCurrentOperator(uint mode, IntPtr info, out uint result)
        {
            result = RadioResult;
        }

        /// <summary>
        /// [radio] Forward&lt;reason&gt; (1 unconditional, 2 busy, 3 no reply, 4 unreachable): status 2
        /// when a number is set, else 1; numType 1 for a number stored with a leading '+' (returned
        /// without it); delay from Forward&lt;reason&gt;Delay (default 20 for no reply, else 0).
        /// </summary>
        public void GetCallForwardingSettings(uint reason, uint addressId, out uint status, out uint numType, out string address, out uint delay, out uint result)
        {
            lock (sync)
            {
                status = 0;
                numType = 0;
                address = "";
                delay = 0;
                result = RadioResult;
                if (result != 1)
                {
                    return;
                }
                string number = GetSetting("radio", "Forward" + reason);
                status = number.Length > 0 ? 2u : 1u;
                numType = number.StartsWith("+") ? 1u : 0u;
                address = numType == 1 ? number.Substring(1) : number;
                delay = (uint)GetNumber("radio", "Forward" + reason + "Delay", reason == 3 ? 20 : 0);
            }
        }

        public void AddCallForwardingSettings(uint reason, uint infoClass, string address, uint delay, out uint result)
        {
            lock (sync)
            {
                result = RadioResult;
                if (result != 1)
                {
                    return;
                }
                Put("radio", "Forward" + reason, address ?? "");
                if (GetNumber("radio", "Forward" + reason + "Delay", reason == 3 ? 20 : 0) != delay)
                {
                    Put("radio", "Forward" + reason + "Delay", delay.ToString());
                }
                Save();
            }
        }

        public void RemoveCallForwardingSettings(uint reason, uint infoClass, out uint result)
        {
            lock (sync)
            {
                result = RadioResult;
                if (result == 1)
                {
                    SetSetting("radio", "Forward" + reason, "");
                }
            }
        }

        public void RIL_Devspecific2DWORD(uint command, out uint param1, out uint param2, out uint result)
        {
            param1 = 0;
            param2 = 0;
            result = RadioResult;
        }

        public void GetCallBarringStatus(uint type, uint infoClass, string password, out uint status, out uint result)
        {
            status = 0;
            result = RadioResult;
        }

        public void SetCallBarringStatus(uint type, uint infoClass, string password, uint status, out uint result)
        {
            result = RadioResult;
        }

        public void GetAudioMute(out uint enable)
        {
            enable = 0;
        }

        public void SetAudioMute(uint enable)
        {
        }

        public void Hangup()
        {
        }

        public void PerformImeiCompare(out string salesCode, out uint result, out string errorMessage)
        {
            salesCode = "";
            result = RadioResult;
            errorMessage = "";
        }

        public void CallBlockerUpdateInfo(string info, uint mode, out uint result)
        {
            result = RadioResult;
        }

        public void GetCBConfig(out uint total, out uint size, out byte[] buffer)
        {
            total = 0;
            size = 0;
            buffer = new byte[0];
        }

        public void SetCBConfig(uint total, uint size, byte[] buffer)
        {
        }

        #endregion

        #region Wi-Fi

        /// <summary>
        /// From [wifi]: Mac as 12 hex digits, Ssid, Status (16 and over connected, 2 and over on,
        /// else off), Rssi, Security.
        /// </summary>
        public void WlanGetStatus(out string mac, out string ssid, out int status, out int rssi, out int security)
        {
            lock (sync)
            {
                string digits = new string(GetSetting("wifi", "Mac").Where(Uri.IsHexDigit).ToArray());
                mac = (digits + "000000000000").Substring(0, 12);
                ssid = GetSetting("wifi", "Ssid");
                status = (int)GetNumber("wifi", "Status", 0);
                rssi = (int)GetNumber("wifi", "Rssi", 0);
                security = (int)GetNumber("wifi", "Security", 0);
            }
        }

        public void WlanGetIpInfo(out string ip, out string subnet, out string gateway, out string dns, out string wins, out bool dhcp)
        {
            lock (sync)
            {
                ip = GetSetting("wifi", "Ip");
                subnet = GetSetting("wifi", "Subnet");
                gateway = GetSetting("wifi", "Gateway");
                dns = GetSetting("wifi", "Dns");
                wins = GetSetting("wifi", "Wins");
                dhcp = GetNumber("wifi", "Dhcp", 1) != 0;
            }
        }

        /// <summary>
        /// Stores the mode, and for a static address (dhcp false) the addresses too.
        /// </summary>
        public void WlanSetIpInfo(string ip, string subnet, string gateway, string dns, string wins, bool dhcp)
        {
            lock (sync)
            {
                Put("wifi", "Dhcp", dhcp ? "1" : "0");
                if (!dhcp)
                {
                    Put("wifi", "Ip", ip ?? "");
                    Put("wifi", "Subnet", subnet ?? "");
                    Put("wifi", "Gateway", gateway ?? "");
                    Put("wifi", "Dns", dns ?? "");
                    Put("wifi", "Wins", wins ?? "");
                }
                Save();
            }
        }

        /// <summary>
        /// [wifi] Radio&lt;device&gt; (1 on).
        /// </summary>
        public void SetRadioState(int device, bool state)
        {
            SetSetting("wifi", "Radio" + device, state ? "1" : "0");
        }

        public void GetRadioState(int device, out bool state)
        {
            state = GetNumber("wifi", "Radio" + device, 0) != 0;
        }

        /// <summary>
        /// [wifi] Wireless (1 on).
        /// </summary>
        public void SetWirelessState(bool state)
        {
            SetSetting("wifi", "Wireless", state ? "1" : "0");
        }

        public void GetWirelessState(out bool state)
        {
            state = GetNumber("wifi", "Wireless", 0) != 0;
        }

        public void BluetoothOpenAudio()
        {
        }

        public void BluetoothCloseAudio()
        {
        }

        #endregion
    }
}
