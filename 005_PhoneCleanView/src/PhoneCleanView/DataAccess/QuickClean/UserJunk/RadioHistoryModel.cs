/*
 * Holds one radio history entry read from a local copy of the device's Radio.db, plus a checked
 * flag that decides whether RadioTempJunk's clean step deletes it. Strings start empty and numbers
 * start at zero. Each query fills in only the columns it reads, so some fields stay at their
 * defaults on one schema or the other.
 */
namespace PhoneCleanView.DataAccess.QuickClean.UserJunk
{
    public class RadioHistoryModel
    {
        /// <summary>
        /// Z_PK of the history row. The clean step deletes the row with this key from ZTRACKHISTORY
        /// or ZSKIPHISTORY.
        /// </summary>
        private int _historyPK;
        /// <summary>
        /// Set to true for rows read when the major version is 7 or higher, which makes the clean
        /// step use the ZSKIPHISTORY and ZSTATION tables.
        /// </summary>
        private bool _isiOSHight;
        private double _storeId;
        /// <summary>
        /// Holds ZTRACK's Z_PK on the older schema but ZSTATION's Z_PK on the newer one, and the
        /// second DELETE uses it as that table's key.
        /// </summary>
        private int _trackID;
        private double _historyDate;
        private bool _isChecked = true;             //数据项是否勾选 
        private string _albumText = "";               //历史专辑名称
        private string _artistText = "";              //历史歌手名称
        private string _titleText = "";               //历史歌曲名称
        private string _stationName = "";             //历史收听电台名称

        /// <summary>
        /// 数据项是否勾选
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public int HistoryPK
        {
            get { return _historyPK; }
            set { _historyPK = value; }
        }
        /// <summary>
        /// 是否是iOS7及以上版本
        /// </summary>
        public bool IsiOSHight
        {
            get { return _isiOSHight; }
            set { _isiOSHight = value; }
        }
        public double StoreId
        {
            get { return _storeId; }
            set { _storeId = value; }
      
        }
        public int TrackID
        {
            get { return _trackID; }
            set { _trackID = value; }
        }
        public string AlbumText
        {
            get { return _albumText; }
            set { _albumText = value; }
        }
        public string ArtistText
        {
            get { return _artistText; }
            set { _artistText = value; }
        }
        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; }
        }
        public double HistoryDate
        {
            get { return _historyDate; }
            set { _historyDate = value; }
        }
        public string StationName
        {
            get { return _stationName; }
            set { _stationName = value; }
        }
    }

}
