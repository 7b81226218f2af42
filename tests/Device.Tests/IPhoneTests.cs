using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IPhoneConnector;
using ToolsHelper.PcCommunicateTool;
using Xunit;

namespace Device.Tests
{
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

                List<IPhoneFileInfo> items = phone.GetItemsInDirectory("/Downloads", DirectoryItems.All);
                Assert.Equal(new[] { "/Downloads/a.tmp", "/Downloads/sub" }, items.Select(i => i.Path));
                Assert.Equal(5, items[0].Size);
                Assert.True(items[0].Type == FileType.FILE_REGULAR);
                Assert.True(items[1].Type == FileType.Directory);

                // The handle loop the scanners use walks the same entries, "." and ".." first.
                IntPtr handle = phone.GetDirectoryHandle(phone.GetFullPath("Downloads"));
                List<string> names = new List<string>();
                for (string name = phone.GetDirectoryBuffer("/Downloads", handle); name != null; name = phone.ReadBuffer(handle, name, "/Downloads"))
                    names.Add(name);
                phone.CloseDirectory(handle);
                Assert.Equal(new[] { ".", "..", "a.tmp", "sub" }, names);

                string local = Path.Combine(device.Root, "copy.tmp");
                phone.CopyFileFromDevice("/Downloads/a.tmp", local);
                Assert.Equal("12345", File.ReadAllText(local));
                phone.CopyFileToDevice(local, "/Downloads/c.tmp");
                Assert.True(phone.ItemExists("/Downloads/c.tmp"));

                phone.DeleteFile("/Downloads/a.tmp");
                phone.DeleteFolder("/Downloads/sub");
                Assert.Equal(new[] { "/Downloads/c.tmp" }, phone.GetItemsInDirectory("/Downloads").Select(i => i.Path));
                Assert.False(File.Exists(device.Media("Downloads/a.tmp")));
                Assert.Equal("SN-FILES", phone.SerialNumber);
                Assert.Equal(12000000000L, phone.DeviceBaseInfo.TotalDataAvailable);
            }
        }

        [Fact]
        public void ListenerConnectsTheDeviceFolderOnceListeningStarts()
        {
            using (DeviceFolderBuilder device = new DeviceFolderBuilder("SN-LISTEN"))
            {
                string previous = Environment.GetEnvironmentVariable("PHONECLEAN_DEVICE_ROOT");
                Environment.SetEnvironmentVariable("PHONECLEAN_DEVICE_ROOT", device.Root);
                IPhone connected = null;
                ManualResetEventSlim gone = new ManualResetEventSlim();
                EventHandler onConnected = (s, e) => connected = s as IPhone;
                EventHandler onDisconnected = (s, e) => gone.Set();
                IPhoneConnectionListener.Connected += onConnected;
                IPhoneConnectionListener.Disconnected += onDisconnected;
                IPhoneConnectionListener.PollInterval = 50;
                try
                {
                    IPhoneConnectionListener.ListenForEvents(FileSystemAccess.Normal);
                    Assert.NotNull(connected);
                    Assert.Equal("SN-LISTEN", connected.SerialNumber);

                    Directory.Delete(device.Root, true);
                    Assert.True(gone.Wait(5000));
                }
                finally
                {
                    IPhoneConnectionListener.StopListening();
                    IPhoneConnectionListener.Connected -= onConnected;
                    IPhoneConnectionListener.Disconnected -= onDisconnected;
                    Environment.SetEnvironmentVariable("PHONECLEAN_DEVICE_ROOT", previous);
                }
            }
        }
    }
}
