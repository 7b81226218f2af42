// Stand-in for the phone library's app manager: the device's app list (the plist's Applications),
// app icons, app containers and app removal, on the device folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IPhoneConnector.Applications
{
    public class ApplicationManager
    {
        private readonly IPhone _phone;

        public ApplicationManager(IPhone phone)
        {
            _phone = phone;
        }

        /// <summary>The app list as last parsed.</summary>
        public List<ApplicationEntry> DeviceApplist { get; private set; }

        public List<ApplicationEntry> ParseAppList()
        {
            this.DeviceApplist = Parse<ApplicationEntry>();
            return this.DeviceApplist;
        }

        protected List<T> Parse<T>() where T : ApplicationEntry, new()
        {
            _phone.Folder.Reload();
            List<T> result = new List<T>();
            foreach (KeyValuePair<string, object> app in _phone.Folder.Applications.OrderBy(a => a.Key, System.StringComparer.Ordinal))
            {
                Dictionary<string, object> fields = app.Value as Dictionary<string, object>;
                result.Add(new T
                {
                    AppKey = app.Key,
                    AppName = PlistData.GetString(fields, "CFBundleDisplayName", PlistData.GetString(fields, "CFBundleName", app.Key)),
                    Version = PlistData.GetString(fields, "CFBundleVersion", "")
                });
            }
            return result;
        }

        /// <summary>Reads the app's icon into entry.AppIcon.</summary>
        public byte[] GetApplicationIcon(string appKey, ApplicationEntry entry)
        {
            byte[] icon = _phone.GetAppIconDatas(appKey);
            if (entry != null)
                entry.AppIcon = icon;
            return icon;
        }

        public byte[] GetApplicationIcon(string appKey, string iconName, ApplicationEntry entry)
        {
            return GetApplicationIcon(appKey, entry);
        }

        public bool OpenAppConnection(string appKey)
        {
            return _phone.AppConnection(appKey);
        }

        public void CloseAppConnection()
        {
            _phone.CloseAppConnection();
        }

        /// <summary>Deletes a folder of the open app container.</summary>
        public void DeleteForder(string path)
        {
            _phone.DeleteFolder(path);
        }

        /// <summary>The items of a folder of the app's container.</summary>
        public List<IPhoneFileInfo> GetAppDirectory(string appKey, string path)
        {
            if (!_phone.AppConnection(appKey))
                return null;
            try
            {
                return _phone.GetItemsInDirectory(path);
            }
            finally
            {
                _phone.CloseAppConnection();
            }
        }

        /// <summary>Uninstalls the app: its container goes and it leaves the device's app list.</summary>
        public void RemoveApplication(string appKey, string appName, bool keepData)
        {
            DeviceFolder folder = _phone.Folder;
            string container = folder.GetAppContainer(appKey);
            if (container != null && Directory.Exists(container))
                Directory.Delete(container, true);
            if (folder.Applications.Remove(appKey))
                folder.SaveIdentity();
        }

        /// <summary>Reinstalls the app: its container is emptied back to a fresh install's folders.</summary>
        internal void ResetApplication(string appKey)
        {
            string container = _phone.Folder.GetAppContainer(appKey);
            if (container == null)
                return;
            if (Directory.Exists(container))
                Directory.Delete(container, true);
            foreach (string folder in new string[] { "Documents", "Library/Caches", "Library/Preferences", "tmp" })
                Directory.CreateDirectory(Path.Combine(container, folder.Replace('/', Path.DirectorySeparatorChar)));
        }
    }
}
