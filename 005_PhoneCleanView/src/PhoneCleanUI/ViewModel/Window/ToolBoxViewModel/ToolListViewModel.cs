using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using ImobiePodLib;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A toolbox tool listing items of the device: the list read in the background, its select-all
    /// check box and the wait view's no-data note.
    /// </summary>
    public abstract class ToolListViewModel<T> : ViewModelBase
    {
        protected readonly IPod _ipod;

        protected ToolListViewModel(IPod ipod)
        {
            _ipod = ipod;
        }

        public WaitViewModel WaitVM { get; set; }

        /// <summary>
        /// Get-only, so bindings always see the same collection. Contents are replaced with Clear
        /// and Add on the UI thread.
        /// </summary>
        public ObservableCollection<T> ItemList { get; } = new ObservableCollection<T>();

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        protected abstract bool? IsItemChecked(T item);

        protected abstract void SetItemChecked(T item, bool isChecked);

        public void BaseCheckedMethod(bool isChecked)
        {
            foreach (T item in ItemList)
            {
                SetItemChecked(item, isChecked);
            }
            // Set straight from the argument, without recounting the items.
            IsAllChecked = isChecked;
        }

        public void UpdateBaseCheckbox()
        {
            int checkedCount = ItemList.Count(i => IsItemChecked(i) == true);
            // With 3 of 3 checked the result is true, with 0 it is false, and with 1 of 3 it is
            // null. An empty list gives false.
            IsAllChecked = checkedCount == ItemList.Count && checkedCount > 0 ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        /// <summary>
        /// Fills the list on the UI thread, or shows the no-data note of the tool.
        /// </summary>
        protected void ShowItems(IEnumerable<T> items, ToolboxViewType toolType)
        {
            // Invoke blocks the worker thread until the list is filled, so the items are in place
            // when the read returns.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (T item in items)
                {
                    ItemList.Add(item);
                }
                // Without a WaitVM the list just fills and no wait view changes.
                if (WaitVM != null)
                {
                    if (ItemList.Count == 0)
                    {
                        WaitVM.SetNoDataMessage(toolType);
                    }
                    else
                    {
                        WaitVM.WaitVisible = Visibility.Collapsed;
                    }
                }
            }));
        }

        /// <summary>
        /// Exceptions are logged and swallowed. When one hits before ShowItems, the list and wait
        /// view are left as they were.
        /// </summary>
        protected static void RunInBackground(Action action)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            });
            // A background thread does not keep the process alive when the window closes mid-read.
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
