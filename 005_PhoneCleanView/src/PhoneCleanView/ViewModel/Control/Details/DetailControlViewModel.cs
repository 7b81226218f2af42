/*
 * Drives the detail page for one scanned category of phone junk. InitDeviceJunkItems turns the
 * category's junk entries that hold files into ParentItemViewModel rows in ParentItemList, adding
 * each on the UI dispatcher, and then selects the first row. ChangeItemDetailContent takes a row
 * and routes it by parent category and junk class name to a per-class detail view model, which is
 * cached by class name, reused, and published as BaseControl. Each row's check command recomputes
 * that row's clean size and count and forwards the change to BaseControl, so a detail view model
 * must be shown before any checkbox is used. Going back sums the rows' clean totals, works out a
 * three-state all-checked flag, clears the rows and reports the result through
 * BackScanResultEvent.
 */
using PhoneCleanView.DataAccess;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.Details;
using PhoneCleanView.ViewModel;
using PhoneCleanView.ViewModel.Control.Details;
using PhoneCleanView.ViewModel.Control.Details.Internet;
using PhoneCleanView.ViewModel.Control.Details.Privacy;
using PhoneCleanView.ViewModel.Control.Details.System;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using IPhoneConnector;
using ToolsHelper.RegisterInfo;
using ScanChildItem = PhoneCleanView.Utilities.ScanChildItem;

namespace PhoneCleanView.ViewModel.Control.Details
{
    /// <summary>
    /// View model behind the detail frame. It holds the row list for the current category and the
    /// right-hand detail pane (BaseControl), and it keeps one detail view model alive per junk
    /// class for the lifetime of this instance.
    /// </summary>
    public class DetailControlViewModel : ViewModelBase
    {
        #region public variant
        public IPhone _iphone;

        public DetailFrameControl DetailFrameIn = null;
        #endregion

        #region private variant
        private object lockChecked = new object();

        /// <summary>
        /// Starts as Quick and is overwritten from the main window view model on every
        /// InitDeviceJunkItems call. The dispatcher lambda there reads it to decide whether rows
        /// show a size or a count.
        /// </summary>
        private ScanEnum _scanType = ScanEnum.Quick;
        /// <summary>
        /// Cache of detail view models keyed by junk class name. Nothing in this class removes
        /// entries, so a class that is opened again gets back the same instance and any state it
        /// kept, even across later InitDeviceJunkItems calls. Every key must always map to the one
        /// detail type its Changeto method expects, because the "as" cast in that method yields
        /// null for any other type.
        /// </summary>
        private Dictionary<string, BaseDetailViewModel> detailVMDict = new Dictionary<string, BaseDetailViewModel>();

        /// <summary>
        /// Starting width, equal to the narrow width that InitDeviceJunkItems picks for some
        /// categories.
        /// </summary>
        private double _scanItemPanelWidth = 242;
        private ObservableCollection<ParentItemViewModel> _parentItemList = new ObservableCollection<ParentItemViewModel>();

        /// <summary>
        /// Null until InitDeviceJunkItems runs. The Changeto dispatchers switch on its ScanFather,
        /// and RefreshViewResource reads its ResourceKeyName, so Init must come before either of
        /// them.
        /// </summary>
        private ScanItemClassModel _scanItemClass = null;
        private ICommand _backViewCommand = null;
        private BaseDetailViewModel _baseControl = null;
        private string _categoryName = null;
        /// <summary>
        /// Starts Visible. Each detail dispatcher sets it again: Visible for the quick, privacy and
        /// Safari panes, Collapsed for webmail, browsing history and the system panes.
        /// </summary>
        private Visibility _cleanTypeVisibility = Visibility.Visible;
        #endregion

        #region public delegate
        /// <summary>
        /// Arguments are, in order: the summed clean file count, the summed clean size, and the
        /// all-checked state, which is true when every row is checked, null when only some are, and
        /// false when none are.
        /// </summary>
        public delegate void BackScanResultHandler(int cleanTotalCount, long cleanTotalSize, bool? isAllChecked);
        /// <summary>
        /// Raised only by BackViewCommandMethod, after the rows have been totalled and cleared.
        /// </summary>
        public event BackScanResultHandler BackScanResultEvent;
        #endregion

        /// <summary>
        /// Does no setup here. The fields keep their declared defaults until InitDeviceJunkItems is
        /// called.
        /// </summary>
        public DetailControlViewModel()
        {
        }

        /// <summary>
        /// 初始化各个Item
        /// </summary>
        /// <param name="scanItemClass">各个Item的集合</param>
        public void InitDeviceJunkItems(ScanItemClassModel scanItemClass)
        {
            // Reset to Visible on every load, because the previous category's detail pane may have
            // collapsed it.
            CleanTypeVisibility = Visibility.Visible;
            this._scanItemClass = scanItemClass;
            this.CategoryName = scanItemClass.ClassName;

            #region 设置右侧ScanItemPanel宽度
            // These four categories get the narrow 242 panel and every other category gets 320.
            // For example, SafariJunks gives 242 and WebmailCaches gives 320.
            if (_scanItemClass.ScanFather == ScanFatherEnum.AppJunk || 
                _scanItemClass.ScanFather == ScanFatherEnum.PersonalInfo ||
                _scanItemClass.ScanFather == ScanFatherEnum.SafeDeletion||
                _scanItemClass.ScanFather == ScanFatherEnum.SafariJunks)
            {
                this.ScanItemPanelWidth = 242;
            }
            else
            {
                this.ScanItemPanelWidth = 320;
            }
            #endregion

            // Rows from the previous category are dropped, so after this point the list holds only
            // rows built for the new scanItemClass.
            if (this.ParentItemList != null && this.ParentItemList.Count > 0)
                this.ParentItemList.Clear();

            // The scan type is read once per load from the shared main window view model and kept
            // in _scanType for the dispatcher lambda below.
            MainWindowViewModel mainWindowVM = ProgramCaches.CreateInstence().MainWindowVM;
            _scanType = mainWindowVM.ScanEnumType;

            List<AbstractDeviceJunk> deviceJunks = _scanItemClass.ChildDevicJunk;
            CleanPROConfig pro = CleanPROConfig.CreateInstence();
            for (int i = 0; i < deviceJunks.Count; i++)
            {
                // Entries with no files get no row. For example, five entries of which two have
                // FileCount 0 give three rows. The rows keep the entries' order.
                if (deviceJunks[i].FileCount > 0)
                {
                    ParentItemViewModel detailItemVM = new ParentItemViewModel();
                    // className starts empty and is filled by MatchingScanItemName through ref
                    // with the entry's runtime type name. It then becomes the row's JunkClassName,
                    // which is the key for icons, texts, the PRO check and the detail cache.
                    string className = "";
                    detailItemVM.ScanName = MatchingScanItemName(deviceJunks[i], ref className);
                    detailItemVM.JunkClassName = className;
                    // The PRO badge can show only while the software is unregistered, and then
                    // only for classes that CleanPROConfig marks as PRO. A registered copy hides
                    // it on every row.
                    if (!SoftwareInfo.getInstence().IsRegister)
                    {
                        if (pro.CheckCleanItemIsPRO(className))
                            detailItemVM.ProVisual = Visibility.Visible;
                        else
                            detailItemVM.ProVisual = Visibility.Collapsed;
                    }
                    else
                    {
                        detailItemVM.ProVisual = Visibility.Collapsed;
                    }

                    detailItemVM.DeviceItemJunk = deviceJunks[i];
                    // Stored as the enum's name so that ChangeItemDetailContent can parse it back
                    // into a ScanFatherEnum. The string "Attachments" is also compared directly
                    // elsewhere in this class.
                    detailItemVM.FatherTypeName = _scanItemClass.ScanFather.ToString();
                    // Icons and descriptions are looked up only when a class name exists. For a
                    // class named NoteJunk the keys are IMG_Detail_notejunk_1,
                    // IMG_Detail_notejunk_2, IMG_Detail_notejunk and scan_notejunk_description.
                    // The three image values go into new Uri(string), which throws for anything
                    // that is not an absolute URI, so those resources must hold full URIs.
                    if (!string.IsNullOrEmpty(className))
                    {
                        string iconKeyName = string.Format("IMG_Detail_{0}", className.ToLower());
                        detailItemVM.ItemIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue(iconKeyName + "_1")));
                        detailItemVM.ItemSelIcon = new BitmapImage(new Uri(LangResManager.GetResourceValue(iconKeyName + "_2")));
                        detailItemVM.ItemSourceImg = new BitmapImage(new Uri(LangResManager.GetResourceValue(iconKeyName)));

                        string descriptionKeyName = string.Format("scan_{0}_description", className.ToLower());
                        detailItemVM.Description = LangResManager.GetResourceValue(descriptionKeyName);
                    }
                    detailItemVM.SourceSize = deviceJunks[i].FileSize;
                    detailItemVM.SourceCount = deviceJunks[i].FileCount;
                    detailItemVM.IsSuspect = deviceJunks[i].IsSuspect;

                    // A null IsCheck on the category means it was partly checked, so each row
                    // takes its own entry's IsChecked. Otherwise every row takes the category's
                    // true or false.
                    if (scanItemClass.IsCheck == null)
                    {
                        detailItemVM.IsCheck = deviceJunks[i].IsChecked;
                        // Only an explicit false zeroes the clean totals. Any other value, null
                        // included, takes the entry's CleanFileSize and its full FileCount.
                        if (detailItemVM.IsCheck == false)
                        {
                            detailItemVM.CleanFileSize = 0;
                            detailItemVM.CleanFileCount = 0;
                        }
                        else
                        {
                            detailItemVM.CleanFileSize = deviceJunks[i].CleanFileSize;
                            detailItemVM.CleanFileCount = deviceJunks[i].FileCount;
                        }
                    }
                    else
                    {
                        // IsCheck is known to be non-null in this branch, so .Value cannot fail. A
                        // checked category takes FileSize, not CleanFileSize, as each row's clean
                        // size.
                        detailItemVM.IsCheck = scanItemClass.IsCheck;
                        if (detailItemVM.IsCheck.Value == true)
                        {
                            detailItemVM.CleanFileSize = deviceJunks[i].FileSize;
                            detailItemVM.CleanFileCount = deviceJunks[i].FileCount;
                        }
                        else
                        {
                            detailItemVM.CleanFileSize = 0;
                            detailItemVM.CleanFileCount = 0;
                        }
                    }
                    // detailItemVM is declared inside the loop, so each command captures its own
                    // row and toggles only that row.
                    detailItemVM.ClickCleanItemCheck = new RelayCommand(
                        action =>
                        {
                            ChangeCheckBoxState(detailItemVM);
                        }
                        );

                    // With no running Application the loop stops. Rows already added stay in the
                    // list, and the first of them is still selected below.
                    if (Application.Current == null)
                        break;
                    // Invoke blocks until the lambda has run on the UI thread. ParentItemList is a
                    // bound ObservableCollection, and WPF requires changes to it to happen on the
                    // dispatcher thread. The rows are therefore appended one by one, in entry
                    // order.
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // A quick scan shows the size column. A deep scan shows the count column,
                        // except for the Attachments category, which keeps showing size.
                        if (this._scanType == ScanEnum.Quick)
                        {
                            detailItemVM.QuickSizeVisual = Visibility.Visible;
                            detailItemVM.DeepCountVisual = Visibility.Collapsed;
                        }
                        else
                        {
                            if(detailItemVM.FatherTypeName=="Attachments")
                            {
                                detailItemVM.QuickSizeVisual = Visibility.Visible;
                                detailItemVM.DeepCountVisual = Visibility.Collapsed;
                            }
                            else
                            {
                                detailItemVM.DeepCountVisual = Visibility.Visible;
                                detailItemVM.QuickSizeVisual = Visibility.Collapsed;
                            }
                        }

                        ParentItemList.Add(detailItemVM);
                    }));
                }
            }

            // Runs after the loop. With no rows nothing is selected, and BaseControl keeps
            // whatever it pointed at before.
            if (ParentItemList.Count > 0)
            {
                (ParentItemList.First()).IsSelected = true;
            }
        }

        /// <summary>
        /// 匹配扫描每一项的名称
        /// </summary>
        private string MatchingScanItemName(AbstractDeviceJunk deviceJunk, ref string className)
        {
            // Builds the localization key scan_ followed by the lower-cased class name and returns
            // its localized text. The unchanged type name goes back to the caller through
            // className.
            string resourceKeyName = "";
            try
            {
                // Uses the runtime type name, so the name comes from the concrete junk subclass
                // and not from AbstractDeviceJunk. For a RunningAppJunk instance, className is
                // "RunningAppJunk" and the key becomes scan_runningappjunk.
                className = deviceJunk.GetType().Name;
                resourceKeyName = className.ToLower();
            }
            catch
            {
                resourceKeyName = "";
            }
            if (string.IsNullOrEmpty(resourceKeyName))
            {
                // Reached only when the type name gave nothing. The key is then built from
                // ToString(), lower-cased, starting at its last dot; Substring keeps that dot.
                string resultKey = deviceJunk.ToString().ToLower();
                int index = resultKey.LastIndexOf(".");
                resourceKeyName = resultKey.Substring(index, resultKey.Length - index);
            }
            resourceKeyName = string.Format("scan_{0}", resourceKeyName);

            return LangResManager.GetResourceValue(resourceKeyName);
        }

        /// <summary>
        /// 回退到之前清理界面
        /// </summary>
        public ICommand BackViewCommand
        {
            // Each read returns a new RelayCommand that calls BackViewCommandMethod. The getter
            // does not read the stored field.
            get
            {   
                return new RelayCommand(action =>
                {
                    this.BackViewCommandMethod();
                }
                );
            }
            set
            {
                _backViewCommand = value;
            }
        }

        /// <summary>
        /// 当用户选中某一项之后可以编辑右侧的编辑框的显示内容
        /// </summary>
        public BaseDetailViewModel BaseControl
        {
            get
            {
                return _baseControl;
            }
            set
            {
                // Setting this raises the change notification that swaps the right-hand detail
                // pane. The Changeto methods set it only after the detail view model has its item
                // and has loaded its data.
                _baseControl = value;
                base.OnPropertyChanged("BaseControl");
            }
        }

        /// <summary>
        /// 扫描项显示Panel的宽度
        /// </summary>
        public double ScanItemPanelWidth
        {
            get
            {
                return _scanItemPanelWidth;
            }
            set
            {
                // Raises a change notification so that the panel width set in InitDeviceJunkItems
                // takes effect.
                _scanItemPanelWidth = value;
                base.OnPropertyChanged("ScanItemPanelWidth");
            }
        }


        #region 私有方法
        /// <summary>
        /// Applies the row's current IsCheck to its clean totals, then lets the shown detail view
        /// model react to the change. It is reached through each row's ClickCleanItemCheck command.
        /// </summary>
        private void ChangeCheckBoxState(ParentItemViewModel parentItemVM)
        {
            // A null (partial) state becomes checked, and the current clean size and count are
            // assigned back to themselves unchanged.
            if (parentItemVM.IsCheck == null)
            {
                parentItemVM.IsCheck = true;
                parentItemVM.CleanFileSize = parentItemVM.CleanFileSize;
                // Attachments rows never have their clean count changed here, in any of the three
                // branches; only their size follows the checkbox.
                if (parentItemVM.FatherTypeName != "Attachments")
                {
                    parentItemVM.CleanFileCount = parentItemVM.CleanFileCount;
                }
               
            }
            else if (parentItemVM.IsCheck == false)
            {
                parentItemVM.IsCheck = false;
                parentItemVM.CleanFileSize = 0;
                if (parentItemVM.FatherTypeName != "Attachments")
                {
                    parentItemVM.CleanFileCount = 0;
                }
            }
            else if (parentItemVM.IsCheck == true)
            {
                parentItemVM.IsCheck = true;
                parentItemVM.CleanFileSize = parentItemVM.SourceSize;
                if (parentItemVM.FatherTypeName != "Attachments")
                {
                    parentItemVM.CleanFileCount = parentItemVM.SourceCount;
                }
            }

            // BaseControl must already be set, which ChangeItemDetailContent does. If a row's
            // command runs before any detail pane has been shown, this call dereferences null.
            this.BaseControl.ChangeCheckBoxState(parentItemVM);
        }

        //回退到上一级页面，并计算当前被选中item的大小以及个数展示在上层scanitem的可清理size和count
        private void BackViewCommandMethod()
        {
            bool? isAllChecked = false;
            IEnumerable<ParentItemViewModel> source1 = ParentItemList.Where(p => p.IsCheck == true);
            if (source1 == null)
            {
                isAllChecked = false;
            }
            else
            {
                // Every row checked gives true. An empty list also gives true, because 0 checked
                // rows equals 0 rows.
                if (source1.Count() == ParentItemList.Count())
                {
                    isAllChecked = true;
                }
                else
                {
                    // Otherwise, any row that is checked or null makes the result null (partial).
                    // For rows true, false and null: 1 is not 3, sou2 counts 2, so the result is
                    // null. With all rows false the result is false.
                    IEnumerable<ParentItemViewModel> sou2 = ParentItemList.Where(p => p.IsCheck == null || p.IsCheck == true);
                    if (sou2 != null && sou2.Count() > 0)
                    {
                        isAllChecked = null;
                    }
                    else
                    {
                        isAllChecked = false;
                    }
                }
            }

            // Both totals default to 0 for an empty list. Enumerable.Sum over ints uses checked
            // arithmetic, so a count total beyond int.MaxValue would throw OverflowException.
            long cleanTotalSize = 0;
            int cleanTotalCount = 0;
            if (ParentItemList.Count > 0)
            {
                // For example, rows with clean sizes 100, 0 and 250 and counts 3, 0 and 5 give a
                // size total of 350 and a count total of 8.
                cleanTotalSize = ParentItemList.Sum(p => p.CleanFileSize);
                cleanTotalCount = ParentItemList.Sum(p => p.CleanFileCount);
            }

            // Clears the LargeVideoInstence reference held in the shared ProgramCaches before
            // leaving the page.
            ProgramCaches.CreateInstence().LargeVideoInstence = null;
            // Must come after the sums and the flag, because both read ParentItemList. After this
            // the page has no rows until the next InitDeviceJunkItems.
            ParentItemList.Clear();
            // With no subscriber the totals are computed and then dropped.
            if (this.BackScanResultEvent != null)
            {
                this.BackScanResultEvent(cleanTotalCount, cleanTotalSize, isAllChecked);
            }
        }

        /// <summary>
        /// 根据选中的ParentItem来动态的改变详细信息的内容
        /// </summary>
        public void ChangeItemDetailContent(ParentItemViewModel parentItemVM)
        {
            // A null row is ignored and BaseControl stays unchanged.
            if (parentItemVM == null)
                return;

            // If FatherTypeName does not parse, the failure is logged and the value stays AppJunk,
            // so the row is routed to the quick-clean dispatcher.
            ScanFatherEnum scanFatherEnum = ScanFatherEnum.AppJunk;
            try
            {
                // Enum.Parse is case-sensitive here. Rows built by InitDeviceJunkItems store
                // ScanFather.ToString(), so their names parse back exactly.
                scanFatherEnum = (ScanFatherEnum)Enum.Parse(typeof(ScanFatherEnum), parentItemVM.FatherTypeName);
            }
            catch
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Enum parse [" + parentItemVM.FatherTypeName + "] Failed.");
            }

            // The parsed category only picks which of the four dispatchers runs. Each dispatcher
            // then switches again on _scanItemClass.ScanFather, which is the same value for rows
            // made by InitDeviceJunkItems.
            switch (scanFatherEnum)
            {
                case ScanFatherEnum.UserCaches:
                case ScanFatherEnum.AppJunk:
                case ScanFatherEnum.PhotoJunks:
                case ScanFatherEnum.LargeOldFiles:
                    {
                        this.ChangeToQuickCleanDetail(parentItemVM);
                        break;
                    }
                case ScanFatherEnum.PersonalInfo:
                case ScanFatherEnum.Attachments:
                case ScanFatherEnum.SafeDeletion:
                    {
                        this.ChangeToPrivacyCleanDetail(parentItemVM);
                        break;
                    }
                case ScanFatherEnum.SafariJunks:
                case ScanFatherEnum.BrowsingHistories:
                case ScanFatherEnum.WebmailCaches:
                    {
                        ChangeToInternetCleanDetail(parentItemVM);
                        break;
                    }
                case ScanFatherEnum.Notifications://"IOSNotificationJunk
                case ScanFatherEnum.AppLeftovers: //"AppRemainFilesJunk
                case ScanFatherEnum.ActiveApps://RunningAppJunk
                    {
                        ChangeToSystemCleanDetail(parentItemVM);
                        break;
                    }
                // Categories not listed here show no detail pane, and the previous BaseControl
                // stays.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles the AppJunk, UserCaches, PhotoJunks and LargeOldFiles categories. JunkClassName
        /// must be non-null, because it is dereferenced and used as a dictionary key.
        /// </summary>
        private void ChangeToQuickCleanDetail(ParentItemViewModel parentItemVM)
        {
            string className = parentItemVM.JunkClassName.ToString();
            switch (this._scanItemClass.ScanFather)
            {
                // Follows the same pattern as every branch below: create and cache the view model
                // on the first visit to this class or reuse the cached one, pass it the row, load
                // its data, then publish it as BaseControl.
                case ScanFatherEnum.AppJunk:
                    {
                        AppDetailViewModel appDetailVM = null;
                        if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                        {
                            appDetailVM = new AppDetailViewModel();
                            detailVMDict.Add(parentItemVM.JunkClassName, appDetailVM);
                        }
                        else
                        {
                            appDetailVM = detailVMDict[parentItemVM.JunkClassName] as AppDetailViewModel;
                        }
                        this.CleanTypeVisibility = Visibility.Visible;
                        appDetailVM.SetItemDetailInfo(parentItemVM);
                        appDetailVM.InitAppData();
                        // Reads the instance back from the cache, which is the same object as
                        // appDetailVM.
                        BaseControl = detailVMDict[parentItemVM.JunkClassName];
                        break;
                    }
                case ScanFatherEnum.UserCaches:
                    {
                        ChangeToUserCachesControl(parentItemVM);
                        break;
                    }
                case ScanFatherEnum.PhotoJunks:
                    {
                        // Matched by suffix against the enum member's name, so a photo-cache class
                        // is sent to the shared user caches pane instead of the photo pane.
                        if (className.EndsWith(ScanChildItem.PhotoCachesJunk.ToString()))
                        {
                            //程序缓存内置到图片了，所以没有判断图片缓存了。
                            ChangeToUserCachesControl(parentItemVM);
                        }
                        else
                        {
                            PhotoDetailViewModel photoVM = null;
                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                photoVM = new PhotoDetailViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, photoVM);
                            }
                            else
                            {
                                photoVM = detailVMDict[parentItemVM.JunkClassName] as PhotoDetailViewModel;
                            }
                            this.CleanTypeVisibility = Visibility.Visible;
                            photoVM.SetItemDetailInfo(parentItemVM);
                            // The data is loaded after SetItemDetailInfo, so the load runs with
                            // this row's information.
                            photoVM.InitLoadPhotos();
                            BaseControl = photoVM;
                        }
                        break;
                    }
                // Large old files are shown with the large video detail view model, cached under
                // the row's class name like every other pane.
                case ScanFatherEnum.LargeOldFiles:
                    {
                        LargeVideoDetailViewModel largeVideoVM = null;
                        if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                        {
                            largeVideoVM = new LargeVideoDetailViewModel();
                            detailVMDict.Add(parentItemVM.JunkClassName, largeVideoVM);
                        }
                        else
                        {
                            largeVideoVM = detailVMDict[parentItemVM.JunkClassName] as LargeVideoDetailViewModel;
                        }
                        this.CleanTypeVisibility = Visibility.Visible;
                        largeVideoVM.SetItemDetailInfo(parentItemVM);
                        largeVideoVM.InitLoadScanFiles();
                        BaseControl = largeVideoVM;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles PersonalInfo, Attachments and SafeDeletion. PersonalInfo and Attachments match
        /// class names by suffix, while SafeDeletion requires an exact name. A name that matches
        /// nothing leaves BaseControl unchanged.
        /// </summary>
        private void ChangeToPrivacyCleanDetail(ParentItemViewModel parentItemVM)
        {
            string className = parentItemVM.JunkClassName.ToString();
            switch (this._scanItemClass.ScanFather)
            {
                case ScanFatherEnum.PersonalInfo:
                    {
                        // Tested in order, and the first suffix that matches wins.
                        if (className.EndsWith("CallHistoryJunk"))
                        {
                            ChangetoCallHistoryControl(parentItemVM);
                        }
                        else if (className.EndsWith("DeviceSMSJunk"))
                        {
                            ChangetoSMSControl(parentItemVM);
                        }
                        else if (className.EndsWith("NoteJunk"))
                        {
                            ChangetoNoteControl(parentItemVM);
                        }
                        break;
                    }
                case ScanFatherEnum.Attachments:
                    {
                        // SMS and note attachments both use the attachment pane. They are cached
                        // under their own class names, so each gets a separate instance.
                        if(className.EndsWith("SMSAttachmentsJunk"))
                        {
                            ChangetoAttachmentControl(parentItemVM);
                        }
                        else if(className.EndsWith("NoteAttachmentsJunk"))
                        {
                            ChangetoAttachmentControl(parentItemVM);
                        }
                        else if(className.EndsWith("VoiceMailJunk"))
                        {
                            ChangetoVoiceMailControl(parentItemVM);
                        }
                        break;
                    }
                case ScanFatherEnum.SafeDeletion:
                    {
                        // Exact matches only. A class named with any prefix, which would pass the
                        // suffix tests above, shows nothing here.
                        if (className.Equals("SMSDeleteJunk"))
                        {
                            ChangetoSMSDeleteControl(parentItemVM);
                        }
                        else if (className.Equals("NoteDeleteJunk"))
                        {
                            ChangetoNoteDeleteControl(parentItemVM);
                        }
                        else if (className.Equals("CallHistorysDeleteJunk"))
                        {
                            ChangetoCallDeleteControl(parentItemVM);
                        }
                        else if(className.Equals("ContactJunk"))
                        {
                            ChangetoContactControl(parentItemVM);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles SafariJunks, WebmailCaches and BrowsingHistories, each by exact class name. The
        /// Safari panes keep the clean-type area visible, and the webmail and browsing history
        /// panes collapse it.
        /// </summary>
        private void ChangeToInternetCleanDetail(ParentItemViewModel parentItemVM)
        {
            string className = parentItemVM.JunkClassName.ToString();
            switch (this._scanItemClass.ScanFather)
            {
                case ScanFatherEnum.SafariJunks:
                    {
                        if (className.Equals("SafariCachesJunk"))
                        {
                            // The first visit creates and caches the pane, and later visits reuse
                            // it. CreateInitData then loads it for the current row before it
                            // becomes BaseControl.
                            ViewModel.Control.Details.Internet.SafariCachesDetailViewModel safariCachesDetailVM = null;

                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                safariCachesDetailVM =
                                    new ViewModel.Control.Details.Internet.SafariCachesDetailViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, safariCachesDetailVM);
                            }
                            else
                            {
                                safariCachesDetailVM =
                                    detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.Internet.SafariCachesDetailViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Visible;
                            safariCachesDetailVM.SetItemDetailInfo(parentItemVM);
                            safariCachesDetailVM.CreateInitData();
                            BaseControl = safariCachesDetailVM;
                        }
                        else if (className.Equals("SafariCookieJunk"))
                        {
                            ViewModel.Control.Details.Internet.SafariCookieDetailViewModel safariCookieDetailVM
                                = null;

                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                safariCookieDetailVM =
                                    new
                                    ViewModel.Control.Details.Internet.SafariCookieDetailViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, safariCookieDetailVM);
                            }
                            else
                            {
                                safariCookieDetailVM =
                                    detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.Internet.SafariCookieDetailViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Visible;
                            safariCookieDetailVM.SetItemDetailInfo(parentItemVM);
                            safariCookieDetailVM.CreateInitData();
                            BaseControl = safariCookieDetailVM;
                        }
                        else if (className.Equals("SafariHistoryJunk"))
                        {
                            ViewModel.Control.Details.Internet.SafariHistoryDetailViewModel safariHistoryDetailVM
                            = null;

                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                safariHistoryDetailVM =
                                    new
                                    ViewModel.Control.Details.Internet.SafariHistoryDetailViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, safariHistoryDetailVM);
                            }
                            else
                            {
                                safariHistoryDetailVM =
                                    detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.Internet.SafariHistoryDetailViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Visible;
                            safariHistoryDetailVM.SetItemDetailInfo(parentItemVM);
                            safariHistoryDetailVM.CreateInitData();
                            this.BaseControl = safariHistoryDetailVM;
                        }
                        break;
                    }
                case ScanFatherEnum.WebmailCaches:
                    {
                        if (className.Equals("WebEmailJunk"))
                        {
                            ViewModel.Control.Details.Internet.WebEmailDetailViewModel webEmailDetailVM = null;

                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                webEmailDetailVM =
                                    new
                                    ViewModel.Control.Details.Internet.WebEmailDetailViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, webEmailDetailVM);
                            }
                            else
                            {
                                webEmailDetailVM =
                                    detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.Internet.WebEmailDetailViewModel;
                            }

                            // The clean-type area is collapsed for the webmail pane.
                            this.CleanTypeVisibility = Visibility.Collapsed;
                            webEmailDetailVM.SetItemDetailInfo(parentItemVM);
                            webEmailDetailVM.CreateInitData();
                            BaseControl = webEmailDetailVM;
                        }
                        break;
                    }
                case ScanFatherEnum.BrowsingHistories:
                    {
                        if (className.Equals("BrowsingHistoryJunk"))
                        {
                            ViewModel.Control.Details.Internet.BrowsingHistoryDetailViewModel browsingHistoryDetailVM = null;

                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                browsingHistoryDetailVM =
                                    new
                                    ViewModel.Control.Details.Internet.BrowsingHistoryDetailViewModel();
                                // className holds the same text as JunkClassName, so the entry is
                                // stored under the key that the lookups use.
                                detailVMDict.Add(className, browsingHistoryDetailVM);
                            }
                            else
                            {
                                browsingHistoryDetailVM =
                                    detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.Internet.BrowsingHistoryDetailViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Collapsed;
                            browsingHistoryDetailVM.SetItemDetailInfo(parentItemVM);
                            browsingHistoryDetailVM.CreateInitData();
                            BaseControl = browsingHistoryDetailVM;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles ActiveApps, AppLeftovers and Notifications. Each needs an exact class name, and
        /// every one of these panes collapses the clean-type area.
        /// </summary>
        private void ChangeToSystemCleanDetail(ParentItemViewModel parentItemVM)
        {
            string className = parentItemVM.JunkClassName.ToString();
            switch (this._scanItemClass.ScanFather)
            {
                case ScanFatherEnum.ActiveApps:
                    {
                        // Only RunningAppJunk opens this pane. Any other class in ActiveApps
                        // leaves BaseControl as it was.
                        if (className.Equals("RunningAppJunk"))
                        {
                            ViewModel.Control.Details.System.ActiveAppsDetailViewModel activeAppDetailVM =
                                null;
                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                activeAppDetailVM =
                                    new ViewModel.Control.Details.System.ActiveAppsDetailViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, activeAppDetailVM);
                            }
                            else
                            {
                                activeAppDetailVM = detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.System.ActiveAppsDetailViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Collapsed;
                            activeAppDetailVM.SetItemDetailInfo(parentItemVM);
                            activeAppDetailVM.CreateInitData();
                            this.BaseControl = activeAppDetailVM;
                        }
                        break;
                    }
                case ScanFatherEnum.AppLeftovers:
                    {
                        if (className.Equals("AppRemainFilesJunk"))
                        {
                            ViewModel.Control.Details.System.AppLeftOversViewModel appleftOversVM = null;
                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                appleftOversVM =
                                    new ViewModel.Control.Details.System.AppLeftOversViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, appleftOversVM);
                            }
                            else
                            {
                                appleftOversVM = detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.System.AppLeftOversViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Collapsed;
                            appleftOversVM.SetItemDetailInfo(parentItemVM);
                            appleftOversVM.CreateInitData();
                            this.BaseControl = appleftOversVM;
                        }
                        break;
                    }
                case ScanFatherEnum.Notifications:
                    {
                        // Only IOSNotificationJunk opens the notification pane.
                        if (className.Equals("IOSNotificationJunk"))
                        {
                            ViewModel.Control.Details.System.NotifacationViewModel notfiVM = null;
                            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
                            {
                                notfiVM = new
                                    ViewModel.Control.Details.System.NotifacationViewModel();
                                detailVMDict.Add(parentItemVM.JunkClassName, notfiVM);
                            }
                            else
                            {
                                notfiVM = detailVMDict[parentItemVM.JunkClassName] as
                                    ViewModel.Control.Details.System.NotifacationViewModel;
                            }

                            this.CleanTypeVisibility = Visibility.Collapsed;
                            notfiVM.SetItemDetailInfo(parentItemVM);
                            notfiVM.CreateInitData();
                            BaseControl = notfiVM;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        //用于显示用户缓存界面
        private void ChangeToUserCachesControl(ParentItemViewModel parentItemVM)
        {
            // Shared by the UserCaches category and the photo-cache class in PhotoJunks. Each
            // class name still gets its own cached instance.
            UserCachesDetailViewModel userCacheDetailVM = null;
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                userCacheDetailVM = new UserCachesDetailViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, userCacheDetailVM);
            }
            else
            {
                userCacheDetailVM = detailVMDict[parentItemVM.JunkClassName] as UserCachesDetailViewModel;

                // On reuse, _allDetailCheckBox is reset to null before SetItemDetailInfo, so that
                // value from an earlier visit is not carried into this one.
                if (userCacheDetailVM._allDetailCheckBox != null)
                    userCacheDetailVM._allDetailCheckBox = null;
            }

            this.CleanTypeVisibility = Visibility.Visible;

            userCacheDetailVM.SetItemDetailInfo(parentItemVM);
            userCacheDetailVM.InitLoadScanFiles();
            BaseControl = userCacheDetailVM;
        }

        /// <summary>
        /// Follows the shared cache-then-load pattern. This view model loads through CreatInitData.
        /// </summary>
        private void ChangetoCallHistoryControl(ParentItemViewModel parentItemVM)
        {
            CallHitoryDetailViewModel callhistoryDetailVM = null;
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                callhistoryDetailVM = new CallHitoryDetailViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, callhistoryDetailVM);
            }
            else
            {
                callhistoryDetailVM = detailVMDict[parentItemVM.JunkClassName] as CallHitoryDetailViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            callhistoryDetailVM.SetItemDetailInfo(parentItemVM);
            callhistoryDetailVM.CreatInitData();
            BaseControl = callhistoryDetailVM;
        }

        /// <summary>
        /// Safe-deletion call history pane, reached only for the exact name CallHistorysDeleteJunk.
        /// </summary>
        private void ChangetoCallDeleteControl(ParentItemViewModel parentItemVM)
        {
            PhoneCleanView.ViewModel.Control.Details.Privacy.CallHistoryDeleteViewModel callHistoryDL = null;
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                callHistoryDL = new PhoneCleanView.ViewModel.Control.Details.Privacy.CallHistoryDeleteViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, callHistoryDL);
            }
            else
            {
                callHistoryDL = detailVMDict[parentItemVM.JunkClassName] as PhoneCleanView.ViewModel.Control.Details.Privacy.CallHistoryDeleteViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            callHistoryDL.SetItemDetailInfo(parentItemVM);
            callHistoryDL.CreatInitData();
            BaseControl = callHistoryDL;
        }

        /// <summary>
        /// Contact pane, reached only for the exact name ContactJunk within SafeDeletion.
        /// </summary>
        private void ChangetoContactControl(ParentItemViewModel parentItemVM)
        {
            PhoneCleanView.ViewModel.Control.Details.Privacy.ContactDetailViewModel contactVM = new ContactDetailViewModel();
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                contactVM = new ContactDetailViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, contactVM);
            }
            else
            {
                contactVM = detailVMDict[parentItemVM.JunkClassName] as ContactDetailViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            contactVM.SetItemDetailInfo(parentItemVM);
            contactVM.CreateInitData();
            BaseControl = contactVM;
        }
        /// <summary>
        /// Used for both attachment classes, each cached under its own class name.
        /// </summary>
        private void ChangetoAttachmentControl(ParentItemViewModel parentItemVM)
        {
            AttachmentDetailViewModel attachVM = new AttachmentDetailViewModel();
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                attachVM = new AttachmentDetailViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, attachVM);
            }
            else
            {
                attachVM = detailVMDict[parentItemVM.JunkClassName] as AttachmentDetailViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            attachVM.SetItemDetailInfo(parentItemVM);
            attachVM.CreatInitData();
            BaseControl = attachVM;
        }

        /// <summary>
        /// Voice mail pane, reached through the VoiceMailJunk suffix in Attachments.
        /// </summary>
        private void ChangetoVoiceMailControl(ParentItemViewModel parentItemVM)
        {
            PhoneCleanView.ViewModel.Control.Details.Privacy.VoiceMailDetailViewModel voiceVM = new PhoneCleanView.ViewModel.Control.Details.Privacy.VoiceMailDetailViewModel();
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                voiceVM = new PhoneCleanView.ViewModel.Control.Details.Privacy.VoiceMailDetailViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, voiceVM);
            }
            else
            {
                voiceVM = detailVMDict[parentItemVM.JunkClassName] as PhoneCleanView.ViewModel.Control.Details.Privacy.VoiceMailDetailViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            voiceVM.SetItemDetailInfo(parentItemVM);
            voiceVM.CreateInitData();
            BaseControl = voiceVM;
        }

        /// <summary>
        /// SMS pane for PersonalInfo, reached through the DeviceSMSJunk suffix.
        /// </summary>
        private void ChangetoSMSControl(ParentItemViewModel parentItemVM)
        {
            SMSViewModel smsDetailVM = null;

            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                smsDetailVM = new SMSViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, smsDetailVM);
            }
            else
            {
                smsDetailVM = detailVMDict[parentItemVM.JunkClassName] as SMSViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            smsDetailVM.SetItemDetailInfo(parentItemVM);
            smsDetailVM.CreateInitData();
            BaseControl = smsDetailVM;
        }

        /// <summary>
        /// Safe-deletion SMS pane, reached only for the exact name SMSDeleteJunk.
        /// </summary>
        private void ChangetoSMSDeleteControl(ParentItemViewModel parentItemVM)
        {
            PhoneCleanView.ViewModel.Control.Details.Privacy.SMSDeleteViewModel smsDeleteVM = null;
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                smsDeleteVM = new PhoneCleanView.ViewModel.Control.Details.Privacy.SMSDeleteViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, smsDeleteVM);
            }
            else
            {
                smsDeleteVM = detailVMDict[parentItemVM.JunkClassName] as
                    PhoneCleanView.ViewModel.Control.Details.Privacy.SMSDeleteViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            smsDeleteVM.SetItemDetailInfo(parentItemVM);
            smsDeleteVM.CreateInitData();
            BaseControl = smsDeleteVM;
        }

        /// <summary>
        /// Note pane for PersonalInfo, reached through the NoteJunk suffix.
        /// </summary>
        private void ChangetoNoteControl(ParentItemViewModel parentItemVM)
        {
            NoteDetailViewModel noteDetailVM = null;

            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                noteDetailVM = new NoteDetailViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, noteDetailVM);
            }
            else
            {
                noteDetailVM = detailVMDict[parentItemVM.JunkClassName] as NoteDetailViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            noteDetailVM.SetItemDetailInfo(parentItemVM);
            noteDetailVM.CreateInitData();
            BaseControl = noteDetailVM;
        }

        /// <summary>
        /// Safe-deletion note pane, reached only for the exact name NoteDeleteJunk.
        /// </summary>
        private void ChangetoNoteDeleteControl(ParentItemViewModel parentItemVM)
        {
            PhoneCleanView.ViewModel.Control.Details.Privacy.NoteDeleteViewModel noteDeleteVM = null;
            if (!detailVMDict.ContainsKey(parentItemVM.JunkClassName))
            {
                noteDeleteVM = new PhoneCleanView.ViewModel.Control.Details.Privacy.NoteDeleteViewModel();
                detailVMDict.Add(parentItemVM.JunkClassName, noteDeleteVM);
            }
            else
            {
                noteDeleteVM = detailVMDict[parentItemVM.JunkClassName] as
                    PhoneCleanView.ViewModel.Control.Details.Privacy.NoteDeleteViewModel;
            }

            this.CleanTypeVisibility = Visibility.Visible;
            noteDeleteVM.SetItemDetailInfo(parentItemVM);
            noteDeleteVM.CreateInitData();
            BaseControl = noteDeleteVM;
        }
        #endregion

        #region 更新资源
        /// <summary>
        /// Re-reads the localized texts after a resource change. It uses the same keys as
        /// InitDeviceJunkItems and MatchingScanItemName, and leaves icons, totals and check states
        /// unchanged.
        /// </summary>
        public void RefreshViewResource()
        {
            // The category title is refreshed only when a category has been loaded and has a
            // resource key. Otherwise CategoryName keeps its current text.
            if (this._scanItemClass != null && !string.IsNullOrEmpty(_scanItemClass.ResourceKeyName))
            {
                CategoryName = LangResManager.GetResourceValue(_scanItemClass.ResourceKeyName);
            }

            foreach (ParentItemViewModel parentItem in this.ParentItemList)
            {

                // Rows without a class name are skipped. For a row of class SMSDeleteJunk the keys
                // are scan_smsdeletejunk and scan_smsdeletejunk_description.
                if (!string.IsNullOrEmpty(parentItem.JunkClassName))
                {
                    string keyName = string.Format("scan_{0}", parentItem.JunkClassName.ToLower());
                    parentItem.ScanName = LangResManager.GetResourceValue(keyName);

                    string descriptionKeyName = string.Format("scan_{0}_description", parentItem.JunkClassName.ToLower());
                    parentItem.Description = LangResManager.GetResourceValue(descriptionKeyName);

                    // Only the row currently shown in the detail pane, matched by class name, also
                    // has its name and description pushed into BaseControl.
                    if (this.BaseControl != null && BaseControl.ParentItemVM != null
                        && BaseControl.ParentItemVM.JunkClassName == parentItem.JunkClassName)
                    {
                        BaseControl.ResetItemNameAndDescription(parentItem);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 类型名称
        /// </summary>
        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
            set
            {
                // Set from the category's ClassName on load and from its localized resource on
                // refresh. Each set raises a change notification.
                _categoryName = value;
                base.OnPropertyChanged("CategoryName");
            }
        }

        public Visibility CleanTypeVisibility
        {
            get
            {
                return _cleanTypeVisibility;
            }
            set
            {
                // Raises its own change notification so that the clean-type area follows the pane
                // chosen by the Changeto methods.
                _cleanTypeVisibility = value;
                OnPropertyChanged("CleanTypeVisibility");
            }
        }

        public ObservableCollection<ParentItemViewModel> ParentItemList
        {
            get
            {
                return _parentItemList;
            }
            set
            {
                // Replacing the collection raises a notification. InitDeviceJunkItems and
                // BackViewCommandMethod instead clear and refill the same instance, which raises
                // collection change events.
                _parentItemList = value;
                base.OnPropertyChanged("ParentItemList");
            }
        }
    }
}
