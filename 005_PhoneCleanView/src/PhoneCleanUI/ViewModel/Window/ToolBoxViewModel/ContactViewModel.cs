using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// A contact of the device address book.
    /// </summary>
    public class ContactItemViewModel : ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked { get { return _isChecked; } set { _isChecked = value; OnPropertyChanged("IsChecked"); } }
        public int RowId { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// The contacts tool: lists the contacts of the device address book and deletes the checked
    /// ones from it.
    /// </summary>
    public class ContactViewModel : ViewModelBase
    {
        private const string AddressBookDB = "/Library/AddressBook/AddressBook.sqlitedb";
        private readonly IPod _ipod;
        private string _localDB;

        public ContactViewModel(IPod ipod)
        {
            _ipod = ipod;
        }

        public System.Windows.Window contactWindow;
        public WaitViewModel WaitVM { get; set; }

        public ObservableCollection<ContactItemViewModel> ItemList { get; } = new ObservableCollection<ContactItemViewModel>();

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set { _isAllChecked = value; OnPropertyChanged("IsAllChecked"); }
        }

        private void CheckAll(bool isChecked)
        {
            foreach (ContactItemViewModel item in ItemList)
            {
                item.IsChecked = isChecked;
            }
            IsAllChecked = isChecked;
        }

        private void UpdateAllChecked()
        {
            int checkedCount = ItemList.Count(i => i.IsChecked == true);
            IsAllChecked = checkedCount == ItemList.Count && checkedCount > 0 ? true : (checkedCount == 0 ? (bool?)false : null);
        }

        /// <summary>
        /// Fills the list on the UI thread, or shows the no-data note of the tool.
        /// </summary>
        private void ShowItems(IEnumerable<ContactItemViewModel> items, ToolboxViewType toolType)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ItemList.Clear();
                foreach (ContactItemViewModel item in items)
                {
                    ItemList.Add(item);
                }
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

        private static void RunInBackground(Action action)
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
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// False while the device keeps this data in iCloud, which a clean on the device can't reach.
        /// </summary>
        public bool VerifyDeviceOpeniCloudService()
        {
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            return phone == null || !phone.IsOpeniCloud();
        }

        public void BaseCheckBoxMethod(bool isChecked)
        {
            CheckAll(isChecked);
        }

        public void UpdateBaseCheckBoxState()
        {
            UpdateAllChecked();
        }

        public void CleanViewData()
        {
            ItemList.Clear();
        }

        public void RevealDataMain()
        {
            RunInBackground(() =>
            {
                List<ContactItemViewModel> contacts = new List<ContactItemViewModel>();
                if (_ipod.FileSystem.FileExists(AddressBookDB))
                {
                    _localDB = Path.Combine(ToolsHelpeView.GetTempFolderPath(), "AddressBook.sqlitedb");
                    _ipod.FileSystem.CopyFileFromDevice(AddressBookDB, _localDB);
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _localDB))
                    {
                        conn.Open();
                        using (SQLiteCommand cmd = new SQLiteCommand("SELECT ROWID, First, Last FROM ABPerson", conn))
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                contacts.Add(new ContactItemViewModel { RowId = Convert.ToInt32(reader[0]), DisplayName = (Convert.ToString(reader[1]) + " " + Convert.ToString(reader[2])).Trim() });
                            }
                        }
                    }
                    SQLiteConnection.ClearAllPools();
                }
                ShowItems(contacts, ToolboxViewType.Contact);
            });
        }

        /// <summary>
        /// Deletes the checked contacts and writes the address book back to the device.
        /// </summary>
        public void DeleteCheckedContacts()
        {
            List<ContactItemViewModel> checkedItems = ItemList.Where(i => i.IsChecked).ToList();
            if (checkedItems.Count == 0 || string.IsNullOrEmpty(_localDB) || !File.Exists(_localDB))
            {
                return;
            }
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _localDB))
            {
                conn.Open();
                foreach (ContactItemViewModel item in checkedItems)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM ABPerson WHERE ROWID = @rowId", conn))
                    {
                        cmd.Parameters.AddWithValue("@rowId", item.RowId);
                        cmd.ExecuteNonQuery();
                    }
                    ItemList.Remove(item);
                }
            }
            SQLiteConnection.ClearAllPools();
            _ipod.FileSystem.CopyFileToDevice(_localDB, AddressBookDB);
            UpdateAllChecked();
        }
    }
}
