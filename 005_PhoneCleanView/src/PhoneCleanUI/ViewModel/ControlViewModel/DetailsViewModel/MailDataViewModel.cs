/*
 * Holds the bindable state of one row in the web mail detail list: either a child row wrapping one
 * MailMessage or a parent row wrapping a MailModel. A child belongs to the parent whose DbGuid
 * equals the child's ParentGuid. WebMailViewModel drives the check, expand and visibility
 * properties through these keys. Most setters pass their property name to OnPropertyChanged. The
 * setters of MailModelItem, MailMessage, ReceivedDate, EmailType, IsExpand and IsChildData do not,
 * so changes to them after binding are not announced.
 */
using PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail;
using System.Windows;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
	public class MailDataViewModel : ViewModelBase
	{
		private MailModel _mailModelItem;

		private MailMessage _mailMessage;

		/// <summary>
		/// Three-state: true, false, or null when only some children of a parent row are checked,
		/// as set by WebMailViewModel.ControlParentCheckBoxState.
		/// </summary>
		private bool? _isChecked = new bool?(false);

		private string _origin = "";

		/// <summary>
		/// Key of a parent row; child rows whose ParentGuid equals it are expanded, shrunk and
		/// checked together.
		/// </summary>
		private int _dbGuid;

		private int _parentGuid;

		/// <summary>
		/// Number of children a parent row expects; the checked children must reach it for the
		/// parent to become true.
		/// </summary>
		private int _mailCount;

		private string _subject = "";

		private string _fromEmailAddress = "";

		private string _toEmailAddress = "";

		private string _receivedDate = "";

		private EmailDB _emailType;

		private bool isExpand = true;

		private string _btnStyleName = "DetailUpBtnStyle";

		/// <summary>
		/// Default for parent rows; WebMailViewModel sets 50 for each child row.
		/// </summary>
		private int _rowHeight = 26;

		private Visibility _expandBtnVisible = Visibility.Collapsed;

		/// <summary>
		/// Defaults to Visible, the enum's zero value, as does ContentRowVisible; child rows set
		/// this to Collapsed and ChildContentVisible to Visible.
		/// </summary>
		private Visibility _parentContentVisible;

		private Visibility _childContentVisible = Visibility.Collapsed;

		private Visibility _contentRowVisible;

		/// <summary>
		/// Tells WebMailViewModel whether to push a check into MailMessage or into MailModelItem;
		/// only rows with it set are counted as checked emails.
		/// </summary>
		private bool _isChildData;

		public MailModel MailModelItem
		{
			get
			{
				return this._mailModelItem;
			}
			set
			{
				this._mailModelItem = value;
			}
		}

		public MailMessage MailMessage
		{
			get
			{
				return this._mailMessage;
			}
			set
			{
				this._mailMessage = value;
			}
		}

		public bool? IsChecked
		{
			get
			{
				return this._isChecked;
			}
			set
			{
				this._isChecked = value;
				this.OnPropertyChanged("IsChecked");
			}
		}

		public int DbGuid
		{
			get
			{
				return this._dbGuid;
			}
			set
			{
				this._dbGuid = value;
				this.OnPropertyChanged("DbGuid");
			}
		}

		public int ParentGuid
		{
			get
			{
				return this._parentGuid;
			}
			set
			{
				this._parentGuid = value;
				this.OnPropertyChanged("ParentGuid");
			}
		}

		public string Origin
		{
			get
			{
				return this._origin;
			}
			set
			{
				this._origin = value;
				this.OnPropertyChanged("Origin");
			}
		}

		public int MailCount
		{
			get
			{
				return this._mailCount;
			}
			set
			{
				this._mailCount = value;
				this.OnPropertyChanged("MailCount");
			}
		}

		public string Subject
		{
			get
			{
				return this._subject;
			}
			set
			{
				this._subject = value;
				this.OnPropertyChanged("Subject");
			}
		}

		public string FromEmailAddress
		{
			get
			{
				return this._fromEmailAddress;
			}
			set
			{
				this._fromEmailAddress = value;
				this.OnPropertyChanged("FromEmailAddress");
			}
		}

		public string ToEmailAddress
		{
			get
			{
				return this._toEmailAddress;
			}
			set
			{
				this._toEmailAddress = value;
				this.OnPropertyChanged("ToEmailAddress");
			}
		}

		public string ReceivedDate
		{
			get
			{
				return this._receivedDate;
			}
			set
			{
				this._receivedDate = value;
			}
		}

		public EmailDB EmailType
		{
			get
			{
				return this._emailType;
			}
			set
			{
				this._emailType = value;
			}
		}

		public bool IsExpand
		{
			get
			{
				return this.isExpand;
			}
			set
			{
				this.isExpand = value;
			}
		}

		public string BtnStyleName
		{
			get
			{
				return this._btnStyleName;
			}
			set
			{
				this._btnStyleName = value;
				this.OnPropertyChanged("BtnStyleName");
			}
		}

		public int RowHeight
		{
			get
			{
				return this._rowHeight;
			}
			set
			{
				this._rowHeight = value;
				this.OnPropertyChanged("RowHeight");
			}
		}

		public Visibility ExpandBtnVisible
		{
			get
			{
				return this._expandBtnVisible;
			}
			set
			{
				this._expandBtnVisible = value;
				this.OnPropertyChanged("ExpandBtnVisible");
			}
		}

		public Visibility ParentContentVisible
		{
			get
			{
				return this._parentContentVisible;
			}
			set
			{
				this._parentContentVisible = value;
				this.OnPropertyChanged("ParentContentVisible");
			}
		}

		public Visibility ChildContentVisible
		{
			get
			{
				return this._childContentVisible;
			}
			set
			{
				this._childContentVisible = value;
				this.OnPropertyChanged("ChildContentVisible");
			}
		}

		public Visibility ContentRowVisible
		{
			get
			{
				return this._contentRowVisible;
			}
			set
			{
				this._contentRowVisible = value;
				this.OnPropertyChanged("ContentRowVisible");
			}
		}

		public bool IsChildData
		{
			get
			{
				return this._isChildData;
			}
			set
			{
				this._isChildData = value;
			}
		}
	}
}
