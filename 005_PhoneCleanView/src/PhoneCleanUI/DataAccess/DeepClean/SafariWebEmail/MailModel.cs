/*
 * Plain data holder for one cached mail account on a device. It carries its database id, origin,
 * names, estimated size, path, mail database type, a message count and the MailMessage list
 * beneath it.
 */
using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail
{
    /// <summary>
    /// 邮箱缓存的邮箱服务器列表，eg：中国电信(iOS97版本之上)，qq，Gmail，163企业邮箱
    /// </summary>
    public class MailModel
    {
        /// <summary>
        /// Nullable, so it can hold null as a third state besides true and false; it starts
        /// checked.
        /// </summary>
        private bool? _isChecked = true;
        private int _dbGuid = 0;
        private string _origin = "";
        private string _name = "";
        private string _displayName = "";
        private int _estimatedSize = 0;
        /// <summary>
        /// Path is stored as given; the class neither checks nor normalizes it.
        /// </summary>
        private string _path = "";
        private EmailDB _emailDBType;
        /// <summary>
        /// EmailCount and EstimatedSize are set directly and are not recomputed from MailMsgList.
        /// </summary>
        private int _emailCount = 0;
        /// <summary>
        /// Starts as an empty list, so messages can be added without a null check.
        /// </summary>
        private List<MailMessage> _mailMsgList = new List<MailMessage>();

        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        public int DbGuid
        {
            get { return _dbGuid; }
            set { _dbGuid = value; }
        }
        public string Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
        public int EstimatedSize
        {
            get { return _estimatedSize; }
            set { _estimatedSize = value; }
        }
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
        public EmailDB EmailDBType
        {
            get { return _emailDBType; }
            set { _emailDBType = value; }
        }
        public int EmailCount
        {
            get { return _emailCount; }
            set { _emailCount = value; }
        }
        public List<MailMessage> MailMsgList
        {
            get { return _mailMsgList; }
            set { _mailMsgList = value; }
        }
    }
}
