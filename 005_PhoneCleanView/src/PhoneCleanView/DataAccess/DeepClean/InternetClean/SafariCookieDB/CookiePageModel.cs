/*
 * Holds one page of a parsed Safari cookie file: a header byte array, the page name and size, a
 * cookie count, an extra byte array and the list of cookie entries, plus a nullable selection
 * flag.
 */
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB
{
    public class CookiePageModel
    {
        #region Fields
        /// <summary>
        /// Nullable, so a page can be true, false or left unset.
        /// </summary>
        private bool? _isChecked;
        private string _pageName;
        private int _pageSize;
        private byte[] _headbyte;
        private int _cookieCount;
        private byte[] _unkonwByte;
        /// <summary>
        /// Starts empty rather than null, and CookieCount is a separate field, so nothing here
        /// keeps the count equal to the list's length.
        /// </summary>
        private List<CookieContentModel> _cookieContentList=new List<CookieContentModel>();
        #endregion

        #region Properties
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        public string PageName
        {
            get { return _pageName; }
            set { _pageName = value; }
        }

        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public byte[] Headbyte
        {
            get { return _headbyte; }
            set { _headbyte = value; }
        }

        public int CookieCount
        {
            get { return _cookieCount; }
            set { _cookieCount = value; }
        }

        public byte[] UnkonwByte
        {
            get { return _unkonwByte; }
            set { _unkonwByte = value; }
        }

        public List<CookieContentModel> CookieContentList
        {
            get { return _cookieContentList; }
            set { _cookieContentList = value; }
        }
        #endregion
    }
}
