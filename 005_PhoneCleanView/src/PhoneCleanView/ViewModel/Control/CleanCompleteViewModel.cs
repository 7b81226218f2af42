/*
 * Builds the result screen shown after a clean. The constructor stores the freed size, the device
 * view model and the failure list, and formats the title from the main control's operation text.
 * InitNotCleanItems lists, for unregistered copies, the scanned categories left uncleaned because
 * they are paid, and sets three Visibility properties to match. CleanCompleteResult builds a
 * TextBlock of Runs from a localized template split on a marker, with the size or item count in
 * the middle and the device name put into each piece. The commands either return to the home view
 * or show the failure list in a modal window.
 */
using PhoneCleanView.DataAccess;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Windows;
using PhoneCleanView.ViewModel.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// The constructor does not set allSelectedItems or CleanCount. Callers must assign them before
    /// InitNotCleanItems and CleanCompleteResult, or the defaults (null and 0) decide which panel
    /// and text are shown.
    /// </summary>
    public class CleanCompleteViewModel : ViewModelBase
    {
        #region 私有变量

        private long _cleanSize = 0;
        private int _cleanCount = 0;
        private string _cleanSizeUnitChar;
        private Visibility _proVisual;
        private Visibility _freeVisula;
        private Visibility _freeBorderVisula;
        /// <summary>
        /// Replaced by the constructor argument, and ViewLogCommandMethod reads its Count, so the
        /// list passed in must not be null.
        /// </summary>
        private List<CleanFailInfo> _cleanFailList = new List<CleanFailInfo>();
        private ObservableCollection<CleanCompleteModel> _notCleanItems = new ObservableCollection<CleanCompleteModel>();
        /// <summary>
        /// Scan classes the user selected; null or empty is treated as "nothing scanned" in
        /// InitNotCleanItems.
        /// </summary>
        public List<ScanItemClassModel> allSelectedItems;
        private ICommand _faceBookLinkCommand;
        private ICommand _viewLogCommand = null;
        private ICommand _startOverCommand = null;
        private DeviceDataViewModel _deviceDataVM;
        private string _cleanCompleteTitle;
        private TextBlock _cleanCompleteDetail;

        #endregion


        #region public attribute
        //清理了多少size
        public long CleanSize
        {
            get { return _cleanSize; }
            set
            {
                _cleanSize = value;
                OnPropertyChanged("CleanSize");
            }
        }

        //清理了多少件
        public int CleanCount
        {
            get
            { return _cleanCount; }
            set { _cleanCount = value; OnPropertyChanged("CleanCount"); }
        }

        /// <summary>
        /// The setter raises no change notification.
        /// </summary>
        public string CleanSizeUnitChar
        {
            get { return _cleanSizeUnitChar; }
            set
            {
                _cleanSizeUnitChar = value;
            }
        }

        public Visibility ProVisual
        {
            get { return _proVisual; }
            set { _proVisual = value; OnPropertyChanged("ProVisual"); }
        }

        /// <summary>
        /// Visible when paid categories remain uncleaned or nothing was scanned; InitNotCleanItems
        /// always sets ProVisual to the opposite.
        /// </summary>
        public Visibility FreeVisula
        {
            get { return _freeVisula; } 
            set { 
                _freeVisula = value;
                OnPropertyChanged("FreeVisula");
            }
        }

        public Visibility FreeBorderVisula
        {
            get { return _freeBorderVisula; }
            set { _freeBorderVisula = value; OnPropertyChanged("FreeBorderVisula"); }
        }

        /// <summary>
        /// The setter raises no change notification; the list is read when the log command runs.
        /// </summary>
        public List<CleanFailInfo> CleanFailList
        {
            get { return _cleanFailList; }
            set { _cleanFailList = value; }
        }
        /// <summary>
        /// Filled only by InitNotCleanItems, one row per scan class at most.
        /// </summary>
        public ObservableCollection<CleanCompleteModel> NotCleanItems
        {
            get { return _notCleanItems; }
            set { _notCleanItems = value; OnPropertyChanged("NotCleanItems"); }
        }

        public ICommand FaceBookCommand
        {
            get
            {
                return new RelayCommand(p => this.ViewLogCommandMethod());
            }
            set
            {
                _faceBookLinkCommand = value;
                OnPropertyChanged("FaceBookCommand");
            }
        }

        /// <summary>
        /// 查看日志
        /// </summary>
        public ICommand ViewLogCommand
        {
            get
            {
                return new RelayCommand(p => this.ViewLogCommandMethod());
            }
            set
            {
                _viewLogCommand = value;
                OnPropertyChanged("ViewLogCommand");
            }
        }

        /// <summary>
        /// Each read builds a new RelayCommand that calls StartOverCommandMethod.
        /// </summary>
        public ICommand StartOverCommand
        {
            get
            {
                return new RelayCommand(p => this.StartOverCommandMethod());
            }
            set
            {
                _startOverCommand = value;
                OnPropertyChanged("StartOverCommand");
            }
        }
        #endregion

        #region Constractor
        /// <summary>
        /// Reads the cached MainWindowVM.MainControlVM directly, so both must exist before this
        /// view model is built.
        /// </summary>
        public CleanCompleteViewModel(long cleanSize, DeviceDataViewModel deviceData, List<CleanFailInfo> cleanFailList)
        {
            CleanFailList = cleanFailList;
            _deviceDataVM = deviceData;
            CleanSize = cleanSize;
            ProgramCaches _cache = ProgramCaches.CreateInstence();
            // The localized title's {0} receives the main control's OperationCompleteText.
            CleanCompleteTitle = string.Format(LangResManager.GetResourceValue("IMB_Clean_Complete_Title"), _cache.MainWindowVM.MainControlVM.OperationCompleteText);
        }
        #endregion

        public string CleanCompleteTitle
        {
            get { return _cleanCompleteTitle; }
            set { _cleanCompleteTitle = value; OnPropertyChanged("CleanCompleteTitle"); }
        }

        /// <summary>
        /// A WPF element held on the view model; CleanCompleteResult replaces it with a new
        /// TextBlock on each call.
        /// </summary>
        public TextBlock CleanCompleteDetail
        {
            get { return _cleanCompleteDetail; }
            set
            {
                _cleanCompleteDetail = value;
                OnPropertyChanged("CleanCompleteDetail");
            }
        }

        /// <summary>
        /// 初始化未清理条目
        /// </summary>
        public void InitNotCleanItems()
        {
            // Registered copies show the pro panel and return early, leaving NotCleanItems
            // unchanged.
            if (ToolsHelper.RegisterInfo.SoftwareInfo.getInstence().IsRegister)
            {
                FreeVisula = Visibility.Collapsed;
                ProVisual = Visibility.Visible;
                return;
            }
            // Decides, by junk type name, which categories are paid features.
            CleanPROConfig _proConfig = CleanPROConfig.CreateInstence();
            if (allSelectedItems != null && allSelectedItems.Count > 0)
            {
                // The inner loop only sees junk with at least one scanned file. The break after
                // the first paid match means each scan class adds at most one row: a class with
                // two paid types adds only the first in ChildDevicJunk order.
                foreach (ScanItemClassModel scanItem in allSelectedItems)
                {
                    //增加判断数据量来确定
                    foreach (AbstractDeviceJunk deviceJunk in scanItem.ChildDevicJunk.Where(junk => junk.ScanFileList != null && junk.ScanFileList.Count > 0).ToList())
                    {
                        if (deviceJunk == null)
                            continue;
                        string cleanItemName;
                        CleanCompleteModel cleanItemModel = new CleanCompleteModel();
                        //所属扫描项目ID名称
                        cleanItemModel.ScanName = scanItem.ClassName;
                        //所属类型名称
                        MatchingScanItemName(deviceJunk, out cleanItemName);
                        cleanItemModel.JunkClassName = cleanItemName;
                        //文件内部分为大小未处理和可处理两类
                        cleanItemModel.SourceSize = deviceJunk.FileSize;
                        cleanItemModel.SourceCount = deviceJunk.FileCount;
                        //该清理类型是否为收费功能

                        if (_proConfig.CheckCleanItemIsPRO(cleanItemName))
                        {
                            //设置图标
                            ChooseProItemImg(cleanItemModel);
                            NotCleanItems.Add(cleanItemModel);
                            //跳出该该扫描大类循环
                            break;
                        }
                    }
                }

                //设置收费项目清理数据：收费模块数据不为空
                if (NotCleanItems.Count > 0)
                {
                    FreeVisula = Visibility.Visible;
                    ProVisual = Visibility.Collapsed;
                }
                else//收费功能模块数据为空
                {
                    FreeBorderVisula = Visibility.Collapsed;
                    FreeVisula = Visibility.Collapsed;
                    ProVisual = Visibility.Visible;
                }
            }
            else
            {//未扫描任何项目
                // With nothing selected, the free panel is shown without its border.
                FreeBorderVisula = Visibility.Collapsed;
                FreeVisula = Visibility.Visible;
                ProVisual = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 匹配清理类型别名信息
        /// </summary>
        /// <param name="deviceJunk">清理对象</param>
        private string MatchingScanItemName(AbstractDeviceJunk deviceJunk, out string className)
        {
            // className gets the runtime type name. The returned value is the resource for "scan_"
            // plus that name in lower case, so PhotoCachesJunk looks up "scan_photocachesjunk".
            className = "";
            string deviceScanName = "";
            try
            {
                className = deviceJunk.GetType().Name;
                deviceScanName = className.ToLower();
            }
            catch
            {
                deviceScanName = "";
            }
            if (string.IsNullOrEmpty(deviceScanName))
            {
                string deviceJunkString = deviceJunk.ToString().ToLower();
                int index = deviceJunkString.LastIndexOf(".");
                deviceScanName = deviceJunkString.Substring(index, deviceJunkString.Length - index);
            }
            deviceScanName = string.Format("scan_{0}", deviceScanName);
            return LangResManager.GetResourceValue(deviceScanName);
        }

        /// <summary>
        /// 选择类型图标
        /// </summary>
        /// <param name="cleanModel"></param>
        private void ChooseProItemImg(CleanCompleteModel cleanModel)
        {
            switch (cleanModel.JunkClassName)
            {
                case "InvalidDataJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Regist_InvalidData")));
                    break;
                //照片的照片
                case "OtherPhotoJunk":
                case "PhotoCachesJunk":
                case "FilterPhotoJunk":
                case "ArtworkCachesJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_Photo")));
                    break;
                case "SafariHistoryJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_SafarHistory")));
                    break;
                case "BrowsingHistoryJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_BrowsingHistory")));
                    break;
                case "WebEmailJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_WebMail")));
                    break;
                case "DeviceSMSJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_Message")));
                    break;
                case "SMSAttachmentsJunk":
                case "NoteAttachmentsJunk":
                case "VoiceMailJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_Attachments")));
                    break;
                case "SMSDeleteJunk":
                case "NoteDeleteJunk":
                case "CallHistorysDeleteJunk":
                case "ContactJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_SafeDeletion")));
                    break;
                case "IOSNotificationJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_IOSNotifation")));
                    break;
                case "AppRemainFilesJunk":
                    cleanModel.ItemIcon = new BitmapImage(new System.Uri(LangResManager.GetResourceValue("IMG_Result_AppLeftOvers")));
                    break;
            }
        }

        /// <summary>
        /// 清理完成结果
        /// </summary>
        public void CleanCompleteResult()
        {
            // Templates contain literal markers that split the text into a left and a right part,
            // with {0} in each part receiving the device name.
            string tipsMessge = "";
            CleanCompleteDetail = new TextBlock();
            // A quick scan always uses Description1, whatever the size and count.
            if (ProgramCaches.CreateInstence().MainWindowVM.ScanEnumType == ScanEnum.Quick)
            {
                tipsMessge = LangResManager.GetResourceValue("IMB_Clean_Complete_Description1");
                SetCleanCompleteResult(tipsMessge);
            }
            else
            {
                // Here the first two Runs (left text and item count) are added directly. The
                // formatted right part is then passed to SetCleanCompleteResult as a new template,
                // which splits it again and adds three more Runs, five in all.
                if (CleanSize > 0 && CleanCount > 0)
                {
                    tipsMessge = LangResManager.GetResourceValue("IMB_Clean_Complete_Description3");
                    //计算Size+计数  
                    string[] tips = tipsMessge.Split(new string[] { "XXXX" }, System.StringSplitOptions.None);
                    //tips[0]
                    Run run = new Run();
                    run.Text = string.Format(tips[0], this._deviceDataVM._iphone.DeviceBaseInfo.DeviceName);
                    run.FontSize = 14;
                    run.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));
                    CleanCompleteDetail.Inlines.Add(run);
                    //set the middle string - size and count
                    Run runChange = new Run();
                    //加上每个单位才是实际显示：count(item:...)+size(G:M:KB)综合起来才是计算
                    runChange.Text = ItemConvert(CleanCount);
                    runChange.FontSize = 16;
                    runChange.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(LangResManager.GetResourceValue("IMB_TextBlock_Foreground_3"));
                    CleanCompleteDetail.Inlines.Add(runChange);
                    //set the right string
                    tipsMessge = string.Format(tips[1], this._deviceDataVM._iphone.DeviceBaseInfo.DeviceName);
                    SetCleanCompleteResult(tipsMessge);
                }
                else if (CleanSize <= 0)//未扫描出数据!
                {
                    tipsMessge = LangResManager.GetResourceValue("IMB_Clean_Complete_Description2");
                    SetCleanCompleteResult(tipsMessge);
                }
                else//已清理完成 !
                {
                    tipsMessge = LangResManager.GetResourceValue("IMB_Clean_Complete_Description1");
                    SetCleanCompleteResult(tipsMessge);
                }
            }
        }

        /// <summary>
        /// Splits on "CCCC" when present, otherwise on "XXXX", and appends three Runs: left text, a
        /// size or count, and right text. The template must contain a marker so that tips[1]
        /// exists.
        /// </summary>
        private void SetCleanCompleteResult(string tipsMessge)
        {
            string[] tips = new string[500];
            if (tipsMessge.Contains("CCCC"))
            {
                tips = tipsMessge.Split(new string[] { "CCCC" }, System.StringSplitOptions.None);
            }
            else
            {
                tips = tipsMessge.Split(new string[] { "XXXX" }, System.StringSplitOptions.None);
            }
            //tips[0]
            Run run = new Run();
            run.Text = string.Format(tips[0], this._deviceDataVM._iphone.DeviceBaseInfo.DeviceName);
            run.FontSize = 14;
            // The brush colour is parsed from a resource string by BrushConverter and cast to
            // SolidColorBrush.
            run.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));
            CleanCompleteDetail.Inlines.Add(run);
            //set the middle string - size and count
            Run runChange = new Run();
            //get file count of string             
            if (CleanSize > 0)
            {
                //if it has size , we only show the size to the user not show the count
                runChange.Text = ToolsHelperView.SizeConvert(CleanSize,2);
            }
            else
            {
                //加上每个单位才是实际显示：count(item:...)+size(G:M:KB)综合起来才是计算
                runChange.Text = ItemConvert(CleanCount);
            }
            runChange.FontSize = 16;
            runChange.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(LangResManager.GetResourceValue("IMB_TextBlock_Foreground_3"));
            CleanCompleteDetail.Inlines.Add(runChange);
            //set the right string
            Run runRight = new Run();
            runRight.Text = string.Format(tips[1], this._deviceDataVM._iphone.DeviceBaseInfo.DeviceName);
            runRight.FontSize = 14;
            runRight.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));
            CleanCompleteDetail.Inlines.Add(runRight);
        }

        /// <summary>
        /// 0 and 1 both take the singular resource IMB_Item_1; anything larger takes IMB_Item_2. So
        /// 1 gives "1 " plus the singular word, and 5 gives "5 " plus the plural word.
        /// </summary>
        private string ItemConvert(int item)
        {
            string fileNumber = "";
            string fileUnitNumber = ""; ;
            if (item <= 1)
            {
                fileNumber = item.ToString();
                fileUnitNumber = " " + LangResManager.GetResourceValue("IMB_Item_1");

            }
            else
            {
                fileNumber = item.ToString();
                fileUnitNumber = " " + LangResManager.GetResourceValue("IMB_Item_2");
            }
            return fileNumber + fileUnitNumber;
        }

        /// <summary>
        /// 清理完成 －再清理
        /// </summary>
        private void StartOverCommandMethod()
        {
            // Clears IsProcess before going back to the home view. Nothing happens when the main
            // window or main control view model is missing.
            ProgramCaches _caches = ProgramCaches.CreateInstence();
            if (_caches.MainWindowVM != null)
            {
                MainWindowViewModel mainWindowVM = _caches.MainWindowVM;
                if (mainWindowVM.MainControlVM != null)
                {
                    _caches.IsProcess = false;
                    mainWindowVM.MainControlVM.StartOvertToHomeView();
                }
            }
        }
        /// <summary>
        /// 清理完成-查看日志
        /// </summary>
        private void ViewLogCommandMethod()
        {
            // With failures, the list opens as a modal window centred on the main window when one
            // is cached. With none, a fixed English message is shown.
            ProgramCaches _caches = ProgramCaches.CreateInstence();
            if (CleanFailList.Count > 0)
            {
                CleanFailInfoViewModel cleanFailInfoModel = new CleanFailInfoViewModel(CleanFailList);
                CleanFailInfoWindow cleanFailInfoWindow = new CleanFailInfoWindow();
                cleanFailInfoWindow.DataContext = cleanFailInfoModel;
                if (_caches.MainWindowVM.MainWindowInstence != null)
                {
                    cleanFailInfoWindow.Owner = _caches.MainWindowVM.MainWindowInstence;
                    cleanFailInfoWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                cleanFailInfoWindow.ShowDialog();
            }
            else
            {
                ToolsHelperView.OpenConfirmWindow("there is no failed info", ButtonType.Ok, false);
            }
        }

    }


    /// <summary>
    /// 未购买时未清理的条目
    /// </summary>
    public class CleanCompleteModel
    {
        private string _junkClassName = "";
        private string _scanName = "";
        private BitmapSource _itemIcon;
        //扫描出的文件大小
        private long _sourceSize;
        //扫描出的文件数量
        private int _sourceCount;
        public string JunkClassName
        {
            get { return _junkClassName; }
            set { _junkClassName = value; }
        }

        public string ScanName
        {
            get { return _scanName; }
            set { _scanName = value; }
        }

        #region 当前清理条目中-图标，文件大小，文件数量
        public BitmapSource ItemIcon
        {
            get { return _itemIcon; }
            set { _itemIcon = value; }
        }

        public long SourceSize
        {
            get { return _sourceSize; }
            set
            {
                _sourceSize = value;
            }
        }
        public int SourceCount
        {
            get
            { return _sourceCount; }
            set
            {
                _sourceCount = value;
            }
        }
        #endregion  
        
    }
}
