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
using PhoneCleanUI.DataAccess;
using PhoneClean.Model.Entity;
using ToolsHelper.SysLog;
using JunkMediaRepository = PhoneClean.Model.ModelAccess.JunkMediaRepository;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A media file no library track points at.
    /// </summary>
    public class MediaFileViewModel : ViewModelBase
    {
        private bool _isChecked = true;
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged("IsChecked"); } }
        public MediaInfo Media { get; set; }
    }

    /// <summary>
    /// The media clean tool: media files left in the music folders without a library track.
    /// </summary>
    public class MediaCleanViewModel : ViewModelBase
    {
        private readonly IPod _ipod;

        public MediaCleanViewModel(IPod ipod)
        {
            _ipod = ipod;
            ReadJunkMedia();
        }

        public WaitViewModel WaitVM { get; set; }

        public ObservableCollection<MediaFileViewModel> ItemList { get; } = new ObservableCollection<MediaFileViewModel>();

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        private void CheckAll(bool isChecked)
        {
            foreach (MediaFileViewModel item in ItemList)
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
        private void ShowItems(IEnumerable<MediaFileViewModel> items, ToolboxViewType toolType)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (MediaFileViewModel item in items)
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

        public void ReadJunkMedia()
        {
            RunInBackground(() =>
            {
                List<MediaFileViewModel> medias = new List<MediaFileViewModel>();
                JunkMediaRepository repository = new JunkMediaRepository(_ipod);
                repository.JunkMediaEvent += media => medias.Add(new MediaFileViewModel { Media = media });
                repository.GetJunkMedias();
                ShowItems(medias, ToolboxViewType.MediaClean);
            });
        }

        public void DeleteCheckedMedia()
        {
            JunkMediaRepository repository = new JunkMediaRepository(_ipod);
            foreach (MediaFileViewModel item in ItemList.Where(i => i.IsChecked).ToList())
            {
                repository.DeleteFile(item.Media.FilePath);
                ItemList.Remove(item);
            }
            UpdateAllChecked();
        }
    }
}
