// Stand-in for ToolsHelper.DownloadConfig of the maker's ToolsHelper library (not available): fetches
// the update/config file from the address the program's own resources give (a resource key; by
// default url_config4, or url_config_jp for the affiliate build) into the program's data folder.
// The first getInstence() downloads it, so the state is known when it returns (the start-up update
// check reads it straight after).
using System;
using System.IO;
using System.Net;
using ToolsHelper.NameTransform;
using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace ToolsHelper
{
    public class DownloadConfig
    {
        private static DownloadConfig _instence;
        private static readonly object _instenceLock = new object();
        private readonly object _downloadLock = new object();
        private string _downloadUrl = "";
        private volatile StatueEnum _statue = StatueEnum.Waiting;

        public StatueEnum StatueTypeEnum
        {
            get { return _statue; }
        }

        /// <summary>The downloaded config file.</summary>
        public string LocalConfigPath
        {
            get
            {
                string name = "";
                try
                {
                    name = Path.GetFileName(new Uri(_downloadUrl).AbsolutePath);
                }
                catch (Exception)
                {
                }
                if (string.IsNullOrEmpty(name))
                    name = "Config.plist";
                return Path.Combine(CacheFolder, name);
            }
        }

        private static string CacheFolder
        {
            get { return Path.Combine(Path.Combine(CommonTools.GetAPPDATAPath(), ProgramContains.ConfigDireName), "DownloadConfig"); }
        }

        private DownloadConfig()
        {
        }

        public static DownloadConfig getInstence()
        {
            lock (_instenceLock)
            {
                if (_instence == null)
                {
                    _instence = new DownloadConfig();
                    _instence.SetDownLoadPath();
                    _instence.DownLoadCalrivioConfigFiles();
                }
                return _instence;
            }
        }

        /// <summary>Takes the address from the program's resource of that key; a value that is
        /// itself an absolute address is taken as it is.</summary>
        public void SetDownLoadPath(string resourceKey = null)
        {
            if (string.IsNullOrEmpty(resourceKey))
                resourceKey = SoftwareInfo.IsAffiliate ? "url_config_jp" : "url_config4";
            Uri uri;
            if (Uri.TryCreate(resourceKey, UriKind.Absolute, out uri))
                _downloadUrl = resourceKey;
            else
                _downloadUrl = FindResource(resourceKey);
            LogMessager.WriteInfo("Config download address:" + _downloadUrl);
        }

        private static string FindResource(string key)
        {
            try
            {
                System.Windows.Application app = System.Windows.Application.Current;
                object value = null;
                if (app != null)
                    value = app.Dispatcher.CheckAccess() ? app.TryFindResource(key) : app.Dispatcher.Invoke(new Func<object>(() => app.TryFindResource(key)));
                return value as string ?? "";
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Config address resource " + key + ": " + ex.Message);
                return "";
            }
        }

        public void CleanDownloadCaches()
        {
            CommonTools.DeleteFolder(CacheFolder);
        }

        /// <summary>Downloads the config file; StatueTypeEnum is Waiting until it is done.</summary>
        public void DownLoadCalrivioConfigFiles()
        {
            lock (_downloadLock)
            {
                _statue = StatueEnum.Waiting;
                if (string.IsNullOrEmpty(_downloadUrl))
                {
                    _statue = StatueEnum.StartError;
                    return;
                }
                try
                {
                    string target = LocalConfigPath;
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_downloadUrl);
                    request.Timeout = 15000;
                    request.ReadWriteTimeout = 15000;
                    using (WebResponse response = request.GetResponse())
                    using (Stream input = response.GetResponseStream())
                    using (FileStream output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                    _statue = StatueEnum.Success;
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    if (response == null)
                        _statue = StatueEnum.NetworkOrNotAllowAccess;
                    else if (response.StatusCode == HttpStatusCode.BadRequest)
                        _statue = StatueEnum.BadRequest;
                    else
                        _statue = StatueEnum.ServerRespondError;
                    LogMessager.WriteInfo("Config download failed:" + ex.Message);
                }
                catch (Exception ex)
                {
                    _statue = StatueEnum.Failed;
                    LogMessager.WriteInfo("Config download failed:" + ex.Message);
                }
            }
        }
    }
}
