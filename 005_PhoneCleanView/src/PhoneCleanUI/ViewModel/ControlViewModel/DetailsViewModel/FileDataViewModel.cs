/*
 * Wraps one ScanFileInfo as a bindable row for the clean detail list. The list builder copies in
 * the name, path, size and suspect flag once. IsCheck is written back into the wrapped
 * ScanFileInfo every time it is set, so ticking a row also changes the scan record it came from.
 */
using PhoneCleanUI.Model;
namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// 清理界面数据绑定模型
    /// </summary>
    public class FileDataViewModel : ViewModelBase
    {
        #region 字段、属性
        /// <summary>
        /// 扫描文件信息
        /// </summary>
        private ScanFileInfo _scanFileInfo;
        /// <summary>
        /// 文件是否选择的状态标识
        /// </summary>
        private bool _IsCheck = true;
        /// <summary>
        /// 疑似文件是否选择的状态标识
        /// </summary>
        private bool _isSuspect = true;
        /// <summary>
        /// 文件名称
        /// </summary>
        private string _fileName = "";
        /// <summary>
        /// 文件路径
        /// </summary>
        private string _filePath = "";
        /// <summary>
        /// 文件空间大小
        /// </summary>
        private long _fileSize = 0;
        /// <summary>
        /// 文件是否选择的状态标识
        /// </summary>
        public bool IsCheck
        {
            get
            {
                return _IsCheck;
            }
            set
            {
                _IsCheck = value;
                // Writes through to the wrapped scan record so it keeps the row's tick. The
                // constructor must have received a non-null ScanFileInfo before this setter runs,
                // or this line throws.
                _scanFileInfo.IsCheck = _IsCheck;
                OnPropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// 疑似文件        
        /// </summary>
        public bool IsSuspect
        { 
            get
            {
                return _isSuspect;
            }
            set
            { 
                // No change notification is raised here. The builder sets the value once, while
                // the row is built and before the row is added to the bound list.
                _isSuspect = value;
            }
        }
        /// <summary>
        /// 文件名称        
        /// </summary>
        public string FileName
        { 
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        { 
            get
            {
                return _filePath;
            }
            set
            { 
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }
        /// <summary>
        /// 文件空间大小
        /// </summary>
        public long FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            { 
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="FileInfo"></param>
        public FileDataViewModel(ScanFileInfo FileInfo)
        {
            // Only the scan record is kept here. The display fields stay empty or zero until the
            // builder assigns them from the same record.
            _scanFileInfo = FileInfo;
        }
        #endregion
    }
}
