/*
 * Lists the applications installed on a connected device as bindable AppInfo items. The
 * constructor reads the application list once, through the device's ApplicationManager, and keeps
 * it. GetAppInfoList then copies each entry's key and name into a new ObservableCollection. A
 * missing device, manager or list gives an empty collection, and an exception during copying
 * returns only what was copied so far.
 */
using System;
using System.Collections.Generic;
using ImobiePodLib.Applications;
using ImobiePodLib;
using PhoneClean.Model.Entity;
using System.Collections.ObjectModel;
using System.Windows;

namespace PhoneClean.Model.ModelAccess
{
    public class AppRepository
    {
        private IPod _ipod;
        private ApplicationManager _appManager;
        private List<ApplicationEntry> _appEntryList;

        public AppRepository(IPod pod)
        {
            _ipod = pod;

            if (null != _ipod)
            {
                _appManager = _ipod.ApplicationManager;
                if (null != _appManager)
                {
                    // Parsing happens once here, so later calls to GetAppInfoList reuse this list
                    // and do not see apps added or removed afterwards.
                    _appEntryList = _appManager.ParseAppList();
                }
            }
        }

        /// <summary>
        /// Get App info list
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<AppInfo> GetAppInfoList()
        {
            // Created before the try so that the caller still gets a collection if copying throws;
            // items added before the exception stay in it.
            ObservableCollection<AppInfo> appInfoList = new ObservableCollection<AppInfo>();
            try
            {
                if (_appEntryList != null && _appEntryList.Count > 0)
                {
                    AppInfo appInfo;
                    foreach (ApplicationEntry item in _appEntryList)
                    {
                        appInfo = new AppInfo();
                        appInfo.AppKey = item.AppKey;
                        appInfo.AppName = item.AppName;
                        appInfoList.Add(appInfo);
                    }
                }
            }
            catch (Exception)
            {
            }
            return appInfoList;
        }

        /// <summary>
        /// Clean files
        /// </summary>
        private void CleanFile()
        {
        }

        /// <summary>
        /// Clean appoint files
        /// </summary>
        private void CleanAppointFile(List<string> CleanFileList)
        {

        }
    }
}
