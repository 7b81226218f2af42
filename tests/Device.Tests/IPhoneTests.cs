using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Data.SQLite;
using System.Threading;
using IPhoneConnector;
using ToolsHelper.PcCommunicateTool;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// IPhone is built over DeviceFolderBuilder.Root, so every device call in this class reads and
    /// writes that folder. Each test passes its own serial so their folders and backups stay apart.
    /// </summary>
    public class IPhoneTests
    {
        [Fact]
        public void ListsCopiesAndDeletesTheFilesOfTheDeviceFolder()
        {
            using (DeviceFolderBuilder device = new DeviceFolderBuilder("SN-FILES"))
            {
                device.AddMediaFile("Downloads/a.tmp", "12345");
                device.AddMediaFile("Downloads/sub/b.tmp", "67");
                IPhone phone = new IPhone(device.Root);

                // DirectoryItems.All lists files and subfolders one level deep: sub/b.tmp is not
                // listed. Paths are rooted at "/". Size is the byte count of the written text, so
                // "12345" gives 5.
                List<IPhoneFileInfo> items = phone.GetItemsInDirectory("/Downloads", DirectoryItems.All);
                Assert.Equal(new[] { "/Downloads/a.tmp", "/Downloads/sub" }, items.Select(i => i.Path));
                Assert.Equal(5, items[0].Size);
                Assert.True(items[0].Type == FileType.FILE_REGULAR);
                Assert.True(items[1].Type == FileType.Directory);

                // The handle loop the scanners use walks the same entries, "." and ".." first.
                IntPtr handle = phone.GetDirectoryHandle(phone.GetFullPath("Downloads"));
                List<string> names = new List<string>();
                // GetDirectoryBuffer gives the first name and ReadBuffer the next one from the
                // previous name; null ends the walk. The handle is closed after the loop in all
                // cases.
                for (string name = phone.GetDirectoryBuffer("/Downloads", handle); name != null; name = phone.ReadBuffer(handle, name, "/Downloads"))
                    names.Add(name);
                phone.CloseDirectory(handle);
                Assert.Equal(new[] { ".", "..", "a.tmp", "sub" }, names);

                string local = Path.Combine(device.Root, "copy.tmp");
                phone.CopyFileFromDevice("/Downloads/a.tmp", local);
                Assert.Equal("12345", File.ReadAllText(local));
                phone.CopyFileToDevice(local, "/Downloads/c.tmp");
                Assert.True(phone.ItemExists("/Downloads/c.tmp"));

                // DeleteFolder takes sub together with b.tmp inside it, so the default listing
                // then shows only the copy made above.
                phone.DeleteFile("/Downloads/a.tmp");
                phone.DeleteFolder("/Downloads/sub");
                Assert.Equal(new[] { "/Downloads/c.tmp" }, phone.GetItemsInDirectory("/Downloads").Select(i => i.Path));
                // device.Media maps a device path to its file on disk, so the deletion is checked
                // on the folder itself.
                Assert.False(File.Exists(device.Media("Downloads/a.tmp")));
                // The serial is the name given to DeviceFolderBuilder.
                Assert.Equal("SN-FILES", phone.SerialNumber);
                Assert.Equal(12000000000L, phone.DeviceBaseInfo.TotalDataAvailable);
            }
        }

        [Fact]
        public void BackupWritesTheManifestLayoutAndRestoreWritesTheFilesBack()
        {
            using (DeviceFolderBuilder device = new DeviceFolderBuilder("SN-BACKUP"))
            {
                device.AddMediaFile("DCIM/100APPLE/IMG_0001.JPG", "jpeg");
                string backupRoot = Path.Combine(device.Root, "backups");
                IPhone phone = new IPhone(device.Root);
                MobileBackupService service = phone.CreateMobileBackup();
                // The backup uses false for the last argument and the restore below uses true.
                service.MobileBackup2(ImobiePodLib.Parsers.Backup.ExcuteEnum.EXCUTE_BACKUP, backupRoot, null, false);

                // The backup goes to "udid-" plus the serial under backupRoot.
                string backup = Path.Combine(backupRoot, "udid-SN-BACKUP");
                string id = "", fileId;
                using (SHA1 sha = SHA1.Create())
                    fileId = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes("CameraRollDomain-Media/DCIM/100APPLE/IMG_0001.JPG")).Select(b => b.ToString("x2")));
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(backup, "Manifest.db")))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT fileID FROM Files WHERE relativePath = 'Media/DCIM/100APPLE/IMG_0001.JPG'", conn))
                        id = (string)cmd.ExecuteScalar();
                }
                // Pooled connections keep Manifest.db open. Clearing them lets the backup be
                // rewritten below and the folder be deleted when the test ends.
                SQLiteConnection.ClearAllPools();
                Assert.Equal(fileId, id);
                Assert.True(File.Exists(Path.Combine(backup, "Info.plist")));
                Assert.Equal("jpeg", File.ReadAllText(Path.Combine(backup, id.Substring(0, 2), id)));

                // The backup copy is edited, a file the backup lacks goes on restore.
                File.WriteAllText(Path.Combine(backup, id.Substring(0, 2), id), "edited");
                device.AddMediaFile("Downloads/new.tmp", "x");
                bool? restored = null;
                // The handler is attached before the restore. If the event never fires, restored
                // stays null and Assert.True fails.
                service.RestoreCompleteEvent += ok => restored = ok;
                service.MobileBackup2(ImobiePodLib.Parsers.Backup.ExcuteEnum.EXCUTE_RESTORE, backupRoot, null, true);
                Assert.True(restored);
                Assert.Equal("edited", File.ReadAllText(device.Media("DCIM/100APPLE/IMG_0001.JPG")));
                Assert.False(File.Exists(device.Media("Downloads/new.tmp")));
            }
        }

        [Fact]
        public void ListenerConnectsTheDeviceFolderOnceListeningStarts()
        {
            using (DeviceFolderBuilder device = new DeviceFolderBuilder("SN-LISTEN"))
            {
                // The listener finds the device folder through PHONECLEAN_DEVICE_ROOT. The
                // variable is process-wide, so its old value is put back in finally.
                string previous = Environment.GetEnvironmentVariable("PHONECLEAN_DEVICE_ROOT");
                Environment.SetEnvironmentVariable("PHONECLEAN_DEVICE_ROOT", device.Root);
                IPhone connected = null;
                ManualResetEventSlim came = new ManualResetEventSlim();
                ManualResetEventSlim gone = new ManualResetEventSlim();
                EventHandler onConnected = (s, e) => { connected = s as IPhone; came.Set(); };
                EventHandler onDisconnected = (s, e) => gone.Set();
                IPhoneConnectionListener.Connected += onConnected;
                IPhoneConnectionListener.Disconnected += onDisconnected;
                // Polling every 50 ms gives each 5 s wait about a hundred polls.
                IPhoneConnectionListener.PollInterval = 50;
                try
                {
                    IPhoneConnectionListener.ListenForEvents(FileSystemAccess.Normal);
                    Assert.True(came.Wait(5000));
                    Assert.Equal("SN-LISTEN", connected.SerialNumber);

                    // Removing the folder is how the device leaves.
                    Directory.Delete(device.Root, true);
                    Assert.True(gone.Wait(5000));
                }
                finally
                {
                    // The listener and its events are static. Without stopping and unsubscribing,
                    // they would keep firing into later tests.
                    IPhoneConnectionListener.StopListening();
                    IPhoneConnectionListener.Connected -= onConnected;
                    IPhoneConnectionListener.Disconnected -= onDisconnected;
                    Environment.SetEnvironmentVariable("PHONECLEAN_DEVICE_ROOT", previous);
                }
            }
        }
    }
}
