// Stand-in for the handset: its file system, the folder files/ of the device folder, reached
// through Win32-style handles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Handset
{
    public partial class Device
    {
        public const uint CREATE_NEW = 1;
        public const uint CREATE_ALWAYS = 2;
        public const uint OPEN_EXISTING = 3;
        public const uint OPEN_ALWAYS = 4;
        public const uint TRUNCATE_EXISTING = 5;

        private class OpenFile
        {
            public string Path;
            public long Position;
        }

        private Dictionary<uint, OpenFile> handles = new Dictionary<uint, OpenFile>();

        /// <summary>
        /// The host path of a device path: "\windows\X" is files/windows/X. Each level is matched
        /// without regard to case against what exists; what does not exist keeps the case given.
        /// Null for an empty path or one with "." or "..".
        /// </summary>
        public string MapPath(string devicePath)
        {
            lock (sync)
            {
                string[] parts = (devicePath ?? "").Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts.Any(p => p == "." || p == ".."))
                {
                    return null;
                }
                string path = Path.Combine(Folder, "files");
                foreach (string part in parts)
                {
                    string name = part;
                    if (Directory.Exists(path) && !File.Exists(Path.Combine(path, part)) && !Directory.Exists(Path.Combine(path, part)))
                    {
                        string found = Directory.EnumerateFileSystemEntries(path).Select(e => Path.GetFileName(e))
                            .FirstOrDefault(e => string.Equals(e, part, StringComparison.OrdinalIgnoreCase));
                        if (found != null)
                        {
                            name = found;
                        }
                    }
                    path = Path.Combine(path, name);
                }
                return path;
            }
        }

        /// <summary>
        /// handle: a small positive number, 0 on failure. Dispositions as Win32: CREATE_NEW fails
        /// on an existing file, OPEN_EXISTING and TRUNCATE_EXISTING on a missing one.
        /// </summary>
        public void CreateFile(string name, uint access, uint share, uint disposition, uint flags, out uint handle)
        {
            lock (sync)
            {
                handle = 0;
                string path = MapPath(name);
                if (path == null || Directory.Exists(path))
                {
                    return;
                }
                bool exists = File.Exists(path);
                // access, share and flags are never read here, unlike Win32 CreateFile, which
                // enforces the requested access and can refuse an open that conflicts with another
                // handle's share mode; in this stub every handle can be both read and written.
                switch (disposition)
                {
                    case CREATE_NEW:
                        if (exists)
                        {
                            return;
                        }
                        WriteAll(path, new byte[0]);
                        break;
                    case CREATE_ALWAYS:
                        WriteAll(path, new byte[0]);
                        break;
                    case OPEN_EXISTING:
                        if (!exists)
                        {
                            return;
                        }
                        break;
                    case OPEN_ALWAYS:
                        if (!exists)
                        {
                            WriteAll(path, new byte[0]);
                        }
                        break;
                    case TRUNCATE_EXISTING:
                        if (!exists)
                        {
                            return;
                        }
                        WriteAll(path, new byte[0]);
                        break;
                    default:
                        return;
                }
                handle = 1;
                while (handles.ContainsKey(handle))
                {
                    handle++;
                }
                handles[handle] = new OpenFile { Path = path };
            }
        }

        public void CloseHandle(uint handle)
        {
            lock (sync)
            {
                handles.Remove(handle);
            }
        }

        /// <summary>
        /// Reads up to count bytes from the handle's position; buffer holds exactly the bytes read.
        /// </summary>
        public void ReadFile(uint handle, out byte[] buffer, uint count, out uint read)
        {
            lock (sync)
            {
                buffer = new byte[0];
                read = 0;
                OpenFile file;
                if (!handles.TryGetValue(handle, out file) || !File.Exists(file.Path))
                {
                    return;
                }
                using (FileStream stream = new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    long left = Math.Max(0, stream.Length - file.Position);
                    byte[] data = new byte[Math.Min(left, count)];
                    stream.Position = file.Position;
                    int done = 0;
                    while (done < data.Length)
                    {
                        int n = stream.Read(data, done, data.Length - done);
                        if (n <= 0)
                        {
                            break;
                        }
                        done += n;
                    }
                    Array.Resize(ref data, done);
                    buffer = data;
                    read = (uint)done;
                    file.Position += done;
                }
            }
        }

        public void WriteFile(uint handle, byte[] buffer, uint count, out uint written)
        {
            lock (sync)
            {
                written = 0;
                OpenFile file;
                if (!handles.TryGetValue(handle, out file) || buffer == null)
                {
                    return;
                }
                int n = (int)Math.Min(count, (uint)buffer.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(file.Path));
                using (FileStream stream = new FileStream(file.Path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                {
                    stream.Position = file.Position;
                    stream.Write(buffer, 0, n);
                }
                file.Position += n;
                written = (uint)n;
            }
        }

        /// <summary>
        /// The file's length (0 for a bad handle).
        /// </summary>
        public void GetFileSize(uint handle, out uint size)
        {
            lock (sync)
            {
                OpenFile file;
                size = handles.TryGetValue(handle, out file) && File.Exists(file.Path) ? (uint)new FileInfo(file.Path).Length : 0;
            }
        }

        /// <summary>
        /// A missing source copies nothing; failIfExists nonzero keeps an existing target.
        /// </summary>
        public void CopyFile(string source, string target, int failIfExists)
        {
            lock (sync)
            {
                string from = MapPath(source);
                string to = MapPath(target);
                if (from == null || to == null || !File.Exists(from) || Directory.Exists(to) || (failIfExists != 0 && File.Exists(to)))
                {
                    return;
                }
                WriteAll(to, File.ReadAllBytes(from));
            }
        }

        public void DeleteFile(string name)
        {
            lock (sync)
            {
                string path = MapPath(name);
                if (path != null && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Writes a whole file at a device path (created with its folders).
        /// </summary>
        public void WriteDeviceFile(string devicePath, byte[] data)
        {
            lock (sync)
            {
                string path = MapPath(devicePath);
                if (path != null)
                {
                    WriteAll(path, data);
                }
            }
        }

        private static void WriteAll(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }
    }
}
