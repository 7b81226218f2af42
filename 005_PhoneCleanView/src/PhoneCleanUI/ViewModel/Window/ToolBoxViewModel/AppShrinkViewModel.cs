using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ImobiePodLib;
using IPhoneConnector;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The app shrink tool (jailbroken devices): the language folders of the installed apps other
    /// than English can be removed.
    /// </summary>
    public class AppShrinkViewModel : ToolListViewModel<AppShrinkDataModel>
    {
        /// <summary>
        /// Keyed by app key and filled by the scan. The detail view and the shrink step both read
        /// from it.
        /// </summary>
        private readonly Dictionary<string, List<ShrinkDataModel>> _shrinkFiles = new Dictionary<string, List<ShrinkDataModel>>();

        public AppShrinkViewModel(IPod ipod)
            : base(ipod)
        {
        }

        public Panel AnimationPanel { get; set; }

        private AppShrinkDetailViewModel _detailVM;
        public AppShrinkDetailViewModel DetailVM
        {
            get { return _detailVM; }
            set { _detailVM = value; OnPropertyChanged("DetailVM"); }
        }

        protected override bool? IsItemChecked(AppShrinkDataModel item)
        {
            return item.IsChecked;
        }

        protected override void SetItemChecked(AppShrinkDataModel item, bool isChecked)
        {
            item.IsChecked = isChecked;
        }

        public bool VerifyIOSIsJailbreaked()
        {
            return _ipod.IsJailbreaked;
        }

        public void BaseCheckboxMethod(bool isChecked)
        {
            BaseCheckedMethod(isChecked);
        }

        public void UpdateBaseCheckBoxState()
        {
            UpdateBaseCheckbox();
        }

        public void ScanAppShrink()
        {
            RunInBackground(() =>
            {
                List<AppShrinkDataModel> apps = new List<AppShrinkDataModel>();
                IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
                foreach (var entry in _ipod.ApplicationManager.ParseAppList().Where(a => !a.AppKey.StartsWith("com.apple.")))
                {
                    // The bundle is looked up by app name under /Applications. Apps without that
                    // folder are skipped, and so is every app when the provider is not an IPhone.
                    string bundlePath = "/Applications/" + entry.AppName + ".app";
                    if (phone == null || !phone.ItemExists(bundlePath))
                    {
                        continue;
                    }
                    // Keeps directories ending in ".lproj" unless the name starts with "en" or
                    // "Base". For example, "fr.lproj" is kept, while "en_GB.lproj" and
                    // "Base.lproj" stay on the device.
                    List<ShrinkDataModel> files = phone.GetItemsInDirectory(bundlePath)
                        .Where(f => f.Type == FileType.Directory && f.Name.EndsWith(".lproj") && !f.Name.StartsWith("en") && !f.Name.StartsWith("Base"))
                        .Select(f => new ShrinkDataModel { IsChecked = true, FilePath = f.Path, FileSize = f.Size }).ToList();
                    // Apps with no such folder are neither listed nor stored, so every listed app
                    // has an entry in _shrinkFiles.
                    if (files.Count > 0)
                    {
                        _shrinkFiles[entry.AppKey] = files;
                        // The size is the sum of the folder sizes as the device reports them. For
                        // example, folders of 100 and 250 bytes give 350.
                        apps.Add(new AppShrinkDataModel { AppKey = entry.AppKey, AppName = entry.AppName, FileCount = files.Count, FileSize = files.Sum(f => f.FileSize), IsChecked = true });
                    }
                }
                ShowItems(apps, ToolboxViewType.AppShrink);
            });
        }

        /// <summary>
        /// Shows the language folders of one app.
        /// </summary>
        public void DetailsAppShrinkMethod(string appKey)
        {
            AppShrinkDataModel app = ItemList.FirstOrDefault(a => a.AppKey == appKey);
            if (app != null && _shrinkFiles.ContainsKey(appKey))
            {
                DetailVM = new AppShrinkDetailViewModel(_shrinkFiles[appKey], this, app);
            }
        }

        /// <summary>
        /// Removes the checked language folders of the checked apps.
        /// </summary>
        public void ShrinkCheckedApps()
        {
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            // "!= false" also takes partly checked apps (null). The list is copied because apps
            // are removed inside the loop.
            foreach (AppShrinkDataModel app in ItemList.Where(a => a.IsChecked != false).ToList())
            {
                // Only the checked folders go. Unchecked folders stay on the device even though
                // the app leaves the list.
                foreach (ShrinkDataModel file in _shrinkFiles[app.AppKey].Where(f => f.IsChecked))
                {
                    phone.DeleteFolder(file.FilePath);
                }
                ItemList.Remove(app);
            }
            // The header checkbox is worked out again from the apps that remain.
            UpdateBaseCheckbox();
        }
    }
}
