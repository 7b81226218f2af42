/*
 * Builds the details list for leftover files found by a deep scan, with one row per
 * SurplusFileModel, and keeps the checked file count and size in step with the scan item. The
 * constructor fills FileDataList with checked rows and computes the initial totals.
 * BaseCheckedMethod and OnChanageCheckedMethod update the ticks, and both end in
 * ComputeSurplusFileCountAndSize, which refreshes the display and writes into the shared
 * ScanItemModel. Each row writes its tick into its wrapped scan model, and BackCommand returns
 * control to ScanViewModel.
 */
using PhoneCleanUI.DataAccess.DeepClean.SurplusFiles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// The file list is flat with no parent rows, so the totals count rows directly.
    /// </summary>
    public class SurplusFileViewModel : ViewModelBase
    {
        private Boolean _baseChecked = true;
        private string _titleName = "";
        private string _sizeResult = "0";
        /// <summary>
        /// Stays empty until a positive size is converted, since this constructor sets no resource
        /// unit.
        /// </summary>
        private string _sizeUnitChar = "";

        private List<SurplusFileModel> _surplusFileList;
        /// <summary>
        /// The number of checked rows, not a sum of per-row counts.
        /// </summary>
        private int _totalFileCount;
        private ScanViewModel _scanvm;
        private ObservableCollection<SurplusFileDataModel> _fileDataList = new ObservableCollection<SurplusFileDataModel>();
        private ScanItemModel _scanItem;

        private ICommand _backCommand;

        public Boolean BaseChecked
        {
            get { return _baseChecked; }
            set
            {
                _baseChecked = value;
                OnPropertyChanged("BaseChecked");
            }
        }

        public string TitleName
        {
            get { return _titleName; }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        public string SizeResult
        {
            get { return _sizeResult; }
            set
            {
                _sizeResult = value;
                OnPropertyChanged("SizeResult");
            }
        }

        public string SizeUnitChar
        {
            get { return _sizeUnitChar; }
            set
            {
                _sizeUnitChar = value;
                OnPropertyChanged("SizeUnitChar");
            }
        }

        public int TotalFileCount
        {
            get { return _totalFileCount; }
            set
            {
                _totalFileCount = value;
                OnPropertyChanged("TotalFileCount");
            }
        }

        public ObservableCollection<SurplusFileDataModel> FileDataList
        {
            get { return _fileDataList; }
            set
            {
                _fileDataList = value;
                OnPropertyChanged("FileDataList");
            }
        }

        /// <summary>
        /// The getter builds a new RelayCommand on each read; the command ignores its parameter and
        /// calls BackScanCompleteView.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    BackScanCompleteView();
                });
            }
            set
            {
                _backCommand = value;
            }
        }

        /// <summary>
        /// The scanItem argument must not be null, since ScanName is read at once.
        /// </summary>
        public SurplusFileViewModel(List<SurplusFileModel> SurplusFileList,ScanItemModel scanItem,ScanViewModel scanvm)
        {
            _scanItem = scanItem;
            _scanvm = scanvm;
            _surplusFileList = SurplusFileList;
            this.TitleName = scanItem.ScanName;
            StartLoadSurplusFileViewData();
        }

        private void StartLoadSurplusFileViewData()
        {
            // A null or empty list leaves FileDataList empty and shows "0" with an empty unit.
            if (_surplusFileList != null && _surplusFileList.Count > 0)
            {
                // All rows start checked, so the initial totals cover every file. Example: files
                // of 100, 250 and 650 bytes give count 3, and 1000 bytes are passed to
                // ConvertTotalSize.
                this.TotalFileCount = _surplusFileList.Count;
                long totalSize = _surplusFileList.Sum(s => s.FileSize);
                ConvertTotalSize(totalSize);
                foreach (SurplusFileModel fileModelInfo in _surplusFileList)
                {
                    SurplusFileDataModel fileInfoVM = new SurplusFileDataModel(fileModelInfo);
                    fileInfoVM.FileName = fileModelInfo.FileName;
                    fileInfoVM.FileSize = fileModelInfo.FileSize;
                    FileDataList.Add(fileInfoVM);
                }
            }
        }

        /// <summary>
        /// Applies the header tick to every row, then recounts the whole list or zeroes it through
        /// null; an empty list changes nothing.
        /// </summary>
        public void BaseCheckedMethod(Boolean isChecked)
        {
            if (FileDataList != null && FileDataList.Count > 0)
            {
                foreach (SurplusFileDataModel fileRow in FileDataList)
                {
                    fileRow.IsChecked = isChecked;
                }
                if (isChecked)
                {
                    ComputeSurplusFileCountAndSize(FileDataList);
                }
                else
                {
                    ComputeSurplusFileCountAndSize(null);
                }
            }
        }

        public void OnChanageCheckedMethod()
        {
            if (FileDataList != null && FileDataList.Count > 0)
            {

                // Lazy filter, so each Count and Sum re-reads the current ticks.
                IEnumerable<SurplusFileDataModel> checkEnumerable =  FileDataList.Where(f => f.IsChecked == true);
                // Example: four rows with three ticked gives BaseChecked false and count 3. With
                // none ticked, the empty sequence reaches the zeroing branch of
                // ComputeSurplusFileCountAndSize.
                if (checkEnumerable.Count() == FileDataList.Count)
                {
                    this.BaseChecked = true;
                }
                else
                {
                    this.BaseChecked = false;
                }
                ComputeSurplusFileCountAndSize(checkEnumerable);
            }
        }

        /// <summary>
        /// A positive size is split by FileSizeConvert into number and unit text through ref; zero
        /// gives "0" with an empty unit.
        /// </summary>
        private void ConvertTotalSize(long totalSize)
        {
            if (totalSize > 0)
            {
                string sizeResult = "";
                string sizeChar = "";
                ToolsHelpeView.FileSizeConvert(totalSize, 2, ref sizeResult, ref sizeChar);
                this.SizeResult = sizeResult;
                this.SizeUnitChar = sizeChar;
            }
            else
            {
                this.SizeResult = "0";
                this.SizeUnitChar = "";
            }
        }


        /// <summary>
        /// Counts the rows and sums FileSize, or resets both to 0 for null or empty input. The scan
        /// item then gets the raw byte total, the count, and the count as text.
        /// </summary>
        private void ComputeSurplusFileCountAndSize(IEnumerable<SurplusFileDataModel> ComputeEnumerable)
        {
            long totalSize = 0;
            if (ComputeEnumerable != null && ComputeEnumerable.Count() > 0)
            {
                this.TotalFileCount = ComputeEnumerable.Count();
                totalSize = ComputeEnumerable.Sum(c => c.FileSize);
                ConvertTotalSize(totalSize);
            }
            else
            {
                this.TotalFileCount = 0;
                ConvertTotalSize(0);
            }
            if (_scanItem != null)
            {
                _scanItem.CleanFileSize = totalSize;
                _scanItem.CleanFileCount = TotalFileCount;
                _scanItem.FileCountText = TotalFileCount.ToString();
            }
        }

        /// <summary>
        /// 返回完扫描信息
        /// </summary>
        private void BackScanCompleteView()
        {
            // Without a scan view model the back command does nothing.
            if (_scanvm != null)
            {
                _scanvm.StartAnimation(0);
                _scanvm.StartListTitleBg(700);
            }
        }
        
    }

    /// <summary>
    /// One file row; IsChecked writes through to the wrapped model, so surplusFileItem must not be
    /// null.
    /// </summary>
    public class SurplusFileDataModel : ViewModelBase
    {
        private SurplusFileModel _surplusFileItem;
        /// <summary>
        /// Rows start checked, matching the header default.
        /// </summary>
        private Boolean _isChecked = true;
        private string _fileName = "";
        private long _fileSize;
        public SurplusFileDataModel(SurplusFileModel surplusFileItem)
        {
            _surplusFileItem = surplusFileItem;
        }

        public Boolean IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                _surplusFileItem.IsChecked = _isChecked;
                OnPropertyChanged("IsChecked");
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
                OnPropertyChanged("FileSize");
            }
        }
    }
}
