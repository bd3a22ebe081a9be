using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A handset state in a temporary device folder (a copy of the sample) and the phone host run
    /// on it in its own process, as a person would start the app.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public const uint HKLM = Handset.Device.HKEY_LOCAL_MACHINE;
        public const string WirelessManagerKey = @"System\State\Quavilor\Phone\WirelessManager";

        public Phone()
        {
            Folder = Path.Combine(Path.GetTempPath(), "wm-test-" + Guid.NewGuid().ToString("N"));
            string sample = Path.Combine(Root, "stubs", "PhoneHost", "device");
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(sample))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
        }

        public string Folder { get; private set; }

        /// <summary>The sample handset with the network profile pivot alone, so it is selected.</summary>
        public static Phone NetworkProfileOnly()
        {
            Phone phone = new Phone();
            phone.Set("PivotWifi", 0);
            phone.Set("PivotCall", 0);
            return phone;
        }

        /// <summary>The handset state as it stands in the folder now; changes write through.</summary>
        public Handset.Device State
        {
            get { return Handset.Device.Load(Folder); }
        }

        public static string Root
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "WirelessManager.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public void Set(string name, uint value)
        {
            State.SetDword(HKLM, WirelessManagerKey, name, value);
        }

        public void Set(string name, string value)
        {
            State.SetString(HKLM, WirelessManagerKey, name, value);
        }

        public uint Dword(string name)
        {
            return State.GetDword(HKLM, WirelessManagerKey, name);
        }

        public string Text(string name)
        {
            return State.GetString(HKLM, WirelessManagerKey, name);
        }

        /// <summary>The names of the profiles of one kind (GPRS, PROXY or MMS) in provisioning.ini, in store order.</summary>
        public string[] ProfileNames(string kind)
        {
            return Profiles(kind).Select(p => p.Key).ToArray();
        }

        /// <summary>A value of a stored profile: null when the profile does not exist, "" when it has no such value.</summary>
        public string ProfileValue(string kind, string name, string key)
        {
            foreach (KeyValuePair<string, List<string[]>> profile in Profiles(kind))
                if (profile.Key == name)
                    return profile.Value.Where(pair => pair[0] == key).Select(pair => pair[1]).FirstOrDefault() ?? "";
            return null;
        }

        private List<KeyValuePair<string, List<string[]>>> Profiles(string kind)
        {
            List<KeyValuePair<string, List<string[]>>> sections = new List<KeyValuePair<string, List<string[]>>>();
            foreach (string line in File.ReadAllLines(Path.Combine(Folder, "provisioning.ini")).Select(l => l.Trim()))
                if (line.StartsWith("["))
                    sections.Add(new KeyValuePair<string, List<string[]>>(line.Trim('[', ']'), new List<string[]>()));
                else if (sections.Count > 0 && line.Contains("="))
                    sections[sections.Count - 1].Value.Add(line.Split(new[] { '=' }, 2).Select(part => part.Trim()).ToArray());
            return sections.Where(s => s.Key.StartsWith(kind + " "))
                .Select(s => new KeyValuePair<string, List<string[]>>(s.Key.Substring(kind.Length + 1), s.Value)).ToList();
        }

        public void Write(string file, string text)
        {
            File.WriteAllText(Path.Combine(Folder, file), text);
        }

        /// <summary>Runs the host with these commands and answers what it printed.</summary>
        public string Run(params string[] commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll") + "\" \"" + Folder + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            using (Process host = Process.Start(start))
            {
                host.StandardInput.Write(string.Join("\n", commands) + "\n");
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
                if (!host.WaitForExit(120000))
                    host.Kill();
                Assert.DoesNotContain("unhandled exception", output);
                return output;
            }
        }

        /// <summary>The lines the host printed for the last "show" in the output.</summary>
        public static string LastScreen(string output)
        {
            int show = output.LastIndexOf("> show");
            string screen = output.Substring(show);
            int next = screen.IndexOf("\n> ", 1);
            return next < 0 ? screen : screen.Substring(0, next);
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
