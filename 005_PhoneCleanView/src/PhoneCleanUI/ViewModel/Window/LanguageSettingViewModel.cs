/*
 * Builds the list of languages for a language-selection window by scanning a folder of
 * per-language subfolders on a background thread, then marks the entry that matches the saved
 * culture. The constructor picks the folder (LanguageResManager.LocalLangPath, else a "Language"
 * folder under the startup path) and starts the scan. The scan thread routes every NationList
 * change through the application dispatcher, then calls SetCurrentLanguage. Running the select
 * command applies the selected entry through LanguageResManager and then closes the window.
 * LanguageDetailViewModel holds one entry's display data and its selection flag.
 */
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PhoneCleanUI.ViewModel.Window
{
    public class LanguageSettingViewModel : ViewModelBase
    {
        private LanguageWindow _langWindow;

        /// <summary>
        /// Loaded from Properties.Settings.Default.Culture in the constructor and compared
        /// case-insensitively with each entry's LanguageName; SetCurrentLanguage replaces an empty
        /// value with "en-US". The setter raises no change notification.
        /// </summary>
        private string _currCultrue = "";
        public string CurrCultrue
        {
            get { return _currCultrue; }
            set { _currCultrue = value; }
        }
        private ObservableCollection<LanguageDetailViewModel> _nationList = new ObservableCollection<LanguageDetailViewModel>();
        public ObservableCollection<LanguageDetailViewModel> NationList
        {
            get { return _nationList; }
            set
            {
                _nationList = value;
                this.OnPropertyChanged("NationList");
            }
        }

        private ICommand _selectCommand;
        /// <summary>
        /// The getter builds a new RelayCommand on every read; it ignores its parameter and runs
        /// SelectLangMethod.
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    SelectLangMethod();
                });
            }
            set
            {
                _selectCommand = value;
                this.OnPropertyChanged("SelectCommand");
            }
        }

        public LanguageSettingViewModel(LanguageWindow languageWindow)
        {
            this._langWindow = languageWindow;
            CurrCultrue = Properties.Settings.Default.Culture;
            string langPath = "";

            // A non-empty LocalLangPath wins; otherwise the path is "<startup>\Language". If the
            // startup path is empty, langPath stays "" and the scan falls straight through to the
            // built-in fallback entry.
            if (string.IsNullOrEmpty(LanguageResManager.LocalLangPath))
            {
                string parentfolderpath = ToolsHelpeView.GetStartupPath();
                if (!string.IsNullOrEmpty(parentfolderpath))
                {
                    langPath = Path.Combine(parentfolderpath, "Language");
                }
            }
            else
            {
                langPath = LanguageResManager.LocalLangPath;
            }

            // The scan is asynchronous, so NationList may still be empty or partly filled when the
            // constructor returns.
            GetLanguageInfos(langPath);
        }

        private void GetLanguageInfos(string DirectoryPath)
        {
            // Dispatcher.Invoke blocks until the UI thread has run the delegate. As a result, the
            // Clear and each Add finish in order before the scan moves on, and the Count check
            // below sees every added entry.
            Thread  thread = new Thread(()=>
            {
                Application.Current.Dispatcher.Invoke((Action)(() => 
                {
                    NationList.Clear();
                }));

                if (!string.IsNullOrEmpty(DirectoryPath) && Directory.Exists(DirectoryPath))
                {
                    var directories = Directory.GetDirectories(DirectoryPath);

                    if (directories != null && directories.Count() > 0)
                    {
                        // Each immediate subfolder is one candidate language, and its folder name
                        // becomes the entry's CountryName.
                        foreach (var directory in directories)
                        {
                            var currentDirectory = directory;
                            var files = Directory.GetFiles(currentDirectory);

                            if (files != null && files.Count() > 0)
                            {
                                string pngPath = "";
                                string xamlPath = "";
                                string languageName = "";

                                // If a folder holds several .png or .xaml files, the last one
                                // enumerated wins. The extension checks are case-sensitive, so
                                // ".PNG" is ignored. The language name is the XAML file name up to
                                // its first dot: "zh-CN.xaml" gives "zh-CN", and
                                // "en-US.Strings.xaml" gives "en-US".
                                foreach (var file in files)
                                {
                                    if (file.EndsWith(".png"))
                                    {
                                        pngPath = file;
                                    }
                                    else if (file.EndsWith(".xaml"))
                                    {
                                        var fileinfo = new FileInfo(file);
                                        string filename = fileinfo.Name;
                                        if (!string.IsNullOrEmpty(filename))
                                        {
                                            var filesplit = filename.Split('.');

                                            if (filesplit != null && filesplit.Count() > 0)
                                            {
                                                languageName = filesplit[0];
                                            }
                                        }
                                        xamlPath = file;
                                    }
                                }
                                // A folder is listed only if it has both a flag image and a XAML
                                // file; any other folder is skipped silently.
                                if (!string.IsNullOrEmpty(pngPath) && !string.IsNullOrEmpty(xamlPath))
                                {
                                    Application.Current.Dispatcher.Invoke((Action)(() => 
                                    {
                                        LanguageDetailViewModel ldvm = new LanguageDetailViewModel(languageName, pngPath, xamlPath);
                                        DirectoryInfo dirinfo = new DirectoryInfo(currentDirectory);
                                        ldvm.CountryName = dirinfo.Name;
                                        NationList.Add(ldvm);
                                    }));
                                }
                            }
                        }
                    }
                }

                // When no folder produced an entry, a single en-US entry is added that points at
                // images and resources bundled with the application instead of files on disk.
                if (NationList.Count == 0)
                {
                    Application.Current.Dispatcher.Invoke((Action)(() => 
                    {
                        string languageName = "en-US";
                        string pngPath = "/Resources/Image/Setting/Language/english.png";
                        string xamlPath = "/Resources/Langs/Resource.xaml";
                        NationList.Add(new LanguageDetailViewModel(languageName, pngPath, xamlPath));
                    }));
                }

                // Runs on the worker thread after all dispatcher calls have completed, so the list
                // is final when the selection is made.
                SetCurrentLanguage(); 

            });
            thread.Start();    
        }

        /// <summary>
        /// 设置当前选中的语言项
        /// </summary>
        private void SetCurrentLanguage()
        {
            if (NationList != null && NationList.Count > 0)
            {
                // An unset culture falls back to "en-US" and is stored back into CurrCultrue.
                if (string.IsNullOrEmpty(CurrCultrue))
                {
                    CurrCultrue = "en-US";
                }

                // Matching ignores case, so "EN-us" in settings selects an entry named "en-US".
                var currLangs = NationList.Where(n => n.LanguageName.ToLower() == CurrCultrue.ToLower());

                if (currLangs != null && currLangs.Count() > 0)
                {
                    var currLang = currLangs.First();

                    if (currLang != null)
                    {
                        // Only the first entry already selected is cleared. This keeps the
                        // selection single as long as no more than one entry was selected before.
                        var selectedLang = NationList.Where(n => n.IsSelected);
                        if (selectedLang != null && selectedLang.Count() > 0)
                        {
                            selectedLang.First().IsSelected = false;
                        }

                        currLang.IsSelected = true;
                    }
                }
                else
                {
                    //当配置文件中的语言在工作文件夹中找不到时改变其至默认en-us
                    SetDefaultLang("en-us");
                }
            }
        }

        /// <summary>
        /// 当配置文件中的语言在工作文件夹中找不到时,指定默认语言
        /// </summary>
        /// <param name="langName"></param> 语言名
        private void SetDefaultLang(string langName)
        {
            // 检索langName对应的语言项
            var defaultLang = NationList.Where(n => n.LanguageName.ToLower() == langName.ToLower());
            
            // If no entry matches langName, nothing is selected, and UpdateSoftWareLang will then
            // make no change.
            if (defaultLang != null && defaultLang.Count() > 0)
            {
                var currLang = defaultLang.First();
                
                if (currLang != null)
                {
                    var selectedLang = NationList.Where(n => n.IsSelected);
                    
                    if (selectedLang != null && selectedLang.Count() > 0)
                    {
                        selectedLang.First().IsSelected = false;
                    }
                }

                //将当前选中语言设置为找到的语言
                defaultLang.First().IsSelected = true;
            }
        }

        /// <summary>
        /// The language is applied before the window closes, and the window is closed even if
        /// nothing changed.
        /// </summary>
        private void SelectLangMethod()
        {
            UpdateSoftWareLang();
            if(this._langWindow != null)
                _langWindow.Close();
        }

        public void UpdateSoftWareLang()
        {
            if (NationList != null && NationList.Count > 0)
            {
                var selectLangs = NationList.Where(n => n.IsSelected);

                if (selectLangs != null && selectLangs.Count() > 0)
                {
                    var selLang = selectLangs.First();
                    if (selLang != null && !string.IsNullOrEmpty(selLang.LanguageName))
                    {
                        // Unlike the selection matching, this comparison is exact and
                        // case-sensitive. If the selection already equals the current culture, no
                        // resources are switched and IsSetting is left as it was.
                        string currLang = LanguageResManager.GetCultureValues();
                        if (selLang.LanguageName != currLang)
                        {
                            // The resource path is assigned before SetCurrCulture is called, so
                            // LanguageResManager already holds the chosen entry's XAML path when
                            // the culture changes.
                            LanguageResManager.ResourcePath = selLang.ResourcePath;
                            LanguageResManager.SetCurrCulture(selLang.LanguageName);
                            // The window is flagged only when a different language was actually
                            // applied.
                            if(this._langWindow!=null)
                                _langWindow.IsSetting = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one row of the language list. It is built either from a scanned folder or as the
    /// built-in en-US fallback.
    /// </summary>
    public class LanguageDetailViewModel : ViewModelBase
    {
        private string _countryName = "";
        public string CountryName
        {
            get { return _countryName; }
            set
            {
                _countryName = value;
                this.OnPropertyChanged("CountryName");
            }
        }


        private string _languageName = "";
        public string LanguageName
        {
            get { return _languageName; }
            set
            {
                _languageName = value;
                this.OnPropertyChanged("LanguageName");
            }
        }
        
        private string _flagImgSource;
        public string FlagImgSource
        {
            get { return _flagImgSource; }
            set
            {
                _flagImgSource = value;
                this.OnPropertyChanged("FlagImgSource");
            }
        }

        /// <summary>
        /// Set only by the constructor and raises no notification. It holds either a XAML file path
        /// found by the scan or the bundled "/Resources/Langs/Resource.xaml".
        /// </summary>
        public string ResourcePath
        {
            private set;
            get;
        }

        /// <summary>
        /// Raises a change notification on every set. SetCurrentLanguage and SetDefaultLang set it,
        /// and UpdateSoftWareLang reads the first entry that has it set.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; this.OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// StationName becomes LanguageName. CountryName stays "" unless it is assigned afterwards,
        /// which the scan does and the fallback entry does not.
        /// </summary>
        public LanguageDetailViewModel(string StationName, string FlagPath, string ResourcePath)
        {
            this.LanguageName = StationName;
            this.FlagImgSource = FlagPath;
            this.ResourcePath = ResourcePath;
        }
    }
}
