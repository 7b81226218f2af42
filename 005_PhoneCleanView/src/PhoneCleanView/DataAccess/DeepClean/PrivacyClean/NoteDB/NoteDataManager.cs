using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB
{
    /// <summary>
    /// Reads the text of a note from ZICNOTEDATA.ZDATA (iOS 9 and later): a gzip-compressed
    /// protocol buffer in which field 2 (document) holds field 3 (note) holding field 2 (text).
    /// </summary>
    public static class NoteDataManager
    {
        /// <summary>
        /// Returns "" for null or empty data, for any decompression or parse failure, and when a
        /// field on the path is missing. isCompressed only allows gunzip. Data without the gzip
        /// header is parsed as it is.
        /// </summary>
        public static string AnalysisNoteData(byte[] data, bool isCompressed)
        {
            if (data == null || data.Length == 0)
            {
                return "";
            }
            try
            {
                byte[] content = data;
                // 0x1f 0x8b is the gzip magic number.
                if (isCompressed && data.Length > 2 && data[0] == 0x1f && data[1] == 0x8b)
                {
                    using (MemoryStream input = new MemoryStream(data))
                    using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
                    using (MemoryStream output = new MemoryStream())
                    {
                        gzip.CopyTo(output);
                        content = output.ToArray();
                    }
                }
                byte[] document = FindField(content, 2);
                // Each lookup searches only the bytes found by the one before, so the path is
                // document, then note, then text.
                byte[] note = document == null ? null : FindField(document, 3);
                byte[] text = note == null ? null : FindField(note, 2);
                return text == null ? "" : Encoding.UTF8.GetString(text);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The bytes of the first length-delimited field with this number, or null.
        /// </summary>
        private static byte[] FindField(byte[] data, int fieldNumber)
        {
            int offset = 0;
            while (offset < data.Length)
            {
                ulong tag = ReadVarint(data, ref offset);
                // The tag is (field number << 3) | wire type. For example, tag 0x12 (18) is field
                // 2 with wire type 2.
                int number = (int)(tag >> 3);
                int wireType = (int)(tag & 7);
                switch (wireType)
                {
                    // Wire types 0, 1 and 5 are skipped. Type 2 is the only one that can match.
                    // Any other type ends the search with null.
                    case 0:
                        ReadVarint(data, ref offset);
                        break;
                    case 1:
                        offset += 8;
                        break;
                    case 2:
                        // A length that runs past the end of data ends the search with null
                        // instead of throwing.
                        int length = (int)ReadVarint(data, ref offset);
                        if (length < 0 || offset + length > data.Length)
                        {
                            return null;
                        }
                        if (number == fieldNumber)
                        {
                            byte[] value = new byte[length];
                            Array.Copy(data, offset, value, 0, length);
                            return value;
                        }
                        offset += length;
                        break;
                    case 5:
                        offset += 4;
                        break;
                    default:
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a base-128 varint with the low 7 bits first. For example, bytes 0xAC 0x02 give
        /// 0x2C + (2 &lt;&lt; 7) = 300. At the end of data it returns the bits read so far.
        /// </summary>
        private static ulong ReadVarint(byte[] data, ref int offset)
        {
            ulong value = 0;
            int shift = 0;
            while (offset < data.Length)
            {
                byte b = data[offset++];
                value |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    break;
                }
                shift += 7;
            }
            return value;
        }
    }
}
