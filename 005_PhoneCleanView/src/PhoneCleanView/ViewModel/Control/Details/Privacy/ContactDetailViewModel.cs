/*
 * Turns the contacts found on the device into display models: CreateInitData copies every
 * ContactModel in the parent item's ContactList into a ContactDetailModel, with a
 * ContactValueModel for each of its values. Stored dates are counts of seconds added to a fixed
 * base moment and are converted to DateTime here; a value that cannot be converted is logged and
 * left null, and an anniversary without a date is dropped. ContactDetailModel and
 * ContactValueModel hold the copied fields and mostly raise property-change notifications for
 * binding. ChangeCheckBoxState passes the parent's check state to the junk item's
 * IsCleanDeleteData flag from a background thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB;
using ToolsHelper.SysLog;
using System.Threading;
using System.Windows;

namespace PhoneCleanView.ViewModel.Control.Details.Privacy
{
    public class ContactDetailViewModel : BaseDetailViewModel
    {       
        /// <summary>
        /// Serializes the background threads that ChangeCheckBoxState starts for this instance.
        /// </summary>
        private object lockParentChecked = new object();

        #region 字段和属性

        /// <summary>
        /// Filled by CreateInitData and cleared in place on each rebuild.
        /// </summary>
        private ObservableCollection<ContactDetailModel> _contactDataList = new ObservableCollection<ContactDetailModel>();
        public ObservableCollection<ContactDetailModel> ContactDataList
        {
            get { return _contactDataList; }
            set { _contactDataList = value; OnPropertyChanged("ContactDataList"); }
        }

        /// <summary>
        /// The parent junk item's contact list, read again on every CreateInitData call.
        /// </summary>
        private List<ContactModel> _contactList;

        #endregion

        /// <summary>
        /// Rebuilds ContactDataList from ParentItemVM.DeviceItemJunk.ContactList and sets the
        /// no-data border; unlike the call-history and note view models it reads the list without
        /// checking the junk class name.
        /// </summary>
        public void CreateInitData()
        {
            if (ParentItemVM == null)
            {
                return;
            }

            if (ContactDataList != null && ContactDataList.Count > 0)
            {
                ContactDataList.Clear();
            }

            _contactList = ParentItemVM.DeviceItemJunk.ContactList;

            if (_contactList != null && _contactList.Count > 0)
            {
                // With contacts present SetShowNoDataBorder gets true; a null or empty list gets
                // false below.
                SetShowNoDataBorder(ParentItemVM.ScanName,true);

                foreach (ContactModel item in _contactList)
                {
                    ContactDetailModel contactDetailModel = new ContactDetailModel();
                    contactDetailModel.FullName = item.Name;
                    contactDetailModel.NickName = item.NickName;
                    contactDetailModel.Notes = item.Note;
                    contactDetailModel.Company = item.Company;
                    contactDetailModel.Department = item.Department;
                    contactDetailModel.JobTitle = item.JobTitle;
                    contactDetailModel.Image = item.Image;
                    contactDetailModel.ContactSize = item.ContactSize;
                    contactDetailModel.IsDeleteData = item.IsDeleteData;

                    // A BirthDay of 0 is taken as unset and leaves Birthdate null.
                    if (item.BirthDay != 0.0)
                    {
                        try
                        {
                            // BirthDay is a count of seconds added to 1 January 2001, 08:00: 86400
                            // gives 2 January 2001, 08:00, and a negative count gives an earlier
                            // date. A result outside the DateTime range throws, which is logged
                            // and leaves Birthdate null.
                            DateTime birthday = new DateTime(2001, 1, 1, 8, 0, 0);
                            birthday = birthday.AddSeconds(item.BirthDay);
                            contactDetailModel.Birthdate = birthday;
                        }
                        catch(Exception ex)
                        {
                            LogMessager.WriteDebug(string.Format("contact BirthDay value error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                        }                        
                    }

                    // Each value becomes one entry in the contact's ValueList, in source order.
                    if (item.ValueList != null && item.ValueList.Count > 0)
                    {
                        foreach (ValueModel val in item.ValueList)
                        {
                            ContactValueModel valueModel = new ContactValueModel();
                            valueModel.ContentType = val.ContentType;
                            valueModel.Value = val.Value;
                            valueModel.Label = val.Label;
                            valueModel.Service = val.Service;

                            // Anniversaries need a usable date: a Date of 0, or one whose
                            // conversion throws, leaves valueModel.Date null, and the continue
                            // then skips the entry so it never reaches ValueList.
                            if (val.ContentType == ContactContentType.Anniversary)
                            {
                                if (val.Date != 0.0)
                                {
                                    try
                                    {
                                        // Same conversion as the birthday: seconds added to the
                                        // 2001-01-01 08:00 base.
                                        DateTime dtDate = new DateTime(2001, 1, 1, 8, 0, 0);
                                        dtDate = dtDate.AddSeconds(val.Date);
                                        valueModel.Date = dtDate;
                                    }
                                    catch (Exception ex)
                                    {
                                        LogMessager.WriteDebug(string.Format("contact Date value error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                                    }
                                }
                                if (valueModel.Date == null)
                                {
                                    continue;
                                }
                            }

                            // Address fields are copied for every kept value, whatever its content
                            // type.
                            valueModel.State = val.State;
                            valueModel.Street = val.Street;
                            valueModel.Country = val.Country;
                            valueModel.City = val.City;
                            valueModel.CountryCode = val.CountryCode;
                            valueModel.PostalCode = val.PotalCode;
                            contactDetailModel.ValueList.Add(valueModel);
                        }
                    }
                    // The contact is added even when none of its values were kept.
                    ContactDataList.Add(contactDetailModel);
                }
            }
            else
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Runs on a new thread and returns before the flag is set; a null parent check state
        /// counts as true, and only a parent whose DeviceJunkName matches this view model's parent
        /// writes IsCleanDeleteData, on the UI thread.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            Thread setSelectAllThread = new Thread(new ThreadStart(() =>
            {
                lock (lockParentChecked)
                {
                    bool checkBoxStatus = parentState.IsCheck == null ? true : parentState.IsCheck.Value;
                    if (parentState.DeviceJunkName == ParentItemVM.DeviceJunkName)
                    {
                        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ParentItemVM.DeviceItemJunk.IsCleanDeleteData = checkBoxStatus;
                        }));
                    }
                }
            }));
            setSelectAllThread.Start();
        }
    }

    /// <summary>
    /// Display model for one contact; most setters raise a change notification, but ContactSize and
    /// ValueList do not, so the view is not told when they are replaced.
    /// </summary>
    public class ContactDetailModel : ViewModelBase
    {
        #region 字段和属性

        /// <summary>
        /// Not set by CreateInitData, so it starts false.
        /// </summary>
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private string _name = "";
        public string FullName
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("FullName"); }
        }

        /// <summary>
        /// Prefix, suffix and the two Yomi names start as empty strings and are not filled by
        /// CreateInitData.
        /// </summary>
        private string _prefix = "";
        public string Prefix
        {
            get { return _prefix; }
            set { _prefix = value; OnPropertyChanged("Prefix"); }
        }

        private string _suffix = "";
        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; OnPropertyChanged("Suffix"); }
        }

        private string _firstNameYomi = "";
        public string FirstNameYomi
        {
            get { return _firstNameYomi; }
            set { _firstNameYomi = value; OnPropertyChanged("FirstNameYomi"); }
        }

        private string _lastNameYomi = "";
        public string LastNameYomi
        {
            get { return _lastNameYomi; }
            set { _lastNameYomi = value; OnPropertyChanged("LastNameYomi"); }
        }

        private string _nickName = "";
        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; OnPropertyChanged("NickName"); }
        }

        private string _notes = "";
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; OnPropertyChanged("Notes"); }
        }

        private string _company = "";
        public string Company
        {
            get { return _company; }
            set { _company = value; OnPropertyChanged("Company"); }
        }

        private string _department = "";
        public string Department
        {
            get { return _department; }
            set { _department = value; OnPropertyChanged("Department"); }
        }

        private string _jobTitle = "";
        public string JobTitle
        {
            get { return _jobTitle; }
            set { _jobTitle = value; OnPropertyChanged("JobTitle"); }
        }

        private bool _isDeleteData;
        public bool IsDeleteData
        {
            get { return _isDeleteData; }
            set { _isDeleteData = value; OnPropertyChanged("IsDeleteData"); }
        }

        /// <summary>
        /// Stays null when the contact has no birthday or it could not be converted.
        /// </summary>
        private DateTime? _birthdate;
        public DateTime? Birthdate
        {
            get { return _birthdate; }
            set { _birthdate = value; OnPropertyChanged("Birthdate"); }
        }

        /// <summary>
        /// Holds the same byte array as the source contact; the assignment does not copy it.
        /// </summary>
        private byte[] _image;
        public byte[] Image
        {
            get { return _image; }
            set { _image = value; OnPropertyChanged("Image"); }
        }

        private long _contactSize;
        public long ContactSize
        {
            get { return _contactSize; }
            set { _contactSize = value; }
        }

        private global::System.Windows.Media.Imaging.BitmapSource _imageIconSource;
        /// <summary>
        /// While no icon has been set, each read builds a new BitmapImage from the packaged contact
        /// image without storing it, and returns null if creating it throws. Once a value is set,
        /// that value is returned and a change notification is raised.
        /// </summary>
        public global::System.Windows.Media.Imaging.BitmapSource ImageIconSource
        {
            get
            {
                if (_imageIconSource == null)
                {
                    try
                    {
                        return new global::System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,../../Resources/Image/DetailImage/contact.png"));
                    }
                    catch
                    {
                        _imageIconSource = null;
                    }
                }
                return _imageIconSource;
            }
            set { _imageIconSource = value; OnPropertyChanged("ImageIconSource"); }
        }

        /// <summary>
        /// Starts as an empty list so CreateInitData can add to it directly without a null check.
        /// </summary>
        private List<ContactValueModel> _valueList = new List<ContactValueModel>();
        public List<ContactValueModel> ValueList
        {
            get { return _valueList; }
            set { _valueList = value; }
        }

        /// <summary>
        /// CategoryVal and SortCategory are not set by CreateInitData.
        /// </summary>
        private int _categoryVal;
        public int CategoryVal
        {
            get { return _categoryVal; }
            set { _categoryVal = value; OnPropertyChanged("CategoryVal"); }
        }

        private string _sortCategory = "";

        public string SortCategory
        {
            get { return _sortCategory; }
            set { _sortCategory = value; OnPropertyChanged("SortCategory"); }
        }

        #endregion
    }

    /// <summary>
    /// One value of a contact: label, value and service, an optional date used for anniversaries,
    /// and address parts; ContentType is the only setter that raises no change notification.
    /// </summary>
    public class ContactValueModel : ViewModelBase
    {
        #region 字段和属性

        private ContactContentType _contentType;
        public ContactContentType ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }

        private string _label = "";
        public string Label
        {
            get { return _label; }
            set { _label = value; OnPropertyChanged("Label"); }
        }

        private string _value = "";
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        private string _service = "";
        public string Service
        {
            get { return _service; }
            set { _service = value; OnPropertyChanged("Service"); }
        }

        /// <summary>
        /// Null unless an anniversary date was converted; anniversaries left null are dropped by
        /// CreateInitData.
        /// </summary>
        private DateTime? _date;
        public DateTime? Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }

        private string _city = "";
        public string City
        {
            get { return _city; }
            set { _city = value; OnPropertyChanged("City"); }
        }

        private string _street = "";
        public string Street
        {
            get { return _street; }
            set { _street = value; OnPropertyChanged("Street"); }
        }

        private string _state = "";
        public string State
        {
            get { return _state; }
            set { _state = value; OnPropertyChanged("State"); }
        }

        private string _country = "";
        public string Country
        {
            get { return _country; }
            set { _country = value; OnPropertyChanged("Country"); }
        }

        /// <summary>
        /// Filled from the source's PotalCode field.
        /// </summary>
        private string _postalCode = "";
        public string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; OnPropertyChanged("PostalCode"); }
        }

        private string _countryCode = "";
        public string CountryCode
        {
            get { return _countryCode; }
            set { _countryCode = value; OnPropertyChanged("CountryCode"); }
        }

        #endregion
    }
}
