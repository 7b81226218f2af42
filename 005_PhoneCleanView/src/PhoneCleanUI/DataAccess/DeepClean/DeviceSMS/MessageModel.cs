/*
 * Holds one text message's data for display and cleaning: body and subject, numeric dates and
 * their display text, status flags, attachment details, images and visibility values. Every
 * property is a plain get/set over a private field with no change notification and no checks; only
 * TotalSize is computed. New instances start checked, with empty strings, zero sizes, a null
 * attachment list and dictionary, the read and sent markers collapsed and the text shown.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB
{
    public class MessageModel
    {
        /// <summary>
        /// 用于记录是否勾选，Null表示父节点
        /// </summary>
        private bool? _isChecked = true;
        /// <summary>
        /// Starts as true, so every new message counts as selected until something clears it.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        private int _rowId;
        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; }
        }
        
        /// <summary>
        /// Starts as an empty string rather than null; Subject, MsgDateText and MsgReadDateText do
        /// the same.
        /// </summary>
        private string _msgText = "";
        public string MsgText
        {
            get { return _msgText; }
            set { _msgText = value; }
        }

        private string _subject = "";
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// MsgDate and MsgReadDate keep raw numbers; MsgDateText and MsgReadDateText are separate
        /// fields and are not computed from them, so each pair must be set together.
        /// </summary>
        private long _msgDate;
        public long MsgDate
        {
            get { return _msgDate; }
            set { _msgDate = value; }
        }

        private long _msgReadDate;
        public long MsgReadDate
        {
            get { return _msgReadDate; }
            set { _msgReadDate = value; }
        }

        private string _msgDateText = "";
        public string MsgDateText
        {
            get { return _msgDateText; }
            set { _msgDateText = value; }
        }

        private string _msgReadDateText = "";
        public string MsgReadDateText
        {
            get { return _msgReadDateText; }
            set { _msgReadDateText = value; }
        }

        private bool _isFinished;
        public bool IsFinished
        {
            get { return _isFinished; }
            set { _isFinished = value; }
        }

        private bool _isAttachments;
        public bool IsAttachments
        {
            get { return _isAttachments; }
            set { _isAttachments = value; }
        }

        private bool _isRead;
        public bool IsRead
        {
            get { return _isRead; }
            set { _isRead = value; }
        }

        private bool _isSent;
        public bool IsSent
        {
            get { return _isSent; }
            set { _isSent = value; }
        }

        /// <summary>
        /// Null until assigned, so readers must check for null before looking up keys.
        /// </summary>
        private Dictionary<string, object> _attachmentInfoDic;
        public Dictionary<string, object> AttachmentInfoDic
        {
            get { return _attachmentInfoDic; }
            set { _attachmentInfoDic = value; }
        }

        private long _madridDateRead;
        public long MadridDateRead
        {
            get { return _madridDateRead; }
            set { _madridDateRead = value; }
        }

        private long _madridDateDelivered;
        public long MadridDateDelivered
        {
            get { return _madridDateDelivered; }
            set { _madridDateDelivered = value; }
        }

        /// <summary>
        /// Kept apart from AttachmentList; nothing here keeps this count equal to that list's
        /// length.
        /// </summary>
        private int _attachmentCount;
        public int AttachmentCount
        {
            get { return _attachmentCount; }
            set { _attachmentCount = value; }
        }

        /// <summary>
        /// TextMsgSize and AttachmentSize both start at 0 and are the two terms of TotalSize.
        /// </summary>
        private long _textMsgSize = 0;
        public long TextMsgSize
        {
            get { return _textMsgSize; }
            set { _textMsgSize = value; }
        }

        private long _attachmentSize = 0;
        public long AttachmentSize
        {
            get { return _attachmentSize; }
            set{_attachmentSize = value;}
        }

        /// <summary>
        /// Worked out on every read with no setter: a text size of 120 and an attachment size of
        /// 4096 give 4216.
        /// </summary>
        public long TotalSize
        {
            get { return _textMsgSize + _attachmentSize; }
        }

        /// <summary>
        /// Null, not an empty list, until assigned; code that loops over it must check for null
        /// first.
        /// </summary>
        private List<SMSAttachment> _attachmentList = null;
        public List<SMSAttachment> AttachmentList
        {
            get { return _attachmentList; }
            set { _attachmentList = value; }
        }

        private int _handleId;
        public int HandleId
        {
            get { return _handleId; }
            set { _handleId = value; }
        }

        private bool _isFromMe;
        public bool IsFromMe
        {
            get { return _isFromMe; }
            set { _isFromMe = value; }
        }

        private bool _isDelivered;
        public bool IsDelivered
        {
            get { return _isDelivered; }
            set { _isDelivered = value; }
        }

        private bool _isTextMedia;
        public bool IsTextMedia
        {
            get { return _isTextMedia; }
            set { _isTextMedia = value; }
        }

        private bool _isHeartImg;
        public bool IsHeartImg
        {
            get { return _isHeartImg; }
            set { _isHeartImg = value; }
        }

        private string _bgColor;
        public string BgColor
        {
            get { return _bgColor; }
            set { _bgColor = value; }
        }

        private BitmapSource _contacctImage;
        public BitmapSource ContacctImage
        {
            get { return _contacctImage; }
            set { _contacctImage = value; }
        }

        private BitmapSource _messageImage;
        public BitmapSource MessageImage
        {
            get { return _messageImage; }
            set { _messageImage = value; }
        }

        /// <summary>
        /// Holds a BitmapSource like ContacctImage and MessageImage, not a string.
        /// </summary>
        private BitmapSource _imagePath;
        public BitmapSource ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; }
        }

        /// <summary>
        /// These three Visibility values are not derived from IsRead, IsSent or IsTextMedia;
        /// whoever sets a flag sets the matching visibility too.
        /// </summary>
        private Visibility _isReadVisibility = Visibility.Collapsed;
        public Visibility IsReadVisibility
        {
            get { return _isReadVisibility; }
            set { _isReadVisibility = value; }
        }

        private Visibility _isSentVisibility = Visibility.Collapsed;
        public Visibility IsSentVisibility
        {
            get { return _isSentVisibility; }
            set { _isSentVisibility = value; }
        }

        private Visibility _isTextVisibility = Visibility.Visible;
        public Visibility IsTextVisibility
        {
            get { return _isTextVisibility; }
            set { _isTextVisibility = value; }
        }

        /// <summary>
        /// Stays null on any message that was not given a heading date.
        /// </summary>
        private DateTime? _groupMsgDate;
        /// <summary>
        /// Set on the first message of a group of messages shown under one date heading.
        /// </summary>
        public DateTime? GroupMsgDate
        {
            get { return _groupMsgDate; }
            set { _groupMsgDate = value; }
        }
    }
    
}
