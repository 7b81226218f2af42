/*
 * Switches the WPF application's language at run time by swapping a language resource dictionary
 * in Application.Current.Resources.MergedDictionaries, and stores the chosen culture in user
 * settings. SetCurrCulture is the entry point. It finds the Language folder beside the executable
 * and picks a file whose name contains the culture followed by ".Resource". It then removes any
 * merged dictionary whose source path contains a hyphen and adds the new one, using the English
 * file instead when loading fails. The static Culture, ResourcePath and LocalLangPath properties
 * are shared state that these steps fill lazily, and GetResourceValue and GetBoolResourceValue
 * read strings and flags back out of whichever dictionary is loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using System.IO;

using PhoneCleanView.Properties;
using ToolsHelper.SysLog;


namespace PhoneCleanView.Utilities
{
    public static class LangResManager
    {
        /// <summary>
        /// Last culture name applied or read; SetCultureSetting writes this value, so it must be
        /// assigned before that call.
        /// </summary>
        public static string Culture{ get; set; }
        /// <summary>
        /// Set by GetResourceFilePath when a matching file is found; SwitchLangResource runs that
        /// search only while this is empty.
        /// </summary>
        public static string ResourcePath { get; set; }
        /// <summary>
        /// Language folder under the startup directory, set by GetLocalLanguagePath; both file
        /// searches do nothing while it is empty or missing on disk.
        /// </summary>
        public static string LocalLangPath { get; set; }

        /// <summary>
        /// Reads the saved culture from user settings; if reading throws, the error is logged and
        /// "en-US" is returned instead.
        /// </summary>
        public static string GetCultureValues()
        {
            string cultureValue = "";
            try
            {
                cultureValue = Settings.Default.Culture;
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                cultureValue = "en-US";
            }

            return cultureValue;
        }

        /// <summary>
        /// Writes the static Culture into user settings and saves them; a failure is only logged,
        /// so the in-memory Culture can differ from the saved one.
        /// </summary>
        public static void SetCultureSetting()
        {
            try
            { 
                Settings.Default.Culture = Culture;
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
        }


        /// <summary>
        /// Resolves the Language folder on first use, swaps the resource dictionary, then records
        /// the culture in settings and hands it to both tracing singletons. Nothing happens when no
        /// WPF Application is running.
        /// </summary>
        public static void SetCurrCulture(string cultureStr)
        {
            try
            {
                if (string.IsNullOrEmpty(LocalLangPath))
                {
                    GetLocalLanguagePath();
                }


                // Snapshot of the current merged dictionaries; SwitchLangResource returns early
                // when the application has none.
                List<ResourceDictionary> tempDictionary = new List<ResourceDictionary>();
                if (Application.Current != null && Application.Current.Resources != null)
                {
                    foreach (var dict in Application.Current.Resources.MergedDictionaries)
                    {
                        tempDictionary.Add(dict);
                    }

                    SwitchLangResource(cultureStr, tempDictionary);
                    // Culture is stored and saved even when SwitchLangResource returned early
                    // without changing the dictionaries.
                    Culture = cultureStr;
                    SetCultureSetting();

                    GoogleTracing.CommonInfo.GetInstance().ProductLanguage = cultureStr;
                    Core.Tracing.GA4.GA4Service.Instance.Language = cultureStr;
                }
            }
            catch (CultureNotFoundException e)
            {
                // Only CultureNotFoundException is handled here; other exceptions reach the
                // caller.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Loads the dictionary for cultureStr. "en-US" goes straight to the English file, and any
        /// other culture is looked up by file name and loaded from ResourcePath. When that yields
        /// no dictionary, the English file is used instead.
        /// </summary>
        private static void SwitchLangResource(string cultureStr, List<ResourceDictionary> dictionaryList)
        {
            string cultureVal = GetCultureValues();

            if (string.IsNullOrEmpty(cultureStr)) return;

            if (dictionaryList == null || dictionaryList.Count() == 0) return;

            ResourceDictionary obj = null;

            // Exact, case-sensitive comparison, so "en-us" takes the file-name lookup path below.
            if (cultureStr == "en-US")
            {
                LoadDefaultLang(dictionaryList);
                return;
            }

            else
            {
                try
                {
                    if (string.IsNullOrEmpty(ResourcePath))
                    {
                        // Fills ResourcePath from the Language folder; if no file matches, it
                        // stays empty and obj stays null, which leads to the English file being
                        // loaded below.
                        GetResourceFilePath(cultureStr);
                    }

                    if (!string.IsNullOrEmpty(ResourcePath))
                    {
                        try
                        {
                            obj = new ResourceDictionary();
                            Uri uri = new Uri(ResourcePath, UriKind.RelativeOrAbsolute);
                            // Setting Source makes WPF load and parse the file at once, so a
                            // missing or malformed file throws here and is caught.
                            obj.Source = uri;
                        }
                        catch (Exception e)
                        {
                            obj = null;
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                        }
                   }
                }
                catch (Exception e)
                {
                    obj = null;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                }
            }

            if (obj != null)
            {
                // Removal happens only after the new dictionary has loaded. If loading failed, the
                // previous language is removed only by LoadDefaultLang, and only when the English
                // file exists.
                RemoveOtherLang();
                Application.Current.Resources.MergedDictionaries.Add(obj);
            }
            else
            {
                LoadDefaultLang(dictionaryList);
            }
        }

        /// <summary>
        /// Walks each subfolder of LocalLangPath and stops at the first file whose name contains
        /// "&lt;culture&gt;.Resource"; for "fr-FR" any file name containing "fr-FR.Resource"
        /// matches. Folder and file order follow what Directory.GetDirectories and GetFiles return.
        /// </summary>
        private static void GetResourceFilePath(string culture)
        {
            if (!string.IsNullOrEmpty(LocalLangPath) && Directory.Exists(LocalLangPath))
            {
                string[] langeFolderPaths = Directory.GetDirectories(LocalLangPath);
                bool bClose = false;
                if (langeFolderPaths != null && langeFolderPaths.Count() > 0)
                {
                    foreach (var langFolderPath in langeFolderPaths)
                    {
                        // bClose carries the inner loop's break out to the folder loop once a
                        // match is found.
                        if (bClose)
                        {
                            break;
                        }

                        string[] langFilePaths = Directory.GetFiles(langFolderPath);
                        if (langFilePaths != null && langFilePaths.Count() > 0)
                        {
                            foreach (var langFilePath in langFilePaths)
                            {
                                FileInfo finfo = new FileInfo(langFilePath);
                                string filename = finfo.Name;
                                string resCulture = string.Format("{0}.Resource", culture);
                                if (!string.IsNullOrEmpty(filename) && filename.Contains(resCulture))
                                {
                                    ResourcePath = langFilePath;
                                    bClose = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the saved culture to a short site code by substring tests in the order shown, and
        /// the first hit wins. "zh-CN" gives "zh" and "ja-JP" gives "jp". "en-US" matches none and
        /// gives "com", as does an empty or unreadable setting. Also overwrites the static Culture
        /// with the trimmed setting.
        /// </summary>
        public static string GetCultureDomainName()
        {
            Culture = string.Empty;

            try
            {
                Culture = Settings.Default.Culture.Trim();
            }
            catch
            {
                // Any failure reading the setting, including a null value reaching Trim, leads to
                // the "com" default below.
                Culture = "";
            }

            string supportSiteName = "";
            if (string.IsNullOrEmpty(Culture))
            {
                supportSiteName = "com";
            }
            else if (Culture.Contains("zh"))
            {
                supportSiteName = "zh";
            }
            else if (Culture.Contains("ja"))
            {
                supportSiteName = "jp";
            }
            else if (Culture.Contains("fr"))
            {
                supportSiteName = "fr";
            }
            else if (Culture.Contains("de"))
            {
                supportSiteName = "de";
            }
            else if (Culture.Contains("es"))
            {
                supportSiteName = "es";
            }
            else if (Culture.Contains("ar"))
            {
                supportSiteName = "ar";
            }
            else
            {
                supportSiteName = "com";
            }

            return supportSiteName;
        }
        /// <summary>
        ///  If the language resource cannot be loaded, load the default language
        /// </summary>
        /// <param name="dictionaryList"></param>
        private static void LoadDefaultLang(List<ResourceDictionary> dictionaryList)
        {
            // Empty when no English file exists; the merged dictionaries are then left unchanged.
            string engPath = VerifyIsExistLocalResource();
            if (!string.IsNullOrEmpty(engPath))
            {
                ResourceDictionary obj = new ResourceDictionary();
                Uri uri = new Uri(engPath, UriKind.RelativeOrAbsolute);
                obj.Source = uri;
                // Remove before add, because the English file name contains "en-US" and
                // RemoveOtherLang would otherwise drop the dictionary just added.
                RemoveOtherLang();
                Application.Current.Resources.MergedDictionaries.Add(obj);
            }
        }

        /// <summary>
        /// Removes every merged dictionary whose Source path contains a hyphen. Language files
        /// carry a hyphenated culture name such as en-US.Resource, so they match, but any other
        /// dictionary with a hyphen in its path is removed as well.
        /// </summary>
        private static void RemoveOtherLang()
        {
            Collection<ResourceDictionary> dictionaryList = Application.Current.Resources.MergedDictionaries;
            if (dictionaryList != null && dictionaryList.Count() > 0)
            {
                var curResList = dictionaryList.Where(r => r.Source.OriginalString.Contains("-"));
                if (curResList != null && curResList.Count() > 0)
                {
                    // The matches are copied first because curResList is a lazy query over the
                    // same collection, and removing items while enumerating it would throw.
                    List<ResourceDictionary> tempResList = new List<ResourceDictionary>();
                    foreach (var res in curResList)
                    {
                        tempResList.Add(res);
                    }

                    if (tempResList != null)
                    {
                        foreach (var item in tempResList)
                        {
                            if (Application.Current.Resources.MergedDictionaries.Contains(item))
                            {
                                Application.Current.Resources.MergedDictionaries.Remove(item);
                            }
                        }

                        tempResList.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the path of a file containing "en-US.Resource" inside the first subfolder named
        /// "english", in any letter case, that holds files. If several files match, the last one
        /// listed wins, and an empty string is returned when nothing is found.
        /// </summary>
        private static string VerifyIsExistLocalResource()
        {
            string localEnPath ="";
            if (!string.IsNullOrEmpty(LocalLangPath) && Directory.Exists(LocalLangPath))
            {
                string[] langeFolderPaths = Directory.GetDirectories(LocalLangPath);
                if (langeFolderPaths != null && langeFolderPaths.Count() > 0)
                {
                    foreach (var langFolderPath in langeFolderPaths)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(langFolderPath);
                        string resFolderName = dirInfo.Name;
                        if (!string.IsNullOrEmpty(resFolderName) && resFolderName.ToLower() == "english")
                        {
                            string[] langFilePaths = Directory.GetFiles(langFolderPath);
                            if (langFilePaths != null && langFilePaths.Count() > 0)
                            {
                                foreach (var langFilePath in langFilePaths)
                                {
                                    FileInfo finfo = new FileInfo(langFilePath);
                                    string filename = finfo.Name;
                                    if (!string.IsNullOrEmpty(filename) && filename.Contains("en-US.Resource"))
                                    {
                                        localEnPath = langFilePath;
                                    }
                                }
                                // Stops after the first English folder that holds files, whether
                                // or not a match was found in it.
                                break;
                            }
                        }
                    }
                }
            }

            return localEnPath;
        }

        /// <summary>
        /// Sets LocalLangPath to the Language folder under the startup directory, trying the
        /// Windows Forms startup path first and the AppDomain base directory second; if both fail,
        /// LocalLangPath stays empty.
        /// </summary>
        private static void GetLocalLanguagePath()
        {
            string startPath = "";
            try
            {
                startPath = System.Windows.Forms.Application.StartupPath;
            }
            catch (Exception e) 
            {
                LogMessager.WriteInfo("Application.StartupPath Error!" + e.Message);
            }
            if (string.IsNullOrEmpty(startPath))
            {
                try
                {
                    startPath = AppDomain.CurrentDomain.BaseDirectory;
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("AppDomain.CurrentDomain.BaseDirectory Error!" + e.Message);
                }
            }

            if (!string.IsNullOrEmpty(startPath))
            {
                LocalLangPath = System.IO.Path.Combine(startPath,"Language");
            }
        }

        /// <summary>
        /// Applies the culture to the current thread only and saves it. CreateSpecificCulture turns
        /// a neutral name such as "fr" into a specific culture for formatting, and an unknown name
        /// throws CultureNotFoundException, which is not caught here.
        /// </summary>
        public static void SetCultureValues(string cultureStr)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(cultureStr);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureStr);

            Culture = cultureStr;
            SetCultureSetting();
        }

        /// <summary>
        /// Looks the key up through the application's resource chain. A missing key, no running
        /// Application or a lookup exception all give an empty string, and non-string resources are
        /// returned through ToString.
        /// </summary>
        public static string GetResourceValue(string ResourceName)
        {
            object resourceVal = null;
            try
            {
                if (Application.Current == null)
                {
                    return "";
                }
                resourceVal = Application.Current.TryFindResource(ResourceName);
            }
            catch (Exception ex)
            {
                resourceVal = null;
                LogMessager.WriteInfo("TryFindResource Exception:" + ex.Message);
            }

            if (resourceVal != null)
            {
                return resourceVal.ToString();
            }
            return "";
        }

        /// <summary>
        /// Returns the resource only when it is a boxed bool; a missing key, any other type (the
        /// string "True" included) or a failed lookup gives false.
        /// </summary>
        public static bool GetBoolResourceValue(string ResourceName)
        {
            object resourceVal = null;
            try
            {
                if (Application.Current == null)
                {
                    return false;
                }
                resourceVal = Application.Current.TryFindResource(ResourceName);
            }
            catch (Exception ex)
            {
                resourceVal = null;
                LogMessager.WriteInfo("TryFindResource Exception:" + ex.Message);
            }

            if (resourceVal != null && resourceVal is bool)
            {
                return Convert.ToBoolean(resourceVal);
            }
            return false;
        }
    }
}
