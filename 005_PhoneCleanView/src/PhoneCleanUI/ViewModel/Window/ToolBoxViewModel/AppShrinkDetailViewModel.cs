/*
 * Holds the item list for one app-shrink group and keeps the group's three-state checkbox in step
 * with it. The constructor copies the supplied items into the bound collection on a background
 * thread. When the group's state is definite, each item is stamped with it, and each Add is
 * marshalled onto the UI dispatcher. After items are toggled, UpdateCheckBoxState works upward,
 * rebuilding the group state and the select-all flag from the items. BaseCheckBoxMethod works
 * downward, pushing one value to every item and to the group.
 */
using PhoneCleanUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    public class AppShrinkDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled one item at a time through the UI dispatcher, because a WPF-bound
        /// ObservableCollection raises its change events on whatever thread changes it.
        /// </summary>
        private ObservableCollection<ShrinkDataModel> _appShrinkDataList = new ObservableCollection<ShrinkDataModel>();
        public ObservableCollection<ShrinkDataModel> AppShrinkDataList
        {
            get { return _appShrinkDataList; }
            set
            {
                _appShrinkDataList = value;
                OnPropertyChanged("AppShrinkDataList");
            }
        }

        private AppShrinkViewModel _appShrinkVM;
        /// <summary>
        /// The group row whose nullable IsChecked works as a three-state checkbox: true when all
        /// items are checked, false when none are, null when some are.
        /// </summary>
        private AppShrinkDataModel _appShrinkItem;

        /// <summary>
        /// Tracks whether every detail item is checked. UpdateCheckBoxState sets it;
        /// BaseCheckBoxMethod does not.
        /// </summary>
        private bool _baseChecked = false;
        public bool BaseChecked
        {
            get { return _baseChecked; }
            set { _baseChecked = value; OnPropertyChanged("BaseChecked"); }
        }

        public AppShrinkDetailViewModel(List<ShrinkDataModel> ShrinkDataList, AppShrinkViewModel AppShrinkVM, AppShrinkDataModel AppShrinkItem)
        {
            this._appShrinkItem = AppShrinkItem;
            _appShrinkVM = AppShrinkVM;
            CreateDetailDataList(ShrinkDataList);
        }

        /// <summary>
        /// Does nothing for a null or empty list. It returns before the copy ends, so
        /// AppShrinkDataList may be only partly filled when it is next read.
        /// </summary>
        void CreateDetailDataList(List<ShrinkDataModel> ShrinkDataList)
        {
            if (ShrinkDataList != null && ShrinkDataList.Count > 0)
            {
                Thread thread = new Thread(new ThreadStart(
                                                  () =>
                                                  {
                                                      foreach (var item in ShrinkDataList)
                                                      {
                                                          //config model checked?
                                                          if (_appShrinkItem.IsChecked != null)
                                                          {
                                                              // A null group state (partly checked) leaves each
                                                              // item's own value unchanged; true or false
                                                              // overrides it.
                                                              item.IsChecked = _appShrinkItem.IsChecked.Value;
                                                          }

                                                          // Invoke blocks the worker until each Add has run,
                                                          // so items appear in the same order as the input
                                                          // list.
                                                          System.Windows.Application.Current.Dispatcher.Invoke(
                                                                                                       new Action(
                                                                                                        () =>
                                                                                                        {
                                                                                                            AppShrinkDataList.Add(item);
                                                                                                        }
                                                                                                       )
                                                                                                      );
                                                      }
                                                  }
                                             )
                                            );
                thread.Start();
            }
        }

        public void UpdateCheckBoxState()
        {
            if (_appShrinkItem == null)
            {
                return;
            }
            // A deferred LINQ query, so each Count() call below walks AppShrinkDataList again.
            var CheckItems = from c in AppShrinkDataList
                             where c.IsChecked == true
                             select c;

            if (CheckItems != null && CheckItems.Count() > 0)
            {
                // Example: with 3 of 3 items checked, BaseChecked and the group become true; with
                // 2 of 3, the group becomes null and BaseChecked false.
                if (CheckItems.Count() == AppShrinkDataList.Count())
                {
                    //set basecheckbox and  group checkbox on.
                    BaseChecked = true;
                    _appShrinkItem.IsChecked = true;
                }
                else
                {
                    if (CheckItems.Count() > 0)
                    {
                        //partly checkbox?
                        _appShrinkItem.IsChecked = null;
                    }
                    else
                    {
                        _appShrinkItem.IsChecked = false;
                    }

                    //set basecheckbox  off.
                    BaseChecked = false;
                }
            }
            else
            {
                //set basecheckbox and group checkbox off.
                BaseChecked = false;
                // Also covers an empty list: zero items make both the select-all flag and the
                // group false.
                _appShrinkItem.IsChecked = false;
            }
        }

        /// <summary>
        /// Acts only when the list has items; with an empty list the group state stays as it was.
        /// It changes items and the group but not BaseChecked.
        /// </summary>
        public void BaseCheckBoxMethod(bool isChecked)
        {
            if (AppShrinkDataList != null && AppShrinkDataList.Count() > 0)
            {
                foreach (var item in AppShrinkDataList)
                {
                    item.IsChecked = isChecked;
                }

                if (_appShrinkItem != null)
                {
                    if (isChecked)
                    {
                        //set group checkbox on.
                        _appShrinkItem.IsChecked = true;
                    }
                    else
                    {
                        //set group checkbox off.
                        _appShrinkItem.IsChecked = false;
                    }
                }
            }
        }
    }
}
