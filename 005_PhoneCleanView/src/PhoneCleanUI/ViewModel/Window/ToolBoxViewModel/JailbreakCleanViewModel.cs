/*
 * Scans a jailbroken iOS device for leftover files under a list of directories, shows them as a
 * checkable list, and deletes the checked ones. The directory list comes from a per-device plist
 * in the roaming folder, or from three built-in paths when nothing can be read. A worker thread
 * walks each directory through the IPhone file API, and each file found is added to FileDataList
 * on the WPF dispatcher while FileCount and FileSize grow. Cleaning snapshots the checked rows and
 * passes a toolbox permission check, then a second worker deletes each path on the device, lowers
 * the counters and removes the row on the UI thread. IsCancel is polled by the scan and delete
 * loops so either can stop early, and JailbreakFileModel is the row type both loops share.
 */
using CalrivioPodLib;
using IPhoneConnector;
using PhoneCleanUI.Command;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Dialog;
using PhoneCleanUI.View.Window.ToolBoxWindow;
using PhoneCleanUI.ViewModel.Dialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// 越狱残留功能逻辑处理
    /// </summary>
    public class JailbreakCleanViewModel : ViewModelBase
    {
        #region 数据定义部分

        /// <summary>
        /// 设备的序列号
        /// </summary>
        private string _serialNumber = "";

        /// <summary>
        /// Ipod管理对象
        /// </summary>        
        private IPod _ipod = null;

        /// <summary>
        /// IPhone设备管理对象
        /// </summary>
        private IPhone _iphone = null;

        /// <summary>
        /// 配置数据节点
        /// </summary>
        private Dictionary<string, object> _configDict = null;

        /// <summary>
        /// 越狱残留窗口对象
        /// </summary>
        public JailbreakCleanWindow _jailbreakWindow = null;

        /// <summary>
        /// 清理总数量
        /// </summary>
        private int _cleanCount = 0;

        /// <summary>
        /// 清理文件总大小
        /// </summary>
        private Int64 _cleanSize = 0;

        /// <summary>
        /// 是否终止扫描
        /// </summary>
        private bool _isCancel = false;

        /// <summary>
        /// 提示消息内容
        /// </summary>
        private string _tipsMessage = "";

        /// <summary>
        /// 进度条提示信息的显示和隐藏
        /// </summary>
        private Visibility _progressTipsVisible = Visibility.Collapsed;

        /// <summary>
        /// 默认提示信息的显示和隐藏
        /// </summary>
        private Visibility _baseTipsVisible = Visibility.Collapsed;

        /// <summary>
        /// 关闭按钮的显示和隐藏
        /// </summary>
        private Visibility _closeBtnVisible = Visibility.Collapsed;

        /// <summary>
        /// 等待数据提示或无数据提示控件信息对象
        /// </summary>
        private WaitViewModel _waitVM = null;

        /// <summary>
        /// 基CheckBox选择状态
        /// </summary>
        private bool _baseChecked = false;

        /// <summary>
        /// 可清理文件个数
        /// </summary>
        private int _fileCount = 0;

        /// <summary>
        /// 可清理文件大小
        /// </summary>
        private Int64 _fileSize = 0;

        /// <summary>
        /// 软件缓存清理数据
        /// </summary>
        private ObservableCollection<JailbreakFileModel> _fileDataList = new ObservableCollection<JailbreakFileModel>();

        /// <summary>
        /// 当前清理个重记数量
        /// </summary>
        private int _currCount = 0;

        /// <summary>
        /// 当前扫描界面的总个数
        /// </summary>
        private int _totalCount = 0;

        /// <summary>
        /// 等待控件显示和隐藏
        /// </summary>
        private Visibility _visibleWaitControl = Visibility.Visible;

        /// <summary>
        /// 扫描按钮是否可显示
        /// </summary>
        private Visibility _cleanBtnVisible = Visibility.Visible;

        /// <summary>
        /// 清理命令
        /// </summary>
        private ICommand _cleanCommand;

        /// <summary>
        /// 清理按钮命令
        /// </summary>
        public ICommand CleanCommand
        {
            get
            {
                // Each read builds a new RelayCommand that ignores its parameter and calls
                // CleanCommandMethod, with no can-execute condition.
                return new RelayCommand(param => this.CleanCommandMethod());
            }
            set
            {
                _cleanCommand = value;
            }
        }

        /// <summary>
        /// 清理总数量
        /// </summary>
        public int CleanCount
        {
            get
            {
                return _cleanCount;
            }
            set
            {
                _cleanCount = value;
                // Setters raise OnPropertyChanged with the literal property name so WPF bindings
                // refresh; renaming a property means changing this string too.
                OnPropertyChanged("CleanCount");
            }
        }

        /// <summary>
        /// 清理文件总大小
        /// </summary>
        public Int64 CleanSize
        {
            get
            {
                return _cleanSize;
            }
            set
            {
                _cleanSize = value;
                // Set from the delete worker thread to the sum of the checked rows' sizes when a
                // clean starts.
                OnPropertyChanged("CleanSize");
            }
        }

        /// <summary>
        /// 是否终止扫描
        /// </summary>
        public bool IsCancel
        {
            get
            {
                return _isCancel;
            }
            set
            {
                _isCancel = value;
                // Polled by the scan loops and the delete loop; setting it true stops them at
                // their next item but does not undo files already listed or deleted.
                OnPropertyChanged("IsCancel");
            }
        }

        /// <summary>
        /// 提示消息内容
        /// </summary>
        public string TipsMessage
        {
            get
            {
                return _tipsMessage;
            }
            set
            {
                _tipsMessage = value;
                OnPropertyChanged("TipsMessage");
            }
        }

        /// <summary>
        /// 等待数据提示或无数据提示控件信息对象
        /// </summary>
        public WaitViewModel WaitVM
        {
            get
            {
                return _waitVM;
            }
            set
            {
                _waitVM = value;
                OnPropertyChanged("WaitVM");
            }
        }

        /// <summary>
        /// 基CheckBox选择状态
        /// </summary>
        public bool BaseChecked
        {
            get
            {
                return _baseChecked;
            }
            set
            {
                _baseChecked = value;
                OnPropertyChanged("BaseChecked");
            }
        }

        /// <summary>
        /// 可清理文件个数
        /// </summary>
        public int FileCount
        {
            get
            {
                return _fileCount;
            }
            set
            {
                _fileCount = value;
                // Grows during the scan, is recomputed by UpdateBaseCheckBoxState and
                // BaseCheckBoxMethod, and shrinks by one per file handled in a clean.
                OnPropertyChanged("FileCount");
            }
        }

        /// <summary>
        /// 可清理文件大小
        /// </summary>
        public Int64 FileSize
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

        /// <summary>
        /// 当前清理个重记数量
        /// </summary>
        public int CurrCount
        {
            get
            {
                return _currCount;
            }
            set
            {
                // CurrCount and TotalCount raise no change notification; they are only read when
                // TipsMessage is formatted during a clean.
                _currCount = value;
            }
        }

        /// <summary>
        /// 当前扫描界面的总个数
        /// </summary>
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

        /// <summary>
        /// 等待控件显示和隐藏
        /// </summary>
        public Visibility VisibleWaitControl
        {
            get
            {
                return _visibleWaitControl;
            }
            set
            {
                _visibleWaitControl = value;
                OnPropertyChanged("VisibleWaitControl");
            }
        }

        /// <summary>
        /// 进度条提示信息的显示和隐藏
        /// </summary>
        public Visibility ProgressTipsVisible
        {
            get
            {
                return _progressTipsVisible;
            }
            set
            {
                _progressTipsVisible = value;
                OnPropertyChanged("ProgressTipsVisible");
            }
        }

        /// <summary>
        /// 默认提示信息的显示和隐藏
        /// </summary>
        public Visibility BaseTipsVisible
        {
            get
            {
                return _baseTipsVisible;
            }
            set
            {
                _baseTipsVisible = value;
                OnPropertyChanged("BaseTipsVisible");
            }
        }

        /// <summary>
        /// 扫描按钮是否可显示
        /// </summary>
        public Visibility CleanBtnVisible
        {
            get
            {
                return _cleanBtnVisible;
            }
            set
            {
                _cleanBtnVisible = value;
                OnPropertyChanged("CleanBtnVisible");
            }
        }

        /// <summary>
        /// 关闭按钮的显示和隐藏
        /// </summary>
        public Visibility CloseBtnVisible
        {
            get
            {
                return _closeBtnVisible;
            }
            set
            {
                _closeBtnVisible = value;
                OnPropertyChanged("CloseBtnVisible");
            }
        }

        /// <summary>
        /// 软件缓存清理数据
        /// </summary>
        public ObservableCollection<JailbreakFileModel> FileDataList
        {
            get
            {
                return _fileDataList;
            }
            set
            {
                _fileDataList = value;
                // The scan and clean code add and remove rows through this property, so they act
                // on whichever collection is current when they run.
                OnPropertyChanged("FileDataList");
            }
        }
        #endregion 数据定义部分

        /// <summary>
        /// 构造函数
        /// </summary>
        public JailbreakCleanViewModel(IPod ipod)
        {
            //获取Ipod对象
            WindowObjectManage windowObj = WindowObjectManage.CreateInstence();
            // The device comes from the WindowObjectManage singleton; the ipod parameter is only
            // read for its serial number, which later names the configuration folder.
            _ipod = windowObj.GetSelectDevicePodObject();
            if(_ipod != null)
            {
                _serialNumber = ipod.DeviceInfo.SerialNumber;
                if(_ipod.JailbreakFileSystem != null)
                {
                    // _iphone is set only when the pod has a jailbreak file system that returns a
                    // provider; the scan and delete methods all go through _iphone.
                    object provider = _ipod.JailbreakFileSystem.GetProvider();
                    if(provider != null)
                    {
                        // A direct cast, so a provider of another type throws InvalidCastException
                        // here.
                        _iphone = (IPhone)provider;
                    }
                }
            }
        }

        /// <summary>
        /// 验证当前设备是否被越狱
        /// </summary>
        /// <returns></returns>
        public bool VerifyIosIsJailbreak()
        {
            //当前设备的越狱状态默认为false
            bool jailbreakFlag = false;

            //从软件运行内存获取Ipod对象
            if(_ipod == null)
            {
                // When the constructor found no selected device, it is looked up again and cached
                // in _ipod for later calls.
                WindowObjectManage windowObj = WindowObjectManage.CreateInstence();
                _ipod = windowObj.GetSelectDevicePodObject();
            }

            if(_ipod != null)
            {
                // False when no device is selected; otherwise the pod's own IsJailbreaked flag
                // decides.
                jailbreakFlag = _ipod.IsJailbreaked;
            }
            return jailbreakFlag;
        }

        /// <summary>
        /// 读取越狱文件配置文件信息
        /// </summary>
        private List<object> GetReadJailbreakConfigInfo()
        {
            // Returns the device directories to scan and also leaves _configDict holding either
            // the parsed plist or a new dictionary with the defaults. The list starts empty, so a
            // missing file, a read error or a plist without a location entry all lead to the
            // default paths below.
            List<object> pathList = new List<object>();

            //1.配置文件路径节点数组
            //2.根据设备序列化获取路径
            string messagePath = ToolsHelpeView.GetRoamingCatalogue();
            // The configuration lives under the roaming folder, in calriVioConfig and then the
            // serial number. The folder is created even when no plist exists yet.
            string addInPath = System.IO.Path.Combine(messagePath, @"calriVioConfig");
            string machinePath = System.IO.Path.Combine(addInPath, _serialNumber);
            if(!System.IO.Directory.Exists(machinePath))
            {
                System.IO.Directory.CreateDirectory(machinePath);
            }

            //3.根据具体路径验证配置文件是否存在(越狱残留文件配置小节JailbreakScan.plist)
            string path = System.IO.Path.Combine(machinePath, @"JailbreakScan.plist");
            if(System.IO.File.Exists(path))
            {
                object result = null;
                try
                {
                    // A usable plist has a dictionary root whose location key holds a list of path
                    // strings; any exception while reading it is caught and the defaults take
                    // over.
                    result = PListReadWrite.readPlist(path);
                    if(result != null)
                    {
                        //4.将配置文件解析出来的数据存储到Dictionary集合中
                        _configDict = result as Dictionary<string, object>;
                        if(_configDict.ContainsKey("location"))
                        {
                            // Entries stay as objects; the scanner calls ToString on each and
                            // skips null or empty ones.
                            pathList = _configDict["location"] as List<object>;
                        }
                    }
                }
                catch(Exception)
                {
                    result = null;
                }
            }

            //读取出来的路径数量都是零的情况下
            if(pathList.Count == 0)
            {
                //5.配置默认的节点信息
                _configDict = new Dictionary<string, object>();
                // Fallback list: one absolute path and two relative ones, each resolved through
                // _iphone.GetFullPath when scanned. _configDict is rebuilt so it holds a location
                // entry matching what is returned.
                pathList.Add("/private/var/cache/apt/archives/partial");
                pathList.Add(@"var/vm");
                pathList.Add(@"var/spool");
                _configDict.Add("location", pathList);
            }

            //配置文件解析完成
            return pathList;
        }

        /// <summary>
        /// 读取越狱残留文件信息
        /// </summary>
        public void StartReadJailbreakSystemContent()
        {
            //开始扫描时，背景信息图默认显示扫描状态
            VisibleWaitControl = Visibility.Visible;

            //根据配置文件解析数据
            List<object> pathList = GetReadJailbreakConfigInfo();
            // Paths are scanned one after another in list order, since ScanDirectoryInfo is
            // synchronous and runs the whole subtree before returning.
            if(pathList.Count > 0)
            {
                //从后台线程执行扫描操作

                Thread thread = new Thread(new ThreadStart(() =>
                {
                    //来自配置文件中的子目录信息
                    string valuePath = "";

                    foreach(object obj in pathList)
                    {
                        //判断是否取消扫描
                        if(IsCancel)
                        {
                            // Cancel is checked before each configured path; a path already being
                            // walked stops at its own checks.
                            break;
                        }

                        if(obj != null)
                        {
                            valuePath = obj.ToString();
                            if(!string.IsNullOrEmpty(valuePath))
                            {
                                ScanDirectoryInfo(valuePath);
                            }
                        }
                    }

                    //因为要处理渲染处理界面显示的内容，所以放到主线程中来处理
                    if(Application.Current == null)
                    {
                        // During shutdown Application.Current is null, and the thread ends without
                        // touching the UI.
                        return;
                    }

                    //处理扫描出来为空的情形
                    if(FileDataList.Count == 0)
                    {
                        // Invoke blocks the worker until the UI update is done. With no files
                        // found, the wait control switches to the no-data message.
                        Application.Current.Dispatcher.Invoke((Action)delegate ()
                        {
                            //设置界面的三个图片信息
                            SetMessageTipsToWaitControl(false);
                        });
                    }
                    else
                    {
                        // Rows were added with Invoke, so the count read above includes every file
                        // found. Here the list is shown with the summary tips and the wait control
                        // is hidden.
                        Application.Current.Dispatcher.Invoke((Action)delegate ()
                        {
                            //主界面信息处理
                            BaseTipsVisible = Visibility.Visible;
                            ProgressTipsVisible = Visibility.Collapsed;
                            VisibleWaitControl = Visibility.Collapsed;
                        });
                    }
                }));
                // A new Thread is a foreground thread by default, so the process stays alive until
                // the scan finishes or is cancelled.
                thread.Start();
            }
            else
            {
                //设置界面的三个图片信息
                SetMessageTipsToWaitControl(false);
            }
        }

        /// <summary>
        /// 扫描目录信息
        /// </summary>
        /// <param name="scanPath"></param>
        private void ScanDirectoryInfo(string scanPath)
        {
            // Lists one configured directory: files are added to the results at once, while
            // subdirectories are collected and walked by ScanChildDirectoryInfo after this handle
            // is closed. Exceptions are logged, not rethrown, so one bad path does not stop the
            // remaining paths.
            List<IPhoneFileInfo> flFileInfo = null;

            //获取全路径
            string fullPath = _iphone.GetFullPath(scanPath);

            //根据路径信息获取Iphone中的目录
            IntPtr handle = _iphone.GetDirectoryHandle(fullPath);
            // A zero handle means the directory could not be opened; this is only logged at info
            // level.
            if(handle != IntPtr.Zero)
            {
                try
                {
                    //遍历它下面的文件夹和文件
                    string bufffer = _iphone.GetDirectoryBuffer(fullPath, handle);
                    if(!string.IsNullOrEmpty(bufffer))
                    {
                        //找到文件夹下面的文件夹信息集合
                        flFileInfo = new List<IPhoneFileInfo>();
                        // The loop treats each buffer value as an entry name, moves on with
                        // ReadBuffer and ends when it returns null; "." and ".." are skipped so
                        // the walk never revisits the directory or its parent.
                        while(bufffer != null)
                        {
                            if(!bufffer.Equals(".") && !bufffer.Equals(".."))
                            {
                                //取消执行扫描
                                if(IsCancel)
                                {
                                    // Breaking still reaches CloseDirectory below, and
                                    // subdirectories gathered so far are still passed on, where
                                    // each stops at its first entry because of the same flag.
                                    break;
                                }

                                // A null info result is skipped, and entries whose type is neither
                                // file nor directory are ignored.
                                IPhoneFileInfo tempFile = _iphone.GetItemsInDirectoryInfo(fullPath, handle, bufffer);
                                if(tempFile != null)
                                {
                                    //如果它是一个文件
                                    if(tempFile.Type == FileType.file)
                                    {
                                        ScanFileAddUpToList(tempFile);
                                    }
                                    //如果是一个文件夹
                                    if(tempFile.Type == FileType.directory)
                                    {
                                        // Directories are not entered here, so this handle is
                                        // closed before any child handle is opened.
                                        flFileInfo.Add(tempFile);
                                    }
                                }
                            }
                            bufffer = _iphone.ReadBuffer(handle, bufffer, fullPath);
                        }
                    }
                    _iphone.CloseDirectory(handle);

                    //扫描文件夹中的文件
                    ScanChildDirectoryInfo(flFileInfo);
                }
                catch(Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.FatalError);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }

        /// <summary>
        /// 扫描文件夹中的文件
        /// </summary>
        /// <param name="FolderFileInfo"></param>
        private void ScanChildDirectoryInfo(List<IPhoneFileInfo> FolderFileInfo)
        {
            // Walks each collected directory the same way, depth first: files go straight to the
            // results and subdirectories are recursed into after the current handle closes.
            // Example: for a/b/c with one file in c, the call on [a] finds b, recurses on [b],
            // which finds c, recurses on [c], which adds the file. Recursion depth follows the
            // directory depth on the device.
            if(FolderFileInfo != null && FolderFileInfo.Count > 0)
            {
                foreach(IPhoneFileInfo item in FolderFileInfo)
                {
                    // Each item's path is resolved with GetFullPath before opening, as the
                    // top-level paths are.
                    string fullPath = _iphone.GetFullPath(item.Path);
                    IntPtr itemHandle = _iphone.GetDirectoryHandle(fullPath);
                    if(itemHandle != IntPtr.Zero)
                    {
                        // Created before the try so subdirectories gathered before an exception
                        // are still walked afterwards.
                        List<IPhoneFileInfo> itemList = new List<IPhoneFileInfo>();
                        try
                        {
                            string itemBuffer = _iphone.GetDirectoryBuffer(fullPath, itemHandle);
                            if(!string.IsNullOrEmpty(itemBuffer))
                            {
                                while(itemBuffer != null)
                                {
                                    if(!itemBuffer.Equals(".") && !itemBuffer.Equals(".."))
                                    {
                                        //取消执行扫描
                                        if(IsCancel)
                                        {
                                            break;
                                        }

                                        IPhoneFileInfo tempFile = _iphone.GetItemsInDirectoryInfo(fullPath, itemHandle, itemBuffer);
                                        if(tempFile != null)
                                        {
                                            if(tempFile.Type == FileType.file)
                                            {
                                                ScanFileAddUpToList(tempFile);
                                            }

                                            if(tempFile.Type == FileType.directory)
                                            {
                                                itemList.Add(tempFile);
                                            }
                                        }
                                    }
                                    itemBuffer = _iphone.ReadBuffer(itemHandle, itemBuffer, fullPath);
                                }
                            }
                            _iphone.CloseDirectory(itemHandle);
                        }
                        catch(Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.FatalError);
                        }

                        if(itemList != null && itemList.Count > 0)
                        {
                            // Recursion starts only after this directory's handle has been closed.
                            ScanChildDirectoryInfo(itemList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 扫描文件添加到可清理列表中
        /// </summary>
        /// <param name="iphoneFileInfo"></param>
        private void ScanFileAddUpToList(IPhoneFileInfo iphoneFileInfo)
        {
            //将此文件添加到扫描结果集合中
            JailbreakFileModel jailbreakFile = new JailbreakFileModel();
            // New rows start unchecked; the path copied here is the one later passed to ItemExists
            // and DeleteFile.
            jailbreakFile.FileName = iphoneFileInfo.Name;
            jailbreakFile.FilePath = iphoneFileInfo.Path;
            jailbreakFile.FileSize = iphoneFileInfo.Size;

            // During shutdown the file is neither listed nor counted.
            if(Application.Current == null)
            {
                return;
            }

            // Invoke rather than BeginInvoke, so the row is in the collection before the counters
            // change and before the worker reads FileDataList.Count at the end.
            Application.Current.Dispatcher.Invoke((Action)delegate ()
            {
                FileDataList.Add(jailbreakFile);
            });

            //每次获取数据都会影响当前选中条目的总数量和大小
            FileCount++;
            // These grow for every file found even though rows start unchecked. Example: files of
            // 10, 20 and 30 bytes give FileCount 3 and FileSize 60 after the scan;
            // UpdateBaseCheckBoxState later replaces them with the checked totals.
            FileSize += iphoneFileInfo.Size;
        }

        #region 清理操作处理方法

        /// <summary>
        /// 清理命令前置操作
        /// </summary>
        public void CleanCommandMethod()
        {
            // Runs on the UI thread through the command, which is why CleanSystemFile can open
            // dialogs and read the collection without the dispatcher.
            CleanSystemFile();
        }

        /// <summary>
        /// 清理应用软件缓存数据
        /// </summary>
        private void CleanSystemFile()
        {
            // Does nothing when the list is empty or null.
            if(FileDataList != null && FileDataList.Count > 0)
            {
                TipsMessage = LanguageResManager.GetResourceValue("text_id_226");

                //获取可清理列表
                IEnumerable<JailbreakFileModel> tempFileList = FileDataList.Where(f => f.IsChecked == true);
                // Where is lazy; ToList takes a snapshot here so the worker iterates a fixed list
                // while rows are removed from FileDataList.
                List<JailbreakFileModel> JbFileList = null;
                if(tempFileList != null)
                {
                    JbFileList = tempFileList.ToList();
                }

                if(JbFileList != null && JbFileList.Count() > 0)
                {
                    //清理越狱残留数据的操作前置
                    ConfigDataManage cleanManage = ConfigDataManage.CreateInstence();
                    // When this check fails, nothing is deleted and the purchase or upgrade window
                    // opens instead.
                    if(cleanManage.FunctionExecuteVerfiy(FunctionType.Toolbox, VerifyType.Clean))
                    {
                        //进行详细的清理操作
                        CurrCount = 0;
                        // Re-evaluates the lazy query on the live collection; nothing has changed
                        // since the snapshot, so it equals JbFileList.Count. Example: 5 of 8 rows
                        // checked gives TotalCount 5.
                        TotalCount = tempFileList.Count();
                        ProgressTipsVisible = Visibility.Visible;
                        BaseTipsVisible = Visibility.Collapsed;
                        Thread thread = new Thread(new ThreadStart(() =>
                        {
                            CleanCount = JbFileList.Count;
                            CleanSize = JbFileList.Sum(j => j.FileSize);
                            // The resource string is used as a format with CurrCount as argument 0
                            // and TotalCount as argument 1.
                            string messageTips = LanguageResManager.GetResourceValue("text_id_227");
                            foreach(var item in JbFileList)
                            {
                                if(IsCancel)
                                {
                                    // Cancel stops before the next file; files already deleted
                                    // stay deleted and the remaining rows stay listed.
                                    break;
                                }

                                //删除文件
                                if(_iphone.ItemExists(item.FilePath))
                                {
                                    // A path that no longer exists is skipped without error, but
                                    // its counters and row are still updated below as if it had
                                    // been deleted.
                                    _iphone.DeleteFile(item.FilePath);
                                }

                                //更新数据集合
                                CurrCount++;
                                // Example: with FileCount 5 and FileSize 500, handling a 100-byte
                                // file leaves 4 and 400.
                                FileCount--;
                                FileSize -= item.FileSize;

                                // Synchronous per file, so the next deletion waits for the UI
                                // update. IndexOf looks for the snapshot's row object; a negative
                                // index means it is already gone and is skipped.
                                Application.Current.Dispatcher.Invoke((Action)delegate ()
                                {
                                    TipsMessage = string.Format(messageTips, CurrCount, TotalCount);

                                    //删除清理文件数据
                                    int itemIndex = FileDataList.IndexOf(item);
                                    if(itemIndex >= 0)
                                    {
                                        FileDataList.RemoveAt(itemIndex);
                                    }
                                });
                            }

                            //清理应用软件缓存数据完成
                            JbFileList.Clear();

                            if(Application.Current == null)
                            {
                                return;
                            }

                            // After the loop, VerifyIsExistFileItem picks between the finished
                            // state and showing the remaining rows.
                            Application.Current.Dispatcher.Invoke((Action)delegate ()
                            {
                                //主界面信息处理
                                VerifyIsExistFileItem();
                            });
                        }));
                        thread.Start();
                    }
                    else
                    {
                        //升级我们的产品能力
                        ToolsHelpeView.OpenBuyNowOrUpgradeWindow();
                    }
                }
                else
                {
                    //提示用户请选择需要清理的内容
                    string tipsMessage = LanguageResManager.GetResourceValue("text_id_219");
                    // No row is checked: a message dialog opens with ButtonType.NoButton and its
                    // result is ignored.
                    OpenMessageWindow(tipsMessage, ButtonType.NoButton);
                }
            }
        }
        #endregion

        #region 界面显示逻辑处理

        /// <summary>
        /// 弹出对话框消息的方法
        /// </summary>
        /// <param name="MessageTips">提示的消息内容</param>
        /// <param name="buttonType">按钮显示类型一个或两个</param>
        private bool OpenMessageWindow(string MessageTips, ButtonType buttonType)
        {
            // Shows a modal MessageView bound to a new MessageViewModel and returns true only when
            // its DiaResult is true. ShowDialog blocks until the dialog closes, so this runs on
            // the UI thread.
            bool flag = false;

            //在窗体父窗体的中间位置弹出消息窗口
            MessageViewModel messageVM = new MessageViewModel(MessageTips, buttonType);
            MessageView MessageV = new MessageView();
            MessageV.DataContext = messageVM;
            if(_jailbreakWindow != null)
            {
                // With an owner the dialog stays above the jailbreak window; without the window
                // reference it opens unowned.
                MessageV.Owner = _jailbreakWindow;
            }
            MessageV.ShowDialog();

            //获取返回值的结构
            if(messageVM.DiaResult.Value)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 更新基CheckBox状态信息
        /// </summary>
        public void UpdateBaseCheckBoxState()
        {
            // Recomputes the select-all state and totals from the rows' check flags. Example: 4
            // rows with 2 checked of 10 and 30 bytes give BaseChecked false, FileCount 2, FileSize
            // 40; all 4 checked gives BaseChecked true.
            if(FileDataList != null && FileDataList.Count > 0)
            {
                // The lazy query is enumerated again by each Count and Sum call below.
                IEnumerable<JailbreakFileModel> checkedDataList = FileDataList.Where(f => f.IsChecked == true);
                if(checkedDataList != null && checkedDataList.Count() > 0)
                {
                    if(checkedDataList.Count() == FileDataList.Count)
                    {
                        BaseChecked = true;
                    }
                    else
                    {
                        BaseChecked = false;
                    }

                    FileCount = checkedDataList.Count();
                    FileSize = checkedDataList.Sum(f => f.FileSize);
                }
                else
                {
                    BaseChecked = false;
                    FileCount = 0;
                    FileSize = 0;
                }
            }
            else
            {
                BaseChecked = false;
                FileCount = 0;
                FileSize = 0;
            }
            // Runs in every branch, so the selection tips are shown even when nothing is checked.
            UpdateTipsMessageState();
        }

        /// <summary>
        /// 基CheckBox选择方法
        /// </summary>
        /// <param name="isChecked"></param>
        public void BaseCheckBoxMethod(bool isChecked)
        {
            // Applies the select-all checkbox to every row and sets the totals directly rather
            // than calling UpdateBaseCheckBoxState; with no rows only the tips are updated.
            if(FileDataList != null && FileDataList.Count > 0)
            {
                //隐藏掉预估提示信息
                ProgressTipsVisible = Visibility.Collapsed;

                //修改集合数据所有项的选中状态
                foreach(var item in FileDataList)
                {
                    // Each assignment raises IsChecked change notification for that row.
                    item.IsChecked = isChecked;
                }

                if(isChecked == true)
                {
                    // Example: rows of 10, 20 and 30 bytes all checked give FileCount 3 and
                    // FileSize 60; unchecking gives 0 and 0.
                    FileCount = FileDataList.Count();
                    FileSize = FileDataList.Sum(f => f.FileSize);
                }
                else
                {
                    FileCount = 0;
                    FileSize = 0;
                }
            }
            UpdateTipsMessageState();
        }

        /// <summary>
        /// 验证是否已经扫描出来文件缓存数据
        /// </summary>
        /// <returns></returns>
        private void VerifyIsExistFileItem()
        {
            //验证是否已经成功获取
            if(FileDataList.Count == 0)
            {
                // Runs after a clean on the UI thread. An empty list means the finished state: the
                // close button replaces the clean button, totals drop to zero and the wait control
                // shows the completion message.
                BaseTipsVisible = Visibility.Visible;
                ProgressTipsVisible = Visibility.Collapsed;
                CloseBtnVisible = Visibility.Visible;
                CleanBtnVisible = Visibility.Collapsed;

                //配置清理界面数据与显示信息
                FileCount = 0;
                FileSize = 0;

                //设置界面的三个图片信息
                SetMessageTipsToWaitControl(true);
            }
            else
            {
                // Rows remain because the clean was cancelled or some rows were unchecked.
                ProgressTipsVisible = Visibility.Collapsed;
                BaseTipsVisible = Visibility.Visible;

                //配置清理界面数据与显示信息
                if(_jailbreakWindow != null)
                {
                    // Totals are reset to all remaining rows whatever their check state, and only
                    // when the window reference is set.
                    FileCount = FileDataList.Count;
                    FileSize = FileDataList.Sum(f => f.FileSize);
                }
            }
        }
        #endregion

        #region 界面提示工具信息控件的显示和隐藏

        /// <summary>
        /// 设置等待控件上的提示信息
        /// </summary>
        /// <param name="IsComplete">是否获取到结果信息</param>
        private void SetMessageTipsToWaitControl(bool IsComplete)
        {
            //设置页面提示信息的显示
            VisibleWaitControl = Visibility.Visible;
            // Clears the progress text so it does not stay behind the wait control. With WaitVM
            // null only the visibility and text change.
            TipsMessage = "";
            if(WaitVM != null)
            {
                if(IsComplete == true)
                {
                    // True selects the completion message; false selects the no-data message for
                    // the JailbreakClean toolbox view.
                    WaitVM.SetCompleteMessage();
                }
                else
                {
                    WaitVM.SetNoDataMessage(ToolboxViewType.JailbreakClean);
                }
            }
        }

        /// <summary>
        /// 更新提示工具信息的显示和隐藏
        /// </summary>
        private void UpdateTipsMessageState()
        {
            //设置选择需要清理的信息的提示信息显示和隐藏状态
            if(_jailbreakWindow != null)
            {
                // Only ever shows the selectTips element; nothing in this class hides it again.
                _jailbreakWindow.selectTips.Visibility = Visibility.Visible;
            }

        }
        #endregion

        /// <summary>
        /// 复选框点击事件的处理
        /// </summary>
        public void BaseClickMethod()
        {

        }
    }

    /// <summary>
    /// 软件缓存清理信息管理
    /// </summary>
    public class JailbreakFileModel : ViewModelBase
    {
        /// <summary>
        /// 文件的名称
        /// </summary>
        private string _fileName = "";

        /// <summary>
        /// 文件存储的路径
        /// </summary>
        private string _filePath = "";
        /// <summary>
        /// 此文件是否选中
        /// </summary>
        private bool _isChecked = false;

        /// <summary>
        /// 此文件的大小
        /// </summary>
        private Int64 _fileSize = 0;

        /// <summary>
        /// 此文件是否选中
        /// </summary>
        public bool IsChecked
        {
            // The view model filters rows on this flag to choose which files to delete; changing
            // it alone leaves the totals unchanged until UpdateBaseCheckBoxState or
            // BaseCheckBoxMethod runs.
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 文件的名称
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
        /// 文件存储的路径
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                // The device path as reported by the scan, passed unchanged to ItemExists and
                // DeleteFile.
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// 此文件的大小
        /// </summary>
        public Int64 FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                // Copied from IPhoneFileInfo.Size in whatever unit it uses, and summed as Int64
                // into FileSize and CleanSize.
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }
    }
}
