using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The app shrink tool (jailbroken devices): the language folders of the installed apps other
    /// than English can be removed.
    /// </summary>
    public class AppShrinkViewModel : ViewModelBase
    {
        private readonly IPod _ipod;
        private readonly Dictionary<string, List<ShrinkDataModel>> _shrinkFiles = new Dictionary<string, List<ShrinkDataModel>>();

        public AppShrinkViewModel(IPod ipod)
        {
            _ipod = ipod;
        }

        public Panel AnimationPanel { get; set; }
        public WaitViewModel WaitVM { get; set; }

        private AppShrinkDetailViewModel _detailVM;
        public AppShrinkDetailViewModel DetailVM
        {
            get { return _detailVM; }
            set { _detailVM = value; OnPropertyChanged("DetailVM"); }
        }

        public ObservableCollection<AppShrinkDataModel> ItemList { get; } = new ObservableCollection<AppShrinkDataModel>();

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        private void CheckAll(bool isChecked)
        {
            foreach (AppShrinkDataModel item in ItemList)
            {
                item.IsChecked = isChecked;
            }
            IsAllChecked = isChecked;
        }

        private void UpdateAllChecked()
        {
            int checkedCount = ItemList.Count(i => i.IsChecked == true);
            IsAllChecked = checkedCount == ItemList.Count && checkedCount > 0 ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        /// <summary>
        /// Fills the list on the UI thread, or shows the no-data note of the tool.
        /// </summary>
        private void ShowItems(IEnumerable<AppShrinkDataModel> items, ToolboxViewType toolType)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (AppShrinkDataModel item in items)
                {
                    ItemList.Add(item);
                }
                if (WaitVM != null)
                {
                    if (ItemList.Count == 0)
                    {
                        WaitVM.SetNoDataMessage(toolType);
                    }
                    else
                    {
                        WaitVM.WaitVisible = Visibility.Collapsed;
                    }
                }
            }));
        }

        private static void RunInBackground(Action action)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public bool VerifyIOSIsJailbreaked()
        {
            return _ipod.IsJailbreaked;
        }

        public void BaseCheckboxMethod(bool isChecked)
        {
            CheckAll(isChecked);
        }

        public void UpdateBaseCheckBoxState()
        {
            UpdateAllChecked();
        }

        public void ScanAppShrink()
        {
            RunInBackground(() =>
            {
                List<AppShrinkDataModel> apps = new List<AppShrinkDataModel>();
                IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
                foreach (var entry in _ipod.ApplicationManager.ParseAppList().Where(a => !a.AppKey.StartsWith("com.apple.")))
                {
                    string bundlePath = "/Applications/" + entry.AppName + ".app";
                    if (phone == null || !phone.ItemExists(bundlePath))
                    {
                        continue;
                    }
                    List<ShrinkDataModel> files = phone.GetItemsInDirectory(bundlePath)
                        .Where(f => f.Type == FileType.Directory && f.Name.EndsWith(".lproj") && !f.Name.StartsWith("en") && !f.Name.StartsWith("Base"))
                        .Select(f => new ShrinkDataModel { IsChecked = true, FilePath = f.Path, FileSize = f.Size }).ToList();
                    if (files.Count > 0)
                    {
                        _shrinkFiles[entry.AppKey] = files;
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
            foreach (AppShrinkDataModel app in ItemList.Where(a => a.IsChecked != false).ToList())
            {
                foreach (ShrinkDataModel file in _shrinkFiles[app.AppKey].Where(f => f.IsChecked))
                {
                    phone.DeleteFolder(file.FilePath);
                }
                ItemList.Remove(app);
            }
            UpdateAllChecked();
        }
    }
}
