// Stand-in for the handset: its state (registry, files, provisioning store, radio, Wi-Fi, device
// name), loaded from and written through to a device folder of plain text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Handset
{
    /// <summary>
    /// The handset as the app's native proxies see it. The device folder holds registry.reg,
    /// handset.ini (device, radio, Wi-Fi), provisioning.ini (the store ConfigXML keeps) and files/
    /// (the handset's file system). One lock guards every member; every change is written to the
    /// folder at once.
    /// </summary>
    public partial class Device
    {
        public const uint HKEY_LOCAL_MACHINE = 0x80000002;

        private static volatile Device current;

        private readonly object sync = new object();
        private RegistryStore registry;
        private IniFile handset;
        private IniFile provisioning;
        private Dictionary<string, string> written = new Dictionary<string, string>();

        private Device()
        {
        }

        /// <summary>
        /// The loaded device, for the native proxies; throws until Load.
        /// </summary>
        public static Device Loaded
        {
            get
            {
                if (current == null)
                {
                    throw new InvalidOperationException("No handset: call Handset.Device.Load(folder) first.");
                }
                return current;
            }
        }

        public string Folder { get; private set; }

        public string DeviceName
        {
            get { return GetSetting("device", "DeviceName"); }
        }

        /// <summary>
        /// Reads the device folder (missing files are empty state) and makes it the current device.
        /// </summary>
        public static Device Load(string folder)
        {
            Device device = new Device();
            device.Folder = Path.GetFullPath(folder);
            device.registry = RegistryStore.Parse(device.ReadText("registry.reg"));
            device.handset = IniFile.Parse(device.ReadText("handset.ini"),
                "# Stand-in for the handset: device name, radio and Wi-Fi state.");
            device.provisioning = IniFile.Parse(device.ReadText("provisioning.ini"),
                "# Stand-in for the handset: the provisioning store that ConfigXML keeps ([GPRS name], [PROXY name], [MMS name]).");
            current = device;
            return device;
        }

        /// <summary>
        /// Writes registry.reg, handset.ini and provisioning.ini (a file is rewritten only when its
        /// text changed).
        /// </summary>
        public void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Folder);
                WriteText("registry.reg", registry.ToText());
                WriteText("handset.ini", handset.ToText());
                WriteText("provisioning.ini", provisioning.ToText());
            }
        }

        private string ReadText(string name)
        {
            string path = Path.Combine(Folder, name);
            if (!File.Exists(path))
            {
                return "";
            }
            string text = File.ReadAllText(path);
            written[name] = text;
            return text;
        }

        private void WriteText(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            string old;
            if (written.TryGetValue(name, out old) && old == text && File.Exists(path))
            {
                return;
            }
            File.WriteAllText(path, text, new UTF8Encoding(false));
            written[name] = text;
        }

        #region Registry

        /// <summary>
        /// A missing value (or one of the other type) reads 0.
        /// </summary>
        public uint GetDword(uint hkey, string path, string name)
        {
            lock (sync)
            {
                return registry.GetDword(hkey, path, name);
            }
        }

        public void SetDword(uint hkey, string path, string name, uint value)
        {
            lock (sync)
            {
                registry.SetDword(hkey, path, name, value);
                Save();
            }
        }

        /// <summary>
        /// A missing value (or one of the other type) reads "".
        /// </summary>
        public string GetString(uint hkey, string path, string name)
        {
            lock (sync)
            {
                return registry.GetString(hkey, path, name);
            }
        }

        public void SetString(uint hkey, string path, string name, string value)
        {
            lock (sync)
            {
                registry.SetString(hkey, path, name, value);
                Save();
            }
        }

        #endregion

        #region handset.ini

        /// <summary>
        /// A value of handset.ini, e.g. GetSetting("radio", "Forward1"); missing reads "".
        /// </summary>
        public string GetSetting(string section, string key)
        {
            lock (sync)
            {
                return handset.Get(section, key) ?? "";
            }
        }

        public void SetSetting(string section, string key, string value)
        {
            lock (sync)
            {
                handset.Set(section, key, value ?? "");
                Save();
            }
        }

        private long GetNumber(string section, string key, long fallback)
        {
            long n;
            string text = GetSetting(section, key).Trim();
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : fallback;
        }

        #endregion

        #region provisioning.ini

        public const string GPRS = "GPRS";
        public const string PROXY = "PROXY";
        public const string MMS = "MMS";

        private static readonly string[] GprsKeys = { "APN", "AlwaysOn", "AuthType", "UserName", "Password" };
        private static readonly string[] ProxyKeys = { "Address", "Port", "Connection", "Domain" };
        private static readonly string[] MmsKeys = { "MMSC", "Connection", "Proxy", "MessageSize" };

        private static string ProfileName(IniFile.Section section, string kind)
        {
            // "[GPRS my profile]": the kind, one space, then the name.
            if (section.Name == null)
            {
                return null;
            }
            int space = section.Name.IndexOf(' ');
            if (space <= 0 || !string.Equals(section.Name.Substring(0, space), kind, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return section.Name.Substring(space + 1);
        }

        private List<IniFile.Section> Profiles(string kind)
        {
            return provisioning.Sections.Where(s => ProfileName(s, kind) != null).ToList();
        }

        private IniFile.Section FindProfile(string kind, string name)
        {
            return provisioning.Sections.FirstOrDefault(s => string.Equals(ProfileName(s, kind), name, StringComparison.OrdinalIgnoreCase));
        }

        private void PutProfile(string kind, string name, string[] keys, string[] values)
        {
            // Adds the profile at the end, or replaces it where it is.
            IniFile.Section section = FindProfile(kind, name);
            if (section == null)
            {
                section = provisioning.Add(kind + " " + name);
            }
            else if (ProfileName(section, kind) != name)
            {
                section.Name = kind + " " + name;
                section.Raw = null;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                IniFile.Set(section, keys[i], values[i] ?? "");
            }
        }

        private void DeleteProfiles(string kind, string list)
        {
            // list: names separated by ';' ("A", "A;B;").
            foreach (string name in list.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                IniFile.Section section = FindProfile(kind, name);
                if (section != null)
                {
                    provisioning.Sections.Remove(section);
                }
            }
        }

        #endregion
    }
}
