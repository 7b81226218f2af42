// Stand-in for the phone library's file relay service: GetFiles("UserDatabases", target) writes the
// device's user databases (Library/AddressBook, Calendar, CallHistoryDB, SMS, Notes of the device
// folder) as one gzip-compressed cpio archive whose entries are named var/mobile/Library/..., as a phone does.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace IPhoneConnector
{
    public class FileRelayService
    {
        private static readonly Dictionary<string, string[]> Sources = new Dictionary<string, string[]>
        {
            { "UserDatabases", new string[] { "AddressBook", "Calendar", "CallHistoryDB", "SMS", "Notes" } },
            { "CrashReporter", new string[] { "Logs/CrashReporter" } }
        };

        private readonly IPhone _phone;

        internal FileRelayService(IPhone phone)
        {
            _phone = phone;
        }

        public void GetFiles(string source, string targetFile)
        {
            string[] folders;
            if (!Sources.TryGetValue(source, out folders))
                return;
            string library = Path.Combine(_phone.Folder.Root, "Library");
            using (FileStream fs = File.Create(targetFile))
            using (GZipStream gz = new GZipStream(fs, CompressionMode.Compress))
            {
                int ino = 1;
                foreach (string folder in folders)
                {
                    string local = Path.Combine(library, folder.Replace('/', Path.DirectorySeparatorChar));
                    if (!Directory.Exists(local))
                        continue;
                    foreach (string file in Directory.GetFiles(local, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        string name = "var/mobile/Library/" + file.Substring(library.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                        WriteEntry(gz, name, File.ReadAllBytes(file), ino++);
                    }
                }
                WriteEntry(gz, "TRAILER!!!", new byte[0], 0);
            }
        }

        public void StopFileRelayService()
        {
        }

        /// <summary>One entry of a portable (odc) cpio archive.</summary>
        private static void WriteEntry(Stream s, string name, byte[] data, int ino)
        {
            int mode = name == "TRAILER!!!" ? 0 : 0x81A4;
            byte[] n = Encoding.UTF8.GetBytes(name + "\0");
            string header = "070707" + Octal(0, 6) + Octal(ino, 6) + Octal(mode, 6) + Octal(501, 6) + Octal(501, 6)
                + Octal(1, 6) + Octal(0, 6) + Octal(0, 11) + Octal(n.Length, 6) + Octal(data.Length, 11);
            byte[] h = Encoding.ASCII.GetBytes(header);
            s.Write(h, 0, h.Length);
            s.Write(n, 0, n.Length);
            s.Write(data, 0, data.Length);
        }

        private static string Octal(long value, int width)
        {
            return Convert.ToString(value, 8).PadLeft(width, '0');
        }
    }
}
