/*
 * Checks scanned application entries against what the connected device reports and returns the
 * entries it still lists. StartVerifyApp calls CheckScanUserAppIsExistDevice, which opens the
 * device's app-icon connection and loads an app-key-to-display-name map into
 * _deviceDisplayAppDict. It then passes each entry to CheckAppKeyIsExistAndToScanList and closes
 * the connection. Each kept entry gets the device's icon bytes and display name attached.
 * Exceptions are logged and make the result null, while a null or empty input gives an empty list.
 */
using IPhoneConnector;
using IPhoneConnector.Applications;
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Model
{
    public class VerifyAppInfo
    {
        private IPhone _iphone;

        private Dictionary<string, string> _deviceDisplayAppDict;

        public VerifyAppInfo(IPhone iphone)
        {
            _iphone = iphone;
        }

        /// <summary>
        /// Takes the phone from the pod's file-system provider. A null pod, or a provider that is
        /// not an IPhone, leaves the phone null.
        /// </summary>
        public VerifyAppInfo(CalrivioPodLib.IPodBase ipod)
            : this(ipod != null ? ipod.FileSystem.GetProvider() as IPhone : null)
        {
        }

        /// <summary>
        /// 开始验证扫描到的指定应用信息是否存在
        /// </summary>
        public List<ApplicationEntry> StartVerifyApp(List<ApplicationEntry> scanAppList)
        {
            List<ApplicationEntry> checkAppList = null;
            try
            {
                checkAppList = CheckScanUserAppIsExistDevice(scanAppList);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                // Null signals failure to callers, which is different from an empty list meaning
                // no app was kept.
                checkAppList = null;
            }
            return checkAppList;
        }

        /// <summary>
        /// The same check on the entries of a device library (a list of a type derived from ApplicationEntry).
        /// </summary>
        public List<T> StartVerifyApp<T>(List<T> scanAppList) where T : ApplicationEntry
        {
            // Casts the derived entries up so the shared check can run, then casts the kept
            // entries back down. The check only returns items taken from the input list, so each
            // item is still a T.
            List<ApplicationEntry> checkAppList = StartVerifyApp(scanAppList != null ? scanAppList.Cast<ApplicationEntry>().ToList() : null);
            return checkAppList != null ? checkAppList.Cast<T>().ToList() : null;
        }

        /// <summary>
        /// 获取校验后的所有应用信息
        /// </summary>
        private List<ApplicationEntry> CheckScanUserAppIsExistDevice(List<ApplicationEntry> scanAppList)
        {
            List<ApplicationEntry> checkAppList = new List<ApplicationEntry>();
            // The phone is only touched when there is something to check. If
            // InitAppIconSpringBoard returns false, the result is an empty list.
            if (scanAppList != null && scanAppList.Count > 0 && _iphone.InitAppIconSpringBoard())
            {
                _deviceDisplayAppDict = _iphone.GetAppKeyAndDisplayName();
                foreach (ApplicationEntry item in scanAppList)
                {
                    //do not display and clean iBooks cache data
                    if (item.AppKey != "com.apple.iBooks")
                    {
                        CheckAppKeyIsExistAndToScanList(checkAppList, item);
                    }
                }
                // The connection is closed only after the loop finishes. An exception inside the
                // loop skips this call and goes straight to StartVerifyApp's handler.
                _iphone.CloseAppIconconnect();
            }
            return checkAppList;
        }

        /// <summary>
        /// 校验当前应用是否存在
        /// </summary>
        private void CheckAppKeyIsExistAndToScanList(List<ApplicationEntry> CheckAppList, ApplicationEntry item)
        {
            var appIcon = GetAppIconData(item.AppKey);
            // An icon is requested for every entry, including entries dropped below. An empty
            // result leaves the entry's existing AppIcon unchanged.
            if (appIcon != null && appIcon.Count() > 0)
            {
                item.AppIcon = appIcon;
            }

            // Without a name map from the device, there is nothing to check against, so every
            // entry is kept with its scanned name.
            if (_deviceDisplayAppDict == null || _deviceDisplayAppDict.Count == 0)
            {
                CheckAppList.Add(item);
                return;
            }
            // Otherwise, only entries whose AppKey the device lists are kept, and they take the
            // device's display name. All other entries are dropped without notice.
            if (_deviceDisplayAppDict.ContainsKey(item.AppKey))
            {
                item.AppName = _deviceDisplayAppDict[item.AppKey];
                CheckAppList.Add(item);
                return;
            }
        }

        /// <summary>
        /// 获取App图标数据
        /// </summary>
        private byte[] GetAppIconData(string AppKey)
        {
            byte[] result = null;
            try
            {
                result = _iphone.GetAppIconDatas(AppKey);
                // A null or empty first answer triggers exactly one retry.
                if (result == null || result.Count() == 0)
                {
                    result = _iphone.GetAppIconDatas(AppKey);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
                // An exception gives null, so the entry keeps whatever icon it already had.
                result = null;
            }
            return result;
        }
    }
}
