/*
 * Plain data holder for one mail message found in a device's cached web mail data. It carries ids,
 * subject, sender and recipient fields, the received time both as a raw number and as display
 * text, and the mail database it came from.
 */
namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail
{
    public class MailMessage
    {
        /// <summary>
        /// Each message starts checked, and every string field starts empty, so reads do not return
        /// null unless a caller assigns null.
        /// </summary>
        bool _isChecked = true;
        private string _messageId = "";
        private string _conversationId="";
        private string _mailFid = "";
        private string _subject = "";
        private string _fromEmail = "";
        private string _toEmail = "";
        private string _xapparentlyto = "";
        //格式化前的收件时间
        private double _receivedDate = 0;
        /// <summary>
        /// Filled separately from ReceivedDate; the class does no conversion between the two, so
        /// whoever loads the message must set both.
        /// </summary>
        private string _receivedDateStr = "";
        /// <summary>
        /// Left unset, this holds default(EmailDB).
        /// </summary>
        private EmailDB _emailDBType;

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        public string MessageId
        {
            get { return _messageId; }
            set { _messageId = value; }
        }
        public string ConversationId
        {
            get { return _conversationId; }
            set { _conversationId = value; }
        }
        public string MailFid
        {
            get { return _mailFid; }
            set { _mailFid = value; }
        }
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        public string FromEmail
        {
            get { return _fromEmail; }
            set { _fromEmail = value; }
        }
        public string ToEmail
        {
            get { return _toEmail; }
            set { _toEmail = value; }
        }
        public string Xapparentlyto
        {
            get { return _xapparentlyto; }
            set { _xapparentlyto = value; }
        }
        public double ReceivedDate
        {
            get { return _receivedDate; }
            set { _receivedDate = value; }
        }
        public string ReceivedDateStr
        {
            get { return _receivedDateStr; }
            set { _receivedDateStr = value; }
        }
        public EmailDB EmailDBType
        {
            get { return _emailDBType; }
            set { _emailDBType = value; }
        }
    }
}
