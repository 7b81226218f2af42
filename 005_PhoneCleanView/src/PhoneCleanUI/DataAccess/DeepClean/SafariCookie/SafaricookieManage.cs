using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariCookie
{
    /// <summary>
    /// Reads the Safari binary cookie file ("cook", page count and sizes big-endian, pages of
    /// little-endian cookie records, checksum and footer) and writes it back without the checked
    /// pages.
    /// </summary>
    public class SafaricookieManage
    {
        public delegate void CookieMessageHandler(string messageTips);
        public event CookieMessageHandler CookieMessageEvent;
        public delegate void ProgressHandler(double progressVal);
        public event ProgressHandler ProgressEvent;
        public delegate void CoookieCountSizeHandler(long fileSize, int fileCount);
        public event CoookieCountSizeHandler CookieCountSizeEvent;

        private static readonly byte[] Footer = { 0x07, 0x17, 0x20, 0x05, 0x00, 0x00, 0x00, 0x4b };
        private readonly string _cookiePath;

        public bool IsSkip { get; set; }

        public SafaricookieManage(string cookiePath)
        {
            this._cookiePath = cookiePath;
        }

        private static int ReadBigEndian(byte[] data, int pos)
        {
            return (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
        }

        private static string ReadCString(byte[] data, int pos)
        {
            int end = pos;
            while (end < data.Length && data[end] != 0)
            {
                end++;
            }
            return Encoding.UTF8.GetString(data, pos, end - pos);
        }

        public CookieModel ReadBinaryCookieFile()
        {
            byte[] data = File.ReadAllBytes(_cookiePath);
            if (data.Length < 8 || Encoding.ASCII.GetString(data, 0, 4) != "cook")
            {
                return null;
            }
            CookieModel cookieModel = new CookieModel();
            int pageCount = ReadBigEndian(data, 4);
            int pos = 8 + pageCount * 4;
            for (int i = 0; i < pageCount && !IsSkip; i++)
            {
                int pageSize = ReadBigEndian(data, 8 + i * 4);
                byte[] page = new byte[pageSize];
                Array.Copy(data, pos, page, 0, pageSize);
                pos += pageSize;
                CookiePageModel pageModel = ReadPage(page);
                cookieModel.CookiePageList.Add(pageModel);
                cookieModel.PageTotalSize += pageSize;
                if (CookieMessageEvent != null)
                {
                    CookieMessageEvent(pageModel.PageName);
                }
                if (CookieCountSizeEvent != null)
                {
                    CookieCountSizeEvent(pageSize, pageModel.CookieCount);
                }
                if (ProgressEvent != null)
                {
                    ProgressEvent((i + 1) * 100.0 / pageCount);
                }
            }
            cookieModel.Lastbyte = data.Skip(pos).ToArray();
            return cookieModel;
        }

        private static CookiePageModel ReadPage(byte[] page)
        {
            CookiePageModel pageModel = new CookiePageModel();
            pageModel.PageBytes = page;
            pageModel.CookieCount = BitConverter.ToInt32(page, 4);
            for (int i = 0; i < pageModel.CookieCount; i++)
            {
                int offset = BitConverter.ToInt32(page, 8 + i * 4);
                CookieContentModel cookie = new CookieContentModel();
                cookie.CookieOffset = offset;
                cookie.CookieSize = BitConverter.ToInt32(page, offset);
                cookie.UrlOffset = BitConverter.ToInt32(page, offset + 16);
                cookie.NameOffset = BitConverter.ToInt32(page, offset + 20);
                cookie.PathOffset = BitConverter.ToInt32(page, offset + 24);
                cookie.ValueOffset = BitConverter.ToInt32(page, offset + 28);
                cookie.UrlText = ReadCString(page, offset + cookie.UrlOffset);
                cookie.NameText = ReadCString(page, offset + cookie.NameOffset);
                cookie.PathText = ReadCString(page, offset + cookie.PathOffset);
                cookie.ValueText = ReadCString(page, offset + cookie.ValueOffset);
                pageModel.CookieList.Add(cookie);
            }
            if (pageModel.CookieList.Count > 0)
            {
                pageModel.PageName = pageModel.CookieList[0].UrlText;
            }
            return pageModel;
        }

        /// <summary>
        /// Writes the cookie file again with the unchecked pages only.
        /// </summary>
        public void DeletePageCookie(CookieModel cookieModel)
        {
            if (cookieModel == null)
            {
                return;
            }
            List<CookiePageModel> keepPages = cookieModel.CookiePageList.Where(p => !p.IsChecked).ToList();
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(Encoding.ASCII.GetBytes("cook"), 0, 4);
                    WriteBigEndian(ms, keepPages.Count);
                    foreach (CookiePageModel page in keepPages)
                    {
                        WriteBigEndian(ms, page.PageBytes.Length);
                    }
                    int checksum = 0;
                    foreach (CookiePageModel page in keepPages)
                    {
                        ms.Write(page.PageBytes, 0, page.PageBytes.Length);
                        for (int i = 0; i < page.PageBytes.Length; i += 4)
                        {
                            checksum += page.PageBytes[i];
                        }
                    }
                    WriteBigEndian(ms, checksum);
                    ms.Write(Footer, 0, Footer.Length);
                    File.WriteAllBytes(_cookiePath, ms.ToArray());
                }
                foreach (CookiePageModel page in cookieModel.CookiePageList.Where(p => p.IsChecked))
                {
                    if (CookieCountSizeEvent != null)
                    {
                        CookieCountSizeEvent(page.PageBytes.Length, page.CookieCount);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        private static void WriteBigEndian(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }
    }
}
