/*
 * Represents one group of contacts judged similar, shown as a single row that can be checked and
 * merged. ContactViewModel fills in MainKey, the member cards, a comma-joined GroupKey, the raw
 * similar-contact entry and a merged preview card. RealMerageContact later reads MainKey and
 * DictObject to merge the checked groups and drop them from the list.
 */
using System.Collections.Generic;
using PhoneCleanView.DataAccess.Toolbox;
using System.Windows;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    public class ContactRevealData : ViewModelBase
    {
        #region constructors
        public ContactRevealData()
        {
        }
        #endregion

        #region properties
        /// <summary>
        /// Key of the group's main contact in the similar-contacts dictionary; SetUserIconCommand
        /// also uses it to find the row when a member's icon is picked.
        /// </summary>
        private string _mainKey = "";
        public string MainKey
        {
            get
            {
                return _mainKey;
            }
            set
            {
                _mainKey = value;
                this.OnPropertyChanged("MainKey");
            }
        }

        /// <summary>
        /// Member keys, each followed by a comma, e.g. "A,B,C,"; CheckContactKeyisExist searches it
        /// so the same contacts are not grouped twice.
        /// </summary>
        private string _groupKey = "";
        public string GroupKey
        {
            get
            {
                return _groupKey;
            }
            set
            {
                _groupKey = value;
                this.OnPropertyChanged("GroupKey");
            }
        }
        private string _templateName = "SimilarTemplate";
        public string TemplateName
        {
            get { return _templateName; }
            set 
            {
                _templateName = value;
                this.OnPropertyChanged("TemplateName");
            }
        }

        /// <summary>
        /// The similar-contacts entry for MainKey; RealMerageContact skips rows where it is null or
        /// empty. Its setter raises no notification.
        /// </summary>
        private Dictionary<string, object> _dictObject;
        public Dictionary<string, object> DictObject
        {
            get { return _dictObject; }
            set { _dictObject = value; }
        }

        /// <summary>
        /// Cards for the main contact first, then each similar contact that was found in the
        /// contact dictionary.
        /// </summary>
        private List<ContactData> _contactVmList = new List<ContactData>();
        public List<ContactData> ContactVmList
        {
            get
            {
                return _contactVmList;
            }
            set
            {
                _contactVmList = value;
                this.OnPropertyChanged("ContactVmList");
            }
        }

        /// <summary>
        /// Holds the preview card of the merged result; SetUserIconCommand replaces the icon of its
        /// first item.
        /// </summary>
        private List<ContactData> _mergeContactList = new List<ContactData>();
        public List<ContactData> MergeContactList
        {
            get { return _mergeContactList; }
            set { _mergeContactList = value; this.OnPropertyChanged("MergeContactList"); }
        }

        /// <summary>
        /// Collapsed on the last row so no separator is drawn after it.
        /// </summary>
        private Visibility _lineVisible;
        public Visibility LineVisible
        {
            get
            {
                return _lineVisible;
            }
            set
            {
                _lineVisible = value;
                this.OnPropertyChanged("LineVisible");
            }
        }

        /// <summary>
        /// Per-row selection; BaseCheckBoxMethod sets it on every row, and merging acts only on
        /// checked rows.
        /// </summary>
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }
        #endregion
    }
}
