// Stand-in for the handset: LaunchExe and the provisioning tool \windows\ConfigXML.exe, which
// exports and changes the provisioning store (provisioning.ini).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Handset
{
    public partial class Device
    {
        public const string ConfigXmlExe = "\\windows\\ConfigXML.exe";
        public const string GprsOutputFile = "\\windows\\SettingsManager_GprsOutputFile.txt";
        public const string MmsOutputFile = "\\windows\\SettingsManager_MMSOutputFile.txt";
        public const string ProxyOutputFile = "\\windows\\SettingsManager_ProxyOutputFile.txt";

        private const string QuavilorKey = "Software\\Quavilor";
        private const string WirelessManagerKey = "System\\State\\Quavilor\\Phone\\WirelessManager";

        /// <summary>
        /// Runs \windows\ConfigXML.exe (any case) synchronously, then sets HKLM Software\Quavilor
        /// SM_Busy to 0. Other programs do nothing.
        /// </summary>
        public void LaunchExe(string exe, string args)
        {
            lock (sync)
            {
                string name = (exe ?? "").Trim().Replace('/', '\\').TrimStart('\\');
                if (!string.Equals(name, ConfigXmlExe.TrimStart('\\'), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                RunConfigXml(args);
                SetDword(HKEY_LOCAL_MACHINE, QuavilorKey, "SM_Busy", 0);
            }
        }

        /// <summary>
        /// One ConfigXML command: SM_GETALLGPRSPROFILES, SM_GETALLMMSPROFILES,
        /// SM_GETALLGPRSMMSPROFILES, SM_GETPROXYANDMMSPROFILES, SM_SETCOMPLETEPROFILES,
        /// SM_DELETEGPRSPROFILES, SM_DELETEPROXYPROFILES, SPECIFICXML file, BASENETXML file.
        /// </summary>
        public void RunConfigXml(string args)
        {
            lock (sync)
            {
                string[] words = (args ?? "").Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string command = words.Length > 0 ? words[0].ToUpperInvariant() : "";
                switch (command)
                {
                    case "SM_GETALLGPRSPROFILES":
                        WriteOutput(GprsOutputFile, GprsDocument());
                        break;
                    case "SM_GETALLMMSPROFILES":
                        WriteOutput(MmsOutputFile, MmsDocument());
                        break;
                    case "SM_GETALLGPRSMMSPROFILES":
                        WriteOutput(GprsOutputFile, GprsDocument());
                        WriteOutput(MmsOutputFile, MmsDocument());
                        break;
                    case "SM_GETPROXYANDMMSPROFILES":
                        WriteOutput(ProxyOutputFile, ProxyDocument());
                        WriteOutput(MmsOutputFile, MmsDocument());
                        break;
                    case "SM_SETCOMPLETEPROFILES":
                        SetCompleteProfiles();
                        break;
                    case "SM_DELETEGPRSPROFILES":
                        DeleteProfiles(GPRS, Value("GprsProfileListToDelete"));
                        Clear("GprsProfileListToDelete");
                        Save();
                        break;
                    case "SM_DELETEPROXYPROFILES":
                        DeleteProfiles(PROXY, Value("ProxyProfileListToDelete"));
                        Clear("ProxyProfileListToDelete");
                        Save();
                        break;
                    case "SPECIFICXML":
                        SetDword(HKEY_LOCAL_MACHINE, WirelessManagerKey, "UpdateSpecific", 1);
                        break;
                    case "BASENETXML":
                        SetDword(HKEY_LOCAL_MACHINE, WirelessManagerKey, "UpdateBase", 1);
                        break;
                }
            }
        }

        private string Value(string name)
        {
            return registry.GetString(HKEY_LOCAL_MACHINE, QuavilorKey, name);
        }

        private void Clear(params string[] names)
        {
            foreach (string name in names)
            {
                if (registry.Exists(HKEY_LOCAL_MACHINE, QuavilorKey, name))
                {
                    registry.SetString(HKEY_LOCAL_MACHINE, QuavilorKey, name, "");
                }
            }
        }

        private void SetCompleteProfiles()
        {
            // The values the app wrote under HKLM Software\Quavilor (Win32.REG_WM_*).
            DeleteProfiles(GPRS, Value("GprsProfileListToDelete"));
            if (Value("GprsProfileName").Length > 0)
            {
                PutProfile(GPRS, Value("GprsProfileName"), GprsKeys, new string[]
                {
                    Value("GprsApn"), Value("GprsAlwaysOn"), Value("GprsAuthType"), Value("GprsUsername"), Value("GprsPassword")
                });
            }
            if (Value("ProxyProfileName").Length > 0)
            {
                PutProfile(PROXY, Value("ProxyProfileName"), ProxyKeys, new string[]
                {
                    Value("ProxyAddress"), Value("ProxyPort"), Value("ProxyAPN"), Value("ProxyDomain")
                });
            }
            if (Value("MMSProfileName").Length > 0)
            {
                PutProfile(MMS, Value("MMSProfileName"), MmsKeys, new string[]
                {
                    Value("MMSC"), Value("MMSAPN"), Value("MMSProxy"), Value("MMSMessageSize")
                });
            }
            Clear("GprsProfileListToDelete",
                "GprsProfileName", "GprsApn", "GprsUsername", "GprsPassword", "GprsAuthType", "GprsAlwaysOn",
                "ProxyProfileName", "ProxyAddress", "ProxyPort", "ProxyAPN", "ProxyDomain",
                "MMSProfileName", "MMSC", "MMSAPN", "MMSProxy", "MMSMessageSize");
            Save();
        }

        private static string Field(IniFile.Section section, string key)
        {
            return IniFile.Get(section, key) ?? "";
        }

        private static XElement Characteristic(string type, params object[] content)
        {
            return new XElement("characteristic", new XAttribute("type", type), content);
        }

        private static XElement Parm(string name, string value)
        {
            return new XElement("parm", new XAttribute("name", name), new XAttribute("value", value));
        }

        private static XElement Parm(string name, string value, string datatype)
        {
            return new XElement("parm", new XAttribute("name", name), new XAttribute("value", value), new XAttribute("datatype", datatype));
        }

        private XElement GprsDocument()
        {
            // wap-provisioningdoc > CM_GPRSEntries > profile (depth 2) > DevSpecificCellular (depth 3).
            return new XElement("wap-provisioningdoc", Characteristic("CM_GPRSEntries",
                Profiles(GPRS).Select(s => Characteristic(ProfileName(s, GPRS),
                    Parm("AlwaysOn", Field(s, "AlwaysOn")),
                    Parm("AuthType", Field(s, "AuthType")),
                    Parm("UserName", Field(s, "UserName")),
                    Parm("Password", Field(s, "Password")),
                    Characteristic("DevSpecificCellular",
                        Parm("GPRSInfoAccessPointName", Field(s, "APN")))))));
        }

        private XElement ProxyDocument()
        {
            // wap-provisioningdoc > CM_ProxyEntries > profile (depth 2).
            return new XElement("wap-provisioningdoc", Characteristic("CM_ProxyEntries",
                Profiles(PROXY).Select(s => Characteristic(ProfileName(s, PROXY),
                    Parm("PXADDR", Field(s, "Address")),
                    Parm("PORTNBR", Field(s, "Port")),
                    Parm("TO-NAPID", Field(s, "Connection")),
                    Parm("DOMAIN", Field(s, "Domain"))))));
        }

        private XElement MmsDocument()
        {
            // wap-provisioningdoc > CM_MMSEntries > Profiles > profile (depth 3).
            return new XElement("wap-provisioningdoc", Characteristic("CM_MMSEntries", Characteristic("Profiles",
                Profiles(MMS).Select(s => Characteristic(ProfileName(s, MMS),
                    Parm("ADDR", Field(s, "MMSC"), "string"),
                    Parm("TO-NAPID", Field(s, "Connection"), "string"),
                    Parm("TO-PROXY", Field(s, "Proxy"), "string"),
                    Parm("MS", Field(s, "MessageSize"), "integer"))))));
        }

        private void WriteOutput(string devicePath, XElement document)
        {
            // An export that finds no profile leaves the file empty.
            if (!document.Descendants("parm").Any())
            {
                WriteDeviceFile(devicePath, new byte[0]);
                return;
            }
            // UTF-8 XML, then one terminator byte (the app drops the last byte it reads).
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            settings.Encoding = new UTF8Encoding(false);
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    document.WriteTo(writer);
                }
                stream.WriteByte(0);
                WriteDeviceFile(devicePath, stream.ToArray());
            }
        }
    }
}
