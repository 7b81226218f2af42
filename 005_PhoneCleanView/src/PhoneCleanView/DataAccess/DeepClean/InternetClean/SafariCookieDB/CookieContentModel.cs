using System;
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCookieDB
{
    /// <summary>
    /// One cookie record as read from a page of the binary cookie file, keeping the raw bytes of
    /// every field so WriteCookieContent can write the record back unchanged.
    /// </summary>
    public class CookieContentModel
    {
        /// <summary>
        /// Total record length in bytes; it is also the end bound for the field read last and the
        /// size reported and subtracted from the page on delete.
        /// </summary>
        private int _cookieSize;           //Size of the cookie record

        /// <summary>
        /// Size of the cookie record
        /// </summary>
        public int CookieSize
        {
            get { return _cookieSize; }
            set { _cookieSize = value; }
        }

        /// <summary>
        /// Defaults to true, so every cookie of a page taken through DeleteCookieContent is removed
        /// unless the user unchecks it.
        /// </summary>
        private bool _isChecked = true;

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// Offset of this record from the start of its page, as read from the page's offset table.
        /// </summary>
        private int _cookieOffset;          //Cookie Offset

        /// <summary>
        /// Cookie Offset
        /// </summary>
        public int CookieOffset
        {
            get { return _cookieOffset; }
            set { _cookieOffset = value; }
        }

        private byte[] _unkonwByte;             //Unkonw

        /// <summary>
        /// Unkonw
        /// </summary>
        public byte[] UnkonwByte
        {
            get { return _unkonwByte; }
            set { _unkonwByte = value; }
        }

        private byte[] _flags;          //Flags signifies whether or not the cookie is secure or not.

        /// <summary>
        /// Flags signifies whether or not the cookie is secure or not.
        /// </summary>
        public byte[] Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        private byte[] unkonw2Byte;         //Unknow

        /// <summary>
        /// Unknow
        /// </summary>
        public byte[] Unkonw2Byte
        {
            get { return unkonw2Byte; }
            set { unkonw2Byte = value; }
        }

        /// <summary>
        /// Offsets of the four string fields are relative to the record start, not to the page or
        /// file.
        /// </summary>
        private int _urlOffset;     //URL Offset

        /// <summary>
        /// URL Offset
        /// </summary>
        public int UrlOffset
        {
            get { return _urlOffset; }
            set { _urlOffset = value; }
        }

        private int _nameOffset;          //Name Offset

        /// <summary>
        /// Name Offset
        /// </summary>
        public int NameOffset
        {
            get { return _nameOffset; }
            set { _nameOffset = value; }
        }

        private int _pathOffset;      //Path Offset

        /// <summary>
        /// Path Offset
        /// </summary>
        public int PathOffset
        {
            get { return _pathOffset; }
            set { _pathOffset = value; }
        }

        private int _valueOffset;            //Value Offset

        /// <summary>
        /// Value Offset
        /// </summary>
        public int ValueOffset
        {
            get { return _valueOffset; }
            set { _valueOffset = value; }
        }

        private byte[] endcook;            //Unknow

        /// <summary>
        /// Unknow
        /// </summary>
        public byte[] Endcook
        {
            get { return endcook; }
            set { endcook = value; }
        }

        private byte[] _expirationDate;    //Expiration Date

        /// <summary>
        /// Expiration Date
        /// </summary>
        public byte[] ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }

        private byte[] _createDate;     //Create Date

        /// <summary>
        /// Create Date
        /// </summary>
        public byte[] CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        /// <summary>
        /// Text forms are ASCII with the null bytes stripped and serve only for display; writing
        /// uses the byte arrays.
        /// </summary>
        private string _urlText="";

        public string UrlText
        {
            get { return _urlText; }
            set { _urlText = value; }
        }

        /// <summary>
        /// Raw bytes including any terminating nulls; these, not the text, are written back.
        /// </summary>
        private byte[] _urlByte;

        public byte[] UrlByte
        {
            get { return _urlByte; }
            set { _urlByte = value; }
        }

        private string _nameText="";

        public string NameText
        {
            get { return _nameText; }
            set { _nameText = value; }
        }

        private byte[] _nameByte;

        public byte[] NameByte
        {
            get { return _nameByte; }
            set { _nameByte = value; }
        }

        private string _pathText="";

        public string PathText
        {
            get { return _pathText; }
            set { _pathText = value; }
        }

        private byte[] _pathByte;

        public byte[] PathByte
        {
            get { return _pathByte; }
            set { _pathByte = value; }
        }

        private string _valueText="";

        public string ValueText
        {
            get { return _valueText; }
            set { _valueText = value; }
        }

        private byte[] _valueByte;

        public byte[] ValueByte
        {
            get { return _valueByte; }
            set { _valueByte = value; }
        }

        /// <summary>
        /// Field keys sorted by their offset in the record. The reader uses this order to get each
        /// field's length, and the writer must follow it so the stored offsets still point at the
        /// right bytes.
        /// </summary>
        private List<string> _orderContent = new List<string>();

        public List<string> OrderContent
        {
            get { return _orderContent; }
            set { _orderContent = value; }
        }
        
    }
}
