// Stand-in for the phone itself: a device is a folder on this machine. Its identity comes from
// Device.plist in that folder; Media/ is the phone's media file system (what the programs see as "/"),
// each app's container folder is named in the plist (default Applications/<bundle id>), crash logs
// sit in CrashReporter/.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace IPhoneConnector
{
    internal class DeviceFolder
    {
        public const string IdentityFileName = "Device.plist";
        public const string RootVariable = "PHONECLEAN_DEVICE_ROOT";

        public DeviceFolder(string root)
        {
            this.Root = Path.GetFullPath(root);
            Reload();
        }

        public string Root { get; private set; }

        public Dictionary<string, object> Identity { get; private set; }

        public string MediaPath
        {
            get { return Path.Combine(this.Root, "Media"); }
        }

        public string CrashLogPath
        {
            get { return Path.Combine(this.Root, "CrashReporter"); }
        }

        public bool Present
        {
            get { return File.Exists(Path.Combine(this.Root, IdentityFileName)); }
        }

        public void Reload()
        {
            this.Identity = PlistData.ReadFile(Path.Combine(this.Root, IdentityFileName)) ?? new Dictionary<string, object>();
        }

        public void SaveIdentity()
        {
            PlistData.WriteXmlFile(Path.Combine(this.Root, IdentityFileName), this.Identity);
        }

        public string Get(string key, string defaultValue = null)
        {
            return PlistData.GetString(this.Identity, key, defaultValue);
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            return PlistData.GetLong(this.Identity, key, defaultValue);
        }

        /// <summary>The app list: bundle id to its fields (CFBundleDisplayName, CFBundleVersion, Container...).</summary>
        public Dictionary<string, object> Applications
        {
            get
            {
                object apps;
                if (!this.Identity.TryGetValue("Applications", out apps) || !(apps is Dictionary<string, object>))
                {
                    apps = new Dictionary<string, object>();
                    this.Identity["Applications"] = apps;
                }
                return (Dictionary<string, object>)apps;
            }
        }

        public Dictionary<string, object> GetApp(string appKey)
        {
            object app;
            if (appKey != null && this.Applications.TryGetValue(appKey, out app))
                return app as Dictionary<string, object> ?? new Dictionary<string, object>();
            return null;
        }

        public string GetAppContainer(string appKey)
        {
            Dictionary<string, object> app = GetApp(appKey);
            if (app == null)
                return null;
            string container = PlistData.GetString(app, "Container", Path.Combine("Applications", appKey));
            return Path.Combine(this.Root, container.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>Device folders named by the setting or the environment variable, separated by the path separator.</summary>
        public static List<string> ConfiguredRoots()
        {
            string value = Environment.GetEnvironmentVariable(RootVariable);
            if (string.IsNullOrEmpty(value))
            {
                try
                {
                    value = ConfigurationManager.AppSettings[RootVariable];
                }
                catch (ConfigurationErrorsException)
                {
                    value = null;
                }
            }
            if (string.IsNullOrEmpty(value))
                return new List<string>();
            return value.Split(new char[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        /// <summary>Maps a device path ("/DCIM/100APPLE") under a local folder.</summary>
        public static string ToLocal(string baseFolder, string devicePath)
        {
            string relative = Normalize(devicePath).TrimStart('/');
            if (relative.Length == 0)
                return baseFolder;
            return Path.Combine(baseFolder, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        public static string Normalize(string devicePath)
        {
            if (string.IsNullOrEmpty(devicePath))
                return "/";
            string p = devicePath.Replace('\\', '/');
            while (p.Contains("//"))
                p = p.Replace("//", "/");
            if (!p.StartsWith("/"))
                p = "/" + p;
            if (p.Length > 1 && p.EndsWith("/"))
                p = p.TrimEnd('/');
            return p;
        }

        public static string Combine(string devicePath, string name)
        {
            string p = Normalize(devicePath);
            return p == "/" ? "/" + name : p + "/" + name;
        }
    }
}
