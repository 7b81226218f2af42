using System.IO;
using System.IO.Compression;
using System.Text;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using Xunit;

namespace PhoneCleanView.Tests
{
    /// <summary>The text of a note as the notes database (iOS 9 and later) stores it.</summary>
    public class NoteDataManagerTests
    {
        private static byte[] Field(int number, byte[] value)
        {
            MemoryStream s = new MemoryStream();
            // This is a protobuf length-delimited field with a one-byte length, so values must
            // stay under 128 bytes; Field(2, "Buy milk") gives 0x12 0x08 and then the 8 bytes.
            s.WriteByte((byte)((number << 3) | 2));
            s.WriteByte((byte)value.Length);
            s.Write(value, 0, value.Length);
            return s.ToArray();
        }

        [Fact]
        public void CompressedNoteBody_GivesItsText()
        {
            byte[] note = Field(2, Encoding.UTF8.GetBytes("Buy milk"));
            byte[] document = Field(3, note);
            byte[] body = Field(2, document);
            MemoryStream zipped = new MemoryStream();
            // leaveOpen keeps zipped usable, and disposing the GZipStream writes the gzip trailer
            // before ToArray.
            using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress, true))
            {
                gzip.Write(body, 0, body.Length);
            }

            Assert.Equal("Buy milk", NoteDataManager.AnalysisNoteData(zipped.ToArray(), true));
            // A stream cut short after its gzip header gives an empty string instead of throwing.
            Assert.Equal("", NoteDataManager.AnalysisNoteData(new byte[] { 0x1f, 0x8b, 1, 2 }, true));
        }
    }
}
