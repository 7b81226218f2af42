/*
 * A plain, mutable record for one radio play-history row, filled by RadioTempJunk from the local
 * copy of the radio database and read back when rows are deleted. Every property simply wraps a
 * private field with no checks. A new row starts selected, and its text fields start as empty
 * strings rather than null.
 */
namespace PhoneCleanUI.DataAccess.QuickClean
{
    /// <summary>
    /// 真-收音机历史记录实体类
    /// </summary>
    public class RadioHistoryModel
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isChecked = true;
        /// <summary>
        /// Starts true, so each scanned row is deleted by CleanJunkFilesData unless the user clears
        /// it.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// 主键
        /// </summary>
        private int _historyPK;
        /// <summary>
        /// Key of the history row to delete: ZTRACKHISTORY on the older path, ZSKIPHISTORY on the
        /// iOS 7+ path.
        /// </summary>
        public int HistoryPK
        {
            get { return _historyPK; }
            set { _historyPK = value; }
        }

        /// <summary>
        /// 是否是iOS7以上系统
        /// </summary>
        private bool _isiOSHight;
        /// <summary>
        /// Set during the scan. It picks which pair of tables the clean step deletes from.
        /// </summary>
        public bool IsiOSHight
        {
            get { return _isiOSHight; }
            set { _isiOSHight = value; }
        }

        /// <summary>
        /// 对应track表的外键
        /// </summary>
        private double _storeId;
        /// <summary>
        /// Only the older-version query fills this. It stays 0 for iOS 7+ rows.
        /// </summary>
        public double StoreId
        {
            get { return _storeId; }
            set { _storeId = value; }
        }

        /// <summary>
        /// 对应track表的主键
        /// </summary>
        private int _trackID;
        /// <summary>
        /// On the iOS 7+ path this holds the ZSTATION key, not a ZTRACK key.
        /// </summary>
        public int TrackID
        {
            get { return _trackID; }
            set { _trackID = value; }
        }

        /// <summary>
        /// 专辑名称
        /// </summary>
        private string _albumText = "";
        public string AlbumText
        {
            get { return _albumText; }
            set { _albumText = value; }
        }

        /// <summary>
        /// 艺术家名称
        /// </summary>
        private string _artistText = "";
        public string ArtistText
        {
            get { return _artistText; }
            set { _artistText = value; }
        }

        /// <summary>
        /// 歌曲名称
        /// </summary>
        private string _titleText = "";
        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; }
        }

        /// <summary>
        /// 播放时间
        /// </summary>
        private double _historyDate;
        /// <summary>
        /// Raw ZDATE value, 0 when NULL. Only the older-version query sets it.
        /// </summary>
        public double HistoryDate
        {
            get { return _historyDate; }
            set { _historyDate = value; }
        }

        /// <summary>
        /// 电台名称
        /// </summary>
        private string _stationName = "";
        public string StationName
        {
            get { return _stationName; }
            set { _stationName = value; }
        } 
    }
}
