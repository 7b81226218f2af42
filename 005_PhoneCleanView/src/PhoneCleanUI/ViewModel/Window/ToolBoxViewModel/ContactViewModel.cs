using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;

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
    public class ContactViewModel : ToolListViewModel<ContactItemViewModel>
    {
        /// <summary>
        /// Device path of the address book. It is read and edited in a local copy, and written back
        /// only by DeleteCheckedContacts.
        /// </summary>
        private const string AddressBookDB = "/Library/AddressBook/AddressBook.sqlitedb";
        /// <summary>
        /// Set only when RevealDataMain found and copied the address book. Until then
        /// DeleteCheckedContacts does nothing.
        /// </summary>
        private string _localDB;

        public ContactViewModel(IPod ipod)
            : base(ipod)
        {
        }

        public System.Windows.Window contactWindow;

        protected override bool? IsItemChecked(ContactItemViewModel item)
        {
            return item.IsChecked;
        }

        protected override void SetItemChecked(ContactItemViewModel item, bool isChecked)
        {
            item.IsChecked = isChecked;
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
            BaseCheckedMethod(isChecked);
        }

        public void UpdateBaseCheckBoxState()
        {
            UpdateBaseCheckbox();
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
                    // The SQLite library opens only local files, so the device file is copied to
                    // the temp folder first. Each read overwrites the previous copy.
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
                                // A null First or Last converts to "", and Trim drops the lone
                                // space. For example, "Ann" and null give "Ann", and two nulls
                                // give "".
                                contacts.Add(new ContactItemViewModel { RowId = Convert.ToInt32(reader[0]), DisplayName = (Convert.ToString(reader[1]) + " " + Convert.ToString(reader[2])).Trim() });
                            }
                        }
                    }
                    // Drops any pooled connection so nothing keeps the local copy open.
                    SQLiteConnection.ClearAllPools();
                }
                // Runs when there is no address book too, so the list empties and the no-data note
                // shows.
                ShowItems(contacts, ToolboxViewType.Contact);
            });
        }

        /// <summary>
        /// Deletes the checked contacts and writes the address book back to the device.
        /// </summary>
        public void DeleteCheckedContacts()
        {
            List<ContactItemViewModel> checkedItems = ItemList.Where(i => i.IsChecked).ToList();
            // Returns quietly when nothing is checked or no copy was read yet.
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
            // Pooled handles are released before the copy is sent, so the file is complete and
            // closed when copied.
            SQLiteConnection.ClearAllPools();
            // The device file changes only here, after every delete has run on the local copy.
            _ipod.FileSystem.CopyFileToDevice(_localDB, AddressBookDB);
            // Removing rows can change the select-all state, so it is recounted.
            UpdateBaseCheckbox();
        }
    }
}
