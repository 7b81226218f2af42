/*
 * Backs a details view that lists browser history entries found by a scan. The constructor turns
 * each HistoryDataModel into a SafariHistoryDataViewModel row in a bound observable collection and
 * turns on a header checkbox. When rows or the header change, the checked set goes to
 * ComputCleanHistoryInfo. That method writes the count into the shared ScanItemModel as the number
 * of items to clean, with the size always set to zero. BackCommand asks the owning ScanViewModel
 * to start its return animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PhoneCleanUI.Command;
using System.Collections.Concurrent;


namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class SafariHistoryViewModel : ViewModelBase
    {
        /// <summary>
        /// Rows are added to this instance, so the view updates through the collection's own
        /// notifications; the setter's notice matters only when the whole collection is replaced.
        /// </summary>
        private ObservableCollection<SafariHistoryDataViewModel> _safariHistoryDataList = new ObservableCollection<SafariHistoryDataViewModel>();

        public ObservableCollection<SafariHistoryDataViewModel> SafariHistoryDataList
        {
            get
            {
                return _safariHistoryDataList;
            }
            set
            {
                _safariHistoryDataList = value;
                OnPropertyChanged("SafariHistoryDataList");
            }
        }

        private List<HistoryDataModel> _historyDataList;
        private ScanItemModel _scanItemModel;

        private string _titleName = "";

        private bool _baseChecked;
        private int _historyCount;

        private ScanViewModel _scanvm;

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
        public int HistoryCount
        {
            get
            {
                return _historyCount;
            }
            set
            {
                _historyCount = value;
                OnPropertyChanged("HistoryCount");
            }
        }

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
        /// The title and the rows are built only when scanItemModel is non-null. Otherwise the list
        /// stays empty and HistoryCount stays 0. A null or empty historyDataList also leaves the
        /// list empty.
        /// </summary>
        public SafariHistoryViewModel(List<HistoryDataModel> historyDataList, ScanItemModel scanItemModel, ScanViewModel scanvm)
        {
            _historyDataList = historyDataList;
            _scanItemModel = scanItemModel;
            _scanvm = scanvm;
            if (_scanItemModel != null)
            {
                TitleName = _scanItemModel.ScanName;
            }

            if (_scanItemModel != null)
            {
                CreateSafariHistoryDataCollection();
            }
        }

        #region CreateItems
        private void CreateSafariHistoryDataCollection()
        {
            if (_historyDataList != null && _historyDataList.Count > 0)
            {
                // The header starts checked and the count covers every entry, whatever each item's
                // own IsChecked is, until UpdateBaseCheckBoxState or BaseCheckedMethod recomputes
                // them.
                BaseChecked = true;
                HistoryCount = _historyDataList.Count;

                foreach (HistoryDataModel item in _historyDataList)
                {
                    // The source item goes to the constructor, and its fields are also copied onto
                    // the row's properties.
                    SafariHistoryDataViewModel keyviewModel = new SafariHistoryDataViewModel(item);
                    keyviewModel.KeyID = item.KeyId;
                    keyviewModel.IsChecked = item.IsChecked;
                    keyviewModel.LastVisitedDate = item.LastVisitedDate;
                    keyviewModel.Title = item.Title;
                    keyviewModel.VisitURL = item.VisitURL;
                    keyviewModel.VisitCount = item.VisitCount;

                    SafariHistoryDataList.Add(keyviewModel);
                }
            }
        }

        #endregion

        #region BaseCheck

        public void UpdateBaseCheckBoxState()
        {
            // This is a deferred query, so it runs again for each Count() call and again inside
            // ComputCleanHistoryInfo.
            var historyEntities = SafariHistoryDataList.Where(s => s.IsChecked);

            // The header is checked only when every row is checked. For example, 3 of 5 checked
            // gives BaseChecked false and HistoryCount 3. An empty list yields no matches, so the
            // header is unchecked.
            if (historyEntities != null && historyEntities.Count() > 0)
            {
                if (historyEntities.Count() == SafariHistoryDataList.Count)
                {
                    BaseChecked = true;
                }
                else
                {
                    BaseChecked = false;
                }
            }
            else
            {
                BaseChecked = false;
            }

            ComputCleanHistoryInfo(historyEntities);
        }

        /// <summary>
        /// Sets every row to the header's state, then recomputes. True passes the whole list, so
        /// the count equals the list size; false passes null, so the count is 0. On an empty list
        /// nothing changes.
        /// </summary>
        public void BaseCheckedMethod(bool IsChecked)
        {
            if (SafariHistoryDataList != null && SafariHistoryDataList.Count > 0)
            {
                foreach (SafariHistoryDataViewModel history in SafariHistoryDataList)
                {
                    history.IsChecked = IsChecked;
                }
                if (IsChecked)
                {
                    ComputCleanHistoryInfo(SafariHistoryDataList);
                }
                else
                {
                    ComputCleanHistoryInfo(null);
                }
            }
        }

        public void ComputCleanHistoryInfo( IEnumerable<SafariHistoryDataViewModel> HistoryDataList)
        {
            // Without a scan item there is nothing to report to, so HistoryCount is left
            // unchanged.
            if (_scanItemModel == null)
            {
                return;
            }

            // A null or empty sequence counts as 0 entries.
            if (HistoryDataList != null && HistoryDataList.Count() > 0)
            {
                HistoryCount = HistoryDataList.Count();
            }
            else 
            {
                HistoryCount = 0;
            }

            if (_scanItemModel != null)
            {
                _scanItemModel.CleanFileCount = HistoryCount;
                // The size is always reset to 0; only the count and its text follow the selection.
                _scanItemModel.CleanFileSize = 0;
                _scanItemModel.FileCountText = HistoryCount.ToString();
            }
        }

        #endregion

        #region Icommand

        private ICommand _backCommand;
        public ICommand BackCommand
        {
            get
            {
                // Each read builds a new RelayCommand that ignores its parameter.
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

        private void BackScanCompleteView()
        {
            // Runs only when a ScanViewModel was supplied, and calls its two animation starters in
            // this order.
            if (_scanvm != null)
            {
                _scanvm.StartAnimation(0);
                _scanvm.StartListTitleBg(700);
            }
        }

        #endregion
    }
}
