/*
 * Holds the display and check state of one row in a two-level cookie list. A row is backed either
 * by a CacheGroupsModel as a parent or by a ResourceDataModel as a child. IsChildData tells the
 * two kinds apart, and the visibility properties switch which content a row shows. IsChecked is
 * nullable, so a row can hold null as well as true or false. Every setter calls OnPropertyChanged
 * with its own property name except ParentCookieData, ChildCookieData, CacheId and IsExpand, which
 * only store the value.
 */
using PhoneCleanUI.Utilities;
using System.Windows;
using PhoneCleanUI.Command;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class WebAppCookieData : ViewModelBase
    {
        private CacheGroupsModel _parentCookieData = null;
        private ResourceDataModel _childCookieData = null;
        private bool? _isChecked = false;
        private int _cacheId = 0;
        private long _cacheSize = 0;
        private int _cacheCount = 0;
        private string _origin = ""; //源
        /// <summary>
        /// Starts true, as in the message rows; its setter makes no OnPropertyChanged call.
        /// </summary>
        private bool _isExpand = true;
        private int _parentId = 0;
        private int _resourceId = 0;
        private string _headers = "";
        private string _toolTipsText = "";
        private bool _isChildData = false;
        /// <summary>
        /// Starts collapsed, like _childContentVisible. _parentContentVisible and
        /// _contentRowVisible start at Visibility.Visible, the enum's first value, so a new row
        /// shows parent content and hides child content until these are set.
        /// </summary>
        private Visibility _resourceVisible = Visibility.Collapsed;
        private Visibility _parentContentVisible;
        private Visibility _childContentVisible = Visibility.Collapsed;
        private Visibility _contentRowVisible;
        /// <summary>
        /// Same starting style name as ButtonStyleName in MessageViewModel.
        /// </summary>
        private string _btnStyleName = "DetailUpBtnStyle";

        /// <summary>
        /// 父节点实体
        /// </summary>
        public CacheGroupsModel ParentCookieData
        {
            get { return _parentCookieData; }
            set { _parentCookieData = value; }
        }

        /// <summary>
        /// 子节点实体
        /// </summary>
        public ResourceDataModel ChildCookieData
        {
            get { return _childCookieData; }
            set { _childCookieData = value; }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            // Only stores the value and notifies; related parent or child rows are not changed
            // here.
            set 
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 记录ID
        /// </summary>
        public int CacheId
        {
            get { return _cacheId; }
            set { _cacheId = value; }
        }

        /// <summary>
        /// 记录大小
        /// </summary>
        public long CacheSize
        {
            get { return _cacheSize; }
            set { _cacheSize = value; OnPropertyChanged("CacheSize"); }
        }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int CacheCount
        {
            get { return _cacheCount; }
            set { _cacheCount = value; OnPropertyChanged("CacheCount"); }
        }

        /// <summary>
        /// 源
        /// </summary>
        public string Origin
        {
            get { return _origin; }
            set { _origin = value; OnPropertyChanged("Origin"); }
        }

        /// <summary>
        /// 是否已展开
        /// </summary>
        public bool IsExpand
        {
            get { return _isExpand; }
            set { _isExpand = value; }
        }
        public int ParentId
        {
            get { return _parentId; }
            set { _parentId = value; OnPropertyChanged("ParentId"); }
        }
        public int ResourceId
        {
            get { return _resourceId; }
            set { _resourceId = value; OnPropertyChanged("ResourceId"); }
        }
        public string Headers
        {
            get { return _headers; }
            set { _headers = value; OnPropertyChanged("Headers"); }
        }
        public string ToolTipsText
        {
            get { return _toolTipsText; }
            set { _toolTipsText = value; OnPropertyChanged("ToolTipsText"); }
        }
        /// <summary>
        /// 是否为子记录
        /// </summary>
        public bool IsChildData
        {
            get { return _isChildData; }
            set { _isChildData = value; OnPropertyChanged("IsChildData"); }
        }
        public Visibility ResourceVisible
        {
            get { return _resourceVisible; }
            set { _resourceVisible = value; OnPropertyChanged("ResourceVisible"); }
        }
        /// <summary>
        /// 父节点内容的可见性
        /// </summary>
        public Visibility ParentContentVisible
        {
            get { return _parentContentVisible; }
            set { _parentContentVisible = value; OnPropertyChanged("ParentContentVisible"); }
        }
        /// <summary>
        /// 子节点内容的可见性
        /// </summary>
        public Visibility ChildContentVisible
        {
            get { return _childContentVisible; }
            set { _childContentVisible = value; OnPropertyChanged("ChildContentVisible"); }
        }
        /// <summary>
        /// 内容数据行的可见性
        /// </summary>
        public Visibility ContentRowVisible
        {
            get { return _contentRowVisible; }
            set { _contentRowVisible = value; OnPropertyChanged("ContentRowVisible"); }
        }
        /// <summary>
        /// 按钮显示样式
        /// </summary>
        public string BtnStyleName
        {
            get { return _btnStyleName; }
            set { _btnStyleName = value; OnPropertyChanged("BtnStyleName"); }
        }
    }
}
