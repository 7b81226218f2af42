/*
 * Holds one cached resource: its identifier, URL, status code, response URL, MIME type, text
 * encoding, header text, data identifier, raw bytes and file size. Each property only reads or
 * writes its backing field, with no checks or conversion between fields.
 */
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB
{
    public class ResourceDataModel
    {
        /// <summary>
        /// Defaults to false, unlike the group's flag, so a new resource starts unselected.
        /// </summary>
        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private int _resourceId;

        public int ResourceId
        {
            get { return _resourceId; }
            set { _resourceId = value; }
        }

        private string _url = "";

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        private int _statusCode;

        public int StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }

        /// <summary>
        /// This is the only string field without an initializer, so it stays null until it is
        /// assigned.
        /// </summary>
        private string _responseURL;

        public string ResponseURL
        {
            get { return _responseURL; }
            set { _responseURL = value; }
        }

        private string _mimeType="";

        public string MimeType
        {
            get { return _mimeType; }
            set { _mimeType = value; }
        }

        private string _textEncodingName="";

        public string TextEncodingName
        {
            get { return _textEncodingName; }
            set { _textEncodingName = value; }
        }

        private string _headers="";

        public string Headers
        {
            get { return _headers; }
            set { _headers = value; }
        }

        private string _detailsHeaders="";

        public string DetailsHeaders
        {
            get { return _detailsHeaders; }
            set { _detailsHeaders = value; }
        }

        private int _dataId;

        public int DataId
        {
            get { return _dataId; }
            set { _dataId = value; }
        }

        /// <summary>
        /// Null until assigned. Nothing here ties its length to FileSize, so whoever fills them
        /// must keep the two in step.
        /// </summary>
        private byte[] _dataByte;

        public byte[] DataByte
        {
            get { return _dataByte; }
            set { _dataByte = value; }
        }

        private long _fileSize;

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        
    }
}
