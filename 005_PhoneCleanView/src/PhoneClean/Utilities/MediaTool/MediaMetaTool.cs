/*
 * Copies a reduced copy of a phone-side media file to a local path, keeping the metadata and
 * dropping the bulk media data. For MP4-family extensions it walks the top-level boxes and copies
 * every box except "mdat". For MP3 it copies a leading tag region plus the last 128 bytes, and any
 * other extension writes nothing. GetID3Encoding then reads a byte from such a local MP3 and sets
 * TagLib's static ID3v2 default encoding, which affects every later TagLib tag operation in the
 * process.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using ByteVector = TagLib.ByteVector;
using IPhoneConnector;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Windows;
using System.Globalization;

namespace PhoneClean.Utilities.MediaTool
{
    public class MediaMetaTool
    {
        /// <summary>
        /// Chooses its handling from the text after the last dot, lowercased with the invariant
        /// culture, so "Song.M4A" is treated as "m4a".
        /// </summary>
        public static void WrapperFileToLocal(IPhoneConnector.IPhone Iphone,IPhoneConnector.IPhoneFileInfo info, string localPath)
        {
            string fileName = info.Name;
            int pos = fileName.LastIndexOf(".") + 1;
            string filetype = "";
            // A name with no dot gives pos 0, and a name ending in a dot gives pos equal to the
            // length; both leave filetype empty and reach the default case.
            if (pos >= 1 && pos < fileName.Length)
                filetype = (fileName.Substring(pos, fileName.Length - pos).ToLower(CultureInfo.InvariantCulture));
            switch (filetype)
            {
                case "m4v":
                case "m4a":
                case "mp4":
                case "m4b":
                case "m4r":
                case "m4p":
                    using (IPhoneConnector.IPhoneFile Ifile = new IPhoneConnector.IPhoneFile(Iphone, info.Path, IPhoneConnector.OpenMode.READ))
                    {
                        // Only an open state of 0 is treated as success; any other state leaves
                        // the local file untouched.
                        if (Ifile._openState == 0)
                        {
                            using (Stream mdatStream = File.OpenWrite(localPath))
                            {
                                ByteVector type = "mdat";
                                BoxHeader header = new BoxHeader();
                                long fileLength = Ifile.Length;
                                long boxSize = 0;

                                // Each pass reads one box header at position and advances by that
                                // box's size, so only top-level boxes are visited and nested ones
                                // are copied inside their parent.
                                for (long position = 0; position < fileLength; position += boxSize)
                                {
                                    header = ReadFrameHeader(Ifile, position);
                                    long remaining = fileLength - position;
                                    // A size of 0 means the box runs to end of file, and an
                                    // oversized value is clamped; for example, with fileLength
                                    // 1000, position 900 and a header size of 500, boxSize becomes
                                    // 100.
                                    if (header.frameSize == 0 || header.frameSize > (ulong)remaining)
                                        boxSize = remaining;
                                    else
                                        boxSize = (long)header.frameSize;
                                    // Stops on sizes such as 4 that are smaller than the 8- or
                                    // 16-byte header, since such a step could never cover a valid
                                    // box.
                                    if (boxSize < header.headerSize)
                                        break;
                                    if (header.frameType != type)
                                    {
                                        // ReadFrameHeader left the file position after the header
                                        // bytes, so the read is rewound to the box start before
                                        // copying it whole.
                                        Ifile.Seek(position, SeekOrigin.Begin);
                                        CopyRange(Ifile, mdatStream, boxSize);
                                    }



                                }

                            }

                        }
                    }
                        break;
                case "mp3":
                    // 128 is the fixed size of an ID3v1 tag at the end of a file; 16 KiB is extra
                    // room added past the leading tag.
                    int ID3v1TagSize = 128;
                    int APETagMaxSize = 1024 * 16;
                    using (IPhoneConnector.IPhoneFile Ifile = new IPhoneConnector.IPhoneFile(Iphone, info.Path, IPhoneConnector.OpenMode.READ))
                    {
                        if (Ifile._openState == 0)
                        {
                            using (Stream mp3Stream = File.OpenWrite(localPath))
                            {
                                
                                byte[] data = new byte[32];
                                int read = Ifile.Read(data, 0, data.Length);
                                ByteVector buffer = new ByteVector(data);
                                ByteVector tagAPE = "APETAGEX";
                                ByteVector tagID3v = "ID3";
                                uint id3TagSize = 0;
                                try
                                {
                                    // An APE header holds an 8-byte "APETAGEX" marker and a 4-byte
                                    // version, then a little-endian tag size at offset 12.
                                    if (buffer.StartsWith(tagAPE))
                                        id3TagSize = buffer.Mid(12, 4).ToUInt(false);
                                    // An ID3v2 header's size sits at bytes 6 to 9 in
                                    // 7-bit-per-byte form, which ToUInt decodes.
                                    if (buffer.StartsWith(tagID3v))
                                        {
                                            byte[] sizes = new byte[4];
                                            Array.Copy(data, 6, sizes, 0, 4);
                                            id3TagSize = ToUInt(sizes);

                                       }
                                }
                                catch (Exception)
                                {
                                }
                                Ifile.Seek(0, SeekOrigin.Begin);
                                // For example, an ID3v2 size of 4000 copies 4000 + 16384 = 20384
                                // bytes, or the whole file if it is shorter; if parsing threw, the
                                // size stays 0 and only 16 KiB is copied.
                                long headLength = Math.Min((long)id3TagSize + APETagMaxSize, Ifile.Length);
                                
                                
                                
                                CopyRange(Ifile, mp3Stream, headLength);

                                // Copies the final 128 bytes whether or not they hold an ID3v1
                                // tag.
                                Ifile.Seek(-ID3v1TagSize, SeekOrigin.End);
                                byte[] buffer1 = new byte[ID3v1TagSize];
                                read = Ifile.Read(buffer1, 0, buffer1.Length);
                                mp3Stream.Write(buffer1, 0, read);
                            }

                        }
                    }
                    break;
                default:
                    break;
            }
            
        }




        /// <summary>
        /// Copies up to count bytes in chunks of at most 81920 and stops early when a read returns
        /// nothing; for example, 200000 bytes go as 81920, 81920 and 36160.
        /// </summary>
        private static void CopyRange(IPhoneConnector.IPhoneFile Ifile, Stream output, long count)
        {
            if (count <= 0)
                return;
            byte[] chunk = new byte[(int)Math.Min(count, 81920L)];
            while (count > 0)
            {
                int read = Ifile.Read(chunk, 0, (int)Math.Min(count, chunk.Length));
                if (read <= 0)
                    break;
                output.Write(chunk, 0, read);
                count -= read;
            }
        }

        /// <summary>
        /// Parses a box header from 32 bytes at position: a 4-byte big-endian size, then a 4-byte
        /// type. A size of 1 means a 64-bit size follows and the header grows to 16 bytes. For a
        /// "uuid" type the next 16 bytes are kept as the extended type and 16 is added to
        /// frameSize.
        /// </summary>
        private static BoxHeader ReadFrameHeader(IPhoneConnector.IPhoneFile Ifile, long position)
        {
            BoxHeader header = new BoxHeader();
            ByteVector uuidType = "uuid";
            int position2 = 0;
            Ifile.Seek(position, SeekOrigin.Begin);
            byte[] data = new byte[32];
            Ifile.Read(data, 0, data.Length);
            ByteVector frame_data = new ByteVector(data);



            if (frame_data.Count < 8 + position2)
                throw new IOException("Not enough data in box header.");

            header.headerSize = 8;
            header.frameSize = frame_data.Mid(position2, 4).ToUInt();
            header.frameType = frame_data.Mid(position2 + 4, 4);

            if (header.frameSize == 1)
            {
                if (frame_data.Count < 16 + position2)
                    throw new IOException("Not enough data in box header.");

                header.headerSize += 8u;
                header.frameSize = frame_data.Mid(position2 + 8, 8).ToULong();
                position2 += 8;
            }

            if (header.frameType == uuidType)
            {
                if (frame_data.Count < 16 + position2)
                    throw new IOException("Not enough data in box header.");

                header.frameSize += 16u;
                header.extendedType = frame_data.Mid(position2, 16);
            }
            else
                header.extendedType = null;

            return header;
        }


        public static Encoding GetID3Encoding(string mp3Path)
        {
            // Offset 20 is the first frame's text-encoding byte when the file opens with a 10-byte
            // ID3v2 header and a 10-byte frame header; a file too short for it yields -1 and falls
            // to the default case.
            FileStream mp3Reader = File.OpenRead(mp3Path);
            mp3Reader.Seek(20, SeekOrigin.Begin);
            int encordingbyte = mp3Reader.ReadByte();
            mp3Reader.Close();
            mp3Reader.Dispose();

            Encoding encoding;
            // Values 1 to 4 all return UTF8 whatever StringType they set, while 0 and unknown
            // values return Latin-1.
            switch (encordingbyte)
            {
                //The following byte values are used to indicate the string type of the text frames in ID3v2.3
                case 0:
                    TagLib.Id3v2.Tag.DefaultEncoding = TagLib.StringType.Latin1;
                    encoding = Encoding.GetEncoding("Latin1");
                    break;
                case 1:
                    TagLib.Id3v2.Tag.DefaultEncoding = TagLib.StringType.UTF16;
                    encoding = Encoding.UTF8;
                    break;
                case 2:
                    TagLib.Id3v2.Tag.DefaultEncoding = TagLib.StringType.UTF16BE;
                    encoding = Encoding.UTF8;
                    break;

                //The following byte values are used to indicate the string type of the text frames in ID3v2.4
                case 3:
                    TagLib.Id3v2.Tag.DefaultEncoding = TagLib.StringType.UTF8;
                    encoding = Encoding.UTF8;
                    break;
                case 4:
                    TagLib.Id3v2.Tag.DefaultEncoding = TagLib.StringType.UTF16LE;
                    encoding = Encoding.UTF8;
                    break;

                default:
                    TagLib.Id3v2.Tag.DefaultEncoding = TagLib.StringType.Latin1;
                    encoding = Encoding.GetEncoding("Latin1");
                    break;
            }

            // Makes TagLib use DefaultEncoding instead of choosing one per frame.
            TagLib.Id3v2.Tag.ForceDefaultEncoding = true;
            return encoding;
        }


        /// <summary>
        /// For any encoding other than the shared Encoding.UTF8 object, the string is turned back
        /// into bytes with that encoding and decoded again with Encoding.Default. The test compares
        /// references, so a separately created UTF8Encoding would still be re-decoded.
        /// </summary>
        public string Decoding(string str, Encoding encoding)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            if (encoding != Encoding.UTF8)
            {
                byte[] bytes = encoding.GetBytes(str);
                return Encoding.Default.GetString(bytes);
            }
            return str;
        }

        /// <summary>
        /// Reads up to the first four bytes big-endian, using seven low bits of each; for example,
        /// {0, 0, 2, 1} gives (2 &lt;&lt; 7) | 1 = 257, and an empty array gives 0.
        /// </summary>
        public static uint ToUInt(byte[] data)
        {
            uint result = 0;
            int last = data.Length > 4 ? 3 : data.Length - 1;

            for (int i = last; i >= 0; i--)
                result |= (uint)((data[i] & 0x7f) << ((last - i) * 7));

            return result;
        }
    }
}
