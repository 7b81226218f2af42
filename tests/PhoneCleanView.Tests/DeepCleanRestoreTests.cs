using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean;
using PhoneCleanView.Utilities;
using ToolsHelper.Plist;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>
    /// Deep clean from end to end: the phone is backed up, a scan item edits its database in the
    /// backup, the changed backup is written back to the phone. The program's copy of the backup's
    /// Info.plist keeps its GUID, by which the Restore screen finds that copy.
    /// </summary>
    [Collection("DeepClean")]
    public class DeepCleanRestoreTests
    {
        /// <summary>
        /// Three calls to two handles: one to +15550001111 and two to +15550002222, linked through
        /// Z_2REMOTEPARTICIPANTHANDLES.
        /// </summary>
        public const string CallHistorySql =
            "CREATE TABLE ZCALLRECORD (Z_PK INTEGER PRIMARY KEY, ZADDRESS BLOB, ZDATE TIMESTAMP, ZDURATION FLOAT, ZANSWERED INTEGER, ZORIGINATED INTEGER, ZCALLTYPE INTEGER);" +
            "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" +
            "CREATE TABLE ZHANDLE (Z_PK INTEGER PRIMARY KEY, ZVALUE VARCHAR);" +
            "CREATE TABLE Z_2REMOTEPARTICIPANTHANDLES (Z_2REMOTEPARTICIPANTCALLS INTEGER, Z_3REMOTEPARTICIPANTHANDLES INTEGER);" +
            "INSERT INTO ZCALLRECORD VALUES (1, '+15550001111', 600000000, 30, 1, 0, 1), (2, '+15550002222', 600000100, 0, 0, 0, 1), (3, '+15550002222', 600000200, 12, 0, 1, 1);" +
            "INSERT INTO ZHANDLE VALUES (1, '+15550001111'), (2, '+15550002222');" +
            "INSERT INTO Z_2REMOTEPARTICIPANTHANDLES VALUES (1, 1), (2, 2), (3, 2);" +
            "INSERT INTO Z_PRIMARYKEY VALUES (1, 'CallRecord', 0, 3), (2, 'Handle', 0, 2);";

        [Fact]
        public void CleanedCallHistory_IsRestoredToThePhone()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string onPhone = device.Database("CallHistoryDB/CallHistory.storedata", CallHistorySql);
                ConfigureTool tool = device.Backup();
                object guid = ((Dictionary<string, object>)PListReadWrite.readPlist(Path.Combine(DeepCleanDevice.BackupRoot, device.Id, "Info.plist")))["GUID"];
                Assert.Equal(guid, ((Dictionary<string, object>)PListReadWrite.readPlist(Path.Combine(ToolsHelperView.GetMobieBackupPath(device.Id, "Backup"), "Info.plist")))["GUID"]);

                CallHistoryJunk junk = new CallHistoryJunk();
                junk.ScanJunkFilesData(device.Phone);
                Assert.Equal(new[] { "+15550001111", "+15550002222" }, junk.CallContactList.Select(c => c.ContactName).OrderBy(n => n));
                Assert.Equal(3, junk.FileCount);
                // Unchecking the first contact keeps its one call and handle. The other contact's
                // two calls and its handle go, leaving 1 and 1.
                junk.CallContactList.First(c => c.ContactName == "+15550001111").IsChecked = false;
                junk.CleanJunkFilesData();

                tool.UpdateFilesHashMoveDeleteFiles();
                // The order is hashes and file moves first, then Info.plist, then the copy into
                // the program's backup folder.
                Assert.True(tool.WriteBackupInfoPlist());
                Assert.True(tool.CopyBackupChangedFileToiMobie());
                // Until the restore, the phone still holds all three calls.
                Assert.Equal(3, DeepCleanDevice.Count(onPhone, "ZCALLRECORD"));
                Assert.True(device.Restore());

                Assert.Equal(1, DeepCleanDevice.Count(onPhone, "ZCALLRECORD"));
                Assert.Equal(1, DeepCleanDevice.Count(onPhone, "ZHANDLE"));
            }
        }
    }
}
