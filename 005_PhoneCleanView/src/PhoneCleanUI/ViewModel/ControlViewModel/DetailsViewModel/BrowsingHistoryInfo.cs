
/*
 * View model row for one browsing-history entry: a title and link for display, plus a checkbox
 * state that is copied into the attached PageEntriesList each time it is set, so the underlying
 * entry follows the row.
 */
namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class BrowsingHistoryInfo : ViewModelBase
    {
        private bool _isChecked = true;
        /// <summary>
        /// 记录CheckBox是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                // Before PageEntries is attached, the new state stays only in this object.
                if (this.PageEntries != null)
                {
                    this.PageEntries.IsChecked = this.IsChecked;
                }
                this.OnPropertyChanged("IsChecked");
            }
        }

        private string _title = "";
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                this.OnPropertyChanged("Title");
            }
        }

        private string _forwardURL = "";
        /// <summary>
        /// 链接
        /// </summary>
        public string ForwardURL
        {
            get { return _forwardURL; }
            set
            {
                _forwardURL = value;
                this.OnPropertyChanged("ForwardURL");
            }
        }

        /// <summary>
        /// 记录实体
        /// </summary>
        private PageEntriesList _pageEntries;
        /// <summary>
        /// 记录实体
        /// </summary>
        public PageEntriesList PageEntries
        {
            get { return _pageEntries; }
            // Assigning the entry raises no change notification and does not copy the current
            // IsChecked into it; that happens only on the next IsChecked assignment.
            set { _pageEntries = value; }
        }
    }
}
