/*
 * Holds the displayed state of one backup entry, plus a separate plain record of a backup's time
 * and path. BackupDataModel is filled in entirely by outside code: values, the three commands and
 * both visibility flags all arrive through setters, and most setters pass their property's name to
 * the base class's OnPropertyChanged. CompareBackupData carries a tick count, a DateTime and a
 * path, with no notification at all. Neither class computes or checks anything, so keeping related
 * values consistent is up to callers.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control
{
    public class BackupDataModel : ViewModelBase
    {
        /// <summary>
        /// Does nothing, so every member starts from its field initializer or the type's default.
        /// </summary>
        public BackupDataModel()
        {
        }

        private int _rowID = 0;
        /// <summary>
        /// Unlike most setters here, this one sends no change notification, so an update after
        /// binding goes unannounced; RestoreCategory and FolderPath behave the same way.
        /// </summary>
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }

        #region 恢复数据类型

        /// <summary>
        /// Stays OtherDevice until a caller assigns a category.
        /// </summary>
        private DeviceCategory _restoreCategory = DeviceCategory.OtherDevice;
        public DeviceCategory RestoreCategory
        {
            get { return _restoreCategory; }
            set
            {
                _restoreCategory = value;
            }
        }

        private string _folderName = "";
        public string FolderName
        {
            get { return _folderName; }
            set
            {
                _folderName = value;
                // The name string must match the property name exactly, or the notification names
                // the wrong property. It is sent on every assignment, even when the value is
                // unchanged; the other notifying setters follow the same pattern.
                base.OnPropertyChanged("FolderName");
            }
        }

        private string _deviceIcon;
        public string DeviceIcon
        {
            get { return _deviceIcon; }
            set
            {
                _deviceIcon = value;
                base.OnPropertyChanged("DeviceIcon");
            }
        }

        private string _folderPath = "";
        public string FolderPath
        {
            get { return _folderPath; }
            set
            {
                _folderPath = value;
            }
        }

        private string _restoreName = "";
        public string RestoreName
        {
            get { return _restoreName; }
            set
            {
                _restoreName = value;
                base.OnPropertyChanged("RestoreName");
            }
        }

        private string _serialNumber = "";
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                base.OnPropertyChanged("SerialNumber");
            }
        }

        private string _backupVersion = "";
        public string BackupVersion
        {
            get { return _backupVersion; }
            set
            {
                _backupVersion = value;
                base.OnPropertyChanged("BackupVersion");
            }
        }

        private long _restoreSize = 0;
        public long RestoreSize
        {
            get { return _restoreSize; }
            set
            {
                _restoreSize = value;
                base.OnPropertyChanged("RestoreSize");
            }
        }
        /// <summary>
        /// This text and DateTicks are set independently and nothing here derives one from the
        /// other, so callers must set both for them to agree.
        /// </summary>
        private string _backupDate = "";
        public string BackupDate
        {
            get { return _backupDate; }
            set
            {
                _backupDate = value;
                base.OnPropertyChanged("BackupDate");
            }
        }

        private long _dateTicks = 0;
        public long DateTicks
        {
            get { return _dateTicks; }
            set
            {
                _dateTicks = value;
                base.OnPropertyChanged("DateTicks");
            }
        }

        /// <summary>
        /// Reads "PhoneClean" until a caller overwrites it.
        /// </summary>
        private string _fromAddress = "PhoneClean";
        public string FromAddress
        {
            get { return _fromAddress; }
            set
            {
                _fromAddress = value;
                base.OnPropertyChanged("FromAddress");
            }
        }

        private bool _isiTunes = false;
        public bool IsiTunes
        {
            get { return _isiTunes; }
            set
            {
                _isiTunes = value;
                base.OnPropertyChanged("IsiTunes");
            }
        }
        #endregion

        #region 命令

        /// <summary>
        /// Stays null until outside code assigns it; this class never creates or runs any of its
        /// commands.
        /// </summary>
        private ICommand _deleteBackupCommand;
        public ICommand DeleteBackupCommand
        {
            get { return _deleteBackupCommand; }
            set
            {
                _deleteBackupCommand = value;
                base.OnPropertyChanged("DeleteBackupCommand");
            }
        }

        private ICommand _restoreBackupCommand;
        public ICommand RestoreBackupCommand
        {
            get { return _restoreBackupCommand; }
            set
            {
                _restoreBackupCommand = value;
                base.OnPropertyChanged("RestoreBackupCommand");
            }
        }

        private ICommand _exportPhoto;
        public ICommand ExportPhoto
        {
            get { return _exportPhoto; }
            set
            {
                _exportPhoto = value;
                base.OnPropertyChanged("ExportPhoto");
            }
        }

        /// <summary>
        /// An unassigned Visibility field holds default(Visibility), which is Visible (value 0), so
        /// both flags start as Visible until set.
        /// </summary>
        private Visibility _deleteVisible;
        public Visibility DeleteVisible
        {
            get { return _deleteVisible; }
            set
            {
                _deleteVisible = value;
                base.OnPropertyChanged("DeleteVisible");
            }
        }
        private Visibility _restoreVisible;
        public Visibility RestoreVisible
        {
            get { return _restoreVisible; }
            set
            {
                _restoreVisible = value;
                base.OnPropertyChanged("RestoreVisible");
            }
        }

        #endregion
    }

    /// <summary>
    /// A bare data holder whose setters raise no notifications.
    /// </summary>
    public class CompareBackupData
    {
        private long _backupTick = 0;
        public long BackupTick
        {
            get { return _backupTick; }
            set { _backupTick = value; }
        }
        /// <summary>
        /// Nothing ties this value to BackupTick; each must be assigned on its own.
        /// </summary>
        private DateTime _backupDateTime;
        public DateTime BackupDateTime
        {
            get { return _backupDateTime; }
            set { _backupDateTime = value; }
        }
        private string _backupPath = "";
        public string BackupPath
        {
            get { return _backupPath; }
            set { _backupPath = value; }
        }
    }
}
