/*
 * Holds one cleaned item for reporting: where it came from, its display name, and how many files
 * and how much size it covered.
 */
using System.Windows;

namespace PhoneCleanDaemon.QuickCleanModel
{
    public class CleanDataModel
    {
        /// <summary>
        /// Strings start empty; the count and size have no initializer and so start at 0.
        /// </summary>
        private string _itemSource = "";
        private string _cleanItemName = "";
        /// <summary>
        /// Count is int and size long, the same types as ScanItemModel's clean counters.
        /// </summary>
        private int _cleanItemCount;
        private long _cleanItemSize;

        /// <summary>
        /// 类名名称
        /// </summary>
        public string ItemSource
        {
            get { return _itemSource; }
            set { _itemSource = value; }
        }
        /// <summary>
        /// 清理项名称
        /// </summary>
        public string CleanItemName
        {
            get { return _cleanItemName; }
            set { _cleanItemName = value; }
        }
        /// <summary>
        /// 清理项个数
        /// </summary>
        public int CleanItemCount
        {
            get { return _cleanItemCount; }
            set { _cleanItemCount = value; }
        }
        /// <summary>
        /// 清理项大小
        /// </summary>
        public long CleanItemSize
        {
            get { return _cleanItemSize; }
            set { _cleanItemSize = value; }
        }
    }
}
