/*
 * Holds one bindable row of the Safari cache list, either a group row (IsChildData false, with
 * ParentCookieData set) or a resource row (IsChildData true, linked to its group through
 * ParentId). While ParentCookieData is set, the check state is read from it and written back to
 * it; otherwise the row keeps the state itself. The visibility properties choose which parts of
 * the row template show and whether a resource row is expanded. Most setters raise change
 * notifications, but ParentCookieData, CacheId and IsExpand do not.
 */
using PhoneCleanView.DataAccess.DeepClean.InternetClean.SafariCachesDB;
using System.Windows;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.Details.Internet
{
    public class SafariCachesModel : ViewModelBase
    {
        /// <summary>
        /// Check state used while no ParentCookieData is attached; rows start unchecked.
        /// </summary>
        private bool? _isCheck = false;

        /// <summary>
        /// Group data behind a group row; resource rows leave it null and so keep their check state
        /// locally.
        /// </summary>
        private CacheGroupsModel _parentCookieData = null;
        private int _cacheId;
        private string _origin = "";
        private long _cacheSize;
        private int _cacheCount;
        private bool _isExpand;
        private int _parentId;
        private int _resourceId;
        private string _headers = "";
        private string _toolTipsText = "";
        private bool _isChildData = false;
        /// <summary>
        /// Left at the enum default, Visibility.Visible, until the detail view model sets it.
        /// </summary>
        private Visibility _parentContentVisible;
        /// <summary>
        /// Starts collapsed; the detail view model makes it visible only on group rows that have
        /// resources.
        /// </summary>
        private Visibility _resourceVisible = Visibility.Collapsed;
        private Visibility _childContentVisible = Visibility.Collapsed;
        /// <summary>
        /// Defaults to Visible, so group rows are shown; resource rows are set to Collapsed when
        /// they are built.
        /// </summary>
        private Visibility _contentRowVisible;
        private string _btnStyleName = "DetailDownBtnStyle";

        private ICommand _clickCleanItemCheck;
        public CacheGroupsModel ParentCookieData
        {
            get { return _parentCookieData; }
            set { _parentCookieData = value; }
        }
        /// <summary>
        /// Each read copies the group's IsChecked into the row, so a change made on the
        /// CacheGroupsModel shows on the next read, though no notification is raised for it. The
        /// setter writes through to the group and raises IsCheck.
        /// </summary>
        public bool? IsCheck
        {
            get
            {
                if (ParentCookieData != null)
                {
                    _isCheck = ParentCookieData.IsChecked;
                }
                return _isCheck;
            }
            set
            {
                _isCheck = value;
                if (ParentCookieData != null)
                {
                    ParentCookieData.IsChecked = _isCheck;
                }
                OnPropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// Key that resource rows carry in ParentId; setting it raises no notification.
        /// </summary>
        public int CacheId
        {
            get
            {
                return _cacheId;
            }
            set
            {
                _cacheId = value;
            }
        }
        /// <summary>
        /// On group rows this is -1 when the group reported size zero.
        /// </summary>
        public long CacheSize
        {
            get
            {
                return _cacheSize;
            }
            set
            {
                _cacheSize = value;
                OnPropertyChanged("CacheSize");
            }
        }
        /// <summary>
        /// Group rows hold at least 1 here; resource rows leave it at 0.
        /// </summary>
        public int CacheCount
        {
            get
            {
                return _cacheCount;
            }
            set
            {
                _cacheCount = value;
                OnPropertyChanged("CacheCount");
            }
        }
        public string Origin
        {
            get
            {
                return _origin;
            }
            set
            {
                _origin = value;
                OnPropertyChanged("Origin");
            }
        }
        public bool IsExpand
        {
            get
            {
                return _isExpand;
            }
            set
            {
                _isExpand = value;
            }
        }
        /// <summary>
        /// On resource rows this is the owning group's CacheId; group rows leave it at 0.
        /// </summary>
        public int ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                _parentId = value;
                OnPropertyChanged("ParentId");
            }
        }
        public int ResourceId
        {
            get
            {
                return _resourceId;
            }
            set
            {
                _resourceId = value;
                OnPropertyChanged("ResourceId");
            }
        }

        public string Headers
        {
            get
            {
                return _headers;
            }
            set
            {
                _headers = value;
                OnPropertyChanged("Headers");
            }
        }

        public string ToolTipsText
        {
            get
            {
                return _toolTipsText;
            }
            set
            {
                _toolTipsText = value;
                OnPropertyChanged("ToolTipsText");
            }
        }

        /// <summary>
        /// Tells group rows (false) from resource rows (true) for the totals, paging and expand
        /// logic.
        /// </summary>
        public bool IsChildData
        {
            get
            {
                return _isChildData;
            }
            set
            {
                _isChildData = value;
                OnPropertyChanged("IsChildData");
            }
        }
        public Visibility ResourceVisible
        {
            get
            {
                return _resourceVisible;
            }
            set
            {
                _resourceVisible = value;
                OnPropertyChanged("ResourceVisible");
            }
        }
        public Visibility ParentContentVisible
        {
            get
            {
                return _parentContentVisible;
            }
            set
            {
                _parentContentVisible = value;
                OnPropertyChanged("ParentContentVisible");
            }
        }
        public Visibility ChildContentVisible
        {
            get
            {
                return _childContentVisible;
            }
            set
            {
                _childContentVisible = value;
                OnPropertyChanged("ChildContentVisible");
            }
        }
        public Visibility ContentRowVisible
        {
            get
            {
                return _contentRowVisible;
            }
            set
            {
                _contentRowVisible = value;
                OnPropertyChanged("ContentRowVisible");
            }
        }
        public string BtnStyleName
        {
            get
            {
                return _btnStyleName;
            }
            set
            {
                _btnStyleName = value;
                OnPropertyChanged("BtnStyleName");
            }
        }
        /// <summary>
        /// Set on group rows only; clicking calls back into the detail view model with this row.
        /// </summary>
        public ICommand ClickCleanItemCheck
        {
            get
            {
                return _clickCleanItemCheck;
            }
            set
            {
                _clickCleanItemCheck = value;
                OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
