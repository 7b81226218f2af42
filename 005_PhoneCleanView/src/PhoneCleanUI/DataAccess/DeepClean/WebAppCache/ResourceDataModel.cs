/*
 * Holds one cached web resource record as a plain mutable object: request and response URLs,
 * status code, MIME type, text encoding, header text, identifiers, the raw cached bytes and a size
 * value. Every property reads and writes its own backing field with no checks or change
 * notification, so callers fill and read it freely and the object does nothing on its own.
 */
namespace PhoneCleanUI.DataAccess.DeepClean.WebAppCache
{
    /// <summary>
    /// 浏览器缓存数据 
    /// </summary>
    public class ResourceDataModel
    {
        #region 公开属性
        /// <summary>
        /// 当前是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        /// <summary>
        /// 资源的ID
        /// </summary>
        public int ResourceId
        {
            get { return _resourceId; }
            set { _resourceId = value; }
        }
        /// <summary>
        /// 请求URL
        /// </summary>
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        /// <summary>
        /// 状态码
        /// </summary>
        public int StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }
        /// <summary>
        /// 响应URL
        /// </summary>
        public string ResponseURL
        {
            get { return _responseURL; }
            set { _responseURL = value; }
        }
        /// <summary>
        /// Mime类型
        /// </summary>
        public string MimeType
        {
            get { return _mimeType; }
            set { _mimeType = value; }
        }
        /// <summary>
        /// 文本的编码
        /// </summary>
        public string TextEncodingName
        {
            get { return _textEncodingName; }
            set { _textEncodingName = value; }
        }
        /// <summary>
        /// 请求的头部
        /// </summary>
        public string Headers
        {
            get { return _headers; }
            set { _headers = value; }
        }
        /// <summary>
        /// 详细的响应头部
        /// </summary>
        public string DetailsHeaders
        {
            get { return _detailsHeaders; }
            set { _detailsHeaders = value; }
        }
        /// <summary>
        /// 数据表主ID值
        /// </summary>
        public int DataId
        {
            get { return _dataId; }
            set { _dataId = value; }
        }
        /// <summary>
        /// 浏览器缓存数据
        /// </summary>
        public byte[] DataByte
        {
            // Returns the stored array reference itself, so changes made through the returned
            // array also show up in this object; it is null until a value is set.
            get { return _dataByte; }
            set { _dataByte = value; }
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize
        {
            // Kept apart from DataByte: setting one does not update the other, so FileSize need
            // not equal DataByte.Length unless the caller keeps them in step.
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        #endregion
        #region 私有字段
        /// <summary>
        /// These five strings start as empty strings, so their getters return "" rather than null
        /// until assigned; assigning null through the setters is still accepted.
        /// </summary>
        private string _url = ""; // 请求URL
        private string _mimeType = ""; // Mime类型
        private string _textEncodingName = ""; // 文本的编码
        private string _headers = ""; // 请求的头部
        private string _detailsHeaders = ""; // 详细的响应头部
        #endregion

        private bool _isChecked; // 当前是否选中
        private int _resourceId; // 资源的ID
        private int _statusCode; // 状态码
        /// <summary>
        /// Unlike the strings above, this one has no initializer and stays null until ResponseURL
        /// is set, so readers should allow for null.
        /// </summary>
        private string _responseURL; // 响应URL
        private int _dataId; // 数据表主ID值
        private byte[] _dataByte; // 浏览器缓存数据
        private long _fileSize; // 文件大小
    }
}
