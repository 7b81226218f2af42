/*
 * Shows the radio history records found for one scan item as checkable rows and keeps the scan
 * item's clean count in step with the rows the user checks. The constructor stores its inputs and
 * starts a background thread that wraps each history record in a RadioViewModel and adds it to
 * RadioViewModelList through the WPF dispatcher. The select-all and single-row checkbox handlers
 * set the rows' IsChecked and BaseChecked. Both pass the checked rows to UpdateTotalFileInfo,
 * which writes their count into RadioCount and the shared ScanItemModel. BackCommand hands control
 * back to the parent ScanViewModel.
 */
using ImobiePodLib;
using PhoneCleanUI.Command;
using PhoneCleanUI.DataAccess.QuickClean;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public  class iTunesRadioViewModel:ViewModelBase
    {
        /// <summary>
        /// Select-all state: it starts true, and CheckboxSingleMethod sets it true only when every
        /// row is checked.
        /// </summary>
        private bool _baseChecked = true;
        public bool BaseChecked
        {
            get { return _baseChecked; }
            set
            {
                _baseChecked = value;
                OnPropertyChanged("BaseChecked");
            }
        }

        private IPod _ipod;
        private List<RadioHistoryModel> _radioHistoryList;
        private ScanItemModel _scanItem;
        private ScanViewModel _scanvm;

        /// <summary>
        /// After loading this holds the total number of history records; after any checkbox change
        /// it holds the number of checked rows.
        /// </summary>
        private int _radioCount;
        public int RadioCount
        {
            get { return _radioCount; }
            set
            {
                _radioCount = value;
                OnPropertyChanged("RadioCount");
            }
        }

        private string _titleName = "";
        public string TitleName
        {
            get { return _titleName; }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        private ICommand _backCommand;
        public ICommand BackCommand
        {
            get
            {
                // Each read builds a new RelayCommand that ignores its parameter and calls
                // BackScanCompleteView.
                return new RelayCommand(
                    param => BackScanCompleteView());
            }
            set { _backCommand = value; }
        }

        private ObservableCollection<RadioViewModel> _radioViewModelList = new ObservableCollection<RadioViewModel>();
        public ObservableCollection<RadioViewModel> RadioViewModelList
        {
            get { return _radioViewModelList; }
            set
            {
                _radioViewModelList = value;
                OnPropertyChanged("RadioViewModelList");
            }
        }

        /// <summary>
        /// RadioHistoryList may be null or empty; CreateRadioList then adds no rows and RadioCount
        /// stays 0.
        /// </summary>
        public iTunesRadioViewModel(IPod ipod, List<RadioHistoryModel> RadioHistoryList, ScanItemModel itemModel, ScanViewModel scanvm)
        {
            _ipod = ipod;
            _radioHistoryList = RadioHistoryList;
            _scanItem = itemModel;
            _scanvm = scanvm;
            
            TitleName = itemModel.ScanName;
           
            // Rows are built off the UI thread, so the constructor returns before the list is
            // filled and bindings can first see a partial list.
            Thread scanGarbageFileThread = new Thread(() =>
            {
                CreateRadioList();
            });
            scanGarbageFileThread.Start();

        }

        private void CreateRadioList()
        {
            if (_radioHistoryList != null && _radioHistoryList.Count > 0)
            {
                // This is set from the background thread before any row is added, so the count can
                // show ahead of the rows.
                RadioCount = _radioHistoryList.Count;
                foreach (RadioHistoryModel item in _radioHistoryList)
                {
                    RadioViewModel radiovm = new RadioViewModel();
                    radiovm.RadioHistoryItem = item;
                    radiovm.HistoryPK = item.HistoryPK;
                    radiovm.StoreId = item.StoreId;
                    radiovm.TrackID = item.TrackID;
                    radiovm.Album = item.AlbumText;
                    radiovm.Artist = item.ArtistText;
                    radiovm.Title = item.TitleText;
                    radiovm.Date = item.HistoryDate;
                    radiovm.StationName = item.StationName;
                    // The bound ObservableCollection must be changed on the dispatcher thread.
                    // Invoke blocks until each add finishes, so rows appear in the order of the
                    // history list.
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        RadioViewModelList.Add(radiovm);

                    }), new object[] { });
                   
                }
            }
           
        }

        public void CheckBoxAllMethod(bool isChecked)
        {
            // On an empty list nothing changes: BaseChecked, RadioCount and the scan item keep
            // their values.
            if (RadioViewModelList != null && RadioViewModelList.Count > 0)
            {
                foreach (RadioViewModel model in RadioViewModelList)
                {
                    model.IsChecked = isChecked;
                }

                // Checking all passes the whole list, so the count equals the list size;
                // unchecking passes null, which resets the count to zero.
                if (isChecked == true)
                {
                    UpdateTotalFileInfo(RadioViewModelList);

                }
                else
                {
                    UpdateTotalFileInfo(null);
                }

            }
        }

        public void CheckboxSingleMethod()
        {
            if (RadioViewModelList != null && RadioViewModelList.Count > 0)
            {
                // The query is deferred, so each Count() below walks the collection again. For
                // example, with 5 rows of which 3 are checked, BaseChecked becomes false and
                // RadioCount becomes 3; with all 5 checked, BaseChecked becomes true.
                IEnumerable<RadioViewModel> CheckList = from r in RadioViewModelList
                                                    where r.IsChecked == true
                                                    select r;

                if (CheckList != null && CheckList.Count() > 0)
                {
                    if (CheckList.Count() == RadioViewModelList.Count)
                    {
                        BaseChecked = true;
                    }
                    else
                    {
                        BaseChecked = false;
                    }
                                        
                    UpdateTotalFileInfo(CheckList);
                }
                else
                {
                    BaseChecked = false;
                    UpdateTotalFileInfo(null);
                }
            }
            else
            {
                BaseChecked = false;
                UpdateTotalFileInfo(null);
            }
        }

        /// <summary>
        /// A null list and an empty list are handled the same way: both set the counts to zero.
        /// </summary>
        private void UpdateTotalFileInfo(IEnumerable<RadioViewModel> CheckFileList)
        {
            if (CheckFileList != null && CheckFileList.Count() > 0)
            {
                RadioCount = CheckFileList.Count();
                if (_scanItem != null)
                {
                    _scanItem.CleanFileCount = RadioCount;
                    // Radio entries add no size, so the clean size is 0 in both branches.
                    _scanItem.CleanFileSize = 0;
                    _scanItem.FileCountText = string.Format("{0}", RadioCount);
                }

            }
            else
            {
                RadioCount = 0;
                if (_scanItem != null)
                {
                    _scanItem.CleanFileCount = 0;
                    _scanItem.CleanFileSize = 0;
                    _scanItem.FileCountText = string.Format("{0}", "0");
                }
            }
        }
        private void BackScanCompleteView()
        {
            // When no parent scan view model was given, going back does nothing.
            if (_scanvm != null)
            {

                _scanvm.StartAnimation(0);

                _scanvm.StartListTitleBg(700);
            }

        }
    }
}
