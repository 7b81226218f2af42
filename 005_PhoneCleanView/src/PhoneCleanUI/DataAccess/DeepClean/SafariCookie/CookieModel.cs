using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariCookie
{
    /// <summary>
    /// The Safari binary cookie file: its pages, each with its cookies.
    /// </summary>
    public class CookieModel
    {
        public List<CookiePageModel> CookiePageList { get; set; } = new List<CookiePageModel>();
        public long PageTotalSize { get; set; }
        /// <summary>
        /// The bytes after the pages (checksum and footer).
        /// </summary>
        public byte[] Lastbyte { get; set; }
    }

    /// <summary>
    /// One page of the cookie file; checked pages are removed by a clean.
    /// </summary>
    public class CookiePageModel
    {
        public bool IsChecked { get; set; } = true;
        public string PageName { get; set; }
        public int CookieCount { get; set; }
        public byte[] PageBytes { get; set; }
        public List<CookieContentModel> CookieList { get; set; } = new List<CookieContentModel>();
    }
}
