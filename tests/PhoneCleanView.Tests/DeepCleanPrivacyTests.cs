/*
 * Tests cover the privacy part of deep clean: a hex helper of the SMS database class, voicemails
 * with their recordings, and notes in NoteStore.sqlite. Voicemail tests make a backup through
 * device.Backup() and scan with VoiceMailJunk; a checked recording is gone at once, while the
 * database row is checked after the tool updates the backup and device.Restore() succeeds. Note
 * tests open the database directly with NoteManage and reread it after deleting. Unlike the
 * internet tests, items read here start unchecked, and a test checks what must go.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using PhoneCleanView.Utilities;
using ToolsHelper.RegisterInfo;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>Privacy clean: notes, and voicemails with their recordings.</summary>
    [Collection("DeepClean")]
    public class DeepCleanPrivacyTests
    {
        [Fact]
        public void SmsBytesToHexString_GivesTwoDigitsForEveryByte()
        {
            // The helper needs no device, so the phone is passed as null.
            SMSDataBase_6 sms = new SMSDataBase_6(null, "", "sms.db");
            // Each byte becomes two lower-case hex digits with its leading zero kept: 0x0A gives
            // 0a, 0x00 gives 00 and 0x1F gives 1f.
            Assert.Equal("0a001f", sms.bytesToHexString(new byte[] { 0x0A, 0x00, 0x1F }));
        }

        [Fact]
        public void CheckedVoicemails_LoseTheirRecordingAndRow()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string db = device.Database("Voicemail/voicemail.db",
                    "CREATE TABLE voicemail (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, remote_uid INTEGER, date INTEGER, token TEXT, sender TEXT, callback_num TEXT, duration INTEGER, expiration INTEGER, trashed_date INTEGER, flags INTEGER);" +
                    "INSERT INTO voicemail (remote_uid, date, token, sender, callback_num, duration, expiration, trashed_date, flags) VALUES (1, 1600000000, 't1', '+15550001111', '+15550001111', 12, 0, 0, 0), (2, 1600000100, 't2', '+15550002222', '+15550002222', 30, 0, 0, 0);");
                // Recordings are named by ROWID, 1.amr and 2.amr, matching the two rows above.
                string caches = Path.Combine(device.Root, "Media", "Library", "Caches");
                Directory.CreateDirectory(caches);
                File.WriteAllText(Path.Combine(caches, "1.amr"), "first");
                File.WriteAllText(Path.Combine(caches, "2.amr"), "second recording");
                // The backup is made after the recordings exist, so it holds both rows and both
                // files.
                ConfigureTool tool = device.Backup();

                VoiceMailJunk junk = new VoiceMailJunk();
                junk.ScanJunkFilesData(device.Phone);
                // The scan lists one entry per recording, in ROWID order.
                Assert.Equal(new[] { "1.amr", "2.amr" }, junk.VoiceMailList.Select(v => v.FileName));
                // Only the first voicemail is checked; the second stays unchecked.
                junk.VoiceMailList[0].IsCheck = true;
                junk.CleanJunkFilesData();
                // The recording is removed from device.Root right away, before any backup update
                // or restore.
                Assert.False(File.Exists(Path.Combine(caches, "1.amr")));
                Assert.True(File.Exists(Path.Combine(caches, "2.amr")));

                // The row's removal shows only in the restored voicemail.db, where the second
                // sender's row is the only one left.
                tool.UpdateFilesHashMoveDeleteFiles();
                Assert.True(device.Restore());
                Assert.Equal(1, DeepCleanDevice.Count(db, "voicemail WHERE sender = '+15550002222'"));
                Assert.Equal(1, DeepCleanDevice.Count(db, "voicemail"));
            }
        }

        [Fact]
        public void UnregisteredCopy_KeepsTheCheckedVoicemailsOfThisProItem()
        {
            // The test assumes an unregistered copy and fails here otherwise.
            Assert.False(SoftwareInfo.getInstence().IsRegister);
            CleanPROConfig pro = CleanPROConfig.CreateInstence();
            // This is called before CheckCleanItemIsPRO, which is then expected to report
            // VoiceMailJunk, by class name, as a PRO item.
            pro.GetWebPhoneCleanPROSettings();
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                device.Database("Voicemail/voicemail.db",
                    "CREATE TABLE voicemail (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, remote_uid INTEGER, date INTEGER, token TEXT, sender TEXT, callback_num TEXT, duration INTEGER, expiration INTEGER, trashed_date INTEGER, flags INTEGER);" +
                    "INSERT INTO voicemail (remote_uid, date, token, sender, callback_num, duration, expiration, trashed_date, flags) VALUES (1, 1600000000, 't1', '+15550001111', '+15550001111', 12, 0, 0, 0);");
                string caches = Path.Combine(device.Root, "Media", "Library", "Caches");
                Directory.CreateDirectory(caches);
                File.WriteAllText(Path.Combine(caches, "1.amr"), "first");
                ConfigureTool tool = device.Backup();

                VoiceMailJunk junk = new VoiceMailJunk();
                junk.ScanJunkFilesData(device.Phone);
                junk.VoiceMailList[0].IsCheck = true;
                // As the clean does for an unregistered copy: a PRO item is unchecked first.
                Assert.True(pro.CheckCleanItemIsPRO(junk.GetType().Name));
                // Clears the check set just above, so the clean has nothing to delete.
                junk.ChangeFilesCheckStatus(false);
                junk.CleanJunkFilesData();

                Assert.True(File.Exists(Path.Combine(caches, "1.amr")));
                // Both the recording and the backup's voicemail row remain; the row is counted at
                // the tool's path without a restore.
                Assert.Equal(1, DeepCleanDevice.Count(tool.GetVoiceMailDataBaseFile(), "voicemail"));
            }
        }

        [Fact]
        public void CheckedNotes_LeaveTheNotesDatabase()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // Notes are the rows with Z_ENT 12, which Z_PRIMARYKEY names ICNote, each pointing
                // through ZNOTEDATA to its ZICNOTEDATA row; the remaining tables are created
                // empty.
                string path = device.Database("Notes/NoteStore.sqlite",
                    "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" +
                    "INSERT INTO Z_PRIMARYKEY VALUES (4, 'ICAttachment', 0, 0), (6, 'ICAttachmentPreviewImage', 0, 0), (11, 'ICMedia', 0, 0), (12, 'ICNote', 0, 2), (16, 'ICNoteData', 0, 2), (3, 'ICCloudSyncingObject', 0, 2), (2, 'ICCloudState', 0, 0), (17, 'ICNoteChange', 0, 0);" +
                    "CREATE TABLE ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZSNIPPET VARCHAR, ZTITLE1 VARCHAR, ZCREATIONDATE1 TIMESTAMP, ZMODIFICATIONDATE1 TIMESTAMP, ZCREATIONDATE TIMESTAMP, ZMODIFICATIONDATE TIMESTAMP, ZIDENTIFIER VARCHAR, ZIDENTIFIER4 VARCHAR, ZNEEDSINITIALFETCHFROMCLOUD INTEGER, ZMARKEDFORDELETION INTEGER, ZNOTEDATA INTEGER, ZFILESIZE INTEGER, ZNOTE INTEGER, ZMEDIA INTEGER, ZFILENAME VARCHAR, ZATTACHMENT INTEGER);" +
                    "INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE1, ZCREATIONDATE1, ZMODIFICATIONDATE1, ZIDENTIFIER, ZMARKEDFORDELETION, ZNOTEDATA) VALUES (1, 12, 'Bank PIN', 600000000, 600000000, 'n1', 0, 1), (2, 12, 'Groceries', 600000100, 600000100, 'n2', 0, 2);" +
                    "CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, ZNOTE INTEGER, ZDATA BLOB);" +
                    "INSERT INTO ZICNOTEDATA VALUES (1, 1, NULL), (2, 2, NULL);" +
                    "CREATE TABLE ZICCLOUDSTATE (Z_PK INTEGER PRIMARY KEY, ZCLOUDSYNCINGOBJECT INTEGER);" +
                    "CREATE TABLE ZICNOTECHANGE (Z_PK INTEGER PRIMARY KEY);" +
                    "CREATE TABLE Z_4PREVIEWIMAGES (Z_4ATTACHMENTS INTEGER, Z_5PREVIEWIMAGES INTEGER);");

                NoteManage manage = new NoteManage(device.Phone, path);
                List<NoteModel> notes = manage.QueryData();
                Assert.Equal(new[] { "Bank PIN", "Groceries" }, notes.Select(n => n.Title));
                // Checking Bank PIN marks it alone for deletion.
                notes[0].IsCheck = true;
                manage.DeleteNoteDBContent(notes);

                // A new manager rereads the file, so only Groceries is left.
                Assert.Equal("Groceries", new NoteManage(device.Phone, path).QueryData().Single().Title);
                // The deleted note's ZICNOTEDATA row goes with it, leaving one of the two.
                Assert.Equal(1, DeepCleanDevice.Count(path, "ZICNOTEDATA"));
            }
        }

        [Fact]
        public void NoteContent_IsWrittenToTheProgramsTempFolder()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // Only ZICNOTEDATA is needed: one row with Z_PK 7 and a four-byte blob.
                string path = device.Database("Notes/NoteStore.sqlite",
                    "CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, ZNOTE INTEGER, ZDATA BLOB);" +
                    "INSERT INTO ZICNOTEDATA VALUES (7, 1, X'FFD8FF01');");
                // The expected file name is the row's Z_PK plus .jpg, in the temp folder from
                // ToolsHelperView rather than under the device.
                string written = Path.Combine(ToolsHelperView.GetTempFolderPath(), "7.jpg");

                new NoteManage(device.Phone, path).QueryNoteContent();

                // The blob's bytes are expected in the file unchanged.
                Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0x01 }, File.ReadAllBytes(written));
                // The file lies outside the device's folder, so the test removes it itself.
                File.Delete(written);
            }
        }

        [Fact]
        public void NotesMarkedForDeletion_GoButOtherObjectsMarkedSoStay()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                // Adds note 3, marked for deletion, and row 4, titled in ZTITLE2 with Z_ENT 9,
                // which Z_PRIMARYKEY names ICFolder, also marked.
                string path = device.Database("Notes/NoteStore.sqlite",
                    "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" +
                    "INSERT INTO Z_PRIMARYKEY VALUES (4, 'ICAttachment', 0, 0), (6, 'ICAttachmentPreviewImage', 0, 0), (9, 'ICFolder', 0, 4), (11, 'ICMedia', 0, 0), (12, 'ICNote', 0, 3), (16, 'ICNoteData', 0, 3), (3, 'ICCloudSyncingObject', 0, 4), (2, 'ICCloudState', 0, 0), (17, 'ICNoteChange', 0, 0);" +
                    "CREATE TABLE ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZSNIPPET VARCHAR, ZTITLE1 VARCHAR, ZTITLE2 VARCHAR, ZCREATIONDATE1 TIMESTAMP, ZMODIFICATIONDATE1 TIMESTAMP, ZCREATIONDATE TIMESTAMP, ZMODIFICATIONDATE TIMESTAMP, ZIDENTIFIER VARCHAR, ZIDENTIFIER4 VARCHAR, ZNEEDSINITIALFETCHFROMCLOUD INTEGER, ZMARKEDFORDELETION INTEGER, ZNOTEDATA INTEGER, ZFILESIZE INTEGER, ZNOTE INTEGER, ZMEDIA INTEGER, ZFILENAME VARCHAR, ZATTACHMENT INTEGER);" +
                    "INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE1, ZTITLE2, ZCREATIONDATE1, ZMODIFICATIONDATE1, ZIDENTIFIER, ZMARKEDFORDELETION, ZNOTEDATA) VALUES (1, 12, 'Bank PIN', NULL, 600000000, 600000000, 'n1', 0, 1), (2, 12, 'Groceries', NULL, 600000100, 600000100, 'n2', 0, 2), (3, 12, 'Old draft', NULL, 600000200, 600000200, 'n3', 1, 3), (4, 9, NULL, 'Recipes', 600000300, 600000300, 'f1', 1, NULL);" +
                    "CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, ZNOTE INTEGER, ZDATA BLOB);" +
                    "INSERT INTO ZICNOTEDATA VALUES (1, 1, NULL), (2, 2, NULL), (3, 3, NULL);" +
                    "CREATE TABLE ZICCLOUDSTATE (Z_PK INTEGER PRIMARY KEY, ZCLOUDSYNCINGOBJECT INTEGER);" +
                    "CREATE TABLE ZICNOTECHANGE (Z_PK INTEGER PRIMARY KEY);" +
                    "CREATE TABLE Z_4PREVIEWIMAGES (Z_4ATTACHMENTS INTEGER, Z_5PREVIEWIMAGES INTEGER);");

                NoteManage manage = new NoteManage(device.Phone, path);
                List<NoteModel> notes = manage.QueryData();
                // The note already marked for deletion is not listed, so QueryData yields only the
                // two unmarked notes.
                Assert.Equal(new[] { "Bank PIN", "Groceries" }, notes.Select(n => n.Title));
                notes[0].IsCheck = true;
                manage.DeleteNoteDBContent(notes);

                // The note already marked for deletion goes with the checked one; the folder
                // (another entity) marked so stays.
                Assert.Equal(0, DeepCleanDevice.Count(path, "ZICCLOUDSYNCINGOBJECT WHERE Z_PK IN (1, 3)"));
                Assert.Equal(1, DeepCleanDevice.Count(path, "ZICCLOUDSYNCINGOBJECT WHERE Z_PK = 4"));
                // Note 2, unchecked and unmarked, stays.
                Assert.Equal(1, DeepCleanDevice.Count(path, "ZICCLOUDSYNCINGOBJECT WHERE Z_PK = 2"));
            }
        }
    }
}
