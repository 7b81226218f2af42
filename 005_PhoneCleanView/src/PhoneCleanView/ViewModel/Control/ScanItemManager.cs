/*
 * Builds the ordered list of scan tasks for one of four clean modes (quick, internet, privacy,
 * system) and filters it by per-user settings read from an .ini file. One shared instance from
 * GetInstance owns the ScanItems list. CreateScanItems clears that list, stores the settings
 * folder and hands off to one builder per mode. Each builder joins a mode-specific file name onto
 * the folder. For every item, it then looks up a localized key name, reads that key from the
 * mode's section and, if the item is enabled, adds a ScanItemModel carrying the class name, a type
 * path under PhoneCleanView.DataAccess and a parent group. The builders keep working values in
 * shared fields (keyName, scanItemName, isJunkEnable, _settingConfigPath), so calls to
 * CreateScanItems need to run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PhoneCleanView.DataAccess;
using PhoneCleanView.Utilities;
using ToolsHelper;
using System.IO;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// Each build refills one list, and callers that kept a list from an earlier build see it
    /// change. CreateScanItems clears and reuses the same List instance rather than creating a new
    /// one, unless the list is null.
    /// </summary>
    public class ScanItemManager
    {
        /// <summary>
        /// Stays null until the first GetInstance call creates it; after that it is never
        /// reassigned in this class.
        /// </summary>
        private static ScanItemManager _scanItemManage;

        /// <summary>
        /// The first call creates the instance, and every later call returns that same object, so
        /// all callers share one ScanItems list and one set of working fields.
        /// </summary>
        public static ScanItemManager GetInstance()
        {
            if (_scanItemManage == null)
            {
                _scanItemManage = new ScanItemManager();
                return _scanItemManage;
            }
            else
            {
                return _scanItemManage;
            }
        }

        /// <summary>
        /// Null until CreateScanItems runs or a caller assigns ScanItems; CreateScanItems fills in
        /// a new list only in that null case.
        /// </summary>
        private List<ScanItemModel> _scanItems;
        /// <summary>
        /// Holds the folder passed to CreateScanItems until a builder replaces it with the full
        /// .ini path. CreateScanItems resets it at the start of every build, so the file name is
        /// joined onto the folder only once per build.
        /// </summary>
        private string _settingConfigPath;

        /// <summary>
        /// The setter swaps in any list, including null; the next CreateScanItems then clears and
        /// fills the assigned list, or creates a new one if null was set.
        /// </summary>
        public List<ScanItemModel> ScanItems
        {
            set { _scanItems = value; }
            get
            {
                return _scanItems;
            }
        }

        /// <summary>
        /// keyName holds "scan_" plus the lowercased child-item name, for example
        /// scan_appcachesjunk for AppCachesJunk. scanItemName holds the text LangResManager returns
        /// for that key, and that text, not keyName, is the key looked up in the .ini file.
        /// </summary>
        private string keyName;
        private string scanItemName;
        /// <summary>
        /// Takes a sub-namespace and a class name; ("QuickClean.UserJunk", "AppCachesJunk") gives
        /// PhoneCleanView.DataAccess.QuickClean.UserJunk.AppCachesJunk, stored as the item's
        /// AssemblyPath.
        /// </summary>
        private string assemblyText = "PhoneCleanView.DataAccess.{0}.{1}";
        /// <summary>
        /// This is a field, not a local. It is set back to true before each main item's key is
        /// read, and that item's setting only overwrites it when the .ini returns a non-empty
        /// value. When a key is missing or empty, the item is treated as enabled.
        /// </summary>
        private bool isJunkEnable = true;
        private Dictionary<string, ScanFatherEnum> _itemDictionary = new Dictionary<string, ScanFatherEnum>();

        /// <summary>
        /// Rebuilds ScanItems for the given mode and returns that same list. Items are added in a
        /// fixed order, and only those whose setting reads true, or is missing or empty, are
        /// included. If enumType matches none of the four cases, the list comes back empty. When
        /// settingConfigPath is null, no file name is combined and the null path is passed on to
        /// GetPrivateProfileString.
        /// </summary>
        public List<ScanItemModel> CreateScanItems(ScanEnum enumType,bool IsSandbox, string settingConfigPath)
        {
            // A null list is replaced with a new one, and a non-empty list is cleared in place, so
            // items from the previous build never mix into this one.
            if (ScanItems == null)
            {
                ScanItems=new List<ScanItemModel>();
            }

            if (ScanItems.Count > 0)
            {
                ScanItems.Clear();
            }
            // Stored before the builders run, because each builder reads this field and overwrites
            // it with the combined .ini path for its own mode.
            _settingConfigPath = settingConfigPath;
            // Each mode uses a matching section and file name: Internet uses InternetClean,
            // Privacy uses PrivacyClean, Quick uses QuickClean and System uses SystemClean.
            switch (enumType)
            {
                case ScanEnum.Internet:
                    CreateInternetItems();
                    break;
                case ScanEnum.Privacy:
                    CreatePrivacyItems();
                    break;
                case ScanEnum.Quick:
                    CreateQuickItems(IsSandbox);
                    break;
                case ScanEnum.System:
                    CreateSystemItems();
                    break;
            }
            // Returns the field's list itself, not a copy, so the caller and any later build work
            // on the same instance.
            return ScanItems;           
        }


        /// <summary>
        /// Builds the quick-clean items. When isSandBox is true, the three app junk items (caches,
        /// cookies, temp) are left out entirely, and their settings are not even read.
        /// </summary>
        private void CreateQuickItems(bool isSandBox) {
            // This buffer is shared by every key read in this method, with room for up to 500
            // characters. Each read rewrites its contents. An absent key with a null default
            // leaves an empty string, which the length checks below treat as "keep the default
            // value".
            StringBuilder keyValue = new StringBuilder(500);
            // A folder of Settings becomes Settings\QuickClean.ini; when the folder is null the
            // path stays null.
            if (_settingConfigPath != null) {
                _settingConfigPath = Path.Combine(_settingConfigPath, string.Format("{0}.ini", "QuickClean"));
            }
            if (isSandBox == false)
            {
                //app caches=======
                keyName = string.Format("scan_{0}", ScanChildItem.AppCachesJunk.ToString().ToLower());
                isJunkEnable = true;
                // The .ini key is the localized text for scan_appcachesjunk, so the settings file
                // has to hold keys written in the same text the resources return.
                scanItemName = LangResManager.GetResourceValue(keyName);
                // Reads from the QuickClean section into the shared buffer, replacing whatever the
                // previous read left there; with no default value, a missing key gives an empty
                // result.
                ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
                if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                    // Convert.ToBoolean accepts only True or False in any letter case, with
                    // surrounding spaces ignored. Values such as 1, yes or 0 throw
                    // FormatException, which ends the whole build with the list partly filled.
                    isJunkEnable = Convert.ToBoolean(keyValue.ToString());
                }
                if (isJunkEnable) {
                    ScanItemModel scanItemAppCaches = new ScanItemModel();
                    scanItemAppCaches.ClassName = ScanChildItem.AppCachesJunk.ToString();
                    // The class name is written out here while the cookies and temp items use the
                    // enum's ToString; both produce AppCachesJunk, giving the path
                    // PhoneCleanView.DataAccess.QuickClean.UserJunk.AppCachesJunk.
                    scanItemAppCaches.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", "AppCachesJunk");
                    // All three app items fall under the AppJunk parent group, so in sandbox mode
                    // that whole group is missing from the list.
                    scanItemAppCaches.ScanFatherClass = ScanFatherEnum.AppJunk;
                    ScanItems.Add(scanItemAppCaches);
                }

                ////app cookies============
                keyName = string.Format("scan_{0}", ScanChildItem.AppCookiesJunk.ToString().ToLower());
                isJunkEnable = true;
                scanItemName = LangResManager.GetResourceValue(keyName);
                // Same pattern as the caches item: the key is the localized text for
                // scan_appcookiesjunk, and an empty result keeps the item enabled.
                ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
                if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                    isJunkEnable = Convert.ToBoolean(keyValue.ToString());
                }
                if (isJunkEnable) {
                    ScanItemModel scanItemAppCooikies = new ScanItemModel();
                    scanItemAppCooikies.ClassName = ScanChildItem.AppCookiesJunk.ToString();
                    scanItemAppCooikies.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", ScanChildItem.AppCookiesJunk.ToString());
                    // Cookies share the AppJunk group and the QuickClean.UserJunk namespace with
                    // caches and temp.
                    scanItemAppCooikies.ScanFatherClass = ScanFatherEnum.AppJunk;
                    ScanItems.Add(scanItemAppCooikies);
                }
                ////app temp============
                keyName = string.Format("scan_{0}", ScanChildItem.AppTempJunk.ToString().ToLower());
                isJunkEnable = true;
                scanItemName = LangResManager.GetResourceValue(keyName);
                // The read for the temp item; if it returns False, only this item is skipped and
                // the other app items keep their own settings.
                ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
                if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                    isJunkEnable = Convert.ToBoolean(keyValue.ToString());
                }
                if (isJunkEnable) {
                    ScanItemModel scanItemAppTemp = new ScanItemModel();
                    scanItemAppTemp.ClassName = ScanChildItem.AppTempJunk.ToString();
                    scanItemAppTemp.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", ScanChildItem.AppTempJunk.ToString());
                    scanItemAppTemp.ScanFatherClass = ScanFatherEnum.AppJunk;
                    ScanItems.Add(scanItemAppTemp);
                }
            }

            //crash=====
            keyName = string.Format("scan_{0}", ScanChildItem.CrashLogJunk.ToString().ToLower());
            // From here on, items are built in every quick-clean call, whether or not sandbox mode
            // is on.
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemCrash = new ScanItemModel();
                scanItemCrash.ClassName = ScanChildItem.CrashLogJunk.ToString();
                scanItemCrash.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", ScanChildItem.CrashLogJunk.ToString());
                // Crash logs start the UserCaches group, which also takes downloads, radio,
                // storage and invalid data, even though invalid data comes from a different
                // namespace.
                scanItemCrash.ScanFatherClass = ScanFatherEnum.UserCaches;
                ScanItems.Add(scanItemCrash);
            }
            //download =====
            keyName = string.Format("scan_{0}", ScanChildItem.DownloadTempJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemDownloadTemp = new ScanItemModel();
                scanItemDownloadTemp.ClassName = ScanChildItem.DownloadTempJunk.ToString();
                scanItemDownloadTemp.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", ScanChildItem.DownloadTempJunk.ToString());
                // Download temp files sit in the same UserJunk namespace and UserCaches group as
                // crash logs.
                scanItemDownloadTemp.ScanFatherClass = ScanFatherEnum.UserCaches;
                ScanItems.Add(scanItemDownloadTemp);
            }
            //radio
            keyName = string.Format("scan_{0}", ScanChildItem.RadioTempJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemRadio = new ScanItemModel();
                // The class name is a literal here, while the .ini key comes from the enum
                // member's name, so renaming ScanChildItem.RadioTempJunk changes the key read but
                // not this class name.
                scanItemRadio.ClassName = "RadioTempJunk";
                scanItemRadio.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", "RadioTempJunk");
                scanItemRadio.ScanFatherClass = ScanFatherEnum.UserCaches;
                ScanItems.Add(scanItemRadio);
            }
            //storageJunk=====
            keyName = string.Format("scan_{0}", ScanChildItem.StorageJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemStorage = new ScanItemModel();
                // Like the radio item, the class name and path are literals, and only the settings
                // key follows the enum.
                scanItemStorage.ClassName = "StorageJunk";
                scanItemStorage.AssemblyPath = string.Format(assemblyText, "QuickClean.UserJunk", "StorageJunk");
                scanItemStorage.ScanFatherClass = ScanFatherEnum.UserCaches;
                ScanItems.Add(scanItemStorage);
            }

            //InvalidDataJunk
            keyName = string.Format("scan_{0}", ScanChildItem.InvalidDataJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemInvalid = new ScanItemModel();
                scanItemInvalid.ClassName = "InvalidDataJunk";
                // The type comes from QuickClean.InvalidData rather than UserJunk, but the item is
                // still grouped under UserCaches.
                scanItemInvalid.AssemblyPath = string.Format(assemblyText, "QuickClean.InvalidData", "InvalidDataJunk");
                scanItemInvalid.ScanFatherClass = ScanFatherEnum.UserCaches;
                ScanItems.Add(scanItemInvalid);
            }
            //photo caches
            keyName = string.Format("scan_{0}", ScanChildItem.PhotoCachesJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemPhotoCaches = new ScanItemModel();
                scanItemPhotoCaches.ClassName = "PhotoCachesJunk";
                // The next five items all come from the QuickClean.PhotoClean namespace and all
                // fall under the PhotoJunks group.
                scanItemPhotoCaches.AssemblyPath = string.Format(assemblyText, "QuickClean.PhotoClean", "PhotoCachesJunk");
                scanItemPhotoCaches.ScanFatherClass = ScanFatherEnum.PhotoJunks;
                ScanItems.Add(scanItemPhotoCaches);
            }
            //artwork caches
            keyName = string.Format("scan_{0}", ScanChildItem.ArtworkCachesJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemArtWorkCaches = new ScanItemModel();
                scanItemArtWorkCaches.ClassName = "ArtworkCachesJunk";
                // Artwork caches follow photo caches in the list; the order of Add calls decides
                // the order callers get.
                scanItemArtWorkCaches.AssemblyPath = string.Format(assemblyText, "QuickClean.PhotoClean", "ArtworkCachesJunk");
                scanItemArtWorkCaches.ScanFatherClass = ScanFatherEnum.PhotoJunks;
                ScanItems.Add(scanItemArtWorkCaches);
            }
            //other photo Junk
            keyName = string.Format("scan_{0}", ScanChildItem.OtherPhotoJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemOtherPhotoJunk = new ScanItemModel();
                scanItemOtherPhotoJunk.ClassName = "OtherPhotoJunk";
                // Enabled unless the OtherPhotoJunk setting reads False.
                scanItemOtherPhotoJunk.AssemblyPath = string.Format(assemblyText, "QuickClean.PhotoClean", "OtherPhotoJunk");
                scanItemOtherPhotoJunk.ScanFatherClass = ScanFatherEnum.PhotoJunks;
                ScanItems.Add(scanItemOtherPhotoJunk);
            }
            //Photos Trash Junk
            keyName = string.Format("scan_{0}", ScanChildItem.PhotosTrashJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemPhotosTrashJunk = new ScanItemModel();
                scanItemPhotosTrashJunk.ClassName = "PhotosTrashJunk";
                // Same PhotoClean namespace and PhotoJunks group as the other photo items.
                scanItemPhotosTrashJunk.AssemblyPath = string.Format(assemblyText, "QuickClean.PhotoClean", "PhotosTrashJunk");
                scanItemPhotosTrashJunk.ScanFatherClass = ScanFatherEnum.PhotoJunks;
                ScanItems.Add(scanItemPhotosTrashJunk);
            }
            //filter photo
            keyName = string.Format("scan_{0}", ScanChildItem.FilterPhotoJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemFilterPhoto = new ScanItemModel();
                scanItemFilterPhoto.ClassName = "FilterPhotoJunk";
                // The last PhotoJunks item; with every photo setting missing, five photo items are
                // added in this order.
                scanItemFilterPhoto.AssemblyPath = string.Format(assemblyText, "QuickClean.PhotoClean", "FilterPhotoJunk");
                scanItemFilterPhoto.ScanFatherClass = ScanFatherEnum.PhotoJunks;
                ScanItems.Add(scanItemFilterPhoto);
            }
            //large media junk
            keyName = string.Format("scan_{0}", ScanChildItem.LargeMediaJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanLargeMediaJunk = new ScanItemModel();
                scanLargeMediaJunk.ClassName = "LargeMediaJunk";
                // Both large-file items come from QuickClean.LargeVideo and fall under
                // LargeOldFiles, even when the class name says photo.
                scanLargeMediaJunk.AssemblyPath = string.Format(assemblyText, "QuickClean.LargeVideo", "LargeMediaJunk");
                scanLargeMediaJunk.ScanFatherClass = ScanFatherEnum.LargeOldFiles;
                ScanItems.Add(scanLargeMediaJunk);
            }
            //large photo Junk
            keyName = string.Format("scan_{0}", ScanChildItem.LargePhotoJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("QuickClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanLargePhotoJunk = new ScanItemModel();
                scanLargePhotoJunk.ClassName = "LargePhotoJunk";
                // With sandbox off and no settings file entries, the quick list ends here with 16
                // items; with sandbox on it has 13.
                scanLargePhotoJunk.AssemblyPath = string.Format(assemblyText, "QuickClean.LargeVideo", "LargePhotoJunk");
                scanLargePhotoJunk.ScanFatherClass = ScanFatherEnum.LargeOldFiles;
                ScanItems.Add(scanLargePhotoJunk);
            }
        }

        //InternetClean============
        private void CreateInternetItems() {
            // Same shared 500-character buffer pattern as the quick builder; each read below
            // overwrites it.
            StringBuilder keyValue = new StringBuilder(500);
            if (_settingConfigPath != null) {
                // A folder of Settings becomes Settings\InternetClean.ini, the file whose
                // InternetClean section is read below.
                _settingConfigPath = Path.Combine(_settingConfigPath, string.Format("{0}.ini", "InternetClean"));
            }
            //browsing history
            keyName = string.Format("scan_{0}", ScanChildItem.BrowsingHistoryJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            // As in the quick builder, a missing key leaves the buffer empty and the item stays
            // enabled.
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("InternetClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanBrowsingHistory = new ScanItemModel();
                scanBrowsingHistory.ClassName = "BrowsingHistoryJunk";
                // Every internet item comes from the DeepClean.InternetClean namespace.
                scanBrowsingHistory.AssemblyPath = string.Format(assemblyText, "DeepClean.InternetClean", "BrowsingHistoryJunk");
                scanBrowsingHistory.ScanFatherClass = ScanFatherEnum.BrowsingHistories;
                ScanItems.Add(scanBrowsingHistory);
            }

            //Safari caches ======
            keyName = string.Format("scan_{0}", ScanChildItem.SafariCachesJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("InternetClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemSafariCaches = new ScanItemModel();
                scanItemSafariCaches.ClassName = "SafariCachesJunk";
                // Safari caches, cookies and history share the SafariJunks group, and each has its
                // own on/off key.
                scanItemSafariCaches.AssemblyPath = string.Format(assemblyText, "DeepClean.InternetClean", "SafariCachesJunk");
                scanItemSafariCaches.ScanFatherClass = ScanFatherEnum.SafariJunks;
                ScanItems.Add(scanItemSafariCaches);
            }
            //safari cookies
            keyName = string.Format("scan_{0}", ScanChildItem.SafariCookieJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("InternetClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemCookies = new ScanItemModel();
                scanItemCookies.ClassName = "SafariCookieJunk";
                // Disabled only when the localized SafariCookieJunk key reads False.
                scanItemCookies.AssemblyPath = string.Format(assemblyText, "DeepClean.InternetClean", "SafariCookieJunk");
                scanItemCookies.ScanFatherClass = ScanFatherEnum.SafariJunks;
                ScanItems.Add(scanItemCookies);
            }
            //safari history
            keyName = string.Format("scan_{0}", ScanChildItem.SafariHistoryJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("InternetClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemSafariHistory = new ScanItemModel();
                scanItemSafariHistory.ClassName = "SafariHistoryJunk";
                // The last of the three SafariJunks items.
                scanItemSafariHistory.AssemblyPath = string.Format(assemblyText, "DeepClean.InternetClean", "SafariHistoryJunk");
                scanItemSafariHistory.ScanFatherClass = ScanFatherEnum.SafariJunks;
                ScanItems.Add(scanItemSafariHistory);
            }
            //webemail======
            keyName = string.Format("scan_{0}", ScanChildItem.WebEmailJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("InternetClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemWebEmail = new ScanItemModel();
                scanItemWebEmail.ClassName = "WebEmailJunk";
                scanItemWebEmail.AssemblyPath = string.Format(assemblyText, "DeepClean.InternetClean", "WebEmailJunk");
                // Web mail is the only item in the WebmailCaches group, and with no settings the
                // internet list ends with five items.
                scanItemWebEmail.ScanFatherClass = ScanFatherEnum.WebmailCaches;
                ScanItems.Add(scanItemWebEmail);
            }
        }
        //private======
        private void CreatePrivacyItems() {
            // One buffer serves both the main keys and the extra delete and attachment keys read
            // below.
            StringBuilder keyValue = new StringBuilder(500);
            if (_settingConfigPath != null) {
                // A folder of Settings becomes Settings\PrivacyClean.ini.
                _settingConfigPath = Path.Combine(_settingConfigPath, string.Format("{0}.ini", "PrivacyClean"));
            }
            //call history ======
            keyName = string.Format("scan_{0}", ScanChildItem.CallHistoryJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            // The delete-data flag defaults to true and is read whether or not call history is
            // enabled. It uses its own local, so isJunkEnable is not reset before this read and
            // keeps the call-history result.
            bool CallHistoryQueryDeleteData=true;
            //call history QueryData
            keyName = string.Format("scan_{0}", ScanChildItem.CallHistorysDeleteJunk.ToString().ToLower());
            scanItemName = LangResManager.GetResourceValue(keyName);
            // Reuses the buffer that still held the call-history value; this read replaces it, so
            // each flag reflects only its own key.
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                CallHistoryQueryDeleteData = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemCallHistory = new ScanItemModel();
                scanItemCallHistory.ClassName = "CallHistoryJunk";
                // The flag is copied onto the main item as well as deciding whether the separate
                // delete item exists.
                scanItemCallHistory.IsQueryDeleteData = CallHistoryQueryDeleteData;
                scanItemCallHistory.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "CallHistoryJunk");
                scanItemCallHistory.ScanFatherClass = ScanFatherEnum.PersonalInfo;
                ScanItems.Add(scanItemCallHistory);
            }
            // Added independently of the call-history item. With CallHistoryJunk set to False and
            // CallHistorysDeleteJunk missing, only this SafeDeletion item is added; with both
            // False, neither is added.
            if (CallHistoryQueryDeleteData) {
                ScanItemModel scanItemCallHistorysDeleteData = new ScanItemModel();
                scanItemCallHistorysDeleteData.ClassName = "CallHistorysDeleteJunk";
                scanItemCallHistorysDeleteData.IsQueryDeleteData = CallHistoryQueryDeleteData;
                scanItemCallHistorysDeleteData.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "CallHistorysDeleteJunk");
                scanItemCallHistorysDeleteData.ScanFatherClass = ScanFatherEnum.SafeDeletion;
                ScanItems.Add(scanItemCallHistorysDeleteData);
            }

            //contact ====
            keyName = string.Format("scan_{0}", ScanChildItem.ContactJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemContact = new ScanItemModel();
                scanItemContact.ClassName = "ContactJunk";
                scanItemContact.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "ContactJunk");
                // Contacts go straight into the SafeDeletion group rather than PersonalInfo, and
                // they have no separate delete or attachment item.
                scanItemContact.ScanFatherClass = ScanFatherEnum.SafeDeletion;
                ScanItems.Add(scanItemContact);
            }
            //device sms =======
            keyName = string.Format("scan_{0}", ScanChildItem.DeviceSMSJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                // The SMS main setting is read first, before its two extra flags; the flags do not
                // change isJunkEnable.
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            // Deleted-SMS querying defaults to true when its key is missing or empty.
            bool isQuerySMSDeleteData = true;
            keyName = string.Format("scan_{0}", ScanChildItem.SMSDeleteJunk.ToString().ToLower());
            scanItemName = LangResManager.GetResourceValue(keyName);
            //query deleted data
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isQuerySMSDeleteData = Convert.ToBoolean(keyValue.ToString());
            }
            //query attachment
            bool isQuerySMSAtt = false;
            // SMS attachments default to false, so with no setting no SMSAttachmentsJunk item is
            // added and the SMS item's IsQueryAttData is false.
            keyName = string.Format("scan_{0}", ScanChildItem.SMSAttachmentsJunk.ToString().ToLower());
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isQuerySMSAtt = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemSMS = new ScanItemModel();
                scanItemSMS.ClassName = "DeviceSMSJunk";
                // Both flags are copied onto the SMS item so its scan knows whether to look at
                // attachments and deleted messages.
                scanItemSMS.IsQueryAttData = isQuerySMSAtt;
                scanItemSMS.IsQueryDeleteData = isQuerySMSDeleteData;
                scanItemSMS.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "DeviceSMSJunk");
                scanItemSMS.ScanFatherClass = ScanFatherEnum.PersonalInfo;
                ScanItems.Add(scanItemSMS);
            }
            // The attachment item depends only on its own flag: it is added even when the SMS item
            // itself is disabled.
            if (isQuerySMSAtt) {
                ScanItemModel scanItemSMSATT = new ScanItemModel();
                scanItemSMSATT.ClassName = "SMSAttachmentsJunk";
                scanItemSMSATT.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "SMSAttachmentsJunk");
                scanItemSMSATT.ScanFatherClass = ScanFatherEnum.Attachments;
                ScanItems.Add(scanItemSMSATT);
            }
            // Added after the attachment item, so the list order is SMS, attachments, then deleted
            // SMS, for whichever of these are enabled.
            if (isQuerySMSDeleteData) {
                ScanItemModel scanItemSMSDelete = new ScanItemModel();
                scanItemSMSDelete.ClassName = "SMSDeleteJunk";
                scanItemSMSDelete.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "SMSDeleteJunk");
                scanItemSMSDelete.ScanFatherClass = ScanFatherEnum.SafeDeletion;
                ScanItems.Add(scanItemSMSDelete);
            }
            //note =====
            keyName = string.Format("scan_{0}", ScanChildItem.NoteJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                // The notes main setting; the two note flags below are read into their own locals.
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            // Deleted-note querying defaults to true, like SMS.
            bool isQueryNoteDelData = true;
            keyName = string.Format("scan_{0}", ScanChildItem.NoteDeleteJunk.ToString().ToLower());
            scanItemName = LangResManager.GetResourceValue(keyName);
            //query deleted data
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isQueryNoteDelData = Convert.ToBoolean(keyValue.ToString());
            }
            //query attachment
            bool isQueryNoteAtt = true;
            // Unlike SMS, note attachments default to true, so with no settings the
            // NoteAttachmentsJunk item is added.
            keyName = string.Format("scan_{0}", ScanChildItem.NoteAttachmentsJunk.ToString().ToLower());
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isQueryNoteAtt = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemNote = new ScanItemModel();
                scanItemNote.ClassName = "NoteJunk";
                // Both note flags are copied onto the main note item before it is added.
                scanItemNote.IsQueryDeleteData = isQueryNoteDelData;
                scanItemNote.IsQueryAttData = isQueryNoteAtt;
                scanItemNote.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "NoteJunk");
                scanItemNote.ScanFatherClass = ScanFatherEnum.PersonalInfo;
                ScanItems.Add(scanItemNote);
            }
            // Added whenever its flag is true, regardless of whether the note item itself is
            // enabled.
            if (isQueryNoteAtt) {
                ScanItemModel scanItemNoteATT = new ScanItemModel();
                scanItemNoteATT.ClassName = "NoteAttachmentsJunk";
                scanItemNoteATT.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "NoteAttachmentsJunk");
                scanItemNoteATT.ScanFatherClass = ScanFatherEnum.Attachments;
                ScanItems.Add(scanItemNoteATT);
            }
            // The deleted-note item goes into SafeDeletion, like the call-history, contact and SMS
            // delete items.
            if (isQueryNoteDelData) {
                ScanItemModel scanItemNoteDelete = new ScanItemModel();
                scanItemNoteDelete.ClassName = "NoteDeleteJunk";
                scanItemNoteDelete.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "NoteDeleteJunk");
                scanItemNoteDelete.ScanFatherClass = ScanFatherEnum.SafeDeletion;
                ScanItems.Add(scanItemNoteDelete);
            }
            //voice =====
            keyName = string.Format("scan_{0}", ScanChildItem.VoiceMailJunk.ToString().ToLower());
            // Voice mail has a single key and no extra flags.
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("PrivacyClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemVoice = new ScanItemModel();
                scanItemVoice.ClassName = "VoiceMailJunk";
                scanItemVoice.AssemblyPath = string.Format(assemblyText, "DeepClean.PrivacyClean", "VoiceMailJunk");
                // Voice mail is grouped under Attachments. With no settings the privacy list has
                // ten items, ending with this one.
                scanItemVoice.ScanFatherClass = ScanFatherEnum.Attachments;
                ScanItems.Add(scanItemVoice);
            }
        }
        //systemClean=====
        private void CreateSystemItems() {
            // Same buffer pattern as the other builders.
            StringBuilder keyValue = new StringBuilder(500);
            if (_settingConfigPath != null) {
                // A folder of Settings becomes Settings\SystemClean.ini.
                _settingConfigPath = Path.Combine(_settingConfigPath, string.Format("{0}.ini", "SystemClean"));
            }
            //running app
            keyName = string.Format("scan_{0}", ScanChildItem.RunningAppJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            // Reads the running-app key from the SystemClean section; an empty result keeps the
            // item enabled.
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("SystemClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemRunningApp = new ScanItemModel();
                scanItemRunningApp.ClassName = "RunningAppJunk";
                scanItemRunningApp.AssemblyPath = string.Format(assemblyText, "DeepClean.SystemClean", "RunningAppJunk");
                // Each system item has its own parent group: ActiveApps, AppLeftovers and
                // Notifications.
                scanItemRunningApp.ScanFatherClass = ScanFatherEnum.ActiveApps;
                ScanItems.Add(scanItemRunningApp);
            }

            //app data
            keyName = string.Format("scan_{0}", ScanChildItem.AppRemainFilesJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("SystemClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemAppData = new ScanItemModel();
                scanItemAppData.ClassName = "AppRemainFilesJunk";   
                scanItemAppData.AssemblyPath = string.Format(assemblyText, "DeepClean.SystemClean", "AppRemainFilesJunk");
                // The class name AppRemainFilesJunk matches the enum member used for the settings
                // key.
                scanItemAppData.ScanFatherClass = ScanFatherEnum.AppLeftovers;
                ScanItems.Add(scanItemAppData);
            }
             //ios notification
            keyName = string.Format("scan_{0}", ScanChildItem.IOSNotificationJunk.ToString().ToLower());
            isJunkEnable = true;
            scanItemName = LangResManager.GetResourceValue(keyName);
            ToolsHelper.Tool.Win32API.GetPrivateProfileString("SystemClean", scanItemName, null, keyValue, 500, _settingConfigPath);
            if (keyValue.Length > 0 && keyValue != null && keyValue.Length > 0) {
                isJunkEnable = Convert.ToBoolean(keyValue.ToString());
            }
            if (isJunkEnable) {
                ScanItemModel scanItemNotification = new ScanItemModel();
                scanItemNotification.ClassName = "IOSNotificationJunk";
                scanItemNotification.AssemblyPath = string.Format(assemblyText, "DeepClean.SystemClean", "IOSNotificationJunk");
                // Last item for system mode; with no settings, the list holds three items in this
                // order.
                scanItemNotification.ScanFatherClass = ScanFatherEnum.Notifications;
                ScanItems.Add(scanItemNotification);
            }

        }
    }
}
