// Stand-in for the phone library's device object. The device is a folder on this machine (see
// DeviceFolder): file calls work on the real files of its Media folder, or of an app's container while
// an app connection is open; crash-log calls work on its CrashReporter folder; the identity comes from
// its Device.plist. Device-only commands (restart, Wi-Fi, springboard) do nothing but report done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IPhoneConnector.Applications;

namespace IPhoneConnector
{
    public class IPhone
    {
        private static long _lastHandle;
        private static readonly Dictionary<string, IPhone> Opened = new Dictionary<string, IPhone>();
        private readonly Dictionary<IntPtr, List<string>> _directories = new Dictionary<IntPtr, List<string>>();
        private readonly HashSet<IntPtr> _crashLogHandles = new HashSet<IntPtr>();
        private readonly object _sync = new object();
        private string _appContainer;
        private ApplicationManager _applicationManager;

        internal IPhone(DeviceFolder folder)
        {
            this.Folder = folder;
            this.IsQuerySerialNumber = true;
            QueryDeviceDiskCapacityInfo();
            lock (Opened)
            {
                Opened[this.SerialNumber ?? ""] = this;
                Opened[this.DeviceId ?? ""] = this;
            }
        }

        /// <summary>The device last opened with that serial number or device id.</summary>
        internal static IPhone FindOpened(string serialNumberOrId)
        {
            IPhone phone;
            lock (Opened)
                return serialNumberOrId != null && Opened.TryGetValue(serialNumberOrId, out phone) && phone.Folder.Present ? phone : null;
        }

        /// <summary>Opens the device kept in the given folder.</summary>
        public IPhone(string deviceFolder)
            : this(new DeviceFolder(deviceFolder))
        {
        }

        internal DeviceFolder Folder { get; private set; }

        public DeviceBaseInfo DeviceBaseInfo { get; private set; }

        public string SerialNumber
        {
            get { return this.Folder.Get("SerialNumber"); }
        }

        /// <summary>The device's unique id (UDID), the name of its backup folder.</summary>
        public string DeviceId
        {
            get { return this.Folder.Get("UniqueDeviceID", this.SerialNumber); }
        }

        public string ProductVersion
        {
            get { return this.Folder.Get("ProductVersion"); }
        }

        public DeviceConnectPipelineType ConnDeviceType
        {
            get { return DeviceConnectPipelineType.USB; }
        }

        public bool IsQuerySerialNumber { get; set; }

        public ApplicationManager ApplicationManager
        {
            get
            {
                if (_applicationManager == null)
                    _applicationManager = new ApplicationManager(this);
                return _applicationManager;
            }
        }

        /// <summary>The local folder the device paths of the file calls map into.</summary>
        internal string FileRoot
        {
            get { return _appContainer ?? this.Folder.MediaPath; }
        }

        internal string ToLocal(string devicePath)
        {
            return DeviceFolder.ToLocal(this.FileRoot, devicePath);
        }

        #region device facts

        public void QueryDeviceDiskCapacityInfo()
        {
            DeviceFolder f = this.Folder;
            f.Reload();
            long dataCapacity = f.GetLong("TotalDataCapacity");
            long systemCapacity = f.GetLong("TotalSystemCapacity");
            this.DeviceBaseInfo = new DeviceBaseInfo
            {
                DeviceName = f.Get("DeviceName"),
                DeviceClass = f.Get("DeviceClass", "iPhone"),
                DeviceUuid = this.DeviceId,
                SerialNumber = this.SerialNumber,
                ProductType = f.Get("ProductType"),
                ProductVersion = f.Get("ProductVersion"),
                TimeZoneOffset = f.GetLong("TimeZoneOffsetFromUTC"),
                TotalDataCapacity = dataCapacity,
                TotalDataAvailable = f.GetLong("TotalDataAvailable"),
                TotalSystemCapacity = systemCapacity,
                TotalSystemAvailable = f.GetLong("TotalSystemAvailable"),
                TotalDiskCapacity = f.GetLong("TotalDiskCapacity", dataCapacity + systemCapacity),
                MobileApplicationUsage = f.GetLong("MobileApplicationUsage")
            };
        }

        /// <summary>
        /// A lockdown value of the device: the key's value in the domain (a dictionary of the device plist
        /// named after the domain; no domain: the plist itself), or with no key the whole domain.
        /// Dictionaries and arrays come as XML plist text; a domain the plist lacks is empty.
        /// </summary>
        public string CopyValueForStr(string key, string domain)
        {
            Dictionary<string, object> values = this.Folder.Identity;
            if (!string.IsNullOrEmpty(domain))
                values = (values.ContainsKey(domain) ? values[domain] as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
            object value = values;
            if (key != null && !values.TryGetValue(key, out value))
                return null;
            if (value is Dictionary<string, object> || value is List<object>)
                return System.Text.Encoding.UTF8.GetString(PlistData.ToXml(value));
            return value == null ? null : Convert.ToString(value);
        }

        public bool GetDeviceBackUpEncryption()
        {
            return PlistData.GetBool(this.Folder.Identity, "WillEncrypt");
        }

        /// <summary>Whether Find My iPhone (iCloud) is on.</summary>
        public bool IsOpeniCloud()
        {
            return PlistData.GetBool(this.Folder.Identity, "FindMyiPhone");
        }

        /// <summary>Whether the device is locked with a passcode.</summary>
        public bool IsCheckInputPass()
        {
            return PlistData.GetBool(this.Folder.Identity, "PasscodeProtected");
        }

        #endregion

        #region file system

        public string GetFullPath(string path)
        {
            return DeviceFolder.Normalize(path);
        }

        public bool ItemExists(string path)
        {
            string local = ToLocal(path);
            return File.Exists(local) || Directory.Exists(local);
        }

        public bool IsDirectory(string path)
        {
            return Directory.Exists(ToLocal(path));
        }

        public IPhoneFileInfo GetFileInfo(string path)
        {
            return CreateInfo(ToLocal(path), DeviceFolder.Normalize(path));
        }

        internal static IPhoneFileInfo CreateInfo(string local, string devicePath)
        {
            FileSystemInfo info;
            if (File.Exists(local))
                info = new FileInfo(local);
            else if (Directory.Exists(local))
                info = new DirectoryInfo(local);
            else
                return null;
            bool isFile = info is FileInfo;
            return new IPhoneFileInfo
            {
                Name = devicePath == "/" ? "/" : devicePath.Substring(devicePath.LastIndexOf('/') + 1),
                Path = devicePath,
                Size = isFile ? ((FileInfo)info).Length : 0,
                Type = isFile ? FileType.File : FileType.Folder,
                LastEdited = (long)(info.LastWriteTimeUtc - new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds
            };
        }

        public List<IPhoneFileInfo> GetItemsInDirectory(string path)
        {
            return GetItemsInDirectory(path, DirectoryItems.FilesAndFolders);
        }

        public List<IPhoneFileInfo> GetItemsInDirectory(string path, DirectoryItems items)
        {
            List<IPhoneFileInfo> result = new List<IPhoneFileInfo>();
            string local = ToLocal(path);
            if (!Directory.Exists(local))
                return result;
            foreach (string entry in Directory.GetFileSystemEntries(local).OrderBy(e => e, StringComparer.Ordinal))
            {
                IPhoneFileInfo info = CreateInfo(entry, DeviceFolder.Combine(path, Path.GetFileName(entry)));
                if (info == null)
                    continue;
                if (items == DirectoryItems.Files && info.Type != FileType.File)
                    continue;
                if (items == DirectoryItems.Folders && info.Type != FileType.Folder)
                    continue;
                result.Add(info);
            }
            return result;
        }

        /// <summary>Opens a listing of a folder; IntPtr.Zero when it is no folder.</summary>
        public IntPtr GetDirectoryHandle(string path)
        {
            string local = ToLocal(path);
            if (!Directory.Exists(local))
                return IntPtr.Zero;
            List<string> names = new List<string> { ".", ".." };
            names.AddRange(Directory.GetFileSystemEntries(local).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            IntPtr handle = NewHandle();
            lock (_sync)
                _directories[handle] = names;
            return handle;
        }

        /// <summary>The first entry name of an open listing.</summary>
        public string GetDirectoryBuffer(string path, IntPtr handle)
        {
            List<string> names;
            lock (_sync)
                _directories.TryGetValue(handle, out names);
            return names == null || names.Count == 0 ? null : names[0];
        }

        /// <summary>The entry name after the given one; null at the end of the listing.</summary>
        public string ReadBuffer(IntPtr handle, string current, string path)
        {
            List<string> names;
            lock (_sync)
                _directories.TryGetValue(handle, out names);
            if (names == null)
                return null;
            int index = names.IndexOf(current);
            return index < 0 || index + 1 >= names.Count ? null : names[index + 1];
        }

        public IPhoneFileInfo GetItemsInDirectoryInfo(string path, IntPtr handle, string name)
        {
            string devicePath = DeviceFolder.Combine(path, name);
            return CreateInfo(ToLocal(devicePath), devicePath);
        }

        public void CloseDirectory(IntPtr handle)
        {
            lock (_sync)
                _directories.Remove(handle);
        }

        /// <summary>Forgets every open listing.</summary>
        public void SetHandle()
        {
            lock (_sync)
                _directories.Clear();
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(ToLocal(path));
        }

        public void DeleteFile(string path)
        {
            string local = ToLocal(path);
            if (File.Exists(local))
                File.Delete(local);
        }

        public void DeleteFolder(string path)
        {
            string local = ToLocal(path);
            if (Directory.Exists(local))
                Directory.Delete(local, true);
        }

        public void DeleteItem(string path)
        {
            DeleteFile(path);
            DeleteFolder(path);
        }

        /// <summary>Deletes everything inside a folder, keeping the folder.</summary>
        public void DeleteSubItem(string path)
        {
            foreach (IPhoneFileInfo item in GetItemsInDirectory(path))
                DeleteItem(item.Path);
        }

        public void Rename(string sourcePath, string destPath)
        {
            string source = ToLocal(sourcePath);
            string dest = ToLocal(destPath);
            if (Directory.Exists(source))
                Directory.Move(source, dest);
            else
            {
                if (File.Exists(dest))
                    File.Delete(dest);
                File.Move(source, dest);
            }
        }

        /// <summary>Copies a device file to another place on the device.</summary>
        public void CopyFile(string sourcePath, string destPath)
        {
            string dest = ToLocal(destPath);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(ToLocal(sourcePath), dest, true);
        }

        public void CopyFileFromDevice(string devicePath, string localPath)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(localPath));
            Directory.CreateDirectory(dir);
            File.Copy(ToLocal(devicePath), localPath, true);
        }

        public void CopyFileToDevice(string localPath, string devicePath)
        {
            string dest = ToLocal(devicePath);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(localPath, dest, true);
        }

        public void CopyPhotoDataToDevice(byte[] data, string devicePath)
        {
            string dest = ToLocal(devicePath);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.WriteAllBytes(dest, data);
        }

        #endregion

        #region apps

        /// <summary>Opens the app's container: the file calls work in it until CloseAppConnection.</summary>
        public bool AppConnection(string appKey)
        {
            string container = this.Folder.GetAppContainer(appKey);
            if (container == null || !Directory.Exists(container))
                return false;
            _appContainer = container;
            return true;
        }

        public void CloseAppConnection()
        {
            _appContainer = null;
        }

        public bool WifiAppConnection(string appKey)
        {
            return AppConnection(appKey);
        }

        public void CloseWifiAppConnection()
        {
            CloseAppConnection();
        }

        /// <summary>The app list as the device's installation service gives it: a binary plist of bundle id to app fields.</summary>
        public byte[] GetApplicationContent()
        {
            return PlistData.ToBinary(this.Folder.Applications);
        }

        public Dictionary<string, string> GetAppKeyAndDisplayName()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> app in this.Folder.Applications)
            {
                Dictionary<string, object> fields = app.Value as Dictionary<string, object>;
                result[app.Key] = PlistData.GetString(fields, "CFBundleDisplayName", PlistData.GetString(fields, "CFBundleName", app.Key));
            }
            return result;
        }

        /// <summary>Per app its disk usage: bundle id to {StaticDiskUsage, DynamicDiskUsage} (longs); the dynamic part is the size of its container.</summary>
        public Dictionary<string, object> AgentReadAppsInfo()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> app in this.Folder.Applications)
            {
                Dictionary<string, object> fields = app.Value as Dictionary<string, object>;
                string container = this.Folder.GetAppContainer(app.Key);
                long dynamicUsage = Directory.Exists(container)
                    ? new DirectoryInfo(container).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length)
                    : 0;
                result[app.Key] = new Dictionary<string, object>
                {
                    { "StaticDiskUsage", PlistData.GetLong(fields, "StaticDiskUsage") },
                    { "DynamicDiskUsage", PlistData.GetLong(fields, "DynamicDiskUsage", dynamicUsage) }
                };
            }
            return result;
        }

        public bool InitAppIconSpringBoard()
        {
            return true;
        }

        public void CloseAppIconconnect()
        {
        }

        /// <summary>The icon of an app: the PNG named by its "Icon" field (relative to the device folder).</summary>
        public byte[] GetAppIconDatas(string appKey)
        {
            string icon = PlistData.GetString(this.Folder.GetApp(appKey), "Icon");
            if (string.IsNullOrEmpty(icon))
                return null;
            string local = Path.Combine(this.Folder.Root, icon.Replace('/', Path.DirectorySeparatorChar));
            return File.Exists(local) ? File.ReadAllBytes(local) : null;
        }

        /// <summary>The icon of the app whose container is open.</summary>
        public byte[] GetDeviceAppIcon()
        {
            foreach (string appKey in this.Folder.Applications.Keys)
                if (_appContainer != null && this.Folder.GetAppContainer(appKey) == _appContainer)
                    return GetAppIconDatas(appKey);
            return null;
        }

        #endregion

        #region crash logs

        public IntPtr OpenUsbCrashLogConnect()
        {
            if (!Directory.Exists(this.Folder.CrashLogPath))
                return IntPtr.Zero;
            IntPtr handle = NewHandle();
            lock (_sync)
                _crashLogHandles.Add(handle);
            return handle;
        }

        public IntPtr OpenWifiCrashLogConnect()
        {
            return OpenUsbCrashLogConnect();
        }

        public void CloseUsbCrashLogConnect(IntPtr handle)
        {
            lock (_sync)
                _crashLogHandles.Remove(handle);
        }

        public void CloseWifiCrashLogConnect(IntPtr handle)
        {
            CloseUsbCrashLogConnect(handle);
        }

        /// <summary>The device paths of the top-level entries of the crash-log folder.</summary>
        public List<string> ReadDeviceCrashLog(IntPtr handle)
        {
            return ReadChildDirectory(handle, "/");
        }

        public List<string> ReadChildDirectory(IntPtr handle, string path)
        {
            string local = DeviceFolder.ToLocal(this.Folder.CrashLogPath, path);
            if (!Directory.Exists(local))
                return new List<string>();
            return Directory.GetFileSystemEntries(local).Select(e => DeviceFolder.Combine(path, Path.GetFileName(e))).OrderBy(p => p, StringComparer.Ordinal).ToList();
        }

        public IPhoneFileInfo GetCrashLogFileInfo(IntPtr handle, string path)
        {
            return CreateInfo(DeviceFolder.ToLocal(this.Folder.CrashLogPath, path), DeviceFolder.Normalize(path));
        }

        public void DeleteCrashLogFile(IntPtr handle, string path)
        {
            string local = DeviceFolder.ToLocal(this.Folder.CrashLogPath, path);
            if (File.Exists(local))
                File.Delete(local);
            else if (Directory.Exists(local))
                Directory.Delete(local, true);
        }

        #endregion

        #region services

        public FileRelayService CreateFileRelay()
        {
            return new FileRelayService(this);
        }

        public MobileSyncService CreateMobileSync()
        {
            return new MobileSyncService(this);
        }

        public MobileBackupService CreateMobileBackup()
        {
            return new MobileBackupService(this);
        }

        public void StopBackUp()
        {
        }

        public void EndSync()
        {
        }

        /// <summary>A binary plist from an XML one.</summary>
        public byte[] FormatPlistFromXMLData(byte[] data)
        {
            return PlistData.ToBinary(PlistData.Read(data));
        }

        /// <summary>An XML plist from a binary (or XML) one.</summary>
        public byte[] FormatPlistToXMLData(byte[] data)
        {
            return PlistData.ToXml(PlistData.Read(data));
        }

        #endregion

        #region device-only commands

        public bool OpenWifiFileLock()
        {
            return true;
        }

        public void DisconnectDeviceWifi()
        {
        }

        public bool InitRestartDeviceSpringBoard(bool restart)
        {
            return true;
        }

        /// <summary>The phone restarts: the listener reports it gone, then connects it again.</summary>
        public void RestartUserDevice(bool restart)
        {
            this.Restarting = restart;
        }

        internal bool Restarting { get; set; }

        public void CloseRestartDeviceconnect()
        {
        }

        public void CloseConnection()
        {
            CloseAppConnection();
            SetHandle();
        }

        #endregion

        private static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Increment(ref _lastHandle));
        }
    }
}
