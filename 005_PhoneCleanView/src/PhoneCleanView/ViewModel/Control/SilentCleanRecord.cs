/*
 * Carries the silent-clean summary for one device: a title and detail text, the raw cleaned size
 * and count, preformatted size, unit and count strings for display, and a visibility for the
 * size/count area. Nothing here derives the strings from the numbers, so whoever fills the record
 * must set both SilentCleanSize and SilentSizeResult, and the count with its suffix, to keep them
 * consistent. Every property except DeviceSN calls OnPropertyChanged when set.
 */
using System.Windows;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// 静默清理记录
    /// </summary>
    public class SilentCleanRecord : ViewModelBase
    {
        /// <summary>
        /// DeviceSN starts empty and its setter raises no change notification, so a bound view does
        /// not see later serial changes.
        /// </summary>
        string _deviceSN = "";
        string _silentCleanTitle;
        string _silentCleanDetail;
        /// <summary>
        /// The size text starts as 0 with no unit, so a fresh record shows a zero size before any
        /// clean has reported.
        /// </summary>
        string _silentSizeResult = "0";
        string _silentUnitChar = "";
        /// <summary>
        /// Left unset, this is Visibility.Visible, the WPF enum's zero value, so the size and count
        /// area shows until a caller hides it.
        /// </summary>
        Visibility _silentCountSizeVisibility;
        long _silentCleanSize;
        int _silentCleanCount;
        /// <summary>
        /// The title, detail and count-suffix fields start null, so bindings to them show nothing
        /// until they are assigned.
        /// </summary>
        string _silentCleanCountChar;
        /// <summary>
        /// 设备序列号
        /// </summary>
        public string DeviceSN
        {
            get { return _deviceSN; }
            set { _deviceSN = value; }
        }
        /// <summary>
        /// 静默清理标题
        /// </summary>
        public string SilentCleanTitle
        {
            get { return _silentCleanTitle; }
            set
            {
                _silentCleanTitle = value;
                OnPropertyChanged("SilentCleanTitle");
            }
        }
        /// <summary>
        /// 静默清理详细description
        /// </summary>
        public string SilentCleanDetail
        {
            get { return _silentCleanDetail; }
            set 
            {
                _silentCleanDetail = value;
                OnPropertyChanged("SilentCleanDetail");
            }
        }
        /// <summary>
        /// 静默清理大小/数量可见性
        /// </summary>
        public Visibility SilentCountSizeVisibility
        {
            get { return _silentCountSizeVisibility; }
            set 
            {
                _silentCountSizeVisibility = value;
                OnPropertyChanged("SilentCountSizeVisibility");
            }
        }
        /// <summary>
        /// 静默清理大小
        /// </summary>
        public long SilentCleanSize
        {
            get { return _silentCleanSize; }
            set 
            {
                _silentCleanSize = value;
                OnPropertyChanged("SilentCleanSize");
            }
        }
        /// <summary>
        /// 静默清理的大小后面带有 MB 和 GB 的字符
        /// </summary>
        public string SilentSizeResult
        {
            get { return _silentSizeResult; }
            set 
            {
                _silentSizeResult = value;
                OnPropertyChanged("SilentSizeResult");
            }
        }
        /// <summary>
        /// 静默清理大小单位
        /// </summary>
        public string SilentUnitChar
        {
            get { return _silentUnitChar; }
            set 
            {
                _silentUnitChar = value;
                OnPropertyChanged("SilentUnitChar");
            }
        }
        /// <summary>
        /// 静默清理的数量
        /// </summary>
        public int SilentCleanCount
        {
            get { return _silentCleanCount; }
            set 
            {
                _silentCleanCount = value;
                OnPropertyChanged("SilentCleanCount");
            }
        }
        /// <summary>
        /// 静默清理的数量后面带有 个 的字符
        /// </summary>
        public string SilentCleanCountChar
        {
            get { return _silentCleanCountChar; }
            set 
            {
                _silentCleanCountChar = value;
                OnPropertyChanged("SilentCleanCountChar");
            }
        }

    }
}
