/*
 * Builds and maintains the file list shown for one scan item, and keeps the selected-file count
 * and size in step with the ticks. The constructor hands the item's files to a worker thread. That
 * thread sorts them by size, largest first, wraps each one in a FileDataViewModel and adds it to
 * FileDataList through the UI dispatcher, then sets the totals on the UI thread. Later tick
 * changes arrive through SelectAllOrUnSelectFileDataList or ComputeListIsCheckCount. Both feed
 * UpdateTotalFileInfo, which formats the size and copies the count and size into the
 * ScanItemModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ImobiePodLib;

using PhoneCleanUI.Command;
using PhoneCleanUI.Model;
using PhoneCleanUI.Utilities;
namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// 扫描明细界面数据绑定模型类
    /// </summary>
    public class UsuallyDetailViewModel : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// 设备实例POD对象
        /// </summary>
        private IPod _ipod;
        /// <summary>
        /// 扫描界面模型对象
        /// </summary>
        private ScanViewModel _scanvm;
        /// <summary>
        /// 扫描视图项模型
        /// </summary>
        private ScanItemModel _scanitem;
        /// <summary>
        /// 扫描结果列表
        /// </summary>
        private List<ScanFileInfo> _fileList;
        /// <summary>
        /// 是否全选
        /// </summary>
        private bool _isAllCheck = true;
        /// <summary>
        /// 扫描文件总数
        /// </summary>
        private int _selectCount = 0;
        /// <summary>
        /// 扫描文件的总大小
        /// </summary>
        private long _totalSize = 0;
        /// <summary>
        /// 扫描文件占用空间大小
        /// </summary>
        private string _sizeResult = "0";
        /// <summary>
        /// 扫描文件占用空间大小单位
        /// </summary>
        private string _sizeUnitChar = "";
        /// <summary>
        /// 路径排序方向
        /// </summary>
        private SortDirection _pathDirection = SortDirection.Ascending;
        /// <summary>
        /// 空间排序方向
        /// </summary>
        private SortDirection _sizeDirection = SortDirection.Descending;
        /// <summary>
        /// 扫描界面顶部标题
        /// </summary>
        private string _titleName = "";
        /// <summary>
        /// 扫描界面数据绑定列表
        /// </summary>
        private ObservableCollection<FileDataViewModel> _fileDataList = new ObservableCollection<FileDataViewModel>();
        #endregion

        #region 属性
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsAllCheck
        {
            get
            {
                return _isAllCheck;
            }
            set
            {
                _isAllCheck = value;
                OnPropertyChanged("IsAllCheck");
            }
        }
        /// <summary>
        /// 扫描文件总数
        /// </summary>
        public int SelectCount
        {
            get
            {
                return _selectCount;
            }
            set
            {
                _selectCount = value;
                OnPropertyChanged("SelectCount");
            }
        }
        /// <summary>
        /// 扫描文件的总大小
        /// </summary>
        public long TotalSize
        {
            get
            {
                return _totalSize;
            }
            set
            {
                _totalSize = value;
                OnPropertyChanged("TotalSize");
            }
        }
        /// <summary>
        /// 扫描文件占用空间大小
        /// </summary>
        public string SizeResult
        {
            get
            {
                return _sizeResult;
            }
            set
            {
                _sizeResult = value;
                OnPropertyChanged("SizeResult");
            }
        }
        /// <summary>
        /// 扫描文件占用空间大小单位
        /// </summary>
        public string SizeUnitChar
        {
            get
            {
                return _sizeUnitChar;
            }
            set
            {
                _sizeUnitChar = value;
                OnPropertyChanged("SizeUnitChar");
            }
        }
        /// <summary>
        /// 路径排序方向
        /// </summary>
        public SortDirection PathDirection
        {
            get
            {
                return _pathDirection;
            }
            set
            {
                _pathDirection = value;
                OnPropertyChanged("PathDirection");
            }
        }
        /// <summary>
        /// 空间排序方向
        /// </summary>
        public SortDirection SizeDirection
        {

            get
            {
                return _sizeDirection;
            }
            set
            {
                _sizeDirection = value;
                OnPropertyChanged("SizeDirection");
            }
        }
        /// <summary>
        /// 扫描界面顶部标题
        /// </summary>
        public string TitleName
        {
            get
            {
                return _titleName;
            }
            set
            { 
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }
        /// <summary>
        /// 扫描界面数据绑定列表
        /// </summary>
        public ObservableCollection<FileDataViewModel> FileDataList
        {
            get
            {
                return _fileDataList;
            }
            set
            {
                _fileDataList = value;
                OnPropertyChanged("FileDataList");
            }
        }
        /// <summary>
        /// 返回操作命令
        /// </summary>
        private ICommand _backCommand;
        /// <summary>
        /// 返回操作命令
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                // Each read returns a new RelayCommand that calls BackScanCompleteView.
                return new RelayCommand(param => BackScanCompleteView());
            }
            set
            {
                _backCommand = value;
            }
        }
        #endregion

        #region 构造方法
        public UsuallyDetailViewModel(IPod ipod, List<ScanFileInfo> FileList,ScanViewModel scanvm,ScanItemModel scanitem )
        {
            // scanitem must not be null, because its ScanName is read right after these
            // assignments. FileList is kept by reference, so the caller's list and this view model
            // share one object.
            _ipod = ipod;_scanvm = scanvm;_scanitem = scanitem;_fileList = FileList;
            //扫描界面顶部标题
            TitleName = _scanitem.ScanName;
            //设置扫描文件占用空间大小单位
            SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1");
            // With a null or empty list no thread starts. FileDataList then stays empty and the
            // totals keep their defaults: count 0, size "0" and the size_id_1 unit text.
            if (_fileList != null && _fileList.Count>0)
            {
                // A new Thread is a foreground thread by default, so the process stays alive until
                // the build loop finishes. Its changes to the bound collection go through
                // Dispatcher.Invoke so they run on the UI thread.
                Thread thread = new Thread(() =>
                {
                    // OrderByDescending builds a new list, so rows appear largest first while
                    // _fileList keeps its own order. For example, sizes 10, 300 and 50 are shown
                    // as 300, 50, 10.
                    List<ScanFileInfo> sourceList = _fileList.OrderByDescending(a => a.FileSize).ToList();
                    CreateFileDataList(sourceList);
                });
                thread.Start();
            }
        }
        #endregion

        #region 查找创建界面数据List
        /// <summary>
        /// 查找创建界面数据List
        /// </summary>
        private void CreateFileDataList(List<ScanFileInfo> FileList)
        {
            // Collects every built row, whatever its IsCheck value, so the totals are computed
            // once at the end instead of once per row.
            List<FileDataViewModel> CheckFileDataList = new List<FileDataViewModel>();
            foreach (ScanFileInfo fileInfo in FileList)
            {
                FileDataViewModel detailFileVm = new FileDataViewModel(fileInfo);
                detailFileVm.FileName = fileInfo.FileName;
                detailFileVm.FilePath = fileInfo.FilePath;
                detailFileVm.FileSize = fileInfo.FileSize;
                detailFileVm.IsSuspect = fileInfo.IsSuspect;
                detailFileVm.IsCheck = fileInfo.IsCheck;
                CheckFileDataList.Add(detailFileVm);
                // Incremented on the worker thread as each row is built. UpdateTotalFileInfo later
                // overwrites it with the final count.
                SelectCount += 1;
                // Invoke is synchronous, so the worker waits until the UI thread has added this
                // row before it builds the next one, and rows arrive in sorted order.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    FileDataList.Add(detailFileVm);
                    
                }));
            }
            // Runs on the UI thread after the last row has been added. Count and Sum are read from
            // the local list before it is cleared, so clearing it does not change the totals.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                UpdateTotalFileInfo(CheckFileDataList);
                CheckFileDataList.Clear();
            }));
        }
        #endregion

        #region 清理文件列表
        /// <summary>
        /// 清理文件列表
        /// </summary>
        private void CleanFileList()
        {
            // Clears the list passed to the constructor, which is the same object the caller
            // holds, and then empties the bound rows.
            if (_fileList != null && _fileList.Count>0)
            {
                _fileList.Clear();
            }
            if (FileDataList!=null && FileDataList.Count>0)
            {
                FileDataList.Clear();
            }
        }
        #endregion

        #region 返回扫描结果完成视图界面
        /// <summary>
        /// 返回扫描结果完成视图界面
        /// </summary>
        private void BackScanCompleteView()
        {
            // Returns to the scan-complete view by calling StartAnimation and then
            // StartListTitleBg on the scan view model, in that order. Without a scan view model
            // nothing happens.
            if (_scanvm != null)
            {
                //显示扫描完成视图界面
                _scanvm.StartAnimation(0);
                //启动展开标题界面背景动画
                _scanvm.StartListTitleBg(700);
            }
        } 
        #endregion

        #region 选择或取消选择全部文件夹中的文件，并同时更行文件统计计算
        /// <summary>
        /// 选择或取消选择全部文件夹中的文件，并同时更行文件统计计算
        /// </summary>
        /// <param name="IsCheck"></param>
        public void SelectAllOrUnSelectFileDataList(CheckBox checkbox,bool IsCheck)
        {
            // Each IsCheck assignment also updates the wrapped ScanFileInfo. Afterwards the totals
            // cover every row when checking, or are reset to zero when unchecking.
            if (FileDataList != null && FileDataList.Count > 0)
            {
                foreach (FileDataViewModel fileVm in FileDataList)
                {                    
                    fileVm.IsCheck = IsCheck;
                }
                if (IsCheck)
                {
                    UpdateTotalFileInfo(FileDataList);
                }
                else
                {
                    UpdateTotalFileInfo(null);
                }
            }
            // Re-enables the checkbox even when the list is empty, so the caller must pass a
            // non-null checkbox.
            checkbox.IsEnabled = true;
        } 
        #endregion

        #region 计算FileDataList列表中IsCheck=true的个数,并同时计算总的文件大小
        /// <summary>
        /// 计算FileDataList列表中IsCheck=true的个数,并同时计算总的文件大小
        /// </summary>
        public void ComputeListIsCheckCount()
        {
            // An empty list leaves IsAllCheck and the totals unchanged.
            if (FileDataList.Count > 0)
            {
                // Where is deferred, so each Count() below, and the Count and Sum inside
                // UpdateTotalFileInfo, scans FileDataList again.
                IEnumerable<FileDataViewModel> checkResult = FileDataList.Where(f => f.IsCheck);
                if (checkResult != null && checkResult.Count() > 0)
                {
                    // IsAllCheck is true only when every row is ticked. For example, 3 of 5 ticked
                    // gives false, a count of 3 and the summed size of those three rows, while 0
                    // of 5 gives false and zero totals.
                    if (checkResult.Count() == FileDataList.Count())
                    {
                        IsAllCheck = true;
                    }
                    else if (checkResult.Count() > 0)
                    {
                        IsAllCheck = false;
                    }
                    else
                    {
                        IsAllCheck = false;
                    }
                }
                else
                {
                    IsAllCheck = false;
                }
                UpdateTotalFileInfo(checkResult);
            }
        }
        #endregion

        #region 更行数据界面上的扫描结果文件统计信息
        /// <summary>
        /// 更行数据界面上的扫描结果文件统计信息
        /// </summary>
        private void UpdateTotalFileInfo(IEnumerable<FileDataViewModel> CheckFileList)
        {
            // A null or empty sequence resets the count and size to zero and the unit text to
            // size_id_1, and also zeroes the scan item's count and size.
            if (CheckFileList != null && CheckFileList.Count() > 0)
            {
                SelectCount = CheckFileList.Count();
                TotalSize = CheckFileList.Sum(a=>a.FileSize);
                string strSize = "";
                string strUnit = "";
                // FileSizeConvert fills the display number and the unit text through the two ref
                // strings, working from TotalSize. The 2 is passed through as given.
                ToolsHelpeView.FileSizeConvert(TotalSize, 2, ref strSize, ref strUnit);
                SizeResult = strSize;
                SizeUnitChar = strUnit;
                //更行扫描项目的清理文件数统计
                UpdateScanItemCleanFileCount(SelectCount, TotalSize);
            }
            else
            {
                SelectCount = 0;
                TotalSize = 0;
                SizeResult = "0";
                SizeUnitChar = LanguageResManager.GetResourceValue("size_id_1");
                //更行扫描项目的清理文件数统计
                UpdateScanItemCleanFileCount(0, 0);
            }
        }
        /// <summary>
        /// 更行扫描项目的清理文件数统计
        /// </summary>
        /// <param name="cleanFileCount"></param>
        /// <param name="cleanFileSize"></param>
        private void UpdateScanItemCleanFileCount(int cleanFileCount,long cleanFileSize)
        {
            // Copies the current selection into the scan item this list was opened for.
            // FileCountText holds the count as decimal text, so a count of 12 becomes "12".
            if (_scanitem != null)
            {
                _scanitem.CleanFileCount = cleanFileCount;
                _scanitem.CleanFileSize = cleanFileSize;
                //文件项统计文本
                _scanitem.FileCountText = cleanFileCount.ToString();
            }
        }
        #endregion
    }
}
