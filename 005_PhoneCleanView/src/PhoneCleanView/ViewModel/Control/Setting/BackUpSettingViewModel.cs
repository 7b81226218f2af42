/*
 * Backs a backup settings panel. The constructor loads the saved backup folder and the maximum
 * backup count through ToolsHelperView. When none is saved it falls back to the iTunes backup
 * folder and a count of "6", and it warns when the backup drive has under 10 GB free. The flags
 * IsiTunesFolderSelect and CustomFolderSelect are always set as an opposite pair, by
 * ConfirmiTunesBackupPath at load and by SelectChanged from the two folder commands. Each folder
 * change, whether from SelectChanged or from the folder dialog in ChooseBackupPath, is written
 * straight back to the config with WriteBackupConfigInfoToPlist.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using PhoneCleanView.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control.Setting
{
	public class BackUpSettingViewModel : ViewModelBase
	{
		public delegate void NoticeLangUpdateHandler();

		private string backupPathConfig;

		/// <summary>
		/// Controls whether the backup count is saved: while true, every read of
		/// SetMaxNumbersOfBackup also writes the current value to the config. The constructor sets
		/// it to false before assigning the count.
		/// </summary>
		private bool _isChange;

		private string _setMaxNumbersOfBackup;

		private string _backupPath = "";

		private Visibility _isSpaceReminder = Visibility.Collapsed;

		private long _freeSpace;

		private bool _isiTunesFolderSelect = true;

		private bool _customFolderSelect;

		private ICommand _chooseBackupPath;

		private ICommand _iTunesFolderCommand;

		private ICommand _customFolderCommand;

		private string filePath = "";

		public bool IsChange
		{
			get
			{
				return _isChange;
			}
			set
			{
				_isChange = value;
			}
		}

		public string SetMaxNumbersOfBackup
		{
			// Reading, not writing, is what saves the value here, so the setter on its own never
			// touches the config.
			get
			{
				if (IsChange)
				{
					RecordBackupSettingContent();
				}
				return _setMaxNumbersOfBackup;
			}
			set
			{
				_setMaxNumbersOfBackup = value;
				OnPropertyChanged("SetMaxNumbersOfBackup");
			}
		}

		public string BackupPath
		{
			get
			{
				return _backupPath;
			}
			set
			{
				_backupPath = value;
				OnPropertyChanged("BackupPath");
			}
		}

		public Visibility SpaceReminder
		{
			get
			{
				return _isSpaceReminder;
			}
			set
			{
				_isSpaceReminder = value;
				OnPropertyChanged("SpaceReminder");
			}
		}

		public long FreeSpace
		{
			get
			{
				return _freeSpace;
			}
			set
			{
				_freeSpace = value;
				OnPropertyChanged("FreeSpace");
			}
		}

		public bool IsiTunesFolderSelect
		{
			get
			{
				return _isiTunesFolderSelect;
			}
			set
			{
				_isiTunesFolderSelect = value;
				OnPropertyChanged("IsiTunesFolderSelect");
			}
		}

		public bool CustomFolderSelect
		{
			get
			{
				return _customFolderSelect;
			}
			set
			{
				_customFolderSelect = value;
				OnPropertyChanged("CustomFolderSelect");
			}
		}

		/// <summary>
		/// Each read builds a new RelayCommand around ChooseBackupPath; a value given to the setter
		/// is stored but does not change what the getter returns.
		/// </summary>
		public ICommand ChooseBackupPathCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					ChooseBackupPath();
				});
			}
			set
			{
				_chooseBackupPath = value;
				OnPropertyChanged("ChooseBackupPathCommand");
			}
		}

		public ICommand ITunesFolderCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					SelectChanged(isOnlyChecked: true);
				});
			}
			set
			{
				_iTunesFolderCommand = value;
			}
		}

		public ICommand CustomFolderCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					SelectChanged(isOnlyChecked: false);
				});
			}
			set
			{
				_customFolderCommand = value;
			}
		}

		public event NoticeLangUpdateHandler NoticeLangUpdateEvent;

		public BackUpSettingViewModel()
		{
			backupPathConfig = ToolsHelperView.GetBackupConfigPath();
			string text = ToolsHelperView.GetBackupPath();
			long num;
			// A saved path is kept even if creating its directory fails; the failure is only
			// logged.
			if (!string.IsNullOrEmpty(text))
			{
				try
				{
					if (!Directory.Exists(text))
					{
						Directory.CreateDirectory(text);
					}
				}
				catch (Exception ex)
				{
					LogMessager.WriteInfo("create backup directory failed, exception:" + ex.Message);
				}
				BackupPath = text;
				// Decides which of the two folder options shows as selected.
				ConfirmiTunesBackupPath(text);
			}
			else
			{
				IsiTunesFolderSelect = true;
				CustomFolderSelect = false;
				BackupPath = ToolsHelperView.GetiTunesBackupPath();
			}
			if (!string.IsNullOrEmpty(ToolsHelperView.GetTopLimitBackupCount()))
			{
				IsChange = false;
				SetMaxNumbersOfBackup = ToolsHelperView.GetTopLimitBackupCount();
			}
			else
			{
				IsChange = false;
				// Default limit used when no saved count exists.
				SetMaxNumbersOfBackup = "6";
			}
			num = ToolsHelperView.GetDiskFreeSpace(BackupPath);
			// 1073741824 bytes is one GiB, so the reminder appears below 10 GiB. For example,
			// 8589934592 free bytes gives 8.0 and shows it, and FreeSpace holds the raw byte
			// count.
			if (Convert.ToDouble(num) / 1073741824.0 < 10.0)
			{
				SpaceReminder = Visibility.Visible;
				FreeSpace = num;
			}
			LogMessager.WriteInfo("Backup Disk Free space:" + ToolsHelperView.SizeConvert(num, 2));
		}

		private void ConfirmiTunesBackupPath(string backupPath)
		{
			string itunesBackupPath = ToolsHelperView.GetiTunesBackupPath();
			// This is a substring test, so any saved path that contains the iTunes backup folder
			// path, such as a subfolder of it, counts as the iTunes option.
			if (backupPath.Contains(itunesBackupPath))
			{
				IsiTunesFolderSelect = true;
				CustomFolderSelect = false;
			}
			else
			{
				IsiTunesFolderSelect = false;
				CustomFolderSelect = true;
			}
		}

		public void SelectChanged(bool isOnlyChecked)
		{
			string itunesBackupPath = ToolsHelperView.GetiTunesBackupPath();
			// true selects the iTunes folder and resets BackupPath to it. false only flips the
			// flags and keeps the current BackupPath, which is then written to the config
			// unchanged.
			if (isOnlyChecked)
			{
				IsiTunesFolderSelect = true;
				CustomFolderSelect = false;
				BackupPath = itunesBackupPath;
			}
			else
			{
				CustomFolderSelect = true;
				IsiTunesFolderSelect = false;
			}
			ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupPath, BackupPath);
		}

		private void ChooseBackupPath()
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				filePath = folderBrowserDialog.SelectedPath.Trim();
				LogMessager.WriteInfo("Selected custorm save backup path:" + filePath);
				BackupPath = filePath;
				// Free space is measured on the root of the chosen folder's drive, e.g. "D:\" for
				// "D:\Backups".
				string pathRoot = Path.GetPathRoot(filePath);
				try
				{
					long num = ToolsHelperView.GetDiskFreeSpace(pathRoot);
					if (Convert.ToDouble(num) / 1073741824.0 < 10.0)
					{
						SpaceReminder = Visibility.Visible;
						FreeSpace = num;
					}
					LogMessager.WriteInfo("Free space:" + ToolsHelperView.SizeConvert(num, 2));
				}
				catch (Exception ex)
				{
					LogMessager.WriteInfo($"GetDiskInfo Error:{ex.ToString()}");
				}
				ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupPath, filePath);
			}
		}

		public void RecordBackupSettingContent()
		{
			ToolsHelperView.WriteBackupConfigInfoToPlist(BackupSaveType.BackupCount, _setMaxNumbersOfBackup);
		}

		/// <summary>
		/// Raises NoticeLangUpdateEvent when it has subscribers and does nothing otherwise.
		/// </summary>
		public void RefreshViewResource()
		{
			if (this.NoticeLangUpdateEvent != null)
			{
				this.NoticeLangUpdateEvent();
			}
		}
	}
}
