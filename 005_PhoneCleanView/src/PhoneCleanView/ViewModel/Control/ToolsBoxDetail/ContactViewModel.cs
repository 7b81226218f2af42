/*
 * Drives the similar-contacts tool: it scans the phone's contacts for near-duplicates, shows each
 * set as a checkable group and merges checked groups on request. RevealDataMain resets the view on
 * the UI thread, then on a worker thread queries the device through ContactManagercs, copies its
 * contact and similar-contact dictionaries into _contactDict and _similarDict, and turns them into
 * ContactRevealData rows. MergeContactCommand confirms with the user and merges on another worker
 * thread. Worker threads change ContactRevealList and build bitmaps only through
 * Application.Current.Dispatcher, and IsCancel is checked between steps to stop a scan early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IPhoneConnector;
using System.Windows;
using System.Windows.Input;
using System.ServiceModel;
using PhoneCleanView.DataAccess.Toolbox;
using System.Threading;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    public class ContactViewModel : ToolboxVMBase
    {
        IPhone _iphone;
        /// <summary>
        /// Stays null when no phone is given; the scan, the merge and the iCloud check all return
        /// early in that case.
        /// </summary>
        ContactManagercs _contact;

        /// <summary>
        /// Optional view reference used to start and stop the loading animation; every use here is
        /// guarded by a null check.
        /// </summary>
        public ContactControl cantactControl;

        /// <summary>
        /// Snapshots of ContactManagercs.AllPersionDic and SimilarDic taken after each query. The
        /// first maps a contact key to its section dictionaries; the second maps a main key to a
        /// dictionary keyed by its similar contacts.
        /// </summary>
        Dictionary<string, object> _contactDict = null;
        Dictionary<string, object> _similarDict = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iphone"></param>
        public ContactViewModel(IPhone iphone)
        {
            _iphone = iphone;

            if (_iphone != null)
            {
                _contact = new ContactManagercs(_iphone);
            }
        }

        /// <summary>
        /// Opens the mobile sync session, asks IsOpeniCloud whether the contact store is valid,
        /// then closes the session. Without a device it returns false. If an exception is caught,
        /// the value held at that moment is returned, so a failure before the check gives false.
        /// </summary>
        public bool VerifyDeviceOpeniCloudService()
        {
            bool result = false;
            if (_contact == null)
            {
                return result;
            }
            try
            {
                LogMessager.WriteInfo("Open Mobile Service!");
                _contact.OpenMobileSync();
                result = this.IsOpeniCloud();
                LogMessager.WriteInfo("Check Device Is Open iCloud Result:" + result.ToString());
                _contact.CloseMobileSync();
            }
            catch (System.Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }

            return result;
        }
        
        #region page Control Property
        private string _title = "";
        /// <summary>
        /// page title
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

        /// <summary>
        /// After a scan this holds the group count, e.g. 3 groups give "(3 " plus the resource text
        /// and ")". It is cleared when a rescan starts or when a merge leaves no rows.
        /// </summary>
        private string _countContactInfo = "";
        /// <summary>
        /// Reveal information title
        /// </summary>
        public string CountContactInfo
        {
            get { return _countContactInfo; }
            set
            {
                _countContactInfo = value;
                this.OnPropertyChanged("CountContactInfo");
            }
        }

        /// <summary>
        /// Shown when a scan finds no groups or a merge removes the last one; hidden at the start
        /// of each scan.
        /// </summary>
        private Visibility _noDataVisual = Visibility.Collapsed;
        public Visibility NoDataVisual
        {
            get { return _noDataVisual; }
            set
            {
                _noDataVisual = value;
                this.OnPropertyChanged("NoDataVisual");
            }
        }

        /// <summary>
        /// wait view
        /// </summary>
        WaitViewModel _waitVM;
        /// <summary>
        /// wait view
        /// </summary>
        public WaitViewModel WaitVM
        {
            get
            {
                return _waitVM;
            }
            set
            {
                _waitVM = value;
                this.OnPropertyChanged("WaitVM");
            }
        }
        
        /// <summary>
        /// is cancel
        /// </summary>
        bool _isCancel;
        /// <summary>
        /// is cancel
        /// </summary>
        public bool IsCancel
        {
            get
            {
                return _isCancel;
            }
            // The setter raises no notification; the scan, grouping and parsing loops read the
            // flag and stop early once it is true.
            set
            {
                _isCancel = value;
            }
        }

        //Merge button
        ICommand _mergeCommand;
        /// <summary>
        /// Each read of the getter builds a new RelayCommand that runs MergeContactCommand.
        /// </summary>
        public ICommand MergeCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    MergeContactCommand();
                });
            }
            set { _mergeCommand = value; }
        }

        ICommand _backCommand;
        /// <summary>
        /// Each read builds a new command that returns to the toolbox view through
        /// OnBackToToolBoxView.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    BackToView();
                });
            }
            set { _backCommand = value; }
        }

        ICommand _refreshCommand;
        /// <summary>
        /// Each read builds a new command that reruns the whole scan through RevealDataMain.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    this.RevealDataMain();
                });
            }
            set { _refreshCommand = value; }
        }

        /// <summary>
        /// The bound group list. The worker threads in this class add and remove items only through
        /// the dispatcher.
        /// </summary>
        ObservableCollection<ContactRevealData> _contactRevealList = new ObservableCollection<ContactRevealData>();
        public ObservableCollection<ContactRevealData> ContactRevealList
        {
            get
            {
                return _contactRevealList;
            }
            set
            {
                _contactRevealList = value;
                this.OnPropertyChanged("ContactRevealList");
            }
        }
        #endregion

        private void BackToView() 
        {
            this.OnBackToToolBoxView();
        }

        #region Reveal content

        /// <summary>
        /// Starts a scan; without a device nothing happens. The first Dispatcher.Invoke is
        /// synchronous, so the loading animation, title, count text and empty list are in place
        /// before the worker thread starts.
        /// </summary>
        public void RevealDataMain()
        {
            if (_contact == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (cantactControl != null)
                {
                    cantactControl.StartRenderTransform();
                    cantactControl.isTransform = true;
                    cantactControl.LoadingImge.Visibility = Visibility.Visible;
                }
                NoDataVisual = Visibility.Collapsed;
                Title = LangResManager.GetResourceValue("IMB_ToolBox_Title_1");
                CountContactInfo = "";
                if (ContactRevealList != null && ContactRevealList.Count > 0)
                {
                    ContactRevealList.Clear();
                }
            }));

            Thread thread = new Thread(() =>
            {
                // Waits 200 ms, then gives up if IsCancel was set in the meantime.
                Thread.Sleep(200);
                if (IsCancel)
                {
                    return;
                }

               this.FileRelayGetContactData();

                try
                {
                    LogMessager.WriteInfo("Show Contact Reveal Data");
                    this.FindContactRevealData();
                }
                catch (System.Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }
                // Closed only after FindContactRevealData, which still reads device data through
                // GetModifyDicContent. It is reached even when that search threw, because the
                // exception is caught above.
                _contact.CloseSqliteConnection();
                // Back on the UI thread: show the empty state or the count text, then stop the
                // animation.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (ContactRevealList.Count == 0)
                    {
                        NoDataVisual = Visibility.Visible;
                    }
                    else
                    {
                        StringBuilder builder = new StringBuilder();
                        // The count is the number of group rows, not the number of contacts inside
                        // them.
                        string countResult = ContactRevealList.Count().ToString();
                        builder.Append("(");
                        builder.Append(countResult);
                        builder.Append(" ");
                        builder.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                        builder.Append(")");

                        CountContactInfo = builder.ToString();
                    }
                    if (cantactControl != null)
                    {
                        cantactControl.StopRenderTransform();
                    }

                }));
            });
            thread.Start();
        }

        /// <summary>
        /// Runs the similar-contact query and snapshots both dictionaries from ContactManagercs. A
        /// failing query is only logged, and the dictionaries are read from the manager either way.
        /// A cancelled scan skips both steps and keeps the previous snapshots.
        /// </summary>
        private void FileRelayGetContactData() 
        {
                if (IsCancel)
                {
                    return;
                }
                try
                {
                    LogMessager.WriteInfo("Query Lmilar Contact Info");
                    _contact.QueryImilarContact();
                }
                catch (System.Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                }

                _contactDict = _contact.AllPersionDic;
                _similarDict = _contact.SimilarDic;
        }

        /// <summary>
        /// Builds one ContactRevealData for each similar-contact entry whose main key is not
        /// already a member of an earlier row. Each row gets its member cards, a GroupKey such as
        /// "A,B,C,", its DictObject and a merged preview card built from GetModifyDicContent. The
        /// loop stops on cancel or when Application.Current is gone.
        /// </summary>
        private void FindContactRevealData()
        {
            if (_similarDict == null || _similarDict.Count <= 0)
            {
                return;
            }
            int flag = 0;

            foreach (KeyValuePair<string, object> kv in _similarDict)
            {
                if (IsCancel)
                {
                    break;
                }

                // Skips entries whose main contact already appears in an earlier row's GroupKey,
                // so the same contacts are not listed twice.
                if (this.CheckContactKeyisExist(kv.Key))
                {
                    ContactRevealData resembleContact = new ContactRevealData();
                    resembleContact.MainKey = kv.Key;
                    List<ContactData> contactDataList = this.CreateContactMergeGroup(kv.Key, kv.Value);
                    if (contactDataList != null && contactDataList.Count > 0)
                    {
                        resembleContact.ContactVmList = contactDataList;
                        foreach (ContactData iItem in contactDataList)
                        {
                            if (IsCancel)
	                        {
		                        break;
	                        }
                            // Only cards that were actually built add their keys, so contacts
                            // missing from _contactDict are left out of GroupKey.
                            resembleContact.GroupKey += iItem.ContactKey + ",";
                        }
                    }
                    // Same dictionary as kv.Value; it is kept on the row so RealMerageContact can
                    // skip rows that have no similar entries.
                    Dictionary<string, object> value = _similarDict[kv.Key] as Dictionary<string, object>;
                    resembleContact.DictObject = value;

                    // Preview of the merged contact, in the same section format that
                    // CommonContactContent reads.
                    Dictionary<string, object> content = _contact.GetModifyDicContent(value, kv.Key);
                    if (content != null && content.Count > 0)
                    {
                        ContactData contactData = this.CommonContactContent(content);
                        contactData.FontColor = LangResManager.GetResourceValue("IMB_Black_String");
                        if (contactData != null)
                        {
                            if (Application.Current == null)
                            {
                                break;
                            }
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                resembleContact.MergeContactList.Add(contactData);
                            }));

                        }
                    }

                    if (Application.Current == null)
                    {
                        break;
                    }
                    // ContactRevealList is bound to the view, so rows are added on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ContactRevealList.Add(resembleContact);
                        }));
                }
                flag++;
            }

            // Hides the separator under the final row.
            ContactRevealList.Last().LineVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Create a data dispalay item
        /// </summary>
        /// <param name="parentKey"></param>
        /// <param name="itemContent"></param>
        /// <returns></returns>
        private List<ContactData> CreateContactMergeGroup(string parentKey, object itemContent)
        {
            // Cards come back in order: the main contact first, then each key of itemContent. Keys
            // not found in _contactDict produce no card. A card with its own picture gets a
            // visible set-icon button whose command passes that card's key and parentKey to
            // SetUserIconCommand.
            List<ContactData> contactDataVm = new List<ContactData>();

            ContactData contactDataVmItem = GetContactFullInfo(parentKey);
            if (contactDataVmItem != null)
            {
                //Add parent node
                contactDataVmItem.ContactKey = parentKey;
                if (!contactDataVmItem.IsDefaultIcon)
                {
                    contactDataVmItem.SetIconBtn = Visibility.Visible;
                    // The lambda captures this card, so the command reports the key of the card it
                    // belongs to.
                    contactDataVmItem.SetIconCommand = new RelayCommand(param =>
                    {
                        this.SetUserIconCommand(contactDataVmItem.ContactKey, parentKey);
                    });
                }
                else
                {
                    contactDataVmItem.SetIconBtn = Visibility.Collapsed;
                }
                contactDataVm.Add(contactDataVmItem);
            }

            // A value that is not a dictionary, or an empty one, gives a group holding only the
            // main contact.
            Dictionary<string, object> dictObj = itemContent as Dictionary<string, object>;
            if (dictObj != null && dictObj.Count > 0)
            {
                foreach (KeyValuePair<string, object> kvCid in dictObj)
                {
                    if (IsCancel)
                    {
                        break;
                    }
                    string contactKeyCid = kvCid.Key;
                    ContactData contactDataVmCidItem = GetContactFullInfo(contactKeyCid);
                    if (contactDataVmCidItem != null)
                    {
                        contactDataVmCidItem.ContactKey = contactKeyCid;

                        if (!contactDataVmCidItem.IsDefaultIcon)
                        {
                            contactDataVmCidItem.SetIconBtn = Visibility.Visible;
                            contactDataVmCidItem.SetIconCommand = new RelayCommand(param =>
                            {
                                this.SetUserIconCommand(contactDataVmCidItem.ContactKey, parentKey);
                            });
                        }
                        else
                        {
                            contactDataVmCidItem.SetIconBtn = Visibility.Collapsed;
                        }

                        contactDataVm.Add(contactDataVmCidItem);
                    }
                }
            }

            return contactDataVm;
        }

        /// <summary>
        /// Returns null when no contacts are loaded or the key is absent; otherwise it parses that
        /// contact's section dictionary.
        /// </summary>
        ContactData GetContactFullInfo(string contactKey)
        {
            ContactData contactData = null;
            if (_contactDict != null && _contactDict.Count > 0 && _contactDict.ContainsKey(contactKey))
            {
                Dictionary<string, object> itemDict = _contactDict[contactKey] as Dictionary<string, object>;
                contactData = this.CommonContactContent(itemDict);
            }

            return contactData;
        }

        /// <summary>
        /// Turns one contact's section dictionary into a card. Sections whose key contains
        /// "contacts.Contact" supply first name, last name and picture. Sections whose key contains
        /// "com.apple.contacts.Street" supply address entries, and any other section is read as
        /// entries with "type" and "value". Each entry becomes one ContactDetailData row, in
        /// dictionary order.
        /// </summary>
        ContactData CommonContactContent(Dictionary<string, object> dict)
        {
            ContactData contactData = new ContactData();

            if (dict != null && dict.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in dict)
                {
                    if (IsCancel)
                    {
                        break;
                    }
                    Dictionary<string, object> content = kv.Value as Dictionary<string, object>;
                    if (kv.Key.Contains("contacts.Contact"))
                    {

                        if (content.ContainsKey("first name"))
                        {
                            // A present but null name becomes an empty string; an absent key
                            // leaves the default empty name.
                            contactData.FirstName = content["first name"] != null ? content["first name"].ToString() : "";
                        }
                        if (content.ContainsKey("last name"))
                        {
                            contactData.LastName = content["last name"] != null ? content["last name"].ToString() : "";
                        }
                        if (content.ContainsKey("image"))
                        {
                            // Non-empty bytes mark the contact as having its own picture and are
                            // decoded by GetUserIcon. Empty bytes load the default contact image,
                            // and a null value leaves the icon for the fallback at the end.
                            object userIconImage = content["image"];
                            if (userIconImage != null)
                            {
                                byte[] imageByte = null;
                                try
                                {
                                    imageByte = userIconImage as byte[];
                                }
                                catch (System.Exception ex)
                                {
                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                                }
                                if (imageByte != null && imageByte.Length != 0)
                                {
                                    contactData.IsDefaultIcon = false;
                                    // WPF bitmaps belong to the thread that creates them, and this
                                    // method runs on worker threads, so the bitmap is built on the
                                    // UI thread where the bound view uses it.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        contactData.UserIcon = GetUserIcon(imageByte);
                                    }));
                                }
                                else
                                {
                                    contactData.IsDefaultIcon = true;
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        contactData.UserIcon = new BitmapImage(new Uri(PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Others_ContactNormal")));
                                    }));
                                }
                            }
                        }

                    }
                    else if (kv.Key.Contains("com.apple.contacts.Street"))
                    {
                        foreach (KeyValuePair<string, object> kvSub in content)
                        {
                            ContactDetailData item = new ContactDetailData();

                            Dictionary<string, object> subContent = kvSub.Value as Dictionary<string, object>;
                            if (subContent.ContainsKey("type"))
                            {
                                item.TypeName = subContent["type"] != null ? subContent["type"].ToString() : "";
                            }
                            // Address parts are joined in the order country, state, city, street,
                            // postal code, each followed by two spaces. For example, country "X"
                            // and city "Y" give "X  Y  "; missing or null parts are left out.
                            StringBuilder builder = new StringBuilder();
                            if (subContent.ContainsKey("country"))
                            {
                                builder.Append(subContent["country"] != null ? subContent["country"].ToString() + "  " : "");
                            }
                            if (subContent.ContainsKey("state"))
                            {
                                builder.Append(subContent["state"] != null ? subContent["state"].ToString() + "  " : "");
                            }
                            if (subContent.ContainsKey("city"))
                            {
                                builder.Append(subContent["city"] != null ? subContent["city"].ToString() + "  " : "");
                            }
                            if (subContent.ContainsKey("street"))
                            {
                                builder.Append(subContent["street"] != null ? subContent["street"].ToString() + "  " : "");
                            }
                            if (subContent.ContainsKey("postal code"))
                            {
                                builder.Append(subContent["postal code"] != null ? subContent["postal code"].ToString() + "  " : "");
                            }
                            // With no parts the row keeps an empty ValueName.
                            if (builder != null && builder.Length > 0)
                            {
                                item.ValueName = builder.ToString();
                            }

                            contactData.ContactDetailList.Add(item);
                        }

                    }
                    else
                    {
                        foreach (KeyValuePair<string, object> kvSub in content)
                        {
                            ContactDetailData item = new ContactDetailData();

                            Dictionary<string, object> subContent = kvSub.Value as Dictionary<string, object>;
                            if (subContent.ContainsKey("type"))
                            {
                                item.TypeName = subContent["type"] != null ? subContent["type"].ToString() : "";
                            }
                            if (subContent.ContainsKey("value"))
                            {
                                item.ValueName = subContent["value"] != null ? subContent["value"].ToString() : "";
                            }

                            contactData.ContactDetailList.Add(item);
                        }
                    }
                }
            }
            // Any card still without a picture gets the default image and IsDefaultIcon set to
            // true. This includes a card with no contact section, or one whose picture failed to
            // decode.
            if (contactData.UserIcon == null)
            {
                contactData.IsDefaultIcon = true;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    contactData.UserIcon = new BitmapImage(new Uri(PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Others_ContactNormal")));
                }));
            }
            return contactData;
        }

        /// <summary>
        /// Decodes the image bytes with System.Drawing and converts the result through
        /// ImageHelper.TransForm. Empty input yields the default contact image. Any exception is
        /// logged and null is returned, which makes CommonContactContent fall back to the default
        /// image.
        /// </summary>
        private BitmapSource GetUserIcon(byte[] IconByte)
        {
            BitmapSource result = null;

            try
            {
                if (IconByte != null && IconByte.Length != 0)
                {
                    System.Drawing.Image iconImage = null;
                    System.Drawing.Bitmap bitmapImage = null;
                    // The MemoryStream constructor already holds the bytes; Write puts the same
                    // bytes over them, and Position is reset to 0 so decoding starts at the
                    // beginning.
                    using (var ms = new MemoryStream(IconByte))
                    {
                        ms.Write(IconByte, 0, IconByte.Length);
                        ms.Position = 0;
                        iconImage = System.Drawing.Image.FromStream(ms, true);
                        // Copying into a new Bitmap inside the using block gives an image that no
                        // longer depends on the stream, which GDI+ otherwise needs open for the
                        // image's lifetime.
                        bitmapImage = new System.Drawing.Bitmap(iconImage);
                    }

                    result = ImageHelper.TransForm(bitmapImage);
                    bitmapImage.Dispose();
                }
                else
                {
                    result = new BitmapImage(new Uri(PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMG_Others_ContactNormal")));
                }
            }
            catch (System.Exception ex)
            {
                LogMessager.WriteInfo("Get user image exception:" + ex.Message + " \r\n StackTrace:" + ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Check openiCloud method
        /// </summary>
        /// <returns></returns>
        private bool IsOpeniCloud()
        {
            // Mirrors ContactManagercs.CheckContactValid; in this class it runs only inside the
            // sync session that VerifyDeviceOpeniCloudService opens.
            bool flag = true;
            if (_contact.CheckContactValid())
            {
                flag = true;
            }
            else
            {
                flag = false;
            }

            return flag;
        }

        /// <summary>
        /// Popup warning message box
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool PopNoticeWindow(string message,ButtonType buttonType)
        {
            // Shows a confirm window and returns the user's answer. MergeContactCommand uses YesNO
            // to confirm a merge and Ok for the nothing-selected notice.
            return ToolsHelperView.OpenConfirmWindow(message, buttonType);
        }

        /// <summary>
        /// Returns true when contactKey is not yet in any row's GroupKey, meaning a new row may be
        /// built. A leading comma is added so only whole keys match: for GroupKey "A,B," the text
        /// ",A,B," contains ",B,", so key B gives false, but it does not contain ",AB,", so key AB
        /// gives true.
        /// </summary>
        private bool CheckContactKeyisExist(string contactKey)
        {
            bool result = false;
            if (ContactRevealList != null && ContactRevealList.Count > 0)
            {
                var item = from r in ContactRevealList
                           where ("," + r.GroupKey).Contains("," + contactKey + ",")
                           select r;
                if (item != null && item.Count() > 0)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        #endregion

        #region Clean view data

        /// <summary>
        /// Changes the bound list directly rather than through the dispatcher, unlike the
        /// worker-thread code in this class.
        /// </summary>
        public void CleanViewData()
        {
            if (ContactRevealList != null && ContactRevealList.Count > 0)
            {
                ContactRevealList.Clear();
            }
        }
        #endregion

        #region Detele contact

        /// <summary>
        /// Sets every row's check state at once, as a select-all would.
        /// </summary>
        public void BaseCheckBoxMethod(bool isChecked)
        {
            if (ContactRevealList != null && ContactRevealList.Count > 0)
            {
                foreach (ContactRevealData item in ContactRevealList)
                {
                    item.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Runs on the merge worker thread and hands the checked rows, as a deferred query over
        /// ContactRevealList, to RealMerageContact.
        /// </summary>
        private void MergeContactMethod()
        {
            IEnumerable<ContactRevealData> mergerContactItem = from c in ContactRevealList
                                                               where c.IsChecked == true
                                                               select c;
            if (mergerContactItem != null && mergerContactItem.Count() > 0)
            {
                RealMerageContact(mergerContactItem);
            }
        }

        /// <summary>
        /// With no device or no rows this does nothing; with rows but none checked it shows a
        /// notice. Otherwise it asks for confirmation, starts the loading animation and merges on a
        /// worker thread. Afterwards, on the UI thread, it hides the separator under the new last
        /// row or, if no rows remain, clears the count text and shows the empty state.
        /// </summary>
        private void MergeContactCommand()
        {
            if (_contact == null)
            {
                return;
            }
            if (ContactRevealList != null && ContactRevealList.Count > 0)
            {
                IEnumerable<ContactRevealData> mergerContactItem = from c in ContactRevealList
                                                                   where c.IsChecked == true
                                                                   select c;
                if (mergerContactItem != null && mergerContactItem.Count() > 0)
                {
                    string message = LangResManager.GetResourceValue("IMB_ToolBox_Text_3");
                    if (PopNoticeWindow(message, ButtonType.YesNO))
                    {
                        if (cantactControl != null)
                        {
                            cantactControl.StartRenderTransform();
                            cantactControl.isTransform = true;
                            cantactControl.LoadingImge.Visibility = Visibility.Visible;
                        }
                        Thread thread = new Thread(() =>
                        {
                            MergeContactMethod();
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (cantactControl != null)
                                    {
                                        cantactControl.StopRenderTransform();
                                    }

                                    // Some rows remain, so only the separator under the new last
                                    // row needs hiding.
                                    if (ContactRevealList.Count > 0)
                                    {
                                        var lastItem = ContactRevealList.Last();
                                        if (lastItem != null)
                                        {
                                            lastItem.LineVisible = Visibility.Collapsed;
                                        }
                                    }
                                    else
                                    {
                                        CountContactInfo = "";
                                        NoDataVisual = Visibility.Visible;
                                    }

                                }));
                        });
                        thread.Start();
                    }
                }
                else
                {
                    this.PopNoticeWindow(LangResManager.GetResourceValue("IMB_ToolBox_Text_4"), ButtonType.Ok);
                    return;
                }
            }
        }

        /// <summary>
        /// Merges each checked row whose DictObject is non-empty, by looking up its entry in
        /// _similarDict by MainKey and calling ContactManagercs.mergerContact. A row is removed
        /// only when that call returns true, so rows whose merge fails stay listed. Removal waits
        /// until the loop ends because FindContactRevealList is a deferred query over
        /// ContactRevealList, and changing a collection while enumerating it throws.
        /// </summary>
        private void RealMerageContact(IEnumerable<ContactRevealData> FindContactRevealList)
        {
            if (_similarDict == null)
            {
                return;
            }
            List<ContactRevealData> removeItemList = new List<ContactRevealData>();
            int itemCount = FindContactRevealList.Count();
            int flag = 1;
            foreach (ContactRevealData item in FindContactRevealList)
            {
                if (item.DictObject != null && item.DictObject.Count > 0)
                {
                    string key = item.MainKey;
                    Dictionary<string, object> dictObj = _similarDict[key] as Dictionary<string, object>;
                    if (dictObj != null)
                    {
                        if (_contact.mergerContact(dictObj, key))
                        {
                            removeItemList.Add(item);
                        }

                    }

                }
                flag++;
            } 
             
            // All merged rows are removed in one dispatcher call; the IndexOf check skips a row
            // that is already gone.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (removeItemList.Count > 0)
                {
                    foreach (ContactRevealData item in removeItemList)
                    {
                        int index = ContactRevealList.IndexOf(item);
                        if (index >= 0)
                        {
                            ContactRevealList.RemoveAt(index);
                        }
                    }
                    removeItemList.Clear();
                }
            }));
        }

        /// <summary>
        ///Get user tag image
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private object GetUserSetIconImage(ContactRevealData item)
        {
            // Finds the row member flagged IsMainIcon and returns the raw "image" value from its
            // "com.apple.contacts.Contact" section in _contactDict. Returns null when no member is
            // flagged or the key, section or image entry is missing.
            object resultObject = null;
            if (item.ContactVmList != null && item.ContactVmList.Count > 0)
            {
                ContactData contactItem = item.ContactVmList.Find(c => c.IsMainIcon == true);
                if (contactItem != null)
                {
                    string key = contactItem.ContactKey;
                    if (_contactDict.ContainsKey(key))
                    {
                        Dictionary<string, object> contactDict = _contactDict[key] as Dictionary<string, object>;
                        if (contactDict.ContainsKey("com.apple.contacts.Contact"))
                        {
                            Dictionary<string, object> contentDict = contactDict["com.apple.contacts.Contact"] as Dictionary<string, object>;
                            if (contentDict.ContainsKey("image"))
                            {
                                resultObject = contentDict["image"];
                            }
                        }
                    }
                }
            }
            return resultObject;
        }

        /// <summary>
        /// Replaces the "image" value in the cached _contactDict entry for mainKey, and only writes
        /// to that in-memory dictionary. Nothing changes when userICon is null, not a byte array or
        /// empty, or when the entry has no existing "image" key.
        /// </summary>
        private void SetUserIconToDevice(string mainKey, object userICon)
        {
            if (userICon != null)
            {
                byte[] imageByte = userICon as byte[];
                if (imageByte == null || imageByte.Length == 0)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            if (_contactDict.ContainsKey(mainKey))
            {
                Dictionary<string, object> contactDict = _contactDict[mainKey] as Dictionary<string, object>;
                if (contactDict.ContainsKey("com.apple.contacts.Contact"))
                {
                    Dictionary<string, object> contentDict = contactDict["com.apple.contacts.Contact"] as Dictionary<string, object>;
                    if (contentDict.ContainsKey("image"))
                    {
                        contentDict["image"] = userICon;
                    }
                }
            }
        }

        /// <summary>
        /// Set user Icon
        /// </summary>
        /// <param name="contactKey"></param>
        /// <param name="parentKey"></param>
        private void SetUserIconCommand(string contactKey, string parentKey)
        {
            // Makes contactKey the single flagged member of its group. Every member of the row
            // whose MainKey equals parentKey is cleared first, then the clicked card is flagged
            // and its icon is copied to the first merged-preview card. For example, with members A
            // (flagged) and B, clicking B leaves only B flagged and shows B's picture in the
            // preview.
            if (ContactRevealList != null && ContactRevealList.Count > 0)
            {
                ContactRevealData parentItem = ContactRevealList.First((c) => c.MainKey == parentKey);
                if (parentItem != null)
                {
                    List<ContactData> contactDataList = parentItem.ContactVmList;
                    if (contactDataList != null && contactDataList.Count > 0)
                    {
                        List<ContactData> tempItem = contactDataList.FindAll(c => c.IsMainIcon == true);
                        if (tempItem != null && tempItem.Count > 0)
                        {
                            foreach (ContactData citem in tempItem)
                            {
                                citem.IsMainIcon = false;
                            }
                        }

                        ContactData clickItem = contactDataList.Find(c => c.ContactKey == contactKey);
                        if (clickItem != null)
                        {
                            clickItem.IsMainIcon = true;
                            ContactData mergeItem = parentItem.MergeContactList.FirstOrDefault();
                            if (mergeItem != null)
                            {
                                // Only the preview card's displayed icon changes here; the contact
                                // dictionaries are left untouched.
                                mergeItem.UserIcon = clickItem.UserIcon;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
