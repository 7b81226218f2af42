/*
 * Holds one contact and its multi-valued details as filled by ContactManage. ContactModel carries
 * person fields, a byte-size estimate, an optional image and a list of ValueModel entries. A
 * ValueModel carries one phone, email, address, IM, URL, relation or anniversary value, with
 * address parts, IM service and date in separate fields. Only IsChecked raises property-change
 * notification through ViewModelBase; every other property just wraps its field.
 */
using System.Collections.Generic;
using PhoneCleanView.ViewModel;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB
{
    public class ContactModel : ViewModelBase
    {
        /// <summary>
        /// Starts true, so DeleteContactDBContent removes a new contact unless it is unchecked.
        /// </summary>
        private bool _isChecked = true;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                base.OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// ABPerson row id, used to match images and as the key for every delete. Contacts built by
        /// the deleted-data readers leave it at 0.
        /// </summary>
        private int _rowID;
        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }
        /// <summary>
        /// Set to true on contacts rebuilt from deleted rows.
        /// </summary>
        private bool _isDeleteData;
        public bool IsDeleteData
        {
            get { return _isDeleteData; }
            set { _isDeleteData = value; }
        }
        private string _displayedName = "";
        public string DisplayedName
        {
            get { return _displayedName; }
            set { _displayedName = value; }
        }
        /// <summary>
        /// For deleted records this is the joined name parts, the first multi-value text, or a
        /// localized placeholder for address entries.
        /// </summary>
        private string _name = "";
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _nickName = "";
        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }
        private string _company = "";
        public string Company
        {
            get { return _company; }
            set { _company = value; }
        }
        private string _department = "";
        public string Department
        {
            get { return _department; }
            set { _department = value; }
        }
        private string _jobTitle = "";
        public string JobTitle
        {
            get { return _jobTitle; }
            set { _jobTitle = value; }
        }
        /// <summary>
        /// Filled from the birthday column read as a 64-bit integer.
        /// </summary>
        private double _birthDay = 0;
        public double BirthDay
        {
            get { return _birthDay; }
            set { _birthDay = value; }
        }
        private string _note = "";
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }
        private byte[] _image = null;
        public byte[] Image
        {
            get { return _image; }
            set { _image = value; }
        }
        /// <summary>
        /// Byte count of the sized text under Encoding.Default, reported in size notices and summed
        /// after VACUUM.
        /// </summary>
        private long _contactSize = 0;
        public long ContactSize
        {
            get { return _contactSize; }
            set { _contactSize = value; }
        }
        /// <summary>
        /// Stays null until a reader creates it; QueryDeletedContact never does.
        /// </summary>
        private List<ValueModel> valueList = null;
        public List<ValueModel> ValueList
        {
            get { return valueList; }
            set { valueList = value; }
        }
    }
    public class ValueModel
    {
        private string _uID = "";
        public string UID
        {
            get { return _uID; }
            set { _uID = value; }
        }
        private int _identifier = 0;
        public int Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }
        private string _label = "";
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }
        /// <summary>
        /// For IM entries, a key-6 entry replaces this text.
        /// </summary>
        private string _value = "";
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        private ContactContentType _contentType;
        public ContactContentType ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }
        /// <summary>
        /// Filled from entry key 3.
        /// </summary>
        private string _potalCode = "";
        public string PotalCode
        {
            get { return _potalCode; }
            set { _potalCode = value; }
        }
        private string _countryCode = "";
        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; }
        }
        private string _country = "";
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }
        private string _state = "";
        public string State
        {
            get { return _state; }
            set { _state = value; }
        }
        private string _street = "";
        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }
        private string _city = "";
        public string City
        {
            get { return _city; }
            set { _city = value; }
        }
        /// <summary>
        /// Filled for IM entries from any entry key other than 6.
        /// </summary>
        private string _service = "";
        public string Service
        {
            get { return _service; }
            set { _service = value; }
        }
        /// <summary>
        /// Numeric anniversary value taken from the text. The deleted-data reader sets 0 when
        /// parsing fails.
        /// </summary>
        private double _date = 0;
        public double Date
        {
            get { return _date; }
            set { _date = value; }
        }
        /// <summary>
        /// Raw property code, set only by the deleted multi-value reader.
        /// </summary>
        private int _property = 0;
        public int Property
        {
            get { return _property; }
            set { _property = value; }
        }
        /// <summary>
        /// record_id of a deleted multi-value row, also the key it was grouped under.
        /// </summary>
        private int _recordId = 0;
        public int RecordId
        {
            get { return _recordId; }
            set { _recordId = value; }
        }
    }
}
