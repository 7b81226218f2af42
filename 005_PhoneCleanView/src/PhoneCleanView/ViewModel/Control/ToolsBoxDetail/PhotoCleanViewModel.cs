/*
 * Lists the photos in a device's camera roll and deletes the checked ones. LoadPhotoData resets
 * the view on the UI thread, then switches to a worker thread. There it locates local copies of
 * the device's Photos database, reads camera-roll rows through PhotoSqliteManage into PhotoVmList
 * sorted by time, and writes a count and total-size summary. CleanPhotoContent asks for
 * confirmation and removes the checked rows from the local database. It then pushes the database
 * files back to the device and only afterwards deletes the photo files on the device. Both flows
 * share dbPathItem, photoSqlite and the local database paths set during loading, so a clean
 * depends on an earlier load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using IPhoneConnector;
using PhoneCleanView.DataAccess.QuickClean.PhotoClean;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using ToolsHelper.SysLog;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
	public class PhotoCleanViewModel : ToolboxVMBase
	{
		private IPhone _iPhone;

		private string _serialNumber = "";

		/// <summary>
		/// Local paths of the database and its -shm and -wal companions; CopyPhotoSqliteToDevice
		/// swaps the shm and wal paths for the updated copies.
		/// </summary>
		private string _dbPath = "";

		private string _dbshmPath = "";

		private string _dbwalPath = "";

		private PhotoSqliteManage photoSqlite;

		private DBPathModel dbPathItem;

		/// <summary>
		/// Device-side locations of the Photos SQLite database and its shared-memory and
		/// write-ahead-log files; CopyPhotoSqliteToDevice writes to the same paths as literals.
		/// </summary>
		private const string PHOTODB_PATH = "/PhotoData/Photos.sqlite";

		private const string PHOTODB_SHM_PATH = "/PhotoData/Photos.sqlite-shm";

		private const string PHOTODB_WAL_PATH = "/PhotoData/Photos.sqlite-wal";

		private string _title = "";

		private string _countPhotoInfo = "";

		private Visibility _noDataVisual = Visibility.Collapsed;

		private ObservableCollection<PhotoInfoViewModel> _photoVmList = new ObservableCollection<PhotoInfoViewModel>();

		/// <summary>
		/// Optional view hook; when set it drives the loading animation and image, and every use
		/// skips it when null.
		/// </summary>
		public PhotoCleanControl photoCleanControl;

		private ICommand _backCommand;

		private ICommand _refreshCommand;

		private ICommand _cleanCommand;

		public ICommand BackCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					BackToView();
				});
			}
			set
			{
				_backCommand = value;
			}
		}

		public ICommand RefreshCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					LoadPhotoData();
				});
			}
			set
			{
				_refreshCommand = value;
			}
		}

		public ICommand CleanCommand
		{
			get
			{
				return new RelayCommand(delegate
				{
					CleanPhotoContent();
				});
			}
			set
			{
				_cleanCommand = value;
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		public string CountPhotoInfo
		{
			get
			{
				return _countPhotoInfo;
			}
			set
			{
				_countPhotoInfo = value;
				OnPropertyChanged("CountPhotoInfo");
			}
		}

		public Visibility NoDataVisual
		{
			get
			{
				return _noDataVisual;
			}
			set
			{
				_noDataVisual = value;
				OnPropertyChanged("NoDataVisual");
			}
		}

		public ObservableCollection<PhotoInfoViewModel> PhotoVmList
		{
			get
			{
				return _photoVmList;
			}
			set
			{
				_photoVmList = value;
				OnPropertyChanged("PhotoVmList");
			}
		}

		public PhotoCleanViewModel(IPhone iphone)
		{
			_iPhone = iphone;
			if (_iPhone != null)
			{
				_serialNumber = _iPhone.DeviceBaseInfo.SerialNumber;
			}
		}

		private void BackToView()
		{
			OnBackToToolBoxView();
		}

		public void LoadPhotoData()
		{
			// Synchronous Invoke, so the list is cleared before the worker thread starts adding
			// rows.
			Application.Current.Dispatcher.Invoke(delegate
			{
				Title = LangResManager.GetResourceValue("IMB_ToolBox_Title_6");
				if (photoCleanControl != null)
				{
					photoCleanControl.StartRenderTransform();
					photoCleanControl.isTransform = true;
					photoCleanControl.LoadingImge.Visibility = Visibility.Visible;
				}
				NoDataVisual = Visibility.Collapsed;
				CountPhotoInfo = "";
				if (PhotoVmList != null && PhotoVmList.Count > 0)
				{
					PhotoVmList.Clear();
				}
			});
			new Thread((ThreadStart)delegate
			{
				PhotoSqliteDBPath();
				// Order matters: the path lookup must fill dbPathItem before PhotoSqliteManage is
				// created from it.
				ReadDeviceCameraRollContent();
				Application.Current.Dispatcher.Invoke(delegate
				{
					if (photoCleanControl != null)
					{
						photoCleanControl.StopRenderTransform();
					}
					if (PhotoVmList.Count == 0)
					{
						NoDataVisual = Visibility.Visible;
					}
					else
					{
						StringBuilder stringBuilder = new StringBuilder();
						string arg = PhotoVmList.Count().ToString();
						// The summary reads "(count label / size)". For example, three photos give
						// "(3 ", then the resource text, " / ", the converted total of their
						// PhotoSize values, and ")".
						string arg2 = ToolsHelperView.GetConvertSizeText(PhotoVmList.ToList().Sum((PhotoInfoViewModel a) => a.PhotoSize));
						stringBuilder.Append("(");
						stringBuilder.Append(arg);
						stringBuilder.Append(" ");
						stringBuilder.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
						stringBuilder.Append(" / ");
						stringBuilder.Append(arg2);
						stringBuilder.Append(")");
						CountPhotoInfo = stringBuilder.ToString();
					}
				});
			})
			{
				Name = "ToolBox PhotoClean"
			}.Start();
		}

		private void ReadDeviceCameraRollContent()
		{
			List<PhotoModel> PhotoList = null;
			photoSqlite = new PhotoSqliteManage(_iPhone, dbPathItem);
			PhotoList = photoSqlite.QueryCameraRollData();
			if (PhotoList != null && PhotoList.Count > 0)
			{
				// Sorted ascending by PhotoTime, so the oldest photo appears first.
				PhotoList = (from p in PhotoList
				orderby p.PhotoTime
				select p).ToList();
				Application.Current.Dispatcher.Invoke(delegate
				{
					foreach (PhotoModel item in PhotoList)
					{
						// PhotoPath joins the photo's directory and name into the device path that
						// the clean step later tests and deletes.
						PhotoInfoViewModel photoInfoViewModel = new PhotoInfoViewModel
						{
							PhotoName = item.PhotoName,
							PhotoPath = Path.Combine(item.PhotoDirectory, item.PhotoName),
							PhotoSize = item.PhotoSize,
							PhotoKey = item.PhotoKey,
							PhotoTime = item.PhotoTime
						};
						PhotoVmList.Add(photoInfoViewModel);
					}
				});
			}
		}

		private void PhotoSqliteDBPath()
		{
			PhotoDBTool photoDBTool = PhotoDBTool.CreateInstence();
			// A null result leaves the three local paths as they were, and CopyPhotoSqliteToDevice
			// rejects them when they are empty.
			dbPathItem = photoDBTool.GetDataBaseObject(_iPhone);
			if (dbPathItem != null)
			{
				_dbPath = dbPathItem.LocalDBPath;
				_dbshmPath = dbPathItem.LocalDBShmPath;
				_dbwalPath = dbPathItem.LocalDBWalPath;
			}
		}

		private bool CopyPhotoSqliteToDevice()
		{
			bool result = false;
			try
			{
				if (dbPathItem != null)
				{
					_dbshmPath = dbPathItem.UpdateLocalDBShmPath;
					_dbwalPath = dbPathItem.UpdateLocalDBWalPath;
					// All three files are required; if any path is empty, nothing is copied and
					// the method returns false.
					if (!string.IsNullOrEmpty(_dbPath) && !string.IsNullOrEmpty(_dbshmPath) && !string.IsNullOrEmpty(_dbwalPath))
					{
						_iPhone.CopyFileToDevice(_dbPath, "/PhotoData/Photos.sqlite");
						_iPhone.CopyFileToDevice(_dbshmPath, "/PhotoData/Photos.sqlite-shm");
						_iPhone.CopyFileToDevice(_dbwalPath, "/PhotoData/Photos.sqlite-wal");
						result = true;
					}
				}
			}
			catch (Exception ex)
			{
				result = false;
				LogMessager.WriteDebug(string.Format("Copy PhotoDB File To Device error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
			}
			return result;
		}

		public void DeletePhotosSqliteDataBase()
		{
			// After CopyPhotoSqliteToDevice has run, the shm and wal fields point at the updated
			// copies, so those are the files removed here.
			DeleteFile(_dbPath);
			DeleteFile(_dbshmPath);
			DeleteFile(_dbwalPath);
		}

		private void DeleteFile(string delPath)
		{
			try
			{
				if (!string.IsNullOrEmpty(delPath) && File.Exists(delPath))
				{
					File.Delete(delPath);
				}
			}
			catch (Exception ex)
			{
				LogMessager.Write($"StackTrace:{ex.StackTrace}---Message:{ex.Message}", LogMessager.LogMessageType.Error);
			}
		}

		private void DeleteDeviceFile(string delPath)
		{
			try
			{
				if (!string.IsNullOrEmpty(delPath) && _iPhone.ItemExists(delPath))
				{
					_iPhone.DeleteFile(delPath);
				}
			}
			catch (Exception ex)
			{
				LogMessager.Write($"StackTrace:{ex.StackTrace}---Message:{ex.Message}", LogMessager.LogMessageType.Error);
			}
		}

		private void CleanPhotoContent()
		{
			if (PhotoVmList.Count <= 0)
			{
				return;
			}
			string message = "";
			// Lazy query over PhotoVmList; it is evaluated again when counted and again when
			// copied to a list on the worker thread.
			IEnumerable<PhotoInfoViewModel> enumerable = PhotoVmList.Where((PhotoInfoViewModel p) => p.IsChecked);
			if (enumerable == null || enumerable.Count() <= 0)
			{
				PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_4"), ButtonType.Ok);
				return;
			}
			message = LangResManager.GetResourceValue("IMB_ToolBox_Text_32");
			if (!PopNoticeWindow(message, ButtonType.YesNO))
			{
				return;
			}
			if (photoCleanControl != null)
			{
				photoCleanControl.StartRenderTransform();
				photoCleanControl.isTransform = true;
				photoCleanControl.LoadingImge.Visibility = Visibility.Visible;
			}
			new Thread((ThreadStart)delegate
			{
				List<PhotoInfoViewModel> photoList = enumerable.ToList();
				List<string> list = new List<string>();
				foreach (PhotoInfoViewModel item in photoList)
				{
					list.Add(item.PhotoPath);
					// Rows leave the local database first, because the edited database must reach
					// the device before any photo file is deleted.
					photoSqlite.DeleteCameraRollData(item.PhotoKey);
				}
				// If the copy returns false, no device files are deleted and the list keeps every
				// photo.
				if (CopyPhotoSqliteToDevice())
				{
					foreach (PhotoInfoViewModel vmItem in photoList)
					{
						try
						{
							// Each photo has its own try, so a failure on one file is logged and
							// the loop goes on; only files that existed and were deleted leave the
							// list.
							if (_iPhone.ItemExists(vmItem.PhotoPath))
							{
								_iPhone.DeleteItem(vmItem.PhotoPath);
								Application.Current.Dispatcher.Invoke(delegate
								{
									PhotoVmList.Remove(vmItem);
								});
							}
						}
						catch (Exception ex)
						{
							LogMessager.Write($"StackTrace:{ex.StackTrace}---Message:{ex.Message}", LogMessager.LogMessageType.Error);
						}
					}
				}
				Application.Current.Dispatcher.Invoke(delegate
				{
					if (photoCleanControl != null)
					{
						photoCleanControl.StopRenderTransform();
					}
					// Shows the empty state once the last photo has been removed.
					if (PhotoVmList.Count == 0)
					{
						NoDataVisual = Visibility.Visible;
					}
				});
			})
			{
				Name = "PhotoClean Delete"
			}.Start();
		}

		public bool PopNoticeWindow(string message, ButtonType buttonType)
		{
			// Returns the confirm window's result; CleanPhotoContent treats false as a cancel.
			return ToolsHelperView.OpenConfirmWindow(message, buttonType, false);
		}
	}
}
