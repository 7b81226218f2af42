using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using ImobiePodLib;
using IPhoneConnector;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    /// <summary>
    /// The calendar tool: reads the events of the device calendar database and deletes the
    /// checked ones from it.
    /// </summary>
    public class CalendarViewModel : ToolListViewModel<CalendarDataViewModel>
    {
        /// <summary>
        /// The path is on the device. The events are read from a local copy of this file.
        /// </summary>
        private const string CalendarDB = "/Library/Calendar/Calendar.sqlitedb";
        private string _localDB;

        public CalendarViewModel(IPod ipod)
            : base(ipod)
        {
        }

        public System.Windows.Window _calendarWindow;

        protected override bool? IsItemChecked(CalendarDataViewModel item)
        {
            return item.IsChecked;
        }

        protected override void SetItemChecked(CalendarDataViewModel item, bool isChecked)
        {
            item.IsChecked = isChecked;
        }

        /// <summary>
        /// False while the device keeps this data in iCloud, which a clean on the device can't reach.
        /// </summary>
        public bool VerifyDeviceOpeniCloudService()
        {
            IPhone phone = _ipod.FileSystem.GetProvider() as IPhone;
            // When the provider is not an IPhone, iCloud is treated as off, so the tool stays
            // usable.
            return phone == null || !phone.IsOpeniCloud();
        }

        /// <summary>
        /// Opens the description row of an event under it.
        /// </summary>
        public void UpdateNotesItemVisibleState(CalendarDataViewModel calendarDataVM)
        {
            calendarDataVM.ContentVisibility = calendarDataVM.IsExpaned ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ReadCalendarContent()
        {
            RunInBackground(() =>
            {
                List<CalendarDataViewModel> events = new List<CalendarDataViewModel>();
                try
                {
                    if (_ipod.FileSystem.FileExists(CalendarDB))
                    {
                        // The copy stays in _localDB. Deletes edit this copy, which is then
                        // written back to the device.
                        _localDB = Path.Combine(ToolsHelpeView.GetTempFolderPath(), "Calendar.sqlitedb");
                        _ipod.FileSystem.CopyFileFromDevice(CalendarDB, _localDB);
                        using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _localDB))
                        {
                            conn.Open();
                            // location_id is read as is, so Location holds the id and not a place
                            // name.
                            using (SQLiteCommand cmd = new SQLiteCommand("SELECT ROWID, summary, location_id, start_date, end_date, description FROM CalendarItem", conn))
                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    events.Add(new CalendarDataViewModel
                                    {
                                        EventID = Convert.ToString(reader[0]),
                                        Summary = Convert.ToString(reader[1]),
                                        Location = Convert.ToString(reader[2]),
                                        StartDate = CommonToolsDate(reader[3]),
                                        EndDate = CommonToolsDate(reader[4]),
                                        Description = Convert.ToString(reader[5]),
                                        IsEnabledExpaned = !string.IsNullOrEmpty(Convert.ToString(reader[5])),
                                        BgColorVal = "#FFFFFF",
                                        SourceColor = "#FFFFFF"
                                    });
                                }
                            }
                        }
                        // Releases the pooled connections to the local file so later copies and
                        // deletes can reach it.
                        SQLiteConnection.ClearAllPools();
                    }
                }
                finally
                {
                    // The list is shown even when reading throws, with the events read so far, and
                    // with an empty list when the device has no database. The exception still goes
                    // on up.
                    ShowItems(events, ToolboxViewType.Calendar);
                }
            });
        }

        /// <summary>
        /// Dates are seconds since 2001-01-01 UTC, shown in local time. For example, 86400 gives
        /// 2001-01-02 00:00 UTC. Null, DBNull or non-numeric values give "".
        /// </summary>
        private static string CommonToolsDate(object value)
        {
            double seconds;
            if (value == null || !double.TryParse(Convert.ToString(value), out seconds))
            {
                return "";
            }
            return new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Deletes the checked events from the database and writes it back to the device.
        /// </summary>
        public void DeleteCheckedEvents()
        {
            List<CalendarDataViewModel> checkedEvents = ItemList.Where(i => i.IsChecked).ToList();
            // Nothing happens without checked events or without a local copy made by an earlier
            // read.
            if (checkedEvents.Count == 0 || string.IsNullOrEmpty(_localDB) || !File.Exists(_localDB))
            {
                return;
            }
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + _localDB))
            {
                conn.Open();
                foreach (CalendarDataViewModel item in checkedEvents)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM CalendarItem WHERE ROWID = @rowId", conn))
                    {
                        // EventID holds the ROWID text from the read. Convert.ToInt64 throws if it
                        // is not a number.
                        cmd.Parameters.AddWithValue("@rowId", Convert.ToInt64(item.EventID));
                        cmd.ExecuteNonQuery();
                    }
                    // Each event leaves the list right after its row is deleted.
                    ItemList.Remove(item);
                }
            }
            // The pool is cleared before the copy back, so the file isn't held open while it is
            // sent.
            SQLiteConnection.ClearAllPools();
            // The whole edited copy replaces the device's database file.
            _ipod.FileSystem.CopyFileToDevice(_localDB, CalendarDB);
            UpdateBaseCheckbox();
        }
    }
}
