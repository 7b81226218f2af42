/*
 * Builds the list of languages offered by the language window and applies the user's choice. The
 * constructor finds a language folder and starts a background thread. That thread scans the folder
 * and adds one entry for each subfolder holding both a flag image and a XAML resource. If nothing
 * qualifies it adds a built-in English entry, then marks the entry matching the saved culture as
 * selected. UpdateSoftWareLang later switches the application to the selected entry and reports
 * whether anything changed. Clearing and adding to NationList during the scan go through the
 * application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Windows;
using ToolsHelper.SysLog;
using PhoneCleanView.Properties;

namespace PhoneCleanView.ViewModel.Windows
{
    public class LanguageWindowViewModel : ViewModelBase
    {
        #region member
        private LanguageWindow _langWindow;
        #endregion

        public LanguageWindowViewModel(LanguageWindow languageWindow)
        {
            // The saved culture from settings, such as "en-US", is what SetCurrentLanguage later
            // matches against entry names.
            _langWindow = languageWindow;
            CurrCultrue = Settings.Default.Culture;
            string languageResourcePath = "";

            // An explicit LocalLangPath takes priority. Otherwise the folder is Language under the
            // startup path, and if that path is empty the search path stays empty and only the
            // built-in fallback entry appears.
            if (string.IsNullOrEmpty(LangResManager.LocalLangPath))
            {
                string userDataPath = null;
                userDataPath = ToolsHelperView.GetStartupPath();

                if (!string.IsNullOrEmpty(userDataPath))
                {
                    languageResourcePath = Path.Combine(userDataPath, "Language");
                }
            }
            else
            {
                languageResourcePath = LangResManager.LocalLangPath;
            }

            // Returns at once because the list is filled asynchronously, so NationList may still
            // be empty or partial when the constructor ends.
            GetLanguageInfos(languageResourcePath);
        }

        #region properties

        private string _currCultrue = "";

        /// <summary>
        /// A plain property with no notification; SetCurrentLanguage replaces an empty value with
        /// en-US.
        /// </summary>
        public string CurrCultrue { get { return _currCultrue; } set { _currCultrue = value; } }

        private ObservableCollection<LanguageDetailViewModel> _nationList = new ObservableCollection<LanguageDetailViewModel>();

        public ObservableCollection<LanguageDetailViewModel> NationList
        {
            get { return _nationList; }
            set { _nationList = value; base.OnPropertyChanged("NationList"); }
        }

        #endregion

        #region UI methods
        private void GetLanguageInfos(string DirectoryPath)
        {
            // The scan runs on a new thread so directory access does not block the caller. Each
            // list change inside it is sent through Dispatcher.Invoke, which waits for the UI
            // thread to finish the change.
            Thread langThread = new Thread(new ThreadStart(() =>
                {

                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            // Clearing first means a repeated scan starts from an empty list
                            // instead of appending duplicates.
                            NationList.Clear();
                        }));

                    if (!string.IsNullOrEmpty(DirectoryPath) && Directory.Exists(DirectoryPath))
                    {

                        string[] files;

                        List<string> tmpLanList = new List<string>();

                        tmpLanList.Add("en-us");
                        tmpLanList.Add("fr-fr");
                        tmpLanList.Add("ja-jp");
                        tmpLanList.Add("de-de");

                        string[] tempDirectorys = Directory.GetDirectories(DirectoryPath);
                        if (tempDirectorys != null && tempDirectorys.Count() > 0)
                        {
                            string pngPath;
                            string xamlPath;
                            string languageName;
                            // Each subfolder is one candidate language, and its folder name
                            // becomes the entry's CountryName.
                            foreach (string directory in tempDirectorys)
                            {
                                files = Directory.GetFiles(directory);
                                if (files != null && files.Count() > 0)
                                {
                                    pngPath = "";
                                    xamlPath = "";
                                    languageName = "";

                                    // Within a folder, the last .png and the last usable .xaml
                                    // seen are the ones kept. The extension checks are
                                    // case-sensitive, so FLAG.PNG is not picked up.
                                    foreach (string file in files)
                                    {
                                        if (file.EndsWith(".png"))
                                        {
                                            pngPath = file;
                                        }
                                        else if (file.EndsWith(".xaml"))
                                        {
                                            string fileName = new FileInfo(file).Name;

                                            if (!string.IsNullOrEmpty(fileName))
                                            {
                                                // The language code is the text before the first
                                                // dot; for example, fr-fr.xaml gives fr-fr. A name
                                                // starting with a dot gives an empty code, and that
                                                // file is skipped.
                                                string[] tempName = fileName.Split('.');

                                                if (tempName != null && tempName.Count() > 0)
                                                {
                                                    languageName = tempName[0];
                                                }

                                                if (string.IsNullOrEmpty(languageName))
                                                {
                                                    continue;
                                                }
                                            }
                                            xamlPath = file;
                                        }
                                    }
                                    // A folder is listed only if it has both files; a flag without
                                    // a resource file, or the reverse, is ignored.
                                    if (!string.IsNullOrEmpty(pngPath) && !string.IsNullOrEmpty(xamlPath))
                                    {
                                        // Invoke is synchronous, so the captured languageName,
                                        // pngPath and xamlPath still hold this folder's values
                                        // when the entry is built.
                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                            {
                                                LanguageDetailViewModel language = new LanguageDetailViewModel(languageName, pngPath, xamlPath);
                                                DirectoryInfo info = new DirectoryInfo(directory);

                                                language.CountryName = info.Name;
                                                NationList.Add(language);
                                            }));
                                    }
                                }
                            }
                        }
                    }
                    // When no folder qualified, one English entry using packaged resource paths
                    // keeps the list from being empty.
                    if (NationList.Count == 0)
                    {
                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                        {
                            string language = "en-US";
                            string langPngPath = "/Resources/Image/LanguageSet/language_english.png";
                            string langXamlPath = "/Resources/Langs/Resource.xaml";
                            NationList.Add(new LanguageDetailViewModel(language, langPngPath, langXamlPath));
                        }));
                    }
                    // Selection happens only after all entries are added, so the saved culture can
                    // match any of them.
                    SetCurrentLanguage();
                }));

            langThread.Start();
        }

        private void SetCurrentLanguage()
        {
            if (NationList != null && NationList.Count > 0)
            {
                if (string.IsNullOrEmpty(CurrCultrue))
                {
                    CurrCultrue = "en-US";
                }

                // Matching ignores case, so a saved culture of en-US selects an entry named en-us.
                // Any entry already selected is cleared first, so only one stays selected.
                IEnumerable<LanguageDetailViewModel> tempLis = NationList.Where(n => n.LanguageName.ToLower() == CurrCultrue.ToLower());

                if (tempLis != null && tempLis.Count() > 0)
                {
                    LanguageDetailViewModel tempLan = tempLis.First();
                    if (tempLan != null)
                    {
                        IEnumerable<LanguageDetailViewModel> tt = NationList.Where(n => n.IsSelected == true);
                        if (tt != null && tt.Count() > 0)
                        {
                            (tt.First()).IsSelected = false;
                        }
                        tempLan.IsSelected = true;
                        LogMessager.WriteInfo("Switch language:" + tempLan.LanguageName);
                    }
                }
                else
                {
                    // If no entry matches the saved culture, selection falls back to en-us; if
                    // that is also absent, nothing is selected.
                    SetDefaultLang("en-us");
                }
            }
        }

        private void SetDefaultLang(string langName)
        {
            IEnumerable<LanguageDetailViewModel> tempLis1 = NationList.Where(n => n.LanguageName.ToLower() == langName.ToLower());
            if (tempLis1 != null && tempLis1.Count() > 0)
            {
                LanguageDetailViewModel defaualtLang = tempLis1.First();
                if (defaualtLang != null)
                {
                    IEnumerable<LanguageDetailViewModel> tt = NationList.Where(n => n.IsSelected == true);
                    if (tt != null && tt.Count() > 0)
                    {
                        (tt.First()).IsSelected = false;
                    }
                }
                defaualtLang.IsSelected = true;
            }
        }

        /// <summary>
        /// Returns true only when the selected entry's name differs from the culture LangResManager
        /// reports. That comparison is case-sensitive, so en-us against en-US counts as a change.
        /// On a change, the resource path is set first, then the culture, and then listeners are
        /// notified through RadioNotification.
        /// </summary>
        public bool UpdateSoftWareLang()
        {
            bool tempBool = false;

            if (NationList != null && NationList.Count > 0)
            {
                IEnumerable<LanguageDetailViewModel> tempLis = NationList.Where(n => n.IsSelected == true);
                if (tempLis != null && tempLis.Count() > 0)
                {
                    LanguageDetailViewModel tempLan = tempLis.First();

                    if (tempLan != null && !string.IsNullOrEmpty(tempLan.LanguageName))
                    {
                        string tempCurrlanguage = LangResManager.GetCultureValues();

                        if (tempLan.LanguageName != tempCurrlanguage)
                        {
                            LangResManager.ResourcePath = tempLan.ResourcePath;
                            LangResManager.SetCurrCulture(tempLan.LanguageName);
                            tempBool = true;

                            RadioNotification.getInstence().OnUpdateLanguageNotification();
                        }
                    }
                }
            }

            return tempBool;
        }
        #endregion
    }
}
