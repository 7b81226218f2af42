using System.Collections.Generic;
using ImobiePodLib;
using PhoneCleanUI.DataAccess.MediaSqlite;
using PhoneClean.Model.ModelAccess.Sqlite;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A library track whose media file is missing on the device.
    /// </summary>
    public class BrokenTrackViewModel : ViewModelBase
    {
        /// <summary>
        /// Broken tracks start checked, like the media clean items.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged("IsChecked"); } }
        public long TrackId { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// The media repair tool: the tracks of the media library whose file is gone.
    /// </summary>
    public class MediaRepairViewModel : ToolListViewModel<BrokenTrackViewModel>
    {
        public MediaRepairViewModel(IPod ipod)
            : base(ipod)
        {
        }

        public System.Windows.Window _mediaRepairWindow;

        protected override bool? IsItemChecked(BrokenTrackViewModel item)
        {
            return item.IsChecked;
        }

        protected override void SetItemChecked(BrokenTrackViewModel item, bool isChecked)
        {
            item.IsChecked = isChecked;
        }

        public void ReadDeviceMediaInfo()
        {
            RunInBackground(() =>
            {
                List<BrokenTrackViewModel> broken = new List<BrokenTrackViewModel>();
                // Without the media library database the list is shown empty, with the no-data
                // note.
                if (_ipod.FileSystem.FileExists(_ipod.FileSystem.ITunesFolderPath + "/MediaLibrary.sqlitedb"))
                {
                    foreach (SqliteTrackEntity track in new IOS5MediaSqliteRepository(_ipod).GetSqlTracks())
                    {
                        // Gives the stored path exactly one leading slash. For example, "a/b.mp3"
                        // and "/a/b.mp3" both become "/a/b.mp3".
                        if (!_ipod.FileSystem.FileExists("/" + track.fullPath.TrimStart('/')))
                        {
                            // Only tracks whose file the device no longer has are listed.
                            broken.Add(new BrokenTrackViewModel { TrackId = track.Id, FilePath = track.fullPath });
                        }
                    }
                }
                ShowItems(broken, ToolboxViewType.MediaRepaired);
            });
        }
    }
}
