/*
 * Holds a parsed Safari cookie file as plain data: a signature, a total page size, a page count,
 * the list of pages and a trailing byte array, each set and read through public properties with no
 * checks.
 */
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB
{
    public class CookieModel
    {
        #region Fields
        private char[] _signature;
        private long _pageTotalSize;
        private int _pageCount;
        /// <summary>
        /// The page list starts empty rather than null, so callers can add pages without creating
        /// it first.
        /// </summary>
        private List<CookiePageModel> _cookiePageList = new List<CookiePageModel>();
        #endregion

        #region Properties

        public char[] Signature
        {
            get { return _signature; }
            set { _signature = value; }
        }

        public long PageTotalSize
        {
            get { return _pageTotalSize; }
            set { _pageTotalSize = value; }
        }

        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; }
        }

        public List<CookiePageModel> CookiePageList
        {
            get { return _cookiePageList; }
            set { _cookiePageList = value; }
        }
        private byte[] _lastbyte;
        public byte[] Lastbyte
        {
            get { return _lastbyte; }
            set { _lastbyte = value; }
        }
        #endregion
    }
}
