/*
 * Holds one cookie record as raw pieces: an integer size, an offset and four string offsets,
 * several unlabeled byte blocks, expiration and creation date bytes, and each of the URL, name,
 * path and value as both text and bytes, plus an ordered list of strings. The class only stores
 * these pieces and does no parsing or checking, so every value means whatever the code that fills
 * it puts there. A new record starts checked, with zero numbers, empty texts, null byte arrays and
 * an empty list.
 */
using System;
using System.Collections.Generic;
namespace PhoneCleanUI.DataAccess.DeepClean.SafariCookie
{
    public class CookieContentModel
    {
        /// <summary>
        /// A new record starts selected; only the setter changes this.
        /// </summary>
        bool _isChecked = true; 
        int _cookieSize = 0;
        int _cookieOffset = 0;
        /// <summary>
        /// This field and the other byte-array fields stay null until assigned, so code reading
        /// them must handle null.
        /// </summary>
        byte[] _unkonwByte = null;
        byte[] _flags = null;
        byte[] unkonw2Byte = null;
        int _urlOffset = 0;
        int _nameOffset = 0;
        int _pathOffset = 0;
        int _valueOffset = 0;
        byte[] endcook = null;
        byte[] _expirationDate = null;
        byte[] _createDate = null;
        /// <summary>
        /// The text fields start as empty strings rather than null, so they can be read before they
        /// are filled.
        /// </summary>
        string _urlText = "";
        byte[] _urlByte = null;
        string _nameText = "";
        byte[] _nameByte = null;
        string _pathText = "";
        byte[] _pathByte = null;
        string _valueText = "";
        byte[] _valueByte = null;
        /// <summary>
        /// The list is created with the record, so OrderContent is non-null unless a caller sets it
        /// to null.
        /// </summary>
        List<string> _orderContent = new List<string>();

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        public int CookieSize
        {
            get { return _cookieSize; }
            set { _cookieSize = value; }
        }
        public int CookieOffset
        {
            get { return _cookieOffset; }
            set { _cookieOffset = value; }
        }
        public byte[] UnkonwByte
        {
            get { return _unkonwByte; }
            set { _unkonwByte = value; }
        }
        public byte[] Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }
        public byte[] Unkonw2Byte
        {
            get { return unkonw2Byte; }
            set { unkonw2Byte = value; }
        }
        public int UrlOffset
        {
            get { return _urlOffset; }
            set { _urlOffset = value; }
        }
        public int NameOffset
        {
            get { return _nameOffset; }
            set { _nameOffset = value; }
        }
        public int PathOffset
        {
            get { return _pathOffset; }
            set { _pathOffset = value; }
        }
        public int ValueOffset
        {
            get { return _valueOffset; }
            set { _valueOffset = value; }
        }
        public byte[] Endcook
        {
            get { return endcook; }
            set { endcook = value; }
        }
        public byte[] ExpirationDate
        {
            get { return _expirationDate; }
            set { _expirationDate = value; }
        }
        public byte[] CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public string UrlText
        {
            get { return _urlText; }
            set { _urlText = value; }
        }
        public byte[] UrlByte
        {
            get { return _urlByte; }
            set { _urlByte = value; }
        }
        public string NameText
        {
            get { return _nameText; }
            set { _nameText = value; }
        }
        public byte[] NameByte
        {
            get { return _nameByte; }
            set { _nameByte = value; }
        }
        public string PathText
        {
            get { return _pathText; }
            set { _pathText = value; }
        }
        public byte[] PathByte
        {
            get { return _pathByte; }
            set { _pathByte = value; }
        }
        public string ValueText
        {
            get { return _valueText; }
            set { _valueText = value; }
        }
        public byte[] ValueByte
        {
            get { return _valueByte; }
            set { _valueByte = value; }
        }
        public List<String> OrderContent
        {
            get { return _orderContent; }
            set { _orderContent = value; }
        }
    }
}
