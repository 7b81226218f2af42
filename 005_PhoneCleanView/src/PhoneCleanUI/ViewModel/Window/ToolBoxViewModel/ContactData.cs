/*
 * View model for one contact in the tool box: a key, first and last name, an icon with its display
 * flags, a font color, a template name and a list of detail lines. Each settable property raises
 * OnPropertyChanged with its own name, except IsDefaultIcon and SetIconCommand.
 */
using PhoneCleanUI.Utilities;
using System.Collections.Generic;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    public class ContactData : ViewModelBase
    {
        private string _contactKey = "";
        /// <summary>
        /// vcf文件中KEY节点的值
        /// </summary>
        public string ContactKey
        {
            get
            {
                return _contactKey;
            }
            set
            {
                _contactKey = value;
                OnPropertyChanged("ContactKey");
            }
        }

        private string _firstName = "";
        /// <summary>
        /// 名字
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        private string _lastName = "";
        /// <summary>
        /// 姓氏
        /// </summary>
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// Set by callers only; nothing here ties it to UserIcon or IsDefaultIcon.
        /// </summary>
        private bool _isMainIcon;
        /// <summary>
        /// 收件人是否正在使用头像
        /// </summary>
        public bool IsMainIcon
        {
            get
            {
                return _isMainIcon;
            }
            set
            {
                _isMainIcon = value;
                OnPropertyChanged("IsMainIcon");
            }
        }

        private System.Windows.Media.Imaging.BitmapSource _userIcon;
        /// <summary>
        /// 收件人头像
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource UserIcon
        {
            get
            {
                return _userIcon;
            }
            set
            {
                _userIcon = value;
                OnPropertyChanged("UserIcon");
            }
        }

        /// <summary>
        /// Starts collapsed, so the set-as-icon button stays hidden until a caller changes it.
        /// </summary>
        private System.Windows.Visibility _setIconBtn = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// 设为头像按钮显示状态
        /// </summary>
        public System.Windows.Visibility SetIconBtn
        {
            get
            {
                return _setIconBtn;
            }
            set
            {
                _setIconBtn = value;
                OnPropertyChanged("SetIconBtn");
            }
        }

        /// <summary>
        /// Starts true; its setter raises no change notification, so bound views do not see later
        /// changes.
        /// </summary>
        private bool _isDefaultIcon = true;
        /// <summary>
        /// 是否默认头像
        /// </summary>
        public bool IsDefaultIcon
        {
            get
            {
                return _isDefaultIcon;
            }
            set
            {
                _isDefaultIcon = value;
            }
        }

        /// <summary>
        /// Color is kept as a string, default #000000.
        /// </summary>
        private string _fontColor = "#000000";
        /// <summary>
        /// 联系人姓名字体颜色
        /// </summary>
        public string FontColor
        {
            get
            {
                return _fontColor;
            }
            set
            {
                _fontColor = value;
                OnPropertyChanged("FontColor");
            }
        }

        /// <summary>
        /// Holds the template name as a plain string, default DetailTemplate.
        /// </summary>
        private string _templateName = "DetailTemplate";
        /// <summary>
        /// 显示模板
        /// </summary>
        public string TemplateName
        {
            get
            {
                return _templateName;
            }
            set
            {
                _templateName = value;
                OnPropertyChanged("TemplateName");
            }
        }

        /// <summary>
        /// A plain List: replacing the whole list notifies, but adding or removing items in place
        /// raises no notification.
        /// </summary>
        private List<ContactDetailData> _contactDetailList = new List<ContactDetailData>();
        /// <summary>
        /// 联系人详细内容数组
        /// </summary>
        public List<ContactDetailData> ContactDetailList
        {
            get
            {
                return _contactDetailList;
            }
            set
            {
                _contactDetailList = value;
                OnPropertyChanged("ContactDetailList");
            }
        }

        /// <summary>
        /// Stored as given by a caller; nothing here creates it, and its setter raises no
        /// notification.
        /// </summary>
        private System.Windows.Input.ICommand _setIconCommand;
        /// <summary>
        /// 设为图标
        /// </summary>
        public System.Windows.Input.ICommand SetIconCommand
        {
            get { return _setIconCommand; }
            set { _setIconCommand = value; }
        }
    }
}
