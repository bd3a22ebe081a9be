// Stand-in for the handset: the plain-text formats of its device folder (INI files and a
// .reg-style registry file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Handset
{
    /// <summary>
    /// INI text kept line by line: comments, blank lines and entries that were not changed are
    /// written back as they were read. "Key = Value" lines; '#' or ';' starts a comment, also
    /// after a value when a blank precedes it; a value in double quotes is taken as it is.
    /// </summary>
    internal class IniFile
    {
        internal class Entry
        {
            public string Key;      // null for a comment, a blank line or a line not understood
            public string Value;
            public string Comment = "";     // an inline comment with the blanks before it
            public string Raw;      // the line as read; null once the entry changed
        }

        internal class Section
        {
            public string Name;     // null for the lines before the first section
            public string Raw;
            public List<Entry> Entries = new List<Entry>();
        }

        public List<Section> Sections = new List<Section>();

        public static IniFile Parse(string text, string header)
        {
            IniFile ini = new IniFile();
            Section current = new Section();
            ini.Sections.Add(current);

            if (text.Trim().Length == 0)
            {
                current.Entries.Add(new Entry { Raw = header });
                return ini;
            }

            foreach (string line in text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n'))
            {
                string t = line.Trim();
                if (t.StartsWith("[") && t.EndsWith("]") && t.Length >= 2)
                {
                    current = new Section { Name = t.Substring(1, t.Length - 2).Trim(), Raw = line };
                    ini.Sections.Add(current);
                    continue;
                }

                Entry entry = new Entry { Raw = line };
                int eq = t.IndexOf('=');
                if (t.Length > 0 && t[0] != '#' && t[0] != ';' && eq > 0)
                {
                    entry.Key = t.Substring(0, eq).Trim();
                    entry.Value = ParseValue(t.Substring(eq + 1), out entry.Comment);
                }
                current.Entries.Add(entry);
            }
            return ini;
        }

        public Section Find(string section)
        {
            return Sections.FirstOrDefault(s => s.Name != null && string.Equals(s.Name, section, StringComparison.OrdinalIgnoreCase));
        }

        public Section Add(string section)
        {
            Section s = new Section { Name = section };
            Sections.Add(s);
            return s;
        }

        public static string Get(Section section, string key)
        {
            Entry entry = section.Entries.FirstOrDefault(e => e.Key != null && string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            return entry == null ? null : entry.Value;
        }

        public static void Set(Section section, string key, string value)
        {
            Entry entry = section.Entries.FirstOrDefault(e => e.Key != null && string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            if (entry != null)
            {
                if (entry.Value != value)
                {
                    entry.Value = value;
                    entry.Raw = null;
                }
                return;
            }

            // A new entry goes after the section's last entry, before its trailing comments and
            // blank lines.
            int at = section.Entries.FindLastIndex(e => e.Key != null) + 1;
            section.Entries.Insert(at, new Entry { Key = key, Value = value });
        }

        public string Get(string section, string key)
        {
            Section s = Find(section);
            return s == null ? null : Get(s, key);
        }

        public void Set(string section, string key, string value)
        {
            Set(Find(section) ?? Add(section), key, value);
        }

        public string ToText()
        {
            List<string> lines = new List<string>();
            foreach (Section section in Sections)
            {
                if (section.Name != null)
                {
                    if (section.Raw == null && lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0)
                    {
                        lines.Add("");
                    }
                    lines.Add(section.Raw ?? "[" + section.Name + "]");
                }
                foreach (Entry entry in section.Entries)
                {
                    if (entry.Raw != null)
                    {
                        lines.Add(entry.Raw);
                    }
                    else
                    {
                        lines.Add(entry.Key + " =" + (entry.Value.Length == 0 ? "" : " " + FormatValue(entry.Value)) + entry.Comment);
                    }
                }
            }
            return string.Join("\n", lines) + "\n";
        }

        private static string ParseValue(string text, out string comment)
        {
            // text: what follows '='. comment: an inline comment, with the blanks before it.
            comment = "";
            string v = text.Trim();
            if (v.StartsWith("\"") && v.LastIndexOf('"') > 0)
            {
                return v.Substring(1, v.LastIndexOf('"') - 1);
            }
            for (int i = 0; i < text.Length; i++)
            {
                if ((text[i] == '#' || text[i] == ';') && (i == 0 || char.IsWhiteSpace(text[i - 1])))
                {
                    string before = text.Substring(0, i);
                    string value = before.Trim();
                    int blanks = before.Length - before.TrimEnd().Length;
                    if (value.Length == 0)
                    {
                        blanks = before.Length;
                    }
                    comment = before.Substring(before.Length - blanks) + text.Substring(i).TrimEnd();
                    if (value.Length == 0 && comment.Length > 0 && !char.IsWhiteSpace(comment[0]))
                    {
                        comment = " " + comment;
                    }
                    return value;
                }
            }
            return v;
        }

        private static string FormatValue(string v)
        {
            // Quoted when it would not read back as it is (blanks at the ends, comment marks).
            string comment;
            return ParseValue(v, out comment) == v ? v : "\"" + v + "\"";
        }
    }

    /// <summary>
    /// The registry: keys under the four roots, each with DWORD and string values. Key paths and
    /// value names are matched without regard to case; a new key or value keeps the case it was
    /// first given. Text is a .reg file written in sorted order.
    /// </summary>
    internal class RegistryStore
    {
        private class RegValue
        {
            public string Name;
            public bool IsDword;
            public uint Dword;
            public string Text;
        }

        private class RegKey
        {
            public string Path;
            public Dictionary<string, RegValue> Values = new Dictionary<string, RegValue>(StringComparer.OrdinalIgnoreCase);
        }

        public const string Header = "; Stand-in for the handset: its registry (.reg style; dword values hex, strings with \\\" and \\\\ escapes).";

        private Dictionary<string, RegKey> keys = new Dictionary<string, RegKey>(StringComparer.OrdinalIgnoreCase);

        public static string RootName(uint hkey)
        {
            switch (hkey)
            {
                case 0x80000000: return "HKEY_CLASSES_ROOT";
                case 0x80000001: return "HKEY_CURRENT_USER";
                case 0x80000002: return "HKEY_LOCAL_MACHINE";
                case 0x80000003: return "HKEY_USERS";
                default: return null;
            }
        }

        private static string KeyPath(string root, string path)
        {
            string[] parts = (path ?? "").Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 0 ? root : root + "\\" + string.Join("\\", parts);
        }

        private RegValue Find(uint hkey, string path, string name)
        {
            string root = RootName(hkey);
            RegKey key;
            RegValue value;
            if (root != null && keys.TryGetValue(KeyPath(root, path), out key) && key.Values.TryGetValue(name ?? "", out value))
            {
                return value;
            }
            return null;
        }

        private RegValue Make(string keyPath, string name)
        {
            RegKey key;
            if (!keys.TryGetValue(keyPath, out key))
            {
                key = new RegKey { Path = keyPath };
                keys[keyPath] = key;
            }
            RegValue value;
            if (!key.Values.TryGetValue(name, out value))
            {
                value = new RegValue { Name = name };
                key.Values[name] = value;
            }
            return value;
        }

        public uint GetDword(uint hkey, string path, string name)
        {
            RegValue value = Find(hkey, path, name);
            return value != null && value.IsDword ? value.Dword : 0;
        }

        public string GetString(uint hkey, string path, string name)
        {
            RegValue value = Find(hkey, path, name);
            return value != null && !value.IsDword ? value.Text : "";
        }

        public bool Exists(uint hkey, string path, string name)
        {
            return Find(hkey, path, name) != null;
        }

        public void SetDword(uint hkey, string path, string name, uint data)
        {
            string root = RootName(hkey);
            if (root != null)
            {
                RegValue value = Make(KeyPath(root, path), name ?? "");
                value.IsDword = true;
                value.Dword = data;
                value.Text = null;
            }
        }

        public void SetString(uint hkey, string path, string name, string data)
        {
            string root = RootName(hkey);
            if (root != null)
            {
                RegValue value = Make(KeyPath(root, path), name ?? "");
                value.IsDword = false;
                value.Text = data ?? "";
            }
        }

        public static RegistryStore Parse(string text)
        {
            RegistryStore store = new RegistryStore();
            string keyPath = null;
            foreach (string raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    keyPath = ParseKeyPath(line.Substring(1, line.Length - 2));
                    if (keyPath != null && !store.keys.ContainsKey(keyPath))
                    {
                        store.keys[keyPath] = new RegKey { Path = keyPath };
                    }
                }
                else if (keyPath != null && (line.StartsWith("\"") || line.StartsWith("@")))
                {
                    store.ParseValueLine(keyPath, line);
                }
            }
            return store;
        }

        private static string ParseKeyPath(string text)
        {
            string[] parts = text.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            // A bracketed path that starts with '-' asks a .reg import to delete that key. Here it
            // gives null instead, so the key is left as it is and the value lines under it are
            // skipped until the next bracketed path.
            if (parts.Length == 0 || text.StartsWith("-"))
            {
                return null;
            }
            string root;
            // A .reg file may also name HKEY_CURRENT_CONFIG, which regedit accepts. Here that
            // root, like any other name, gives null, so the key and its values are dropped.
            switch (parts[0].ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT": case "HKCR": root = "HKEY_CLASSES_ROOT"; break;
                case "HKEY_CURRENT_USER": case "HKCU": root = "HKEY_CURRENT_USER"; break;
                case "HKEY_LOCAL_MACHINE": case "HKLM": root = "HKEY_LOCAL_MACHINE"; break;
                case "HKEY_USERS": case "HKU": root = "HKEY_USERS"; break;
                default: return null;
            }
            return KeyPath(root, string.Join("\\", parts.Skip(1)));
        }

        private void ParseValueLine(string keyPath, string line)
        {
            string name;
            int i;
            if (line[0] == '@')
            {
                name = "";
                i = 1;
            }
            else
            {
                name = ReadQuoted(line, 0, out i);
            }
            while (i < line.Length && char.IsWhiteSpace(line[i]))
            {
                i++;
            }
            if (i >= line.Length || line[i] != '=')
            {
                return;
            }
            string data = line.Substring(i + 1).Trim();
            uint dword;
            // Only dword: and quoted string data are read. A .reg import also takes "name"=- to
            // delete a value, and hex: or hex(n): data, including continued lines. Here those
            // lines are passed over and nothing changes.
            if (data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
            {
                if (uint.TryParse(data.Substring(6).Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out dword))
                {
                    RegValue value = Make(keyPath, name);
                    value.IsDword = true;
                    value.Dword = dword;
                }
            }
            else if (data.StartsWith("\""))
            {
                int end;
                RegValue value = Make(keyPath, name);
                value.IsDword = false;
                value.Text = ReadQuoted(data, 0, out end);
            }
        }

        private static string ReadQuoted(string s, int start, out int end)
        {
            StringBuilder sb = new StringBuilder();
            int i = start + 1;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    sb.Append(s[i + 1]);
                    i += 2;
                }
                else if (c == '"')
                {
                    end = i + 1;
                    return sb.ToString();
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            end = i;
            return sb.ToString();
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public string ToText()
        {
            StringBuilder sb = new StringBuilder();
            // regedit wants its version line first in a .reg file. Here the Header comment goes
            // there instead, and Parse asks for no version line.
            sb.Append(Header).Append('\n');
            foreach (RegKey key in keys.Values.OrderBy(k => k.Path, StringComparer.OrdinalIgnoreCase))
            {
                sb.Append('\n').Append('[').Append(key.Path).Append("]\n");
                foreach (RegValue value in key.Values.Values.OrderBy(v => v.Name, StringComparer.OrdinalIgnoreCase))
                {
                    sb.Append(value.Name.Length == 0 ? "@" : Quote(value.Name)).Append('=');
                    if (value.IsDword)
                    {
                        sb.Append("dword:").Append(value.Dword.ToString("x8", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sb.Append(Quote(value.Text));
                    }
                    sb.Append('\n');
                }
            }
            return sb.ToString();
        }
    }
}
