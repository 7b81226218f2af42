using System;
using System.Data.SQLite;
using System.Linq;
using PhoneCleanUI.DataAccess.QuickClean;
using Xunit;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// The quick clean's radio item: the radio history is read from the device's Radio.db (iOS 7
    /// and later layout), and the checked entries are deleted from it on the device.
    /// </summary>
    public class QuickCleanTests
    {
        [Fact]
        public void RadioHistoryIsListedAndTheCheckedEntriesAreDeletedOnTheDevice()
        {
            // The default version, 14.2, selects the ZSTATION/ZSKIPHISTORY layout.
            using (TestDevice device = new TestDevice())
            {
                string db = device.Local("Media/Radio/Radio.db");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(db));
                // Skip rows 10 and 11 belong to stations 1 and 2.
                Execute(db, "create table ZSTATION (Z_PK integer, ZCORE_SEED_NAME text, ZNAME text, ZSTATION_DESCRIPTION text);"
                    + "create table ZSKIPHISTORY (Z_PK integer, ZSTATION_ID integer);"
                    + "insert into ZSTATION values (1, 'Artist A', 'Station A', 'a'), (2, 'Artist B', 'Station B', 'b');"
                    + "insert into ZSKIPHISTORY values (10, 1), (11, 2);");

                RadioTempJunk junk = new RadioTempJunk();
                junk.ScanJunkFilesData(device.Pod);
                Assert.Equal(new[] { "Station A", "Station B" }, junk.RadioHistoryList.Select(r => r.TitleText));

                // Unchecking Station B keeps its skip row, 11.
                junk.RadioHistoryList[1].IsChecked = false;
                junk.CleanJunkFilesData();

                // group_concat joins the remaining keys. Exactly one left gives "11", while two
                // would give "10,11" and Convert.ToInt64 would throw.
                Assert.Equal(11L, Convert.ToInt64(Execute(db, "select group_concat(Z_PK) from ZSKIPHISTORY")));
            }
        }

        [Fact]
        public void OldRadioHistoryWithoutADateIsListedAndTheScanCompletes()
        {
            // Version "6.1" selects the older layout, where ZTRACKHISTORY joins ZTRACK on the
            // store id.
            using (TestDevice device = new TestDevice("6.1", new string[0]))
            {
                string db = device.Local("Media/Radio/Radio.db");
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(db));
                // The second history row has a null ZDATE. The scan must still list it and raise
                // CompleteEvent.
                Execute(db, "create table ZTRACK (Z_PK integer, ZALBUM text, ZARTIST text, ZTITLE text, ZSTORE_ID integer);"
                    + "create table ZTRACKHISTORY (Z_PK integer, ZTRACK_STORE_ID integer, ZDATE real, ZSTATION_NAME text);"
                    + "insert into ZTRACK values (1, 'Album A', 'Artist A', 'Song A', 100), (2, 'Album B', 'Artist B', 'Song B', 200);"
                    + "insert into ZTRACKHISTORY values (10, 100, 400000000.0, 'Station A'), (11, 200, null, 'Station B');");

                RadioTempJunk junk = new RadioTempJunk();
                bool completed = false;
                junk.CompleteEvent += () => completed = true;
                junk.ScanJunkFilesData(device.Pod);

                Assert.True(completed);
                // Sorted because the listing order is not asserted.
                Assert.Equal(new[] { "Song A", "Song B" }, junk.RadioHistoryList.Select(r => r.TitleText).OrderBy(t => t));
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null for statements that return no rows.
        /// Opening the connection creates the file if it is missing.
        /// </summary>
        internal static object Execute(string db, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + db))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }
    }
}
