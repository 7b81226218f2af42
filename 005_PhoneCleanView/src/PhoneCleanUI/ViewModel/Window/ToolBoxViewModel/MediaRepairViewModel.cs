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
using PhoneCleanUI.DataAccess.MediaSqlite;
using PhoneClean.Model.ModelAccess.Sqlite;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A library track whose media file is missing on the device.
    /// </summary>
    public class BrokenTrackViewModel : ViewModelBase
    {
        private bool _isChecked = true;
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged("IsChecked"); } }
        public long TrackId { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// The media repair tool: the tracks of the media library whose file is gone.
    /// </summary>
    public class MediaRepairViewModel : ViewModelBase
    {
        private readonly IPod _ipod;

        public MediaRepairViewModel(IPod ipod)
        {
            _ipod = ipod;
        }

        public System.Windows.Window _mediaRepairWindow;
        public WaitViewModel WaitVM { get; set; }

        public ObservableCollection<BrokenTrackViewModel> ItemList { get; } = new ObservableCollection<BrokenTrackViewModel>();

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        private void CheckAll(bool isChecked)
        {
            foreach (BrokenTrackViewModel item in ItemList)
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
        private void ShowItems(IEnumerable<BrokenTrackViewModel> items, ToolboxViewType toolType)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (BrokenTrackViewModel item in items)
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

        public void BaseCheckedMethod(bool isChecked)
        {
            CheckAll(isChecked);
        }

        public void UpdateBaseCheckbox()
        {
            UpdateAllChecked();
        }

        public void ReadDeviceMediaInfo()
        {
            RunInBackground(() =>
            {
                List<BrokenTrackViewModel> broken = new List<BrokenTrackViewModel>();
                if (_ipod.FileSystem.FileExists(_ipod.FileSystem.ITunesFolderPath + "/MediaLibrary.sqlitedb"))
                {
                    foreach (SqliteTrackEntity track in new IOS5MediaSqliteRepository(_ipod).GetSqlTracks())
                    {
                        if (!_ipod.FileSystem.FileExists("/" + track.fullPath.TrimStart('/')))
                        {
                            broken.Add(new BrokenTrackViewModel { TrackId = track.Id, FilePath = track.fullPath });
                        }
                    }
                }
                ShowItems(broken, ToolboxViewType.MediaRepaired);
            });
        }
    }
}
