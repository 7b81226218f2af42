/*
 * Holds the display state of one contact card: name, icon, a list of type/value detail rows, and a
 * set-icon button with its command. ContactViewModel builds these cards from the device's contact
 * dictionaries, one for each group member and one for the merged preview, and the view binds to
 * them. Most setters raise OnPropertyChanged so bound controls refresh. The setters of
 * IsDefaultIcon and SetIconCommand do not, so those values have to be in place before the card is
 * shown.
 */
using System.Collections.Generic;
using PhoneCleanView;
using PhoneCleanView.Utilities;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    public class ContactData : ViewModelBase
    {
        public ContactData()
        { 
        }

        #region properties
        private string _contactKey = "";
        public string ContactKey
        {
            get { return _contactKey; }
            set { _contactKey = value; this.OnPropertyChanged("ContactKey"); }
        }
        private string _firstName = "";
        public string FirstName { get { return _firstName; } set { _firstName = value; this.OnPropertyChanged("FirstName"); } }

        private string _lastName = "";
        public string LastName { get { return _lastName; } set { _lastName = value; this.OnPropertyChanged("LastName"); } }

        /// <summary>
        /// ContactViewModel.SetUserIconCommand sets this on the one member whose picture was picked
        /// for the merged contact, and clears it on the rest of the group at the same time.
        /// </summary>
        private bool _isMainIcon;
        public bool IsMainIcon
        {
            get
            {
                return _isMainIcon;
            }
            set
            {
                _isMainIcon = value;
                this.OnPropertyChanged("IsMainIcon");
            }
        }

        /// <summary>
        /// Starts collapsed; CreateContactMergeGroup makes it visible only for contacts that have a
        /// picture of their own.
        /// </summary>
        private Visibility _setIconBtn = Visibility.Collapsed;
        /// <summary>
        /// Set user icon button
        /// </summary>
        public Visibility SetIconBtn
        {
            get { return _setIconBtn; }
            set { _setIconBtn = value; this.OnPropertyChanged("SetIconBtn"); }
        }

        /// <summary>
        /// True until CommonContactContent finds non-empty image bytes; setting it raises no change
        /// notification.
        /// </summary>
        private bool _isDefaultIcon = true;
        public bool IsDefaultIcon
        {
            get { return _isDefaultIcon; }
            set { _isDefaultIcon = value; }
        }

        private BitmapSource _userIcon;
        public BitmapSource UserIcon { get { return _userIcon; } set { _userIcon = value; this.OnPropertyChanged("UserIcon"); } }

        /// <summary>
        /// Each new card reads its font colour from a language resource lookup when it is
        /// constructed.
        /// </summary>
        private string _fontColor = LangResManager.GetResourceValue("IMB_Black_String");
        public string FontColor { get { return _fontColor; } set { _fontColor = value; this.OnPropertyChanged("FontColor"); } }

        private string _templateName = "DetailTemplate";
        public string TemplateName { get { return _templateName; } set { _templateName = value; this.OnPropertyChanged("TemplateName"); } }

        /// <summary>
        /// Address, phone and other rows. CommonContactContent appends to this list in place, so
        /// adding rows raises no change notification.
        /// </summary>
        private List<ContactDetailData> _contactDetailList = new List<ContactDetailData>();
        public List<ContactDetailData> ContactDetailList { get { return _contactDetailList; } set { _contactDetailList = value; this.OnPropertyChanged("ContactDetailList"); } }
        /// <summary>
        /// Assigned only for contacts with their own picture; the command calls back into
        /// ContactViewModel with this card's key and its group's main key.
        /// </summary>
        ICommand _setIconCommand;

        public ICommand SetIconCommand
        {
            get
            {
                return _setIconCommand;
            }
            set { _setIconCommand = value; }
        }
        #endregion
    }

    /// <summary>
    /// One labelled detail row: TypeName holds the entry's type, and ValueName holds its value or,
    /// for addresses, the joined address parts.
    /// </summary>
    public class ContactDetailData : ViewModelBase 
    {
        public ContactDetailData()
        {
        }

        private string _typeName = "";
        public string TypeName { get { return _typeName; } set { _typeName = value; this.OnPropertyChanged("TypeName"); } }

        private string _valueName = "";
        public string ValueName { get { return _valueName; } set { _valueName = value; this.OnPropertyChanged("ValueName"); } }
    }
}
