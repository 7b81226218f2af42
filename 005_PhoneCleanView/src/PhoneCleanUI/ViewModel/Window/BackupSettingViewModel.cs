/*
 * Backs the backup settings window for the selected device: a choice between keeping one backup or
 * several, a backup count, and a flag for deleting attachments. The constructor reads the device
 * serial number and loads that device's binary plist settings through ReadSettingConfig.
 * WriteSettingConfig saves the current choice back to the same file. OnlyBackupCommand and
 * MultipleBackupCommand call SelectChanged, which keeps the two options exclusive and enables the
 * count only for several backups. IsCheckAtt is mirrored into WindowObjectManage.IsDelAtt for the
 * rest of the program.
 */
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window
{
	public class BackupSettingViewModel : ViewModelBase
	{
		private IPod _ipod;

		private IPhone _iphone;

		private string _serialnumber = "";

		/// <summary>
		/// Cached per instance; resolved from the serial number on first read or write.
		/// </summary>
		private string _settingConfigPath = "";

		private bool _isOnlyBackupSelect;

		private bool _isFileCountEnable;

		private bool _isMultipleBackupSelect = true;

		private Visibility _smsVisibility = Visibility.Collapsed;

		private bool _isCheckAtt = false;

		/// <summary>
		/// Default of 10 when no stored FileCount is read.
		/// </summary>
		private int _fileCount = 10;

		private ICommand _onlyBackupCommand;

		private ICommand _multipleBackupCommand;

		public bool IsMultipleBackupSelect
		{
			get
			{
				return this._isMultipleBackupSelect;
			}
			set
			{
				this._isMultipleBackupSelect = value;
				this.OnPropertyChanged("IsMultipleBackupSelect");
			}
		}

		public Visibility SmsVisibility
		{
			get
			{
				return this._smsVisibility;
			}
			set
			{
				this._smsVisibility = value;
				this.OnPropertyChanged("SmsVisibility");
			}
		}

		public bool IsOnlyBackupSelect
		{
			get
			{
				return this._isOnlyBackupSelect;
			}
			set
			{
				this._isOnlyBackupSelect = value;
				this.OnPropertyChanged("IsOnlyBackupSelect");
			}
		}

		public bool IsFileCountEnable
		{
			get
			{
				return this._isFileCountEnable;
			}
			set
			{
				this._isFileCountEnable = value;
				this.OnPropertyChanged("IsFileCountEnable");
			}
		}

		public int FileCount
		{
			get
			{
				return this._fileCount;
			}
			set
			{
				this._fileCount = value;
				this.OnPropertyChanged("FileCount");
			}
		}

		public bool IsCheckAtt
		{
			get
			{
				return this._isCheckAtt;
			}
			set
			{
				this._isCheckAtt = value;
				WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
				// Copied into the shared WindowObjectManage singleton on every set.
				windowObjectManage.IsDelAtt = this._isCheckAtt;
				this.OnPropertyChanged("IsCheckAtt");
			}
		}

		public ICommand OnlyBackupCommand
		{
			get
			{
				return new RelayCommand(delegate(object param)
				{
					this.SelectChanged(true);
				});
			}
			set
			{
				this._onlyBackupCommand = value;
			}
		}

		public ICommand MultipleBackupCommand
		{
			get
			{
				return new RelayCommand(delegate(object param)
				{
					this.SelectChanged(false);
				});
			}
			set
			{
				this._multipleBackupCommand = value;
			}
		}

		public BackupSettingViewModel()
		{
			LogMessager.WriteInfo("Open Backup Setting");
			WindowObjectManage windowObjectManage = WindowObjectManage.CreateInstence();
			this._ipod = windowObjectManage.GetSelectDevicePodObject();
			// Without a selected device, no settings are read and the field defaults stay, with
			// IsMultipleBackupSelect true.
			if (this._ipod != null)
			{
				this._iphone = (this._ipod.FileSystem.GetProvider() as IPhone);
				this._serialnumber = this._ipod.DeviceInfo.SerialNumber;
				this.ReadSettingConfig();
			}
			string resourceValue = LanguageResManager.GetResourceValue("IsDeleteAttNoMsg");
			if (!string.IsNullOrEmpty(resourceValue))
			{
				try
				{
					// Convert.ToBoolean takes "True" or "False" in any case; other text throws
					// FormatException, caught below, so the SMS note stays collapsed unless the
					// resource reads true.
					if (Convert.ToBoolean(resourceValue))
					{
						this.SmsVisibility = Visibility.Visible;
					}
					else
					{
						this.SmsVisibility = Visibility.Collapsed;
					}
				}
				catch
				{
					this.SmsVisibility = Visibility.Collapsed;
				}
			}
			else
			{
				this.SmsVisibility = Visibility.Collapsed;
			}
		}

		public void SelectChanged(bool isOnlyChecked)
		{
			if (isOnlyChecked)
			{
				// Reads the clicked option's current flag and sets the other to its opposite.
				// Example: clicking only with IsOnlyBackupSelect true turns multiple off and
				// disables the count.
				bool isOnlyBackupSelect = this.IsOnlyBackupSelect;
				if (isOnlyBackupSelect)
				{
					this.IsMultipleBackupSelect = false;
					this.IsFileCountEnable = false;
				}
				else
				{
					this.IsMultipleBackupSelect = true;
					this.IsFileCountEnable = true;
				}
			}
			else
			{
				bool isMultipleBackupSelect = this.IsMultipleBackupSelect;
				if (isMultipleBackupSelect)
				{
					this.IsOnlyBackupSelect = false;
					this.IsFileCountEnable = true;
				}
				else
				{
					this.IsOnlyBackupSelect = true;
					this.IsFileCountEnable = false;
				}
			}
		}

		private bool ReadSettingConfig()
		{
			if (string.IsNullOrEmpty(this._settingConfigPath))
			{
				this._settingConfigPath = this.GetBackUpSettingConfigFilePath(this._serialnumber);
			}
			if (!string.IsNullOrEmpty(this._settingConfigPath) && File.Exists(this._settingConfigPath))
			{
				object obj = null;
				try
				{
					obj = PListReadWrite.readPlist(this._settingConfigPath);
				}
				catch (Exception ex)
				{
					// An unreadable file is deleted, and the settings then fall to one backup with
					// the count disabled.
					File.Delete(this._settingConfigPath);
					LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
					obj = null;
				}
				if (obj != null)
				{
					Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
					if (dictionary != null)
					{
						if (dictionary.ContainsKey("BackupStyle"))
						{
							// Any BackupStyle other than "only" selects several backups.
							if (dictionary["BackupStyle"].ToString() == "only")
							{
								this.IsOnlyBackupSelect = true;
								this.IsFileCountEnable = false;
								this.IsMultipleBackupSelect = false;
							}
							else
							{
								this.IsMultipleBackupSelect = true;
								this.IsFileCountEnable = true;
								this.IsOnlyBackupSelect = false;
							}
						}
						if (dictionary.ContainsKey("FileCount"))
						{
							// Convert.ToInt32 converts the stored number or numeric string; a
							// missing key keeps the current FileCount.
							this.FileCount = Convert.ToInt32(dictionary["FileCount"]);
						}
						// True only when the file held a dictionary; a non-dictionary root returns
						// false without changing any option.
						return true;
					}
				}
				else
				{
					this.IsOnlyBackupSelect = true;
					this.IsFileCountEnable = false;
					this.IsMultipleBackupSelect = false;
				}
			}
			else
			{
				// No file yet: default to several backups with the count enabled.
				this.IsOnlyBackupSelect = false;
				this.IsFileCountEnable = true;
				this.IsMultipleBackupSelect = true;
			}
			return false;
		}

		public bool WriteSettingConfig()
		{
			bool result = false;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// BackupStyle is written as "multiple" when several backups is on and "only"
			// otherwise, the values ReadSettingConfig reads back.
			bool isMultipleBackupSelect = this.IsMultipleBackupSelect;
			if (isMultipleBackupSelect)
			{
				dictionary.Add("BackupStyle", "multiple");
			}
			else
			{
				dictionary.Add("BackupStyle", "only");
			}
			dictionary.Add("FileCount", this.FileCount);
			if (string.IsNullOrEmpty(this._settingConfigPath))
			{
				this._settingConfigPath = this.GetBackUpSettingConfigFilePath(this._serialnumber);
			}
			if (!string.IsNullOrEmpty(this._settingConfigPath))
			{
				try
				{
					if (File.Exists(this._settingConfigPath))
					{
						// The old file is deleted before writeBinary writes the new one; a failure
						// in either is logged and reported as false, as is an empty path.
						File.Delete(this._settingConfigPath);
					}
					PListReadWrite.writeBinary(dictionary, this._settingConfigPath);
					result = true;
				}
				catch (Exception ex)
				{
					result = false;
					LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
				}
			}
			return result;
		}

		private string GetBackUpSettingConfigFilePath(string SerialNumber)
		{
			// Delegates to the shared helper keyed by serial number; ReadSettingConfig and
			// WriteSettingConfig both resolve their path through here.
			string result = ToolsHelpeView.GetImobieBackupSettingConfigPath(SerialNumber);
			return result;
		}
	}
}
