using System.IO;
using System.Linq;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean;
using PhoneCleanView.Utilities;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>Privacy clean: voicemails, their rows in the backed-up database and their recordings.</summary>
    [Collection("DeepClean")]
    public class DeepCleanPrivacyTests
    {
        [Fact]
        public void CheckedVoicemails_LoseTheirRecordingAndRow()
        {
            using (DeepCleanDevice device = new DeepCleanDevice())
            {
                string db = device.Database("Voicemail/voicemail.db",
                    "CREATE TABLE voicemail (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, remote_uid INTEGER, date INTEGER, token TEXT, sender TEXT, callback_num TEXT, duration INTEGER, expiration INTEGER, trashed_date INTEGER, flags INTEGER);" +
                    "INSERT INTO voicemail (remote_uid, date, token, sender, callback_num, duration, expiration, trashed_date, flags) VALUES (1, 1600000000, 't1', '+15550001111', '+15550001111', 12, 0, 0, 0), (2, 1600000100, 't2', '+15550002222', '+15550002222', 30, 0, 0, 0);");
                string caches = Path.Combine(device.Root, "Media", "Library", "Caches");
                Directory.CreateDirectory(caches);
                File.WriteAllText(Path.Combine(caches, "1.amr"), "first");
                File.WriteAllText(Path.Combine(caches, "2.amr"), "second recording");
                ConfigureTool tool = device.Backup();

                VoiceMailJunk junk = new VoiceMailJunk();
                junk.ScanJunkFilesData(device.Phone);
                Assert.Equal(new[] { "1.amr", "2.amr" }, junk.VoiceMailList.Select(v => v.FileName));
                junk.VoiceMailList[0].IsCheck = true;
                junk.CleanJunkFilesData();
                Assert.False(File.Exists(Path.Combine(caches, "1.amr")));
                Assert.True(File.Exists(Path.Combine(caches, "2.amr")));

                tool.UpdateFilesHashMoveDeleteFiles();
                Assert.True(device.Restore());
                Assert.Equal(1, DeepCleanDevice.Count(db, "voicemail WHERE sender = '+15550002222'"));
                Assert.Equal(1, DeepCleanDevice.Count(db, "voicemail"));
            }
        }
    }
}
