/*
 * Describes one web mail database entry read from the index database, together with the messages
 * found in it. WebMailDataBase fills the index fields, and WebEmailHistory adds the message list,
 * count, total size and provider.
 */
using System.Collections.Generic;
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
    public class MailModel
    {
        /// <summary>
        /// Starts as true, so a newly listed database is selected by default.
        /// </summary>
        private bool? _isChecked = true;
        private int _dbGuid = 0;
        private string _origin = "";
        private string _name = "";
        private string _displayName = "";
        private int _estimatedSize = 0;
        private string _path = "";
        private EmailDB _emailDBType = EmailDB.Google;
        private int _emailCount = 0;
        private long _emailSize = 0;
        /// <summary>
        /// Starts as an empty list but is replaced by the reader's result, which can be null when
        /// the provider file couldn't be read.
        /// </summary>
        private List<MailMessage> _mailMsgList = new List<MailMessage>();

        public bool? IsChecked { get { return _isChecked; } set { _isChecked = value; } }
        public int DbGuid { get { return this._dbGuid; } set { this._dbGuid = value; } }
        public string Origin { get { return this._origin; } set { this._origin = value; } }
        public string Name { get { return this._name; } set { this._name = value; } }
        public string DisplayName { get { return this._displayName; } set { this._displayName = value; } }
        public int EstimatedSize { get { return this._estimatedSize; } set { this._estimatedSize = value; } }
        public string Path { get { return this._path; } set { this._path = value; } }
        public EmailDB EmailDBType { get { return _emailDBType; } set { _emailDBType = value; } }
        public int EmailCount { get { return this._emailCount; } set { this._emailCount = value; } }
        /// <summary>
        /// Sum of MailSize over MailMsgList, or 0 when that list is null.
        /// </summary>
        public long EmailSize { get { return this._emailSize; } set { this._emailSize = value; } }
        public List<MailMessage> MailMsgList { get { return this._mailMsgList; } set { this._mailMsgList = value; } }
    }
}
