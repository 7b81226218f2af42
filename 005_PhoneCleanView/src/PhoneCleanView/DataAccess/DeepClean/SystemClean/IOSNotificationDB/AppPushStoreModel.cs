/*
 * Holds the data for a notification cleanup list. Each AppPushStoreModel groups one app's stored
 * push data (file key, path, title, icon bytes, size and message count) with a list of
 * PushMessageModel entries, one per message. Both types start with IsChecked set to true, so every
 * new item is selected until a caller clears it.
 */
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.IOSNotificationDB
{
    /// <summary>
    /// One app's push record. FileSize and PushMsgCount are plain stored values: nothing here
    /// compares them with the file on disk or with PushMessageList.Count, so a caller that changes
    /// the list must update the count itself.
    /// </summary>
    public class AppPushStoreModel
    {
        /// <summary>
        /// 选中
        /// </summary>
        public bool? IsChecked { get; set; } = true;

        /// <summary>
        /// 文件key
        /// </summary>
        public string FileKey { get; set; } = "";

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; } = "";

        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppTitle { get; set; } = "";

        /// <summary>
        /// 图标
        /// </summary>
        private byte[] _appIcons;
        public byte[] AppIcons
        {
            get
            {
                return _appIcons;
            }
            set
            {
                _appIcons = value;
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        private long _fileSize;
        public long FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
            }
        }

        /// <summary>
        /// 推送消息的条数
        /// </summary>
        private int _pushMsgCount;
        public int PushMsgCount
        {
            get
            {
                return _pushMsgCount;
            }
            set
            {
                _pushMsgCount = value;
            }
        }

        /// <summary>
        /// 推送消息集合
        /// </summary>
        private List<PushMessageModel> _pushMessageList = new List<PushMessageModel>();
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add or iterate at once. The
        /// setter still accepts null, which brings the null check back for anyone reading the list
        /// afterwards.
        /// </summary>
        public List<PushMessageModel> PushMessageList
        {
            get
            {
                return _pushMessageList;
            }
            set
            {
                _pushMessageList = value;
            }
        }
    }

    /// <summary>
    /// One message inside an app's push record. IsChecked is a nullable bool, so it can hold null
    /// as a third state besides true and false, although a new instance starts at true.
    /// </summary>
    public class PushMessageModel
    {
        /// <summary>
        /// 选中
        /// </summary>
        public bool? IsChecked { get; set; } = true;

        /// <summary>
        /// 消息创建的时间
        /// </summary>
        private double _createTime;
        /// <summary>
        /// The raw creation time is kept as a double with no unit conversion. CreateTimeStr is a
        /// separate field that this setter does not refresh, so the two match only if the caller
        /// sets both.
        /// </summary>
        public double CreateTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                _createTime = value;
            }
        }

        /// <summary>
        /// 消息创建的时间 string
        /// </summary>
        public string CreateTimeStr { get; set; } = "";

        /// <summary>
        /// 推送的消息
        /// </summary>
        public string PushMessage { get; set; } = "";
    }
}
