/*
 * Reads and rewrites the SBRecentDisplays list in a local plist file at the given path.
 * ReadBackgroundRunningApps converts the file through the device connection and keeps the parsed
 * dictionary in _dictionaryData. It then turns each recent app key that has a known display name
 * into an AppInfoModel with its icon. DeleteBackgroundRunningApss replaces the list with only the
 * unchecked keys and writes the whole dictionary back, so the read must run first; the delete does
 * nothing while _dictionaryData is null. Progress, per-app counts and app names are reported
 * through the three events, and IsSkip stops the read loop.
 */
using IPhoneConnector;
using ImobiePodLib.Applications;
using ImobiePodLib.Parsers;
using ToolsHelper.Plist;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean.RunningApps
{
	public class RunningAppsManage
	{
		public delegate void ProgressHandler(double ProgressVal);

		public delegate void RunningAppCountHandler(int RunningAppCount);

		public delegate void RunningAppMessageHandler(string messageTips);

		private ImobiePodLib.IPod _ipod;

		private IPhone _iphone;

		private ApplicationManager _appManager;

		/// <summary>
		/// Parsed plist root kept from the last read, so the delete can change it and write it back
		/// with all other keys intact.
		/// </summary>
		private Dictionary<string, object> _dictionaryData;

		private string _filePath = "";

		private int _currCount;

		private int _totalCount;

		private bool _isSkip;

		public int CurrCount
		{
			get
			{
				return _currCount;
			}
			set
			{
				_currCount = value;
			}
		}

		public int TotalCount
		{
			get
			{
				return _totalCount;
			}
			set
			{
				_totalCount = value;
			}
		}

		public bool IsSkip
		{
			get
			{
				return _isSkip;
			}
			set
			{
				_isSkip = value;
			}
		}

		public event ProgressHandler ProgressEvent;

		public event RunningAppCountHandler RunningAppCountEvent;

		public event RunningAppMessageHandler RunningAppMessageEvent;

		public RunningAppsManage(ImobiePodLib.IPod ipod, string FilePath)
		{
			this._filePath = FilePath;
			this._ipod = ipod;
			if (this._ipod != null)
			{
				this._appManager = this._ipod.ApplicationManager;
				object provider = this._ipod.FileSystem.GetProvider();
                // With no IPod, _iphone stays null, but the read then gets no plist and returns an
                // empty list before using it.
                this._iphone = ((provider != null) ? ((IPhone)provider) : null);
			}
		}

		public List<AppInfoModel> ReadBackgroundRunningApps()
		{
			List<AppInfoModel> list = new List<AppInfoModel>();
			object obj = ReadAppleSpringboardPlist();
			if (obj != null)
			{
				_dictionaryData = obj as Dictionary<string, object>;
				if (_dictionaryData != null && _dictionaryData.Count > 0 && _dictionaryData.ContainsKey("SBRecentDisplays"))
				{
					object value = _dictionaryData["SBRecentDisplays"];
					if (value != null)
					{
						if (this.IsSkip)
						{
							// A skip requested before this point returns null rather than an empty
							// list.
							return null;
						}
						List<object> recentDisplays = value as List<object>;
						if (recentDisplays != null && recentDisplays.Count > 0)
						{
							CurrCount = 0;
							_totalCount = recentDisplays.Count;
							// Opens the SpringBoard connection used for names and icons; it is
							// closed after the loop.
							if (this._iphone.InitAppIconSpringBoard())
							{
								Dictionary<string, string> appKeyAndDisplayName = this._iphone.GetAppKeyAndDisplayName();
								if (appKeyAndDisplayName != null && appKeyAndDisplayName.Count > 0)
								{
									foreach (object item in recentDisplays)
									{
										if (this.IsSkip)
										{
											break;
										}
										string appKey = item.ToString();
										// Keys with no display name are not added but still
										// advance the progress count.
										if (!string.IsNullOrEmpty(appKey) && appKeyAndDisplayName.ContainsKey(appKey))
										{
											string messageTips = (appKeyAndDisplayName[appKey] != null) ? appKeyAndDisplayName[appKey].ToString() : "";
											if (RunningAppMessageEvent != null)
											{
                                                RunningAppMessageEvent(messageTips);
											}
											AppInfoModel appInfoModel = new AppInfoModel();
											byte[] appIconData = GetAppIconData(appKey);
											appInfoModel.AppKey = appKey;
											appInfoModel.AppName = messageTips;
											appInfoModel.AppIcons = appIconData;
											list.Add(appInfoModel);
											if (this.RunningAppCountEvent != null)
											{
                                                RunningAppCountEvent(1);
											}
										}
										CurrCount++;
										// With 4 recent apps, progress goes 25, 50, 75, 100.
										double progressVal = (double)CurrCount / (double)TotalCount * 100.0;
										if (this.ProgressEvent != null)
										{
                                            ProgressEvent(progressVal);
										}
										// Pauses 100 ms per entry, so each entry takes at least
										// that long.
										Thread.Sleep(100);
									}
								}
								this._iphone.CloseAppIconconnect();
							}
						}
					}
				}
			}
			return list;
		}

		private object ReadAppleSpringboardPlist()
		{
			object result = null;
			if (string.IsNullOrEmpty(this._filePath))
			{
				return null;
			}
			if (File.Exists(this._filePath))
			{
				// The whole file is read into memory and both streams are closed before
				// conversion; with no IPod the bytes are discarded and null is returned.
				FileStream fileStream = new FileStream(this._filePath, FileMode.Open, FileAccess.ReadWrite);
				BinaryReader binaryReader = new BinaryReader(fileStream);
				byte[] data = binaryReader.ReadBytes((int)fileStream.Length);
				binaryReader.Close();
				fileStream.Close();
				if (this._ipod != null)
				{
					try
					{
					    byte[] byteData = _iphone.FormatPlistToXMLData(data);
						if (byteData!=null) result = PListReadWrite.readPlist(byteData);
					}
					catch (Exception ex)
					{
						// Conversion or parse errors are logged, and null is returned.
						LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
					}
				}
				return result;
			}
			return null;
		}

		private byte[] GetAppIconData(string AppKey)
		{
			byte[] result = null;
			try
			{
				result = this._iphone.GetAppIconDatas(AppKey);
				// A null icon triggers one retry after the SpringBoard connection is closed and
				// reopened.
				if (result == null)
				{
					this._iphone.CloseAppIconconnect();
					if (this._iphone.InitAppIconSpringBoard())
					{
						result = this._iphone.GetAppIconDatas(AppKey);
					}
				}
			}
			catch (Exception ex)
			{
				LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
				result = null;
			}
			return result;
		}

		public void DeleteBackgroundRunningApss(List<AppInfoModel> AppInfoList)
		{
			if (_dictionaryData != null)
			{
				if (AppInfoList != null && AppInfoList.Count > 0)
				{
					double arg = 0.0;
					CurrCount = 0;
					_totalCount = AppInfoList.Count;
					// New value for SBRecentDisplays. It holds only unchecked keys, so any key
					// that had no display name at read time, and so never reached AppInfoList, is
					// dropped as well.
					List<object> list = new List<object>();
					foreach (AppInfoModel appInfo in AppInfoList)
					{
						if (!appInfo.IsChecked)
						{
							list.Add(appInfo.AppKey);
						}
						if (this.RunningAppMessageEvent != null)
						{
                            RunningAppMessageEvent(appInfo.AppName);
						}
						CurrCount++;
						// On the last item the previous value is sent again; for example, 4 apps
						// report 25, 50, 75, 75, and 100 follows only after the file is written.
						if (this.CurrCount == this.TotalCount)
						{
							if (this.ProgressEvent != null)
							{
                                ProgressEvent(arg);
							}
						}
						else
						{
							arg = (double)CurrCount / (double)TotalCount * 100.0;
							if (this.ProgressEvent != null)
							{
                                ProgressEvent(arg);
							}
						}
						// Sends one count event per checked app, matching the apps being removed.
						if (appInfo.IsChecked && this.RunningAppCountEvent != null)
						{
                            RunningAppCountEvent(1);
						}
						Thread.Sleep(100);
					}
					if (_dictionaryData.ContainsKey("SBRecentDisplays"))
					{
						_dictionaryData["SBRecentDisplays"] = list;
						WriteAppleSpringboardPlist();
					}
					if (this.ProgressEvent != null)
					{
                        ProgressEvent(100.0);
					}
				}
				return;
			}
			return;
		}

		private void WriteAppleSpringboardPlist()
		{
			if (File.Exists(this._filePath))
			{
				// Serialises the whole dictionary, so keys other than SBRecentDisplays are written
				// back as read; if the file no longer exists, nothing is written.
				byte[] plistBytes = PListReadWrite.writeBinary(this._dictionaryData);
				if (plistBytes != null && plistBytes.Length > 0)
				{
					byte[] formattedPlistBytes = this._iphone.FormatPlistFromXMLData(plistBytes);
					if (formattedPlistBytes != null && formattedPlistBytes.Length > 0)
					{
						// The file is deleted only once the new bytes are built, so if serialising
						// or converting fails or yields nothing, the old file stays.
						File.Delete(this._filePath);
						FileStream fileStream = File.Create(this._filePath);
						BinaryWriter binaryWriter = new BinaryWriter(fileStream);
						binaryWriter.Write(formattedPlistBytes);
						binaryWriter.Close();
						fileStream.Close();
					}
				}
			}
		}
	}
}
