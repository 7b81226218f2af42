/*
 * Holds one scanned web mail message: its IDs, subject, addresses, received time, size and
 * provider. GMailDB fills these objects while scanning, and WebEmailHistory reads IsChecked,
 * Subject, MailSize and EmailDBType to decide and report deletions.
 */
namespace PhoneCleanView.DataAccess.DeepClean.InternetClean.WebMailDB
{
    public class MailMessage
    {
        /// <summary>
        /// Starts as true, so every scanned message is selected for deletion unless unchecked.
        /// Deletion reads .Value, so a null here throws InvalidOperationException.
        /// </summary>
        private bool? _isChecked = true;
        private string _messageId = "";
        private string _conversationId = "";
        private string _mailFid = "";
        private string _mailCid = "";
        private string _subject = "";
        private string _fromEmail = "";
        private string _toEmail = "";
        private string _fromName = "";
        private string _mailTo = "";
        private string _xapparentlyto = "";
        private double _receivedDate = 0;
        private string _receivedDateStr = "";
        /// <summary>
        /// Defaults to Google. WebEmailHistory routes a message to the Yahoo or Gmail delete path
        /// by this value.
        /// </summary>
        private EmailDB _emailDBType = EmailDB.Google;
        /// <summary>
        /// Byte size used for progress and freed-space totals. GMailDB sets it from the subject's
        /// byte length.
        /// </summary>
        private long _mailSize = 0;

        public bool? IsChecked { get { return _isChecked; } set { _isChecked = value; } }
        public string MessageId { get { return this._messageId; } set { this._messageId = value; } }
        public string ConversationId { get { return this._conversationId; } set { this._conversationId = value; } }
        public string MailFid { get { return this._mailFid; } set { this._mailFid = value; } }
        public string MailCid { get { return this._mailCid; } set { this._mailCid = value; } }
        public string Subject { get { return this._subject; } set { this._subject = value; } }
        public string FromEmail { get { return this._fromEmail; } set { this._fromEmail = value; } }
        public string ToEmail { get { return this._toEmail; } set { this._toEmail = value; } }
        public string FromName { get { return this._fromName; } set { this._fromName = value; } }
        public string MailTo { get { return this._mailTo; } set { this._mailTo = value; } }
        public string Xapparentlyto { get { return this._xapparentlyto; } set { this._xapparentlyto = value; } }
        public double ReceivedDate { get { return this._receivedDate; } set { this._receivedDate = value; } }
        public string ReceivedDateStr { get { return this._receivedDateStr; } set { this._receivedDateStr = value; } }
        public EmailDB EmailDBType { get { return this._emailDBType; } set { this._emailDBType = value; } }
        public long MailSize { get { return this._mailSize; } set { this._mailSize = value; } }
    }
}
