/*
 * Scans a connected iOS device for per-app junk in folder categories such as tmp, caches and
 * cookies, and optionally prepares a media-folder scan. ScanFilesJunks parses and sorts the app
 * list and sets a progress total. For each non-media folder model it runs ReadAppJunksFiles over
 * every app, which goes through ScanOneAppJunkFiles and StatisticsJunkFile to QueryDeviceJunkFiles
 * and then recursively to GetFolderContent. Results build up on one AppInfo per app per category,
 * and events report progress along the way. CurrScanNum and SleepValue throttle the walk across
 * all apps, and _isOpenApp/_appKey carry a tmp connection from one path to the next. IsCancel is
 * polled at every level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImobiePodLib;
using ImobiePodLib.Applications;
using IPhoneConnector;
using PhoneCleanUI.Model;
using System.Threading;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;
using JunkMediaRepository = PhoneClean.Model.ModelAccess.JunkMediaRepository;

namespace PhoneCleanUI.DataAccess
{
  public class JunkFilesRepository
  {
    /// <summary>
    /// These delegates type the events below; every event is raised synchronously on the thread
    /// that calls ScanFilesJunks, so handlers that touch UI must marshal for themselves.
    /// </summary>
    public delegate void ScanAppProgress(decimal FoldersCount, decimal CurrNumber);

    public delegate void CompletedHandler(string ScanTips);

    public delegate void ConnectionFailedHandler();

    public delegate void EndScanOneApp(AppInfo AppInfo);

    public delegate void ErrorMessageHandler(string Message);

    public delegate void Message(string TipsText);

    public delegate void ScanCatalogueCompleted(object ScanObj);

    public delegate void ScanEarlyWarning(object ScanObj);

    public delegate void ScanFilesCompletedHandler(object JunkFilesObj);

    public delegate void StartScanOneApp(AppInfo AppInfo);

    public delegate void UpdateScanFileInfo(AppInfo AppInfo, bool IsUpdate);

    private IPod _ipod;
    private IPhone _iphone;
    private ApplicationManager _appManager;
    /// <summary>
    /// Counts files found across all apps; it is passed by ref to CommonTools.ScanSleepValues after
    /// each directory entry to recompute SleepValue.
    /// </summary>
    private int CurrScanNum;
    /// <summary>
    /// This is the 1-based progress position, reset per scan and bumped once for each app within
    /// each folder model.
    /// </summary>
    public int CurrScanFilesCount;
    /// <summary>
    /// Total progress units: apps times non-media folder models, plus media folders when media is
    /// requested.
    /// </summary>
    public int ScanFilesCount;
    /// <summary>
    /// Holds the media folders, filled only when a Media model is requested, and cleared at the
    /// start of each scan.
    /// </summary>
    public List<IPhoneFileInfo> iPhoneFileList;
    /// <summary>
    /// Milliseconds to sleep after each directory entry; ScanSleepValues rewrites it as the file
    /// count grows.
    /// </summary>
    private int SleepValue = 20;

    /// <summary>
    /// Together with _appKey, this records that a tmp path opened a connection and for which app,
    /// so the app's later tmp paths reuse it and the last one closes it.
    /// </summary>
    private bool _isOpenApp;
    private string _appKey = "";

    public event ScanAppProgress ScanAppProgressEvent;

    public event Message MessageEvent;

    public event StartScanOneApp StartScanOneAppEvent;

    public event EndScanOneApp EndScanOneAppEvent;

    public event ScanEarlyWarning ScanEarlyWarningEvent;

    public event ScanCatalogueCompleted ScanCatalogueCompletedEvent;

    public event UpdateScanFileInfo UpdateScanFileInfoEvent;

    public event ScanFilesCompletedHandler ScanFilesCompletedEvent;

    public event CompletedHandler CompletedEvent;

    public event ErrorMessageHandler ErrorMessageEvent;

    public event ConnectionFailedHandler ConnectionFailedEvent;

    /// <summary>
    /// Checked between folder models, apps, paths and directory entries; if it is set before the
    /// scan starts, no event is raised at all.
    /// </summary>
    public bool IsCancel { get; set; }

    /// <summary>
    /// A null pod leaves every field null. _iphone is set only for iOS devices, and without it
    /// StatisticsJunkFile reads nothing.
    /// </summary>
    public JunkFilesRepository(IPod pod)
    {
      _ipod = pod;
      if (_ipod != null)
      {
        _appManager = _ipod.ApplicationManager;
        if (_ipod.DeviceInfo.IsIosDevice)
          _iphone = _ipod.FileSystem.GetProvider() as IPhone;
      }
    }

    //扫描应用和媒体垃圾文件
    public void ScanFilesJunks(List<ScanFolderModel> ScanPathList)
    {
      // Starts at 1 because ReadAppJunksFiles reports with post-increment, so the first per-app
      // report after the initial 0 is 1.
      this.CurrScanFilesCount = 1;
      this.ScanFilesCount = 0;

      if (iPhoneFileList != null)
      {
        this.iPhoneFileList.Clear();
      }
      JunkMediaRepository junkmediaRepository = null;
      List<ApplicationEntry> AppEntryList = null;
      ScanFolderModel scanMusicFolderObj = null;

      // A null pod, an empty list or an early cancel returns silently, with no Completed or error
      // event.
      if (_ipod != null && ScanPathList != null && ScanPathList.Count > 0 && !IsCancel)
      {
        if (MessageEvent != null)
            MessageEvent(LanguageResManager.GetResourceValue("Message_ScanAppJunk_Start"));
        
        // Each non-media model is one folder category to be scanned across every app.
        List<ScanFolderModel> ScanPathObjTemp = ScanPathList.FindAll(s => s.ScanFileType != ScanFileType.Media);//扫描所有App垃圾文件
        if (ScanPathObjTemp != null && ScanPathObjTemp.Count > 0)
        {
          // A parse failure leaves AppEntryList null, which leads to the error branch below unless
          // media alone can be scanned.
          try
          {
            AppEntryList = this._appManager.ParseAppList();
            LogMessager.WriteInfo("Analysis App.xml complete!");
          }
          catch (Exception)
          {
            LogMessager.WriteInfo("Parse App.xml Error!");
          }
        }
        LogMessager.WriteInfo("Get App.xml file end!");

        scanMusicFolderObj = ScanPathList.Find(s => s.ScanFileType == ScanFileType.Media);
        if (scanMusicFolderObj != null)
        {
          junkmediaRepository = new JunkMediaRepository(_ipod);
          iPhoneFileList = junkmediaRepository.GetMediaFoldersList();
          if (iPhoneFileList == null)
            iPhoneFileList = new List<IPhoneFileInfo>();
        }
        if (AppEntryList != null && ScanPathObjTemp != null && AppEntryList.Count > 0)
        {
          // Apps are sorted by name so every category lists them in the same order.
          AppEntryList = AppEntryList.OrderBy(a => a.AppName).ToList();//按App排序

          int TotalScanAppCount = AppEntryList.Count;//扫描App总数
          // For example, 10 apps and 3 non-media models give 30, and 4 media folders raise that to
          // 34.
          ScanFilesCount = TotalScanAppCount * ScanPathObjTemp.Count;
          LogMessager.WriteInfo(string.Format("Scan App Count:{0}", ScanFilesCount));

          if (scanMusicFolderObj != null && iPhoneFileList != null)
          {
            this.ScanFilesCount = ScanFilesCount + iPhoneFileList.Count;
            LogMessager.WriteInfo(string.Format("Scan Muisc Folder:{0}", ScanFilesCount));
          }
          LogMessager.WriteInfo(string.Format("Scan Files Count:{0}", ScanFilesCount));

          // The initial report of 0 lets listeners size their progress to the total before any app
          // is scanned.
          if(this.ScanAppProgressEvent!=null)
              this.ScanAppProgressEvent(ScanFilesCount, 0);

          foreach (var scanObj in ScanPathObjTemp)
          {
            if (IsCancel)
              break;

            if (ScanEarlyWarningEvent != null)
                ScanEarlyWarningEvent(scanObj);
            LogMessager.WriteInfo(string.Format("******************Read App {0} JunksFiles******************", scanObj.ScanFileType.ToString()));
            ReadAppJunksFiles(AppEntryList, scanObj.FolderPath, scanObj.ScanFileType.ToString(), ScanFilesCount, scanObj);

            if (ScanCatalogueCompletedEvent != null)
                ScanCatalogueCompletedEvent(scanObj);
          }
          // A run with media that finished uncancelled hands this repository to
          // ScanFilesCompletedEvent. A cancelled run, or one without media, ends with
          // CompletedEvent("").
          if (scanMusicFolderObj != null && iPhoneFileList != null && !IsCancel)
          {
            junkmediaRepository.SleepValue = SleepValue;
            junkmediaRepository.CurrScanNum = CurrScanNum;
            if (ScanFilesCompletedEvent != null)
                ScanFilesCompletedEvent(this);
          }
          else
          {
            if (CompletedEvent != null)
                CompletedEvent("");
          }
        }
        else if (scanMusicFolderObj != null && iPhoneFileList != null)//只扫描音乐文件夹缓存
        {
          foreach (var scanObj in ScanPathObjTemp)
          {
            if (ScanCatalogueCompletedEvent != null)
                ScanCatalogueCompletedEvent(scanObj);
          }
          this.ScanFilesCount = iPhoneFileList.Count;
          junkmediaRepository.SleepValue = SleepValue;
          junkmediaRepository.CurrScanNum = CurrScanNum;
          if (ScanFilesCompletedEvent != null)
              ScanFilesCompletedEvent(this);
        }
        else
        {
          string ErrorMessage = LanguageResManager.GetResourceValue("ScanProgress_Error");
          // The error message is shown only when parsing failed; an empty app list just completes.
          if (AppEntryList == null && ErrorMessageEvent != null)
              ErrorMessageEvent(ErrorMessage);

          if (CompletedEvent != null)
              CompletedEvent("");
        }
      }
    }

    //读取应用程序垃圾文件
    private void ReadAppJunksFiles(List<ApplicationEntry> appEntryList, string[] ScanPathList, string ScanFolderName, int TotalScanAppCount, ScanFolderModel scanObj)
    {
      // Working on a copy matters because the caller reuses its list for the next folder model,
      // and the Clear at the end would otherwise empty it.
      List<ApplicationEntry> AppEntryList = new List<ApplicationEntry>(appEntryList);
      foreach (ApplicationEntry entry in AppEntryList)
      {
        // A new AppInfo is made per app and per category, so one app produces a separate result
        // for tmp, caches and so on.
        AppInfo appitem = new AppInfo { AppKey = entry.AppKey, AppName = entry.AppName };

        //获取App图标
        try
        {
          // Icon failures are logged and the scan goes on; entry.AppIcon may then be null.
          this._appManager.GetApplicationIcon(entry.AppKey, "iTunesArtwork", entry);
        }
        catch (Exception ex)
        {
          LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
        }
        byte[] iconBytes = entry.AppIcon;//如果iconBytes 为 null，请看ApplicationManager GetApplicationIcon
        appitem.AppIconBytes = iconBytes;
        string folderName = ScanFolderName;
        appitem.ScanFolderName = folderName;
        appitem.ScanFolderPath = ScanPathList;

        if (StartScanOneAppEvent != null)   //附加事件
            StartScanOneAppEvent(appitem);
        // The count is bumped whether or not a listener is attached, so progress stays consistent
        // if a handler is attached later.
        if (this.ScanAppProgressEvent != null)
            ScanAppProgressEvent(TotalScanAppCount, CurrScanFilesCount++);//附加事件
        else
            CurrScanFilesCount++;

        if (ScanPathList != null && ScanPathList.Length > 0)
        {
          // _isOpenApp is reset for each app so a tmp connection opened for the previous app is
          // never reused. IsLastTemp marks the final path: with paths [tmp, a, b] it becomes true
          // on b, where the index 2 equals 3 - 1.
          var IsLastTemp = false;
          _isOpenApp = false;
          var firstTempIndex = 0;
          foreach (string path in ScanPathList)
          {
            if (firstTempIndex == ScanPathList.Count() - 1)
            {
              IsLastTemp = true;
            }

            ScanOneAppJunkFiles(appitem, path, ScanFolderName, scanObj, IsLastTemp);
            firstTempIndex++;
          }
        }
        if (EndScanOneAppEvent != null)
            EndScanOneAppEvent(appitem);

        // Cancel is checked after EndScanOneAppEvent, so the app in progress still reports its
        // end.
        if (IsCancel)
          break;
      }
      //释放内存
      AppEntryList.Clear();
    }

    //扫描单个应用程序的垃圾文件夹
    private void ScanOneAppJunkFiles(AppInfo appInfo, string Path, string scanObject, ScanFolderModel scanObj, bool isLastTemp)
    {
      try
      {
        // An app with an empty key is skipped here but still gets its start and end events from
        // ReadAppJunksFiles.
        if (!string.IsNullOrEmpty(appInfo.AppKey))
        {
          // scanObject holds the enum name, so it is compared against ScanFileType member names.
          if (scanObject == ScanFileType.Tmp.ToString())
          {
            if (MessageEvent != null)
                MessageEvent(string.Format(LanguageResManager.GetResourceValue("Message_ScanAppJunk_Scanning_Temp"), appInfo.AppName));
          }
          else if (scanObject == ScanFileType.Caches.ToString())
          {
            if (MessageEvent != null)
                MessageEvent(string.Format(LanguageResManager.GetResourceValue("Message_ScanAppJunk_Scanning_Cache"), appInfo.AppName));
          }
          else if (scanObject == ScanFileType.Cookies.ToString())
          {
            if (MessageEvent != null)
                MessageEvent(string.Format(LanguageResManager.GetResourceValue("Message_ScanAppJunk_Scanning_Cookie"), appInfo.AppName));
          }

          StatisticsJunkFile(appInfo, Path, scanObj, isLastTemp);
        }
      }
      catch (Exception ex)
      {
        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
      }
    }

    //扫描应用程序中的垃圾文件，并统计
    private void StatisticsJunkFile(AppInfo AppItem, string CleanPath, ScanFolderModel scanObj, bool isLastTemp)
    {
      try
      {
        if (!IsCancel)
        {
          if (_iphone != null)
          {
            // All slashes are removed only for the comparison, so "/tmp/" and "tmp" both match,
            // while the original path is what gets queried.
            string cleanPath = CleanPath.Replace("/", "");
            // For Tmp scans only the tmp path opens the connection; later paths of the same app
            // reuse it, so tmp must come before them in the folder list.
            if (cleanPath == "tmp" && scanObj.ScanFileType == ScanFileType.Tmp)
            {
              this._appKey = AppItem.AppKey;
              // On failure, ScanFailedNum is set to 1 as a flag rather than a count, the listener
              // is told, and the scan moves on; the app's later tmp paths see _isOpenApp false and
              // are skipped.
              if (_iphone.AppConnection(AppItem.AppKey))
              {
                this._isOpenApp = true;
                QueryDeviceJunkFiles(AppItem, CleanPath);
              }
              else
              {
                LogMessager.WriteInfo(string.Format("Open {0} App Connection failed!", AppItem.AppName));
                scanObj.ScanFailedNum = 1;
                if (this.ConnectionFailedEvent != null)
                    this.ConnectionFailedEvent();
              }
            }
            else if (scanObj.ScanFileType == ScanFileType.Tmp)
            {
              if (_isOpenApp)
              {
                QueryDeviceJunkFiles(AppItem, CleanPath);
              }
              // The shared connection is closed only on the last path, and only when it was opened
              // for this same app.
              if (isLastTemp && this._appKey == AppItem.AppKey && this._isOpenApp)
                _iphone.CloseAppConnection();
            }
            else
            {
              // Non-Tmp scan types open and close a connection per path.
              if (_iphone.AppConnection(AppItem.AppKey))
              {
                QueryDeviceJunkFiles(AppItem, CleanPath);
                _iphone.CloseAppConnection();
              }
              else
              {
                LogMessager.WriteInfo(string.Format("Open {0} App Connection failed!", AppItem.AppName));
                scanObj.ScanFailedNum = 1;
                if (this.ConnectionFailedEvent != null)
                    this.ConnectionFailedEvent();
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
      }
    }

    //查询设备垃圾文件
    private void QueryDeviceJunkFiles(AppInfo AppItem, string CleanPath)
    {
      // GetDirectoryHandle returns IntPtr.Zero when the directory can't be opened, and that case
      // is logged as a missing path.
      string FullPath = _iphone.GetFullPath(CleanPath);
      IntPtr deviceFilePtr = _iphone.GetDirectoryHandle(FullPath);

      if (deviceFilePtr != IntPtr.Zero)
      {
        var appFolderList = new List<IPhoneFileInfo>();

        try
        {
          // GetDirectoryBuffer yields the first entry name, and ReadBuffer yields each following
          // one until null ends the listing.
          string FilePath = _iphone.GetDirectoryBuffer(FullPath, deviceFilePtr);
          if (!string.IsNullOrEmpty(FilePath))
          {
            LogMessager.WriteInfo(string.Format("Read {0} App Directory Info!", AppItem.AppName));
            
            while (FilePath != null)
            {
              // The "." and ".." entries are skipped so the walk never revisits the directory
              // itself or its parent.
              if (!(FilePath == ".") && !(FilePath == ".."))
              {
                // Breaking out on cancel still reaches CloseDirectory after the loop.
                if (IsCancel)
                  break;

                var appFiles = _iphone.GetItemsInDirectoryInfo(FullPath, deviceFilePtr, FilePath);
                if (appFiles != null)
                {
                  if (appFiles.Type == FileType.File)
                  {
                    // -1 means no file has been found yet; the first file turns it into 0 and then
                    // 1.
                    if (AppItem.AppFileCount == -1)
                      AppItem.AppFileCount = 0;
                    AppItem.AppFileCount++;
                    CurrScanNum++;
                    AppItem.AppFileSize += appFiles.Size;
                    AppItem.AppJunkFilePath.Add(appFiles);

                    if (UpdateScanFileInfoEvent != null)
                        UpdateScanFileInfoEvent(AppItem, true);
                  }
                  // Subdirectories are only collected here, to be read once this handle is closed.
                  if (appFiles.Type == FileType.Directory)
                  {
                    AppItem.AppJunkFolderPath.Add(appFiles);
                    appFolderList.Add(appFiles);
                  }
                }
                // Sleeping after every entry, files and directories alike, throttles device
                // traffic by the current SleepValue.
                SleepValue = CommonTools.ScanSleepValues(ref CurrScanNum, SleepValue);
                Thread.Sleep(SleepValue);
              }
              FilePath = _iphone.ReadBuffer(deviceFilePtr, FilePath, FullPath);
            }
          }
          else
          {
            LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", CleanPath, AppItem.AppName));
          }
          // Closing before descending means at most one directory handle is open at any moment.
          _iphone.CloseDirectory(deviceFilePtr);

          GetFolderContent(AppItem, appFolderList);
        }
        catch (Exception ex)
        {
          LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
        }

        LogMessager.WriteInfo(string.Format("Read {0} App Directory Info End!", AppItem.AppName));
      }
      else
      {
        LogMessager.WriteInfo(string.Format("{0} path {1} does not exist", CleanPath, AppItem.AppName));
      }
    }

    //获取文件夹下的文件
    private void GetFolderContent(AppInfo AppItem, List<IPhoneFileInfo> FolderFileInfo)
    {
      if (FolderFileInfo != null && FolderFileInfo.Count > 0)
      {
        foreach (var iPhone in FolderFileInfo)
        {
          // Cancel stops the siblings here, and each recursive level checks it again on its own.
          if (IsCancel)
            break;

          string fullPath = _iphone.GetFullPath(iPhone.Path);
          IntPtr deviceFilePtr = _iphone.GetDirectoryHandle(fullPath);

          if (deviceFilePtr != IntPtr.Zero)
          {
            var appFolderList = new List<IPhoneFileInfo>();

            try
            {
              string filePath = _iphone.GetDirectoryBuffer(fullPath, deviceFilePtr);
              if (!string.IsNullOrEmpty(filePath))
              {
                while (filePath != null)
                {
                  if (!(filePath == ".") && !(filePath == ".."))
                  {
                    if (IsCancel)
                      break;

                    var FilePitem = _iphone.GetItemsInDirectoryInfo(fullPath, deviceFilePtr, filePath);
                    if (FilePitem != null)
                    {
                      if (FilePitem.Type == FileType.File)
                      {
                        if (AppItem.AppFileCount == -1)
                          AppItem.AppFileCount = 0;
                        AppItem.AppFileCount++;
                        CurrScanNum++;
                        AppItem.AppFileSize += FilePitem.Size;
                        AppItem.AppJunkFilePath.Add(FilePitem);

                        if (UpdateScanFileInfoEvent != null)
                            UpdateScanFileInfoEvent(AppItem, true);
                      }
                      if (FilePitem.Type == FileType.Directory)
                      {
                        AppItem.AppJunkFolderPath.Add(FilePitem);
                        appFolderList.Add(FilePitem);
                      }
                    }
                    SleepValue = CommonTools.ScanSleepValues(ref CurrScanNum, SleepValue);
                    Thread.Sleep(SleepValue);
                  }
                  filePath = _iphone.ReadBuffer(deviceFilePtr, filePath, fullPath);
                }
              }
              _iphone.CloseDirectory(deviceFilePtr);
            }
            catch (Exception ex)
            {
              LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.ERROR);
            }
            // After an error during listing, subfolders collected before the error are still
            // descended into.
            if (appFolderList != null && appFolderList.Count > 0)
              GetFolderContent(AppItem, appFolderList);
          }
        }
      }
    }
  }
}
