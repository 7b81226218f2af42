/*
 * Defines the bindable row model for one backup shown in a restore list, plus a plain record
 * holding a backup's time and path for comparing backups. RestoreDataViewModel stores display
 * values and three commands assigned from outside; most of its setters call OnPropertyChanged from
 * ViewModelBase with the property name so bound controls refresh. CompareBackupData only stores a
 * tick count, a date and a path, with no notification.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    /// <summary>
    /// 还原数据VM
    /// </summary>
    public class RestoreDataViewModel : ViewModelBase
    {
        #region 私有字段
        /// <summary>
        /// The RowID and FolderPath setters raise no change notification, so a bound view keeps
        /// showing the old value if these change after binding.
        /// </summary>
        private int _rowID; // 行号
        private string _folderName = ""; // 备份文件的文件夹名
        private string _folderPath = ""; // 备份文件的路径
        private string _restoreName = ""; // 备份恢复的名字
        private long _restoreSize; // 恢复的大小
        private string _backupDate = ""; // 备份创建时间
        /// <summary>
        /// Ticks are kept apart from the BackupDate text; setting one does not update the other, so
        /// code that sorts by ticks and code that shows the date must set both.
        /// </summary>
        private long _dateTicks; // 日期ticks
        private string _fromAddress = "PhoneClean"; // 设置来自用户还是某个APP
        private bool _isiTunes; // 标记是否为iTunes软件备份的文件
        private ICommand _deleteBackup; // 删除命令
        private ICommand _restoreBackup; // 恢复命令
        private ICommand _exportPhoto; // 导出当前恢复的检视图
        /// <summary>
        /// Visibility defaults to Visible, the enum's zero value, so both buttons show until these
        /// properties are set.
        /// </summary>
        private Visibility _deleteVisible; // 删除按钮的显示状态
        private Visibility _restoreVisible; // 恢复按钮的显示状态
        #endregion
        #region 公开属性
        /// <summary>
        /// 行号
        /// </summary>
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }
        /// <summary>
        /// 文件夹的名字
        /// </summary>
        public string FolderName
        {
            get { return _folderName; }
            // The string passed to OnPropertyChanged must match the property name exactly;
            // renaming a property without updating its string leaves bindings to it without
            // notification.
            set { _folderName = value; OnPropertyChanged("FolderName"); }
        }
        /// <summary>
        /// 创建文件的路径
        /// </summary>
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }
        /// <summary>
        /// 备份名字
        /// </summary>
        public string RestoreName
        {
            get { return _restoreName; }
            set { _restoreName = value; OnPropertyChanged("RestoreName"); }
        }
        /// <summary>
        /// 恢复数据的大小
        /// </summary>
        public long RestoreSize
        {
            get { return _restoreSize; }
            set { _restoreSize = value; OnPropertyChanged("RestoreSize"); }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string BackupDate
        {
            get { return _backupDate; }
            set { _backupDate = value; OnPropertyChanged("BackupDate"); }
        }
        /// <summary>
        /// 日期tick
        /// </summary>
        public long DateTicks
        {
            get { return _dateTicks; }
            set { _dateTicks = value; OnPropertyChanged("DateTicks"); }
        }
        /// <summary>
        /// 来自用户备份还是软件的备份
        /// </summary>
        public string FromAddress
        {
            get { return _fromAddress; }
            set { _fromAddress = value; OnPropertyChanged("FromAddress"); }
        }
        /// <summary>
        /// 来自软件的备份
        /// </summary>
        public bool IsiTunes
        {
            get { return _isiTunes; }
            set { _isiTunes = value; OnPropertyChanged("IsiTunes"); }
        }
        /// <summary>
        /// 删除备份列表
        /// </summary>
        public ICommand DeleteBackup
        {
            // Commands stay null until assigned from outside; the constructor creates none.
            get { return _deleteBackup; }
            set { _deleteBackup = value; OnPropertyChanged("DeleteBackup"); }
        }
        /// <summary>
        /// 还原命令
        /// </summary>
        public ICommand RestoreBackup
        {
            get { return _restoreBackup; }
            set { _restoreBackup = value; OnPropertyChanged("RestoreBackup"); }
        }
        /// <summary>
        /// 导出备份的视图
        /// </summary>
        public ICommand ExportPhoto
        {
            get { return _exportPhoto; }
            set { _exportPhoto = value; OnPropertyChanged("ExportPhoto"); }
        }
        /// <summary>
        /// 删除按钮的显示状态
        /// </summary>
        public Visibility DeleteVisible
        {
            get { return _deleteVisible; }
            set { _deleteVisible = value; OnPropertyChanged("DeleteVisible"); }
        }
        /// <summary>
        /// 恢复按钮的显示状态
        /// </summary>
        public Visibility RestoreVisible
        {
            get { return _restoreVisible; }
            set { _restoreVisible = value; OnPropertyChanged("RestoreVisible"); }
        }
        #endregion
        #region 构造函数

        /// <summary>
        /// 备份信息的数据
        /// </summary>
        public RestoreDataViewModel()
        {

        }

        #endregion
    }
    /// <summary>
    /// 比较备份的时间信息数据
    /// </summary>
    public class CompareBackupData
    {
        #region 公开属性
        /// <summary>
        /// 备份数据的Ticks
        /// </summary>
        public long BackupTick
        {
            // BackupTick is stored separately from BackupDateTime; neither setter derives the
            // other, so they agree only when the caller sets both from the same moment.
            get { return _backupTick; }
            set { _backupTick = value; }
        }
        /// <summary>
        /// 备份日期
        /// </summary>
        public DateTime BackupDateTime
        {
            get { return _backupDateTime; }
            set { _backupDateTime = value; }
        }
        /// <summary>
        /// 备份文件的路径
        /// </summary>
        public string BackupPath
        {
            get { return _backupPath; }
            set { _backupPath = value; }
        }
        #endregion
        #region 私有属性
        /// <summary>
        /// The path starts empty rather than null, while _backupDateTime starts as
        /// DateTime.MinValue until set.
        /// </summary>
        private string _backupPath = ""; // 备份的文件路径
        private long _backupTick; // 获取备份数据中的ticks
        private DateTime _backupDateTime; // 备份的日期
        #endregion
    }
}
