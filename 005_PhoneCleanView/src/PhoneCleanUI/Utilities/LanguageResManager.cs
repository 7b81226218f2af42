using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using PhoneCleanUI.Properties;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Language resources: one dictionary per culture, &lt;startup&gt;\Language\&lt;culture&gt;.xaml, or the
    /// built-in en-US one, merged into the application resources; the chosen culture is kept in
    /// the user settings.
    /// </summary>
    public static class LanguageResManager
    {
        /// <summary>
        /// Kept in PhoneCleanView's LangResManager, which the shared AutoUpdate reads.
        /// </summary>
        public static string Culture
        {
            get { return PhoneCleanView.Utilities.LangResManager.Culture; }
            set { PhoneCleanView.Utilities.LangResManager.Culture = value; }
        }
        /// <summary>
        /// Used by the next SetCurrCulture only, then cleared.
        /// </summary>
        public static string ResourcePath { get; set; }
        public static string LocalLangPath { get; set; }

        private const string DefaultLangPath = "/Resources/Langs/Resource.xaml";

        public static string GetCultureValues()
        {
            string cultureValue = "";
            try
            {
                // Reading user settings can throw; the error is logged and en-US is used.
                cultureValue = Settings.Default.Culture;
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
            if (string.IsNullOrEmpty(cultureValue))
            {
                cultureValue = "en-US";
            }
            return cultureValue;
        }

        public static void UpdateCulture(string cultureStr)
        {
            SetCurrCulture(cultureStr);
        }

        public static void SetCurrCulture(string cultureStr)
        {
            // With no culture or no running WPF application, nothing changes and the settings are
            // not touched.
            if (string.IsNullOrEmpty(cultureStr) || Application.Current == null)
            {
                return;
            }
            try
            {
                if (string.IsNullOrEmpty(LocalLangPath))
                {
                    // Defaults to the Language folder beside the executable.
                    LocalLangPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
                }
                // A path chosen in the language settings is used once.
                string resPath = ResourcePath;
                ResourcePath = null;
                if (string.IsNullOrEmpty(resPath))
                {
                    string filePath = Path.Combine(LocalLangPath, cultureStr + ".xaml");
                    // A culture without its own file gets the built-in dictionary, but the
                    // requested culture is still saved. For example, "fr-FR" without
                    // Language\fr-FR.xaml loads the default while Culture becomes "fr-FR".
                    resPath = File.Exists(filePath) ? filePath : DefaultLangPath;
                }

                ResourceDictionary dict = new ResourceDictionary();
                // Setting Source loads the file before anything is removed, so a load failure
                // leaves the current language in place.
                dict.Source = new Uri(resPath, UriKind.RelativeOrAbsolute);
                // Every merged dictionary whose source contains '-' is removed; the built-in path
                // has none and stays. The new dictionary is added last, so its keys take
                // precedence.
                RemoveOtherLang();
                Application.Current.Resources.MergedDictionaries.Add(dict);

                // The culture is saved only after its dictionary is applied.
                Culture = cultureStr;
                Settings.Default.Culture = cultureStr;
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
        }

        private static void RemoveOtherLang()
        {
            List<ResourceDictionary> langList = Application.Current.Resources.MergedDictionaries
                .Where(r => r.Source != null && r.Source.OriginalString.Contains("-")).ToList();
            foreach (ResourceDictionary item in langList)
            {
                Application.Current.Resources.MergedDictionaries.Remove(item);
            }
        }

        public static string GetResourceValue(string ResourceName)
        {
            return PhoneCleanView.Utilities.LangResManager.GetResourceValue(ResourceName);
        }

        public static bool GetResourceBoolValue(string ResourceName)
        {
            bool value;
            // A missing or unparsable resource gives false.
            return bool.TryParse(GetResourceValue(ResourceName), out value) && value;
        }
    }
}
