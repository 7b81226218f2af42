/*
 * Reads a binary cookie file into a CookieModel of pages and cookie records, lets a caller remove
 * checked pages or checked records, and writes the model back over the file. Reading walks the
 * signature, the big-endian page size table and then each page, seeking to every record by its
 * page-relative offset and decoding its four strings. DeletePageCookie edits that same model and
 * calls WriteBinaryCookieFile, which deletes the file and rebuilds it, recomputing each record
 * offset from the stored record sizes. Reading and deleting share the inherited progress counters
 * and the IsSkip flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB
{
    /// <summary>
    /// SafariCookieController
    /// </summary>
    public class SafariCookieManage : AbstractDataDB
    {
        /// <summary>
        /// Created only by the path constructor and filled by ReadCookieFile. Each read appends
        /// pages to this same instance, so reading twice repeats the pages.
        /// </summary>
        private CookieModel CookieItem;
        private string _cookiePath = "";

        /// <summary>
        /// Leaves the path empty and CookieItem null, so ReadBinaryCookieFile throws at its first
        /// check.
        /// </summary>
        public SafariCookieManage()
        { }

        public SafariCookieManage(string cookiePath)
        {
            _cookiePath = cookiePath;
            CookieItem = new CookieModel();
        }

        #region 读取Cookie
        /// <summary>
        /// Only the two path checks throw. Later errors, such as a bad signature or an out-of-range
        /// count, are logged, and the caller gets whatever pages were read before the failure.
        /// </summary>
        public CookieModel ReadBinaryCookieFile()
        {
            if (String.IsNullOrEmpty(_cookiePath))
            {
                throw new Exception("Safari Cookie File Path Is Null");
            }

            if (!File.Exists(_cookiePath))
            {
                throw new Exception("The Cookie file does not exist");
            }

            // The reader and stream are closed after the catch, so a parse failure still releases
            // the file.
            FileStream stream = new FileStream(_cookiePath, FileMode.Open, FileAccess.ReadWrite);
            BinaryReader binaryReader = new BinaryReader(stream);

            try
            {
                //Read Cookie file
                ReadCookieFile(binaryReader);
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            binaryReader.Close();
            stream.Close();

            return CookieItem;
        }

        /// <summary>
        /// File layout as read here: four signature characters, a big-endian page count, one
        /// big-endian size per page, the pages back to back, and then any trailing bytes, which are
        /// kept in Lastbyte.
        /// </summary>
        private void ReadCookieFile(BinaryReader br)
        {
            //Signature
            CookieItem.Signature = br.ReadChars(4);

            if (!ValidateSignature())
            {
                throw new Exception("This is not a valid Cookie file");
            }

            // When IsSkip is set, the model is returned with only the signature filled in.
            if (IsSkip)
            {
                return;
            }
            //Pages
            int page_count = BitConverter.ToInt32(SafariCookieManage.ReverseBytes(br.ReadBytes(4), 0, 4), 0);
            // A negative count, or one whose 4-byte size table would run past the end of the file,
            // throws here. For example, 1000 pages need at least 4000 bytes left.
            EnsureAvailable(br, (long)page_count * 4);
            CookieItem.PageCount = page_count;

            List<int> cookiePageSizeList = new List<int>();

            //Pages Size
            for (int i = 0; i < page_count; i++)
            {
                if (IsSkip)
                {
                    break;
                }
                // Page sizes are big-endian like the count and are only recorded. Reading a page
                // does not use them to seek.
                int pageSize = BitConverter.ToInt32(ReverseBytes(br.ReadBytes(4), 0, 4), 0);
                cookiePageSizeList.Add(pageSize);
            }
            // A failure inside a page ends the page loop but keeps the pages already added. The
            // tail read below still runs from wherever the stream stopped.
            try
            {
                _currCount = 0;
                _totalCount = page_count;

                //Pages
                for (int i = 0; i < page_count; i++)
                {
                    if (IsSkip)
                    {
                        break;
                    }
                    Debug.WriteLine("正在读取:" + i.ToString());
                    CookiePageModel CookiePageItem = new CookiePageModel();
                    CookiePageItem.PageName = "Page " + i.ToString();
                    CookiePageItem.PageSize = cookiePageSizeList[i];
                    // Each page is read from the current stream position, which is wherever the
                    // previous page's last string read left it.
                    ReadPageContent(br, CookiePageItem);

                    CookieItem.CookiePageList.Add(CookiePageItem);

                    _currCount++;
                    // Progress is pages done over the page count; for example, the 2nd of 8 pages
                    // reports 25.
                    var progress = ((double)_currCount / _totalCount) * 100;
                    NoticeProgressEvent(progress);

                    // Stops early when the file ends, even if the count promised more pages.
                    if (br.BaseStream.Position == br.BaseStream.Length)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(String.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                LogMessager.WriteInfo("Read CurrCount:" + _currCount.ToString());
            }

            LogMessager.WriteInfo("BaseStream Position:" + br.BaseStream.Position.ToString());
            LogMessager.WriteInfo("BaseStream Length:" + br.BaseStream.Length.ToString());

            long FileSize = br.BaseStream.Length;
            long currPosition = br.BaseStream.Position;

            // Everything after the last page read is kept verbatim, so WriteCookieData can append
            // it unchanged.
            int lastByteSize = (int)(FileSize - currPosition);

            try
            {
                byte[] lastbyte = br.ReadBytes(lastByteSize);
                CookieItem.Lastbyte = lastbyte;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            
        }

        private void ReadPageContent(BinaryReader br, CookiePageModel CookiePageItem)
        {
            // Record offsets in this page's table are relative to this position, the start of the
            // page.
            long startPosition = br.BaseStream.Position;

            byte[] headbyte = br.ReadBytes(4);      //Header
            CookiePageItem.Headbyte = headbyte;

            int cookie_count = 0;
            try
            {
                // Unlike the file header, the count and offset table inside a page are read
                // little-endian with ReadInt32. If this read fails, the count stays 0 and the page
                // is handled as empty.
                cookie_count = br.ReadInt32();
                CookiePageItem.CookieCount = cookie_count;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get CookiePageItem.CookieCount Failed!Message:" + ex.ToString());
            }

            if (IsSkip)
            {
                return;
            }

            byte[] unkonwByte;
            // An empty page holds only its 4-byte header, the count and 4 more bytes, which are
            // kept so writing reproduces them.
            if (cookie_count == 0)
            {
                unkonwByte = br.ReadBytes(4);
                CookiePageItem.UnkonwByte = unkonwByte;
                return;
            }

            // Rejects a negative count, or an offset table larger than the bytes left.
            EnsureAvailable(br, (long)cookie_count * 4);

            List<int> cookiesOffsetList = new List<int>();

            try
            {
                for (int i = 0; i < cookie_count; i++)
                {
                    if (IsSkip)
                    {
                        break;
                    }
                    //Cookies
                    int CookiesOffset = br.ReadInt32();
                    cookiesOffsetList.Add(CookiesOffset);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("SafariCookie br.ReadInt32() Failed.Message:" + ex.ToString());
            }

            if (IsSkip)
            {
                return;
            }

            // These 4 bytes follow the offset table, and WriteCookiePageData writes them back in
            // the same place.
            unkonwByte = br.ReadBytes(4);      //Unkonw
            CookiePageItem.UnkonwByte = unkonwByte;

            for (int i = 0; i < cookiesOffsetList.Count; i++)
            {
                if (IsSkip)
                {
                    break;
                }
                CookieContentModel CookieContentItem = new CookieContentModel();
                // Records are reached by seeking to each table offset, so any bytes between
                // records are never read.
                SeekWithin(br, startPosition + cookiesOffsetList[i]);
                CookieContentItem.CookieOffset = cookiesOffsetList[i];

                ReadCookieContent(br, CookieContentItem);

                CookiePageItem.CookieContentList.Add(CookieContentItem);

                // Each record read reports its own size and a count of one.
                long fileSize = CookieContentItem.CookieSize;
                NoticeDeepCleanSizeAndCountEvent(fileSize, 1);
            }
        }

        private void ReadCookieContent(BinaryReader br, CookieContentModel CookieContentItem)
        {
            // The string offsets stored in the record are relative to this record start.
            long startPosition = br.BaseStream.Position;

            // Fixed part of a record: size, 4 unknown bytes, 4 flag bytes, 4 more unknown bytes,
            // four 4-byte offsets, then three 8-byte blocks. That makes 56 bytes before the
            // strings.
            int cookie_size = br.ReadInt32();
            CookieContentItem.CookieSize = cookie_size;

            byte[] unkonw = br.ReadBytes(4);        //Unkonw
            CookieContentItem.UnkonwByte = unkonw;

            byte[] flags = br.ReadBytes(4);     //Flags
            CookieContentItem.Flags = flags;

            byte[] unkonw2 = br.ReadBytes(4);     //Unkonw
            CookieContentItem.Unkonw2Byte = unkonw2;

            Dictionary<string, int> offsetDictionary = new Dictionary<string, int>();

            int url_offset = br.ReadInt32();
            CookieContentItem.UrlOffset = url_offset;

            int name_offset = br.ReadInt32();
            CookieContentItem.NameOffset = name_offset;

            int path_offset = br.ReadInt32();
            CookieContentItem.PathOffset = path_offset;

            int value_offset = br.ReadInt32();
            CookieContentItem.ValueOffset = value_offset;

            offsetDictionary.Add("url", url_offset);
            offsetDictionary.Add("name", name_offset);
            offsetDictionary.Add("path", path_offset);
            offsetDictionary.Add("value", value_offset);

            byte[] endcook = br.ReadBytes(8);         //Unknow
            CookieContentItem.Endcook = endcook;

            byte[] expirationdate = br.ReadBytes(8);      //Expiration Date
            CookieContentItem.ExpirationDate = expirationdate;

            byte[] createdate = br.ReadBytes(8);      //Create Date
            CookieContentItem.CreateDate = createdate;

            List<string> orderKeys = new List<string>();

            // Sorts the four strings by where they sit in the record, so each string's length is
            // the gap to the next one. OrderBy keeps insertion order when offsets are equal.
            foreach (var item in offsetDictionary.OrderBy(o => o.Value))
            {
                orderKeys.Add(item.Key);
            }

            // The order is kept so WriteCookieContent writes the strings back in the same
            // sequence.
            CookieContentItem.OrderContent = orderKeys;

            CookieModel cookieModel = new CookieModel();

            for (int k = 0; k < orderKeys.Count; k++)
            {
                string key = orderKeys[k];

                SeekWithin(br, startPosition + offsetDictionary[key]);

                int length = 0;
                // The last of the four strings runs to the end of the record, so its end is the
                // record size. Example: offsets url 56, name 70, path 80, value 82 and size 100
                // give 14, 10, 2 and 18 bytes.
                if (k == 3)
                {
                    length = cookie_size;
                }
                else
                {
                    string nextKey = orderKeys[k + 1];
                    length = offsetDictionary[nextKey];
                }
                //Value
                EnsureAvailable(br, (long)length - offsetDictionary[key]);
                // An end before the start, or one past the end of the file, throws
                // InvalidDataException, which ends the page loop in ReadCookieFile.
                byte[] ValueByte = br.ReadBytes(length - offsetDictionary[key]);
                // Text is decoded as ASCII with NUL characters removed, but the raw bytes are what
                // get written back.
                string value = Encoding.ASCII.GetString(ValueByte);
                value = value.Replace("\0", "");

                switch (key)
                {
                    case "url":
                        CookieContentItem.UrlByte = ValueByte;
                        CookieContentItem.UrlText = value;
                        break;
                    case "name":
                        CookieContentItem.NameByte = ValueByte;
                        CookieContentItem.NameText = value;
                        // Each cookie name is reported as it is read.
                        NoticeCallMessageEvent(value);
                        break;
                    case "path":
                        CookieContentItem.PathByte = ValueByte;
                        CookieContentItem.PathText = value;
                        break;
                    case "value":
                        CookieContentItem.ValueByte = ValueByte;
                        CookieContentItem.ValueText = value;
                        break;
                    default:break;
                }
            }
        }
        #endregion

        #region 写入Cookie
        /// <summary>
        /// Deletes the file first, then recreates it from the model. If the delete fails, nothing
        /// is written and false is returned. A failure while writing is logged and also returns
        /// false.
        /// </summary>
        public bool WriteBinaryCookieFile(CookieModel CookieModelItem)
        {
            bool isSucc = true;
            try
            {
                if (File.Exists(_cookiePath))
                {
                    File.Delete(_cookiePath);
                }

                isSucc = true;
            }
            catch (Exception ex)
            {
                isSucc = false;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            if (isSucc)
            {
                FileStream stream = File.Create(_cookiePath);

                BinaryWriter binaryWriter = new BinaryWriter(stream);

                try
                {
                    this.WriteCookieData(binaryWriter, CookieModelItem);
                    isSucc = true;
                }
                catch (Exception ex)
                {
                    isSucc = false;
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }

                binaryWriter.Close();
                stream.Close();
            }

            return isSucc;
        }

        /// <summary>
        /// Writes the same layout ReadCookieFile reads: signature, big-endian page count,
        /// big-endian page sizes, page bodies, then Lastbyte.
        /// </summary>
        private void WriteCookieData(BinaryWriter binaryWriter, CookieModel CookieModelItem)
        {
            char[] Signature = null;

            if (CookieModelItem.Signature == null)
            {
                // A model not filled by a read has no signature, so the expected four characters
                // are written instead.
                Signature = "cook".ToCharArray();
            }
            else
            {
                Signature = CookieModelItem.Signature;
            }
            binaryWriter.Write(Signature);

            // PageCount comes from the model field, not the list length, so code that removes
            // pages must lower it, as DeletePageCookie does.
            byte[] pageCountBytes = BitConverter.GetBytes(CookieModelItem.PageCount);
            binaryWriter.Write(SafariCookieManage.ReverseBytes(pageCountBytes, 0, 4));

            if (CookieModelItem.CookiePageList != null && CookieModelItem.CookiePageList.Count > 0)
            {
                foreach (CookiePageModel CookiePageItem in CookieModelItem.CookiePageList)
                {
                    // Page sizes come from PageSize, which DeleteCookieContent reduces for each
                    // removed record.
                    byte[] PageSizeBytes = BitConverter.GetBytes(CookiePageItem.PageSize);
                    if (PageSizeBytes != null)
                    {
                        binaryWriter.Write(SafariCookieManage.ReverseBytes(PageSizeBytes, 0, 4));
                    }
                }

                try
                {
                    foreach (CookiePageModel CookiePageItem in CookieModelItem.CookiePageList)
                    {
                        WriteCookiePageData(binaryWriter, CookiePageItem);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(String.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                    // Rethrown so that WriteBinaryCookieFile reports failure.
                    throw;
                }

            }

            // Trailing bytes captured while reading are appended unchanged.
            if (CookieModelItem.Lastbyte != null && CookieModelItem.Lastbyte.Length > 0)
            {
                binaryWriter.Write(CookieModelItem.Lastbyte);
            }
        }

        private void WriteCookiePageData(BinaryWriter binaryWriter, CookiePageModel CookiePageItem)
        {
            binaryWriter.Write(CookiePageItem.Headbyte);
            // BinaryWriter writes this little-endian, which matches how ReadPageContent reads the
            // count.
            binaryWriter.Write(CookiePageItem.CookieCount);

            if (CookiePageItem.CookieContentList != null && CookiePageItem.CookieContentList.Count > 0)
            {
                // Header 4 bytes, count 4, one 4-byte offset per record, then the 4 bytes after
                // the table. With 3 records of sizes 50, 60 and 70, the offsets are 24, 74 and
                // 134. The table size uses CookieCount while one offset is written per list entry,
                // so the two must agree.
                int length = 8 + CookiePageItem.CookieCount * 4 + 4;
                // The first record starts right after the offset table; records are written
                // back to back, so each next offset adds the previous record's size.
                int nextOffset = length;

                foreach (CookieContentModel CookieContentItem in CookiePageItem.CookieContentList)
                {
                    binaryWriter.Write(nextOffset);
                    nextOffset += CookieContentItem.CookieSize;
                }

                if (CookiePageItem.UnkonwByte != null && CookiePageItem.UnkonwByte.Length > 0)
                {
                    binaryWriter.Write(CookiePageItem.UnkonwByte);
                }
                foreach (CookieContentModel CookieContentItem in CookiePageItem.CookieContentList)
                {
                    WriteCookieContent(binaryWriter, CookieContentItem);
                }
            }
            else
            {
                // An empty page gets only its trailing 4 bytes, which matches the read path for a
                // zero count.
                if (CookiePageItem.UnkonwByte != null && CookiePageItem.UnkonwByte.Length > 0)
                {
                    binaryWriter.Write(CookiePageItem.UnkonwByte);
                }
            }

        }

        /// <summary>
        /// Writes the fields in read order. The record's own string offsets are written unchanged;
        /// they stay valid because they are relative to the record start and the record is written
        /// whole.
        /// </summary>
        private void WriteCookieContent(BinaryWriter binaryWriter, CookieContentModel CookieContentItem)
        {
            binaryWriter.Write(CookieContentItem.CookieSize);
            binaryWriter.Write(CookieContentItem.UnkonwByte);
            binaryWriter.Write(CookieContentItem.Flags);
            binaryWriter.Write(CookieContentItem.Unkonw2Byte);
            binaryWriter.Write(CookieContentItem.UrlOffset);
            binaryWriter.Write(CookieContentItem.NameOffset);
            binaryWriter.Write(CookieContentItem.PathOffset);
            binaryWriter.Write(CookieContentItem.ValueOffset);
            binaryWriter.Write(CookieContentItem.Endcook);
            binaryWriter.Write(CookieContentItem.ExpirationDate);
            binaryWriter.Write(CookieContentItem.CreateDate);

            // The strings follow in the order captured at read time, using the raw bytes, so any
            // NUL padding is preserved.
            foreach (string key in CookieContentItem.OrderContent)
            {
                switch (key)
                {
                    case "url":
                        binaryWriter.Write(CookieContentItem.UrlByte);
                        break;
                    case "name":
                        binaryWriter.Write(CookieContentItem.NameByte);
                        break;
                    case "path":
                        binaryWriter.Write(CookieContentItem.PathByte);
                        break;
                    case "value":
                        binaryWriter.Write(CookieContentItem.ValueByte);
                        break;
                    default: break;
                }
            }
        }

        #endregion

        #region 删除Cookie
        /// <summary>
        /// Walks the pages. A page whose IsChecked is null loses only its checked records, a page
        /// marked true is dropped whole, and a page marked false is kept. The file is then
        /// rewritten from the edited model.
        /// </summary>
        public void DeletePageCookie(CookieModel CookieModel)
        {
            if (CookieModel != null && CookieModel.CookiePageList.Count > 0)
            {
                double progress = 0;
                _currCount = 0;
                _totalCount = CookieModel.CookiePageList.Count;
                List<CookiePageModel> list = new List<CookiePageModel>();

                foreach (CookiePageModel CookiePageItem in CookieModel.CookiePageList)
                {
                    // Once IsSkip is set, each remaining page is reported as a failed clean with
                    // the skip reason and is not counted toward progress.
                    if (IsSkip && IsSkip)
                    {
                        CleanFailInfo CleanFailInfoItem = new CleanFailInfo();
                        CleanFailInfoItem.FileName = CookiePageItem.PageName;
                        CleanFailInfoItem.FileSize = CookiePageItem.PageSize;
                        CleanFailInfoItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                        CleanFailedEvent(CleanFailInfoItem);
                        continue;
                    }
                    else
                    {
                        if (!CookiePageItem.IsChecked.HasValue)
                        {
                            DeleteCookieContent(CookiePageItem);
                        }
                        else if (CookiePageItem.IsChecked.Value == true)
                        {
                            // Whole pages are collected and removed after the loop, because
                            // removing from CookiePageList while enumerating it would throw.
                            list.Add(CookiePageItem);
                        }
                        _currCount++;
                        // The last page repeats the previous percentage, and 100 is sent only
                        // after the file is rewritten. With 4 pages the sequence is 25, 50, 75,
                        // 75, then 100.
                        if (_currCount == _totalCount)
                        {
                            NoticeProgressEvent(progress);
                        }
                        else
                        {
                            progress = ((double)_currCount / _totalCount) * 100;
                            NoticeProgressEvent(progress);
                        }
                    }
                }

                if (list.Count > 0)
                {
                    foreach (CookiePageModel CookiePageItem in list)
                    {
                        // The page count and total size drop with each removal, so WriteCookieData
                        // writes a matching header.
                        CookieModel.PageCount = CookieModel.PageCount - 1;
                        CookieModel.PageTotalSize = CookieModel.PageTotalSize - CookiePageItem.PageSize;
                        CookieModel.CookiePageList.Remove(CookiePageItem);
                    }

                    list.Clear();
                }

                this.WriteBinaryCookieFile(CookieModel);
                NoticeProgressEvent(100);
            }
        }

        /// <summary>
        /// Removes the checked records from one page, collecting them first so the list is not
        /// changed while it is being enumerated.
        /// </summary>
        private void DeleteCookieContent(CookiePageModel CookiePageItem)
        {
            if (CookiePageItem.CookieContentList.Count > 0)
            {
                List<CookieContentModel> list = new List<CookieContentModel>();

                foreach (CookieContentModel CookieContentItem in CookiePageItem.CookieContentList)
                {
                    if (CookieContentItem.IsChecked)
                    {
                        list.Add(CookieContentItem);
                    }
                }

                if (list.Count > 0)
                {
                    foreach (CookieContentModel CookieContentItem in list)
                    {
                        if (IsSkip)
                        {
                            CleanFailInfo CleanFailInfoItem = new CleanFailInfo();
                            CleanFailInfoItem.FileName = CookieContentItem.NameText;
                            CleanFailInfoItem.FileSize = CookieContentItem.CookieSize;
                            CleanFailInfoItem.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                            CleanFailedEvent(CleanFailInfoItem);
                            continue;
                        }
                        else
                        {
                            // Count and size shrink with each record; the extra 4 bytes are the
                            // record's slot in the offset table. For example, a 200-byte page that
                            // loses a 60-byte record becomes 136.
                            CookiePageItem.CookieCount = CookiePageItem.CookieCount - 1;

                            CookiePageItem.PageSize = CookiePageItem.PageSize - CookieContentItem.CookieSize - 4;

                            CookiePageItem.CookieContentList.Remove(CookieContentItem);

                            NoticeCallMessageEvent(CookieContentItem.NameText);
                            NoticeDeepCleanSizeAndCountEvent(CookieContentItem.CookieSize, 1);
                        }
                    }

                    list.Clear();
                }
            }
        }

        #endregion

        /// <summary>
        /// True only when CookieItem holds exactly four characters reading cook. A mismatch is
        /// logged.
        /// </summary>
        private bool ValidateSignature()
        {
            if (CookieItem == null || CookieItem.Signature == null || CookieItem.Signature.Length != 4)
            {
                return false;
            }

            string signature = new string(CookieItem.Signature);

            if (signature != "cook")
            {
                LogMessager.WriteInfo(signature);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws when count is negative or larger than the bytes left from the current position,
        /// so a corrupt count fails before the loop over it runs.
        /// </summary>
        private static void EnsureAvailable(BinaryReader br, long count)
        {
            if (count < 0 || count > br.BaseStream.Length - br.BaseStream.Position)
            {
                throw new InvalidDataException("Cookie file data is out of range");
            }
        }

        /// <summary>
        /// Accepts any absolute position up to and including the end of the stream; anything else
        /// throws InvalidDataException.
        /// </summary>
        private static void SeekWithin(BinaryReader br, long position)
        {
            if (position < 0 || position > br.BaseStream.Length)
            {
                throw new InvalidDataException("Cookie file offset is out of range");
            }
            br.BaseStream.Seek(position, SeekOrigin.Begin);
        }

        /// <summary>
        /// Copies count bytes starting at offset into a new array in reverse order. This turns
        /// big-endian file values into the order BitConverter uses on a little-endian machine, and
        /// back again. Example: 00 00 01 00 becomes 00 01 00 00, which reads as 256.
        /// </summary>
        public static byte[] ReverseBytes(byte[] inArray, int offset, int count)
        {
            int i = count;

            byte[] revByte = new byte[count];

            for (int index = offset; index < (offset + count); index++)
            {
                revByte[--i] = inArray[index];
            }

            return revByte;
        }
    }
}
