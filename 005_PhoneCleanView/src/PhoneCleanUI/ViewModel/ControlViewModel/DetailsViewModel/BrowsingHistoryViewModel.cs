/*
 * Builds the browsing-history rows shown for one scan item from its suspend states, keeps a
 * select-all checkbox and the count of selected rows in step with those rows, and writes that
 * count back to the scan item. The constructor flattens every page entry of every suspend state
 * into BrowsingHistoryInfoList. BaseCheckedMethod sets all rows from the select-all box, while
 * UpdateBaseCheckBoxState derives the box from the rows; both recount through
 * ComputeCleanHistoryCount. BackCommand returns to the scan-complete view through the
 * ScanViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    /// <summary>
    /// 浏览器历史记录详细视图模型
    /// </summary>
    public class BrowsingHistoryViewModel : ViewModelBase
    {
        /// <summary>
        /// 历史记录实体集
        /// </summary>
        private List<SuspendStateModel> _suspendStateList;
        /// <summary>
        /// 扫描项实体
        /// </summary>
        private ScanItemModel _scanItemModel;
        /// <summary>
        /// 扫描流程界面视图模型
        /// </summary>
        private ScanViewModel _scanvm;

        private string _titleName = "";
        /// <summary>
        /// 标题名称
        /// </summary>
        public string TitleName
        {
            get { return _titleName; }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        public BrowsingHistoryViewModel(List<SuspendStateModel> suspendStateList, ScanItemModel scanItemModel, ScanViewModel scanvm)
        {
            this._suspendStateList = suspendStateList;
            this._scanItemModel = scanItemModel;
            this._scanvm = scanvm;
            // The select-all box starts checked whatever the rows' initial states are;
            // UpdateBaseCheckBoxState reconciles it when called.
            this.BaseChecked = true;
            this.TitleName = _scanItemModel.ScanName;

            // Rows are built only when a scan item was given; a null or empty suspend-state list
            // leaves the collection empty and HistoryCount at zero.
            if (this._scanItemModel != null)
            {
                CreateBrowsingHistoryViewModel();
            }
        }

        private bool _baseChecked;
        /// <summary>
        /// 全选CheckBox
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
                this.OnPropertyChanged("BaseChecked");
            }
        }

        private ObservableCollection<BrowsingHistoryInfo> _browsingHistoryInfoList = new ObservableCollection<BrowsingHistoryInfo>();
        /// <summary>
        /// 浏览记录详细集
        /// </summary>
        public ObservableCollection<BrowsingHistoryInfo> BrowsingHistoryInfoList
        {
            get { return _browsingHistoryInfoList; }
            set
            {
                _browsingHistoryInfoList = value;
                this.OnPropertyChanged("BrowsingHistoryInfoList");
            }
        }

        private int _historyCount;
        /// <summary>
        /// 当前浏览记录数量
        /// </summary>
        public int HistoryCount
        {
            get { return _historyCount; }
            set
            {
                _historyCount = value;
                this.OnPropertyChanged("HistoryCount");
            }
        }

        /// <summary>
        /// 创建浏览记录详细数据集
        /// </summary>
        private void CreateBrowsingHistoryViewModel()
        {
            if (this._suspendStateList != null && this._suspendStateList.Count > 0)
            {
                foreach (SuspendStateModel suspend in this._suspendStateList)
                {
                    CreateChildBrowsingHistoryInfo(suspend);
                }
            }
        }

        /// <summary>
        /// 创建单条浏览记录详细实体
        /// </summary>
        /// <param name="SuspendStateItem"></param>
        private void CreateChildBrowsingHistoryInfo(SuspendStateModel SuspendStateItem)
        {
            if (SuspendStateItem == null)
                return;

            List<PageEntriesList> PageEntries = SuspendStateItem.PageEntriesList;

            if (PageEntries != null && PageEntries.Count > 0)
            {
                // During construction HistoryCount accumulates the number of entries across all
                // suspend states; later calls to ComputeCleanHistoryCount replace it with the
                // selected count.
                this.HistoryCount += PageEntries.Count;

                foreach (PageEntriesList node in PageEntries)
                {
                    BrowsingHistoryInfo info = new BrowsingHistoryInfo();
                    // Every row takes the check state of its suspend state, and a null value there
                    // throws. IsChecked is assigned before PageEntries, so this first value is not
                    // copied into node.
                    info.IsChecked = SuspendStateItem.IsChecked.Value;
                    info.ForwardURL = node.ForwardURL;
                    info.Title = node.Title;
                    info.PageEntries = node;
                    this.BrowsingHistoryInfoList.Add(info);
                }
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public void BaseCheckedMethod(bool isChecked)
        {
            // Setting every row also pushes the state into each row's entry; the count becomes the
            // full row count or zero. Example: checking all of 5 rows gives HistoryCount 5. An
            // empty list changes nothing, including the count.
            if (this.BrowsingHistoryInfoList != null && BrowsingHistoryInfoList.Count > 0)
            {
                foreach (BrowsingHistoryInfo info in this.BrowsingHistoryInfoList)
                {
                    info.IsChecked = isChecked;
                }

                if (isChecked == true)
                {
                    this.ComputeCleanHistoryCount(this.BrowsingHistoryInfoList);
                }
                else
                {
                    this.ComputeCleanHistoryCount(null);
                }
            }
        }

        public void UpdateBaseCheckBoxState()
        {
            if (this.BrowsingHistoryInfoList != null && this.BrowsingHistoryInfoList.Count > 0)
            {
                // Example: 3 of 5 rows checked gives BaseChecked false and a count of 3; 5 of 5
                // gives true and 5. The Where query is lazy, so each Count() walks the rows again.
                IEnumerable<BrowsingHistoryInfo> browsingHistoryInfoList = this.BrowsingHistoryInfoList.Where(info => info.IsChecked);

                if (browsingHistoryInfoList != null && browsingHistoryInfoList.Count() > 0)
                {
                    if (browsingHistoryInfoList.Count() == this.BrowsingHistoryInfoList.Count)
                    {
                        this.BaseChecked = true;
                    }
                    else
                    {
                        this.BaseChecked = false;
                    }
                }
                else
                {
                    this.BaseChecked = false;
                }
                this.ComputeCleanHistoryCount(browsingHistoryInfoList);
            }
            else
            {
                this.ComputeCleanHistoryCount(null);
            }
        }

        /// <summary>
        /// 计算浏览记录总数
        /// </summary>
        /// <param name="CheckHistoryList"></param>
        public void ComputeCleanHistoryCount(IEnumerable<BrowsingHistoryInfo> CheckHistoryList)
        {
            // A null or empty sequence sets the count to zero.
            if (CheckHistoryList != null && CheckHistoryList.Count() > 0)
            {
                this.HistoryCount = CheckHistoryList.Count();
            }
            else
            {
                this.HistoryCount = 0;
            }
            // The scan item gets the count both as a number and as text, and its clean size is set
            // to zero.
            if (this._scanItemModel != null)
            {
                this._scanItemModel.CleanFileCount = this.HistoryCount;
                this._scanItemModel.FileCountText = this.HistoryCount.ToString();
                this._scanItemModel.CleanFileSize = 0;
            }
        }

        private ICommand _backCommand;
        /// <summary>
        /// 返回按钮
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                // Each read builds a new command that calls BackScanCompleteView.
                return new Command.RelayCommand(new Action<object>(
                    delegate(object param)
                    {
                        this.BackScanCompleteView();
                    }));
            }
            set
            {
                _backCommand = value;
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        private void BackScanCompleteView()
        {
            //还原到扫描完成视图            
            if (this._scanvm != null)
            {
                // Starts the scan view's animation with 0 and its list title background with 0.7 *
                // 1000 = 700.
                _scanvm.StartAnimation(0);
                _scanvm.StartListTitleBg(0.7 * 1000);
            }
        }
    }
}
