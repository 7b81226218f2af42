using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PhoneCleanUI.DataAccess.BackUpRestore;
using PhoneCleanUI.DataAccess.DeepClean;
using PhoneCleanUI.DataAccess.DeepClean.SafariCookie;
using PhoneCleanUI.Utilities;
using Xunit;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// The deep clean as the program runs it: the device is backed up, the scan items read and
    /// clean the backup (cookies, leftovers of removed apps, stray files), the backup is restored.
    /// </summary>
    [Collection("backup")]
    public class DeepCleanTests
    {
        /// <summary>A Safari binary cookie file: one page per host, one cookie on each.</summary>
        internal static byte[] CookieFile(params string[] hosts)
        {
            // File layout: "cook", the page count, each page's length (all big-endian), the pages,
            // a four-byte zero, then eight fixed bytes.
            List<byte[]> pages = hosts.Select(CookiePage).ToList();
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(Encoding.ASCII.GetBytes("cook"), 0, 4);
                WriteBigEndian(ms, pages.Count);
                pages.ForEach(p => WriteBigEndian(ms, p.Length));
                pages.ForEach(p => ms.Write(p, 0, p.Length));
                WriteBigEndian(ms, 0);
                ms.Write(new byte[] { 0x07, 0x17, 0x20, 0x05, 0, 0, 0, 0x4b }, 0, 8);
                return ms.ToArray();
            }
        }

        private static byte[] CookiePage(string host)
        {
            // Each cookie's texts are host, name, path and value, each ending in a zero byte.
            byte[][] texts = new[] { host, "session", "/", "abc" }.Select(t => Encoding.UTF8.GetBytes(t + "\0")).ToArray();
            // The cookie record is a 56-byte header followed by its texts. For "example.com" the
            // texts take 12 + 8 + 2 + 4 = 26 bytes, so cookieSize is 82.
            int cookieSize = 56 + texts.Sum(t => t.Length);
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                // Page fields are written by BinaryWriter, so they are little-endian, unlike the
                // file header. The page header is 16 bytes, which is why the cookie's offset is
                // 16.
                w.Write(new byte[] { 0, 0, 1, 0 });
                w.Write(1);
                w.Write(16);      // offset of the cookie
                w.Write(0);
                w.Write(cookieSize);
                w.Write(0); w.Write(0); w.Write(0);
                // Text offsets count from the cookie's start. For "example.com" they are 56, 68,
                // 76 and 78.
                int offset = 56;
                foreach (byte[] t in texts)
                {
                    w.Write(offset);
                    offset += t.Length;
                }
                w.Write(0L);
                w.Write(0.0); w.Write(0.0);
                foreach (byte[] t in texts)
                    w.Write(t);
                return ms.ToArray();
            }
        }

        private static void WriteBigEndian(Stream s, int v)
        {
            // Most significant byte first. For example, 2 is written as 00 00 00 02.
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }

        [Fact]
        public void SafariCookiesAreFoundInTheBackupCleanedAndRestoredToTheDevice()
        {
            using (TestDevice device = new TestDevice())
            {
                device.AddFile("Library/Cookies/Cookies.binarycookies", CookieFile("example.com", "example.org"));
                // The scan reads the backup rather than the device, so the backup has to be taken
                // first.
                device.Run(PipeType.BackUp);
                device.OpenBackup();

                SafariCookieJunk junk = new SafariCookieJunk();
                junk.ScanJunkFilesData(device.Pod);
                Assert.Equal(new[] { "example.com", "example.org" }, junk.CookiePageModel.CookiePageList.Select(p => p.CookieContentList[0].UrlText));
                // One file count per cookie page.
                Assert.Equal(2, junk.FileCount);

                // Unchecking the second page keeps example.org, so only example.com is removed.
                junk.CookiePageModel.CookiePageList[1].IsChecked = false;
                junk.CleanJunkFilesData();
                // The cleaned backup only reaches the device through this restore, which is what
                // the next assertion reads.
                device.Run(PipeType.Restore);

                var left = new SafaricookieManage(device.Local("Library/Cookies/Cookies.binarycookies")).ReadBinaryCookieFile();
                Assert.Equal(new[] { "example.org" }, left.CookiePageList.SelectMany(p => p.CookieContentList).Select(c => c.UrlText));
            }
        }

        [Fact]
        public void FilesOfAnAppNoLongerInstalledAreTakenOutOfTheBackup()
        {
            using (TestDevice device = new TestDevice("com.example.kept", "com.example.gone"))
            {
                device.Run(PipeType.BackUp);
                // Device.plist is rewritten after the backup, so the backup still holds
                // com.example.gone while the device no longer lists it.
                device.WritePlist("com.example.kept");
                ConfigureTool tool = device.OpenBackup();

                AppRemainFilesJunk junk = new AppRemainFilesJunk();
                junk.ScanJunkFilesData(device.Pod);
                Assert.Equal(new[] { "AppDomain-com.example.gone" }, junk.AppRemainList.Select(r => r.AppDomain));
                Assert.Equal(1, junk.AppRemainList[0].FileCount);

                junk.CleanJunkFilesData();
                // The backup is opened again so the manifest is read after the clean has changed
                // it.
                device.OpenBackup();
                Dictionary<string, List<DataAccess.ManifestMBDB.ManifestDataModel>> domains = tool.ManifestData.ReadManifestDataBase();
                Assert.False(domains.ContainsKey("AppDomain-com.example.gone"));
                Assert.True(domains.ContainsKey("AppDomain-com.example.kept"));
            }
        }

        [Fact]
        public void AFileInTheBackupTheManifestDoesNotListIsSurplusAndDeleted()
        {
            using (TestDevice device = new TestDevice("com.example.kept"))
            {
                device.Run(PipeType.BackUp);
                ConfigureTool tool = device.OpenBackup();
                // A file in a two-character subfolder of the backup that the manifest does not
                // list.
                string stray = Path.Combine(tool.BackupPath, "ab", "abcdef0123");
                Directory.CreateDirectory(Path.GetDirectoryName(stray));
                File.WriteAllText(stray, "left over");

                SurplusFilesJunk junk = new SurplusFilesJunk();
                junk.ScanJunkFilesData(device.Pod);
                Assert.Equal(new[] { "abcdef0123" }, junk.SurplusFileList.Select(s => s.FileName));

                junk.CleanJunkFilesData();
                Assert.False(File.Exists(stray));
                // The app's own data on the device must survive the surplus clean.
                Assert.True(File.Exists(device.Local("Applications/com.example.kept/Documents/data.txt")));
            }
        }
    }
}
