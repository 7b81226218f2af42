/*
 * Builds the list of running-app rows for a detail pane from the parent item's RunningAppList, and
 * keeps the parent's tri-state check and clean totals in step with those rows. CreateInitData
 * rebuilds the rows and gives each one a command that calls ChangeCheckBoxState when it is
 * toggled. That method then updates the parent's count, size and check state. Both methods go
 * through ParentItemVM, so it must be set before CreateInitData runs.
 */
using PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB;
using PhoneCleanView.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PhoneCleanView.ViewModel.Control.Details.System
{
    /// <summary>
    /// ViewModel for Active applications
    /// </summary>
    /// <seealso cref="PhoneCleanView.ViewModel.Control.Details.BaseDetailViewModel" />
    public class ActiveAppsDetailViewModel : BaseDetailViewModel
    {
        /// <summary>The running application data list</summary>
        private ObservableCollection<RunningAppDetailModel> _runningAppDataList = new ObservableCollection<RunningAppDetailModel>();
        /// <summary>The running application list</summary>
        private List<AppInfoModel> _runningAppList;
        /// <summary>
        /// Gets or sets the running application data list.
        /// </summary>
        /// <value>
        /// The running application data list.
        /// </value>
        public ObservableCollection<RunningAppDetailModel> RunningAppDataList
        {
            get { return _runningAppDataList; }
            set
            {
                _runningAppDataList = value;
                OnPropertyChanged("RunningAppDataList");
            }
        }

        /// <summary>
        /// Load app real data from database.
        /// </summary>
        public void CreateInitData()
        {
            if (this.ParentItemVM == null)
            {
                return;
            }

            // A null parent state means a partial selection, so each row keeps its own stored
            // flag. True or false forces every row to match the parent.
            bool? ParentChecked= this.ParentItemVM.IsCheck;

            //Every time refresh Application data.
            if (RunningAppDataList != null && RunningAppDataList.Count > 0)
            {
                // Rows are rebuilt from scratch on every call, so a repeated load does not
                // duplicate apps.
                RunningAppDataList.Clear();
            }

            _runningAppList = this.ParentItemVM.DeviceItemJunk.RunningAppList;
            if (_runningAppList != null && _runningAppList.Count > 0)
            {
                // The flag tells SetShowNoDataBorder whether this scan has any data; the else
                // branch passes false.
                SetShowNoDataBorder(this.ParentItemVM.ScanName, true);
                foreach (var item in _runningAppList)
                {
                    // The row wraps the AppInfoModel, and its IsCheck writes through to
                    // item.IsChecked, so selections reach the shared list.
                    RunningAppDetailModel runningAppItem = new RunningAppDetailModel(item);
                    if (!ParentChecked.HasValue)
                    {
                        runningAppItem.IsCheck = item.IsChecked;
                    }
                    else
                    {
                        runningAppItem.IsCheck = ParentChecked.Value;
                    }
                    runningAppItem.AppSize = item.AppSize;
                    runningAppItem.AppKey = item.AppKey;
                    runningAppItem.AppName = item.AppName;
                    ConvertAppIcon(runningAppItem, item.AppIcons);
                    // The lambda captures this row, so a click recomputes totals for the row that
                    // was toggled.
                    runningAppItem.ClickCleanItemCheck = new RelayCommand((parameter) =>
                    {
                        ChangeCheckBoxState(runningAppItem);
                    }
                    );
                    RunningAppDataList.Add(runningAppItem);
                }
            }
            else
            {
                SetShowNoDataBorder(this.ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Converts the application icon.
        /// </summary>
        /// <param name="RunningAppItem">The runningapp item.</param>
        /// <param name="IconByte">The icon byte.</param>
        private void ConvertAppIcon(RunningAppDetailModel RunningAppItem, byte[] IconByte)
        {
            // Null or empty icon data leaves AppIcon unset instead of calling the image helper.
            if (IconByte!=null && IconByte.Length>0)
            {
                RunningAppItem.AppIcon = ImageHelper.GetUserAppIconBitMap(IconByte);
            }
        }

        /// <summary>
        /// Changes the state of the check box.
        /// </summary>
        /// <param name="fileItemVM">The file item vm.</param>
        public void ChangeCheckBoxState(RunningAppDetailModel fileItemVM)
        {
            // CleanFileCount becomes the number of rows whose IsCheck is currently true.
            int checkedCount = RunningAppDataList.Where(r => r.IsCheck).Count();
            this.ParentItemVM.CleanFileCount = checkedCount;
            // The row's current state decides the direction: unchecked subtracts its AppSize from
            // CleanFileSize, and checked adds it.
            if (!fileItemVM.IsCheck)
            {
                this.ParentItemVM.CleanFileSize -= fileItemVM.AppSize;
            }
            else
            {
                this.ParentItemVM.CleanFileSize += fileItemVM.AppSize;
            }

            var checkFiles = RunningAppDataList.ToList().FindAll(itemFile => itemFile.IsCheck);
             checkedCount = checkFiles != null ? checkFiles.Count() : 0;
            // All checked sets the parent to true, none sets it to false, and anything in between
            // sets it to null. For example, 3 of 5 checked gives null.
            if (checkedCount == RunningAppDataList.Count())
            {
                ParentItemVM.IsCheck = true;             
            }
            else if (checkedCount == 0)
            {
                ParentItemVM.IsCheck = false;
            }
            else if (checkedCount < RunningAppDataList.Count() && checkedCount != 0)
            {
                ParentItemVM.IsCheck = null;
          
            }
        }
    }
}
