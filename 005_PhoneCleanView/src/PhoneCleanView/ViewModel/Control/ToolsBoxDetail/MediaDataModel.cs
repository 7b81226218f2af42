/*
 * One row of the media-clean list. It keeps the scan's source object, either a SimilarTrack or a
 * TrackStatus, next to display fields copied from it. MediaCleanViewModel sets either IsSimilar
 * with TrackSimilarItem, or IsNotRepair with TrackStatusItem, and reads those pairs plus IsChecked
 * when cleaning. ItemID, the two source items, Size and both flags raise no change notification,
 * so changes to them after a row is displayed do not reach bindings.
 */
using CalrivioPodLib.RepairCleanMedia;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    /// <summary>
    /// 媒体清理的数据模型
    /// </summary>
    public class MediaDataModel : ViewModelBase
    {
        long _itemID = 0;
        /// <summary>
        /// Copied from ItemPid of the source item.
        /// </summary>
        public long ItemID
        {
            get
            {
                return _itemID;
            }
            set
            {
                _itemID = value;
            }
        }

        TrackStatus _trackStatusItem = null;
        /// <summary>
        /// Set only on damaged rows. Cleaning passes it to the manager.
        /// </summary>
        public TrackStatus TrackStatusItem
        {
            get
            {
                return _trackStatusItem;
            }
            set
            {
                _trackStatusItem = value;
            }
        }

        SimilarTrack _trackSimilarItem = null;
        /// <summary>
        /// Set only on duplicate rows, including rows whose media object had no recognized type.
        /// </summary>
        public SimilarTrack TrackSimilarItem
        {
            get
            {
                return _trackSimilarItem;
            }
            set
            {
                _trackSimilarItem = value;
            }
        }

        /// <summary>
        /// 选中复选框
        /// </summary>
        bool _isChecked;

        /// <summary>
        /// Raises a notification so a bound checkbox and this value stay in step. Cleaning picks
        /// exactly the rows where it is true.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        BitmapSource _typeIcon = null;
        public BitmapSource TypeIcon
        {
            get
            {
                return _typeIcon;
            }
            set
            {
                _typeIcon = value;
                this.OnPropertyChanged("TypeIcon");
            }
        }

        int _playCount = 0;
        /// <summary>
        /// MediaCleanViewModel never assigns it, so it stays 0.
        /// </summary>
        public int PlayCount
        {
            get
            {
                return _playCount;
            }
            set
            {
                _playCount = value;
                this.OnPropertyChanged("PlayCount");
            }
        }

        string _name = "";
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                this.OnPropertyChanged("Name");
            }
        }

        long _time = 0;
        /// <summary>
        /// Length in whole seconds, filled only on duplicate rows. Damaged rows keep 0.
        /// </summary>
        public long Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                this.OnPropertyChanged("Time");
            }
        }

        string _artist = "";
        public string Artist
        {
            get
            {
                return _artist;
            }
            set
            {
                _artist = value;
                this.OnPropertyChanged("Artist");
            }
        }

        string _album = "";
        public string Album
        {
            get
            {
                return _album;
            }
            set
            {
                _album = value;
                this.OnPropertyChanged("Album");
            }
        }

        string _genre = "";
        public string Genre
        {
            get
            {
                return _genre;
            }
            set
            {
                _genre = value;
                this.OnPropertyChanged("Genre");
            }
        }

        string _state = "";
        /// <summary>
        /// Holds the MediaFileType name produced by ToString(), for example "Duplicate" or
        /// "Damaged".
        /// </summary>
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                this.OnPropertyChanged("State");
            }
        }

        long _size = 0;

        /// <summary>
        /// Length in bytes. It is 0 when the size is unknown or the file is absent.
        /// </summary>
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }

        bool _isSimilar;

        /// <summary>
        /// Marks rows from the duplicate search. MediaCleanViewModel never sets both this and
        /// IsNotRepair on the same row.
        /// </summary>
        public bool IsSimilar
        {
            get { return _isSimilar; }
            set { _isSimilar = value; }
        }

        bool _isNotRepair;

        public bool IsNotRepair
        {
            get { return _isNotRepair; }
            set { _isNotRepair = value; }
        }
    }
}
