/*
 * Drives the main cleaning panel for a phone that is either connected or not, exposing bound text,
 * image paths, visibility flags and child view models for the view to show. Callers switch it
 * between the not-connected layout (ChangeNotConnectPanelContent) and the connected layouts
 * (ChanageCurrPanelContent, ChangeConnectPanelContent) for one ScanEnum mode; each of these stores
 * the mode in _scanEnumType and the link state in _vcStatus. StartQuickScan builds a
 * ScanProcessViewModel and its control, and the completion event then swaps in a
 * ScanCompleteControl; StartOvertToHomeView and DiscardViewData release these. A language-change
 * event and RefreshViewResource reread the localized strings for the stored mode, and an empty
 * TitleText marks the not-connected layout. UI objects are created through
 * Application.Current.Dispatcher.Invoke, so they are built on the UI thread whichever thread calls
 * in.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;


using PhoneCleanView.Utilities;
using System.Windows.Documents;
using System.Windows.Forms;
using ToolsHelper;
using Core.Tracing.GA4;
using PhoneCleanView.View.Control;
using PhoneCleanView.View.Windows;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// View model behind MainControl. Most setters raise OnPropertyChanged so bindings update, but
    /// the setters of DeviceDataVM, VcStatus, ScanEnumType and OperationCompleteText do not, and
    /// neither do the private field writes to _scanEnumType and _vcStatus made inside the panel
    /// methods.
    /// </summary>
    public class MainControlViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// The view this model drives, used to run its fade, expand and narrow animations. Every
        /// method here except StartOvertToHomeView checks it for null first. When it is null,
        /// ChanageCurrPanelContent sets the visibility flags directly instead of animating, and the
        /// scan-complete handler skips its work.
        /// </summary>
        public View.Control.MainControl MainControlInstence;

        /// <summary>
        /// Device stored by ChanageCurrPanelContent. CreateScanItemClass reads IsSandbox from it in
        /// Quick mode, and StartQuickScan and ChangeConnectPanelContent read its _iphone, so a
        /// connected panel expects ChanageCurrPanelContent to have run first.
        /// </summary>
        private DeviceDataViewModel _deviceDataVM;
        public DeviceDataViewModel DeviceDataVM
        {
            get { return this._deviceDataVM; }
            set { this._deviceDataVM = value; }
        }

        /// <summary>
        /// Link state: NotConnect after ChangeNotConnectPanelContent, Connect after either connect
        /// method. The language-change handler rebuilds the scan item list only while it is
        /// Connect.
        /// </summary>
        private ViewStatus _vcStatus;
        public ViewStatus VcStatus
        {
            get { return _vcStatus; }
            set { _vcStatus = value; }
        }

        /// <summary>
        /// Current cleaning mode. It starts as Quick and is replaced by each panel method. Every
        /// per-mode switch here, including the ones in RefreshViewResource and StartQuickScan,
        /// reads it.
        /// </summary>
        private ScanEnum _scanEnumType = ScanEnum.Quick;
        public ScanEnum ScanEnumType
        {
            get { return _scanEnumType; }
            set { _scanEnumType = value; }
        }

        /// <summary>
        /// Background image of the not-connected layout, taken from the language resources by
        /// SetBackgroudImage. Restore and other unlisted modes keep the previous value.
        /// </summary>
        private string _bgImagePath = "";
        public string BgImagePath
        {
            get { return _bgImagePath; }
            set
            {
                _bgImagePath = value;
                base.OnPropertyChanged("BgImagePath");
            }
        }

        /// <summary>
        /// Illustration shown in the not-connected layout for the current mode. It is set only by
        /// ChangeNotConnectPanelContent.
        /// </summary>
        private string _descriptionImagePath = "";
        public string DescriptionImagePath
        {
            get { return _descriptionImagePath; }
            set
            {
                _descriptionImagePath = value;
                base.OnPropertyChanged("DescriptionImagePath");
            }
        }

        /// <summary>
        /// Margin of that illustration: zero for Silent and a top inset of 20 for the other listed
        /// modes, as ChangeNotConnectPanelContent sets it.
        /// </summary>
        private Thickness _itemImageMargin = new Thickness(0);
        public Thickness ItemImageMargin
        {
            get { return _itemImageMargin; }
            set
            {
                _itemImageMargin = value;
                base.OnPropertyChanged("ItemImageMargin");
            }
        }

        private Thickness _itemBgImageMargin = new Thickness(0);
        public Thickness ItemBgImageMargin
        {
            get { return _itemBgImageMargin; }
            set
            {
                _itemBgImageMargin = value;
                base.OnPropertyChanged("ItemBgImageMargin");
            }
        }

        /// <summary>
        /// Title of the connected layout. ChangeNotConnectPanelContent clears it and the connect
        /// methods set it to the "scanDataTitle" resource. RefreshViewResource treats an empty
        /// value as the not-connected layout, so this string doubles as the layout flag.
        /// </summary>
        private string _titleText = "";
        public string TitleText
        {
            get { return _titleText; }
            set
            {
                _titleText = value;
                base.OnPropertyChanged("TitleText");
            }
        }

        /// <summary>
        /// Mode name shown in the not-connected layout. Both connect methods set it to an empty
        /// string, and RefreshViewResource refills it only while TitleText is empty.
        /// </summary>
        private string _operationText = "";
        public string OperationText
        {
            get { return _operationText; }
            set
            {
                _operationText = value;
                base.OnPropertyChanged("OperationText");
            }
        }

        /// <summary>
        /// Mode name for the completed-operation view. It is set by the connect methods and by
        /// RefreshViewResource, and is never assigned for ToolBox.
        /// </summary>
        private string _operationCompleteText = "";
        public string OperationCompleteText
        {
            get { return _operationCompleteText; }
            set { _operationCompleteText = value; }
        }

        /// <summary>
        /// Explanatory text for the not-connected layout, held as a whole TextBlock so that SetTips
        /// can mix plain and bold runs. It is null when SetTips runs with no Application.Current.
        /// </summary>
        private TextBlock _remarkText;
        public TextBlock RemarkText
        {
            get { return _remarkText; }
            set
            {
                _remarkText = value;
                base.OnPropertyChanged("RemarkText");
            }
        }

        /// <summary>
        /// Connection prompt shown under the remark. Silent uses its own resource, and every other
        /// listed mode shares "IMB_Quick_Clean_Disconnect_Prompt1".
        /// </summary>
        private string _connectText = "";
        public string ConnectText
        {
            get { return _connectText; }
            set
            {
                _connectText = value;
                base.OnPropertyChanged("ConnectText");
            }
        }

        private string _connectingMsg = "";
        public string ConnectingMsg
        {
            get { return _connectingMsg; }
            set
            {
                _connectingMsg = value;
                base.OnPropertyChanged("ConnectingMsg");
            }
        }

        private string _hyperlinkText = "";
        public string HyperlinkText
        {
            get { return _hyperlinkText; }
            set
            {
                _hyperlinkText = value;
                base.OnPropertyChanged("HyperlinkText");
            }
        }

        /// <summary>
        /// Visibility of ConnectText. SetNotConnectElementVisibility shows it only while
        /// HyperlinkVisible is not Visible, and nothing in this class collapses it.
        /// </summary>
        private Visibility _connectTextVisual;
        public Visibility ConnectTextVisual
        {
            get { return _connectTextVisual; }
            set
            {
                _connectTextVisual = value;
                base.OnPropertyChanged("ConnectTextVisual");
            }
        }

        /// <summary>
        /// Visibility of the hyperlink bound to HyperlinkCommand. It starts Collapsed and this
        /// class only reads it.
        /// </summary>
        private Visibility _hyperlinkVisible = Visibility.Collapsed;
        public Visibility HyperlinkVisible
        {
            get { return _hyperlinkVisible; }
            set
            {
                _hyperlinkVisible = value;
                base.OnPropertyChanged("HyperlinkVisible");
            }
        }

        private Visibility _connectingMsgVisual = Visibility.Collapsed;
        public Visibility ConnectingMsgVisual
        {
            get { return _connectingMsgVisual; }
            set
            {
                _connectingMsgVisual = value;
                base.OnPropertyChanged("ConnectingMsgVisual");
            }
        }

        private Visibility _notConnectTipsVisible;
        public Visibility NotConnectTipsVisible
        {
            get { return _notConnectTipsVisible; }
            set
            {
                _notConnectTipsVisible = value;
                base.OnPropertyChanged("NotConnectTipsVisible");
            }
        }

        private Visibility _connectTipsVisible = Visibility.Collapsed;
        public Visibility ConnectTipsVisible
        {
            // Setting this to Visible also collapses NotConnectTipsVisible and DeviceImgVisual,
            // and raises their notifications before its own. Setting it to Collapsed leaves them
            // untouched, so callers that go back to the not-connected layout must show them again
            // themselves.
            get { return _connectTipsVisible; }
            set
            {
                _connectTipsVisible = value;
                if (ConnectTipsVisible == Visibility.Visible)
                {
                    NotConnectTipsVisible = Visibility.Collapsed;
                    DeviceImgVisual = Visibility.Collapsed;
                }
                base.OnPropertyChanged("ConnectTipsVisible");
            }
        }
        private Visibility _bottomPanelVisible = Visibility.Collapsed;
        public Visibility BottomPanelVisible
        {
            get { return _bottomPanelVisible; }
            set
            {
                _bottomPanelVisible = value;
                base.OnPropertyChanged("BottomPanelVisible");
            }
        }

        /// <summary>
        /// Visibility of the device picture in the not-connected layout. It is collapsed as a side
        /// effect of showing the connect tips.
        /// </summary>
        private Visibility _deviceImgVisual;
        public Visibility DeviceImgVisual
        {
            get { return _deviceImgVisual; }
            set
            {
                _deviceImgVisual = value;
                base.OnPropertyChanged("DeviceImgVisual");
            }
        }

        private Visibility _scanBtnVisual = Visibility.Collapsed;
        public Visibility ScanBtnVisual
        {
            get { return _scanBtnVisual; }
            set
            {
                _scanBtnVisual = value;
                base.OnPropertyChanged("ScanBtnVisual");
            }
        }

        private Visibility _toolboxRestoreVisual = Visibility.Collapsed;
        public Visibility ToolboxRestoreVisual
        {
            get { return _toolboxRestoreVisual; }
            set
            {
                _toolboxRestoreVisual = value;
                base.OnPropertyChanged("ToolboxRestoreVisual");
            }
        }

        /// <summary>
        /// Visibility of the scan-complete panel. This class only collapses it or reads it: while
        /// it is Visible, ChangeNotConnectPanelContent narrows the panel through the view, and
        /// RefreshViewResource refreshes the ScanCompleteControl.
        /// </summary>
        private Visibility _scanCleanPanelVisual = Visibility.Collapsed;
        public Visibility ScanCleanPanelVisual
        {
            get { return _scanCleanPanelVisual; }
            set
            {
                _scanCleanPanelVisual = value;
                base.OnPropertyChanged("ScanCleanPanelVisual");
            }
        }

        private Visibility _mainPanelVisual;
        public Visibility MainPanelVisual
        {
            get { return _mainPanelVisual; }
            set
            {
                _mainPanelVisual = value;
                base.OnPropertyChanged("MainPanelVisual");
            }
        }

        private Visibility _mainBackgroundVisual;
        public Visibility MainBackgroundVisual
        {
            get { return _mainBackgroundVisual; }
            set
            {
                _mainBackgroundVisual = value;
                base.OnPropertyChanged("MainBackgroundVisual");
            }
        }
        #region ScanProcess
        /// <summary>
        /// Visibility of the scan-progress control. StartQuickScan shows it, and the reset paths
        /// collapse it. RefreshViewResource refreshes ScanProcessUC only while it is Visible.
        /// </summary>
        private Visibility _scanProcessVisual = Visibility.Collapsed;
        public Visibility ScanProcessVisual
        {
            get { return _scanProcessVisual; }
            set
            {
                _scanProcessVisual = value;
                base.OnPropertyChanged("ScanProcessVisual");
            }
        }

        /// <summary>
        /// Visibility of the wipe-progress area. This class only ever collapses it.
        /// </summary>
        private Visibility _wipeProcessVisual = Visibility.Collapsed;
        public Visibility WipeProcessVisual
        {
            get { return _wipeProcessVisual; }
            set
            {
                _wipeProcessVisual = value;
                base.OnPropertyChanged("WipeProcessVisual");
            }
        }

        /// <summary>
        /// Visibility of the scan description area. RefreshViewResource refreshes DescriptionVM
        /// only while it is Visible.
        /// </summary>
        private Visibility _scanDescriptionVisual;
        public Visibility ScanDescriptionVisual
        {
            get { return _scanDescriptionVisual; }
            set
            {
                _scanDescriptionVisual = value;
                base.OnPropertyChanged("ScanDescriptionVisual");
            }
        }
        #endregion

        #region UI Command
        private ICommand _hyperlinkCommand = null;
        public ICommand HyperlinkCommand
        { 
            // Each read builds a new RelayCommand whose action opens the driver installer through
            // HyperlinkRelayMethod.
            get { 
                return new RelayCommand(param => HyperlinkRelayMethod()); 
            }

            set
            {
                this._hyperlinkCommand = value; 
            }
        }

        #endregion

        /// <summary>
        /// Result view created by the scan-complete handler with a ScanCompleteViewModel as its
        /// DataContext. RefreshViewResource depends on that DataContext type, and DiscardViewData
        /// sets this back to null.
        /// </summary>
        private ScanCompleteControl _completeControl;
        public ScanCompleteControl ScanCompleteControl
        {
            get { return _completeControl; }
            set
            {
                this._completeControl = value;
                base.OnPropertyChanged("ScanCompleteControl");
            }
        }

        /// <summary>
        /// Content of the toolbox/restore area, holding whichever of ToolBoxVM, RestoreVM or
        /// WipeCleanVM the current mode uses. RefreshViewResource and StartOvertToHomeView test its
        /// runtime type to decide which child to call.
        /// </summary>
        private ViewModelBase _toolboxRestoreVM = null;
        public ViewModelBase ToolboxRestoreVM
        {
            get { return _toolboxRestoreVM; }
            set
            {
                _toolboxRestoreVM = value;
                base.OnPropertyChanged("ToolboxRestoreVM");
            }
        }

        /// <summary>
        /// Toolbox child view model. ChanageCurrPanelContent reuses an existing instance,
        /// ChangeConnectPanelContent always replaces it, and the not-connected switch clears it for
        /// ToolBox and WipeDevice when ToolboxRestoreVM is also set.
        /// </summary>
        private ToolBoxViewModel _toolBoxVM = null;
        public ToolBoxViewModel ToolBoxVM
        { 
            get { return _toolBoxVM; }
            set
            {
                _toolBoxVM = value;
                base.OnPropertyChanged("ToolBoxVM");
            }
        }

        /// <summary>
        /// Restore child view model. It is created once, on the first Restore connection, and after
        /// that only has its device reset.
        /// </summary>
        private RestoreDataViewModel _restoreVM = null;
        public RestoreDataViewModel RestoreVM
        {
            get { return _restoreVM; }
            set
            {
                _restoreVM = value;
                base.OnPropertyChanged("RestoreVM");
            }
        }

        /// <summary>
        /// Wipe child view model. It is created on the first WipeDevice connection and reused
        /// afterwards.
        /// </summary>
        private WipeCleanViewModel _wipeCleanVM = null;
        public WipeCleanViewModel WipeCleanVM
        {
            get { return _wipeCleanVM; }
            set
            {
                _wipeCleanVM = value;
                base.OnPropertyChanged("WipeCleanVM");
            }
        }

        /// <summary>
        /// Description child view model. It is created lazily by CreateUIDescription and refreshed
        /// on a language change.
        /// </summary>
        private DescriptionViewModel _descriptionVM = null;
        public DescriptionViewModel DescriptionVM
        {
            get { return _descriptionVM; }
            set
            {
                _descriptionVM = value;
                base.OnPropertyChanged("DescriptionVM");
            }
        }

        /// <summary>
        /// Progress model of the running scan. It is created by StartQuickScan and set to null by
        /// the completion handler, StartOvertToHomeView and DiscardViewData.
        /// </summary>
        private ScanProcessViewModel _scanProcessVM = null;
        public ScanProcessViewModel ScanProcessVM
        {
            get { return _scanProcessVM; }
            set
            {
                _scanProcessVM = value;
                base.OnPropertyChanged("ScanProcessVM");
            }
        }

        /// <summary>
        /// Progress control built by StartQuickScan with ScanProcessVM as its DataContext.
        /// RefreshViewResource casts that DataContext back to ScanProcessViewModel.
        /// </summary>
        private ScanProcessControl _scanProcessUC = null;
        public ScanProcessControl ScanProcessUC
        {
            get { return _scanProcessUC; }
            set
            {
                _scanProcessUC = value;
                base.OnPropertyChanged("ScanProcessUC");
            }
        }

        private ICommand _scanCommand = null;
        public ICommand ScanCommand
        {
            get
            {
                // Each read builds a new RelayCommand that starts a scan of the current mode
                // through StartQuickScan.
                return new RelayCommand(param => StartQuickScan());
            }

            set
            {
                _scanCommand = value;
                OnPropertyChanged("ScanCommand");
            }
        }

        /// <summary>
        /// Scan category tiles for the connected layout. They are rebuilt in place by
        /// CreateScanItemClass with Clear and Add, so the same collection instance raises change
        /// events to the bound view.
        /// </summary>
        private ObservableCollection<ScanItemClassModel> _dataItems
            = new ObservableCollection<ScanItemClassModel>();
        public ObservableCollection<ScanItemClassModel> DataItems
        {
            get { return _dataItems; }
            set
            {
                _dataItems = value;
                base.OnPropertyChanged("DataItems");
            }
        }
        #endregion
        #region Consturct

        string _settingConfigPath = "";
        private string _imagePathSource = "";
        /// <summary>
        /// Starts with the main panel shown and the toolbox/restore area hidden, and subscribes to
        /// the shared language notifier so that scan tiles are rebuilt when the language changes.
        /// </summary>
        public MainControlViewModel()
        {
            ToolboxRestoreVisual = Visibility.Collapsed;
            MainPanelVisual = Visibility.Visible;
            RadioNotification.getInstence().UpdateLanguageEvent += radioNotification_UpdateLanguageEvent;
            
            // The connecting message is read once here, and none of the language-refresh paths in
            // this class reload it.
            ConnectingMsg = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt2");
        }

        /// <summary>
        /// Language-change handler. It returns when there is no running Application, and otherwise
        /// rebuilds the tiles on the UI thread. The rest of the localized text is reloaded
        /// separately by RefreshViewResource.
        /// </summary>
        void radioNotification_UpdateLanguageEvent()
        {
            if (System.Windows.Application.Current == null)
            {
                return;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Tiles exist only in the connected layout, so in the not-connected state there is
                // nothing to rebuild.
                if (_vcStatus == ViewStatus.Connect)
                {
                    CreateScanItemClass(_scanEnumType);
                    SetItemPanelWidth();
                }
            }));
        }

        #endregion

        #region Method

        #region not connect
        /// <summary>
        /// Picks the not-connected background image for the mode. Restore and unlisted modes fall
        /// to the default branch and keep the previous BgImagePath.
        /// </summary>
        private void SetBackgroudImage(ScanEnum enumType)
        {
            switch (enumType)
            {
                case ScanEnum.Slient:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_SilentCleanBackground");
                    break;
                case ScanEnum.Quick:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_QuickCleanBackground");
                    break;
                case ScanEnum.Internet:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_InternetCleanBackground");
                    break;
                case ScanEnum.System:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_SystemCleanBackground");
                    break;
                case ScanEnum.Privacy:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_PrivacyCleanBackground");
                    break;
                case ScanEnum.ToolBox:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_ToolBoxCleanBackgroud");
                    break;
                case ScanEnum.WipeDevice:
                    BgImagePath = LangResManager.GetResourceValue("IMG_DisConnect_WipeCleanBackgroud");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///  断开连接时通过不同的扫描选择进行改变的界面更新
        /// </summary>
        /// <param name="enumType"></param>
        public void ChangeNotConnectPanelContent(ScanEnum enumType)
        {
            // When both tip sets are Visible together, the not-connected tips and device picture
            // are shown again and the connect tips hidden. SetNotConnectElementVisibility below
            // applies the same end state in any case.
            if (NotConnectTipsVisible == Visibility.Visible
                && ConnectTipsVisible == Visibility.Visible)
            {
                NotConnectTipsVisible = Visibility.Visible;
                DeviceImgVisual = Visibility.Visible;
                ConnectTipsVisible = Visibility.Collapsed;
            }

            // The mode and state are written to the fields directly, so no property-change
            // notification is raised for them.
            _scanEnumType = enumType;
            _vcStatus = ViewStatus.NotConnect;
            // A visible scan-complete panel means a result was on screen when the link dropped.
            // The main panel is then shown and the view animates the result panel closed; with no
            // view nothing changes here.
            if (ScanCleanPanelVisual == Visibility.Visible)
            {
                //扫描过程中进入没有连接界面的处理方法
                if (MainControlInstence != null)
                {
                    MainPanelVisual = Visibility.Visible;
                    MainControlInstence.NarrowScanCompleteAnimation();
                }
            }
            else
            {
                // Without a result panel, any progress area is hidden at once and the main panel
                // is shown.
                WipeProcessVisual = Visibility.Collapsed;
                ScanProcessVisual = Visibility.Collapsed;
                MainPanelVisual = Visibility.Visible;
            }
            // Visibility is applied before the texts, and RemarkText is reset to an empty
            // TextBlock on the UI thread. Restore and other unlisted modes keep that empty block,
            // because no switch case below replaces it.
            SetNotConnectElementVisibility();
            SetBackgroudImage(enumType);
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    RemarkText = new TextBlock();
                }));
            }
            // Each listed mode loads its own mode name, remark, prompt and illustration. For
            // example, Quick gives OperationText "IMB_Main_Window_Daily", a remark built from
            // "IMB_Quick_Clean_Disconnect_Explain", and a top margin of 20.
            switch (enumType)
            {
                case ScanEnum.Slient:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                    RemarkText = 
                        SetTips("IMB_Silent_Clean_NotConnected_1");
                    ConnectText = LangResManager.GetResourceValue("IMB_Silent_Clean_NotConnected_2");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_SilentClean");
                    ItemImageMargin = new Thickness(0);
                    break;
                case ScanEnum.Quick:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    RemarkText = 
                        SetTips("IMB_Quick_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_QuickClean");
                    ItemImageMargin = new Thickness(0, 20, 0, 0);
                    break;
                case ScanEnum.Internet:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    RemarkText = 
                        SetTips("IMB_Internet_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_InternetClean");
                    ItemImageMargin = new Thickness(0, 20, 0, 0);
                    break;
                case ScanEnum.System:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    RemarkText = 
                        SetTips("IMB_System_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_SystemClean");
                    ItemImageMargin = new Thickness(0, 20, 0, 0);
                    break;
                case ScanEnum.Privacy:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    RemarkText = 
                        SetTips("IMB_Privacy_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_PrivacyClean");
                    ItemImageMargin = new Thickness(0, 20, 0, 0);
                    break;
                case ScanEnum.ToolBox:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_ToolBox");
                    RemarkText = 
                        SetTips("IMB_ToolBox_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_ToolBoxClean");
                    ItemImageMargin = new Thickness(0, 20, 0, 0);
                    // The toolbox and its shared content slot are dropped together, so the next
                    // connection builds the toolbox again. If only one of the two is set, both are
                    // left as they are.
                    if (ToolBoxVM != null && ToolboxRestoreVM != null)
                    {
                        ToolBoxVM = null;
                        ToolboxRestoreVM = null;
                    }
                    break;
                case ScanEnum.WipeDevice:
                    OperationText = LangResManager.GetResourceValue("IMB_Main_Window_Wipe");
                    // Wipe mode passes true so that, in a Spanish culture, SetTips assembles the
                    // remark with bold inserted phrases.
                    RemarkText =
                                            SetTips("IMB_Wipe_Clean_Disconnect_Explain", true);
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    DescriptionImagePath = LangResManager.GetResourceValue("IMG_DisConnect_WipeClean");
                    ItemImageMargin = new Thickness(0, 20, 0, 0);
                    if (ToolBoxVM != null && ToolboxRestoreVM != null)
                    {
                        ToolBoxVM = null;
                        ToolboxRestoreVM = null;
                    }
                    break;
                default:
                    break;
            }

            // An empty title marks the not-connected layout for RefreshViewResource.
            TitleText = "";
        }
        #region UI
        /// <summary>
        /// Applies the full not-connected visibility set. ConnectTipsVisible is collapsed before
        /// the device picture and tips are shown; setting it to Visible later would collapse them
        /// again through its setter.
        /// </summary>
        private void SetNotConnectElementVisibility()
        {
            ScanBtnVisual = Visibility.Collapsed;
            ToolboxRestoreVisual = Visibility.Collapsed;
            ScanCleanPanelVisual = Visibility.Collapsed;
            ConnectTipsVisible = Visibility.Collapsed;
            ConnectingMsgVisual = Visibility.Collapsed;
            MainPanelVisual = Visibility.Visible;
            ScanDescriptionVisual = Visibility.Visible;
            DeviceImgVisual = Visibility.Visible;
            NotConnectTipsVisible = Visibility.Visible;
            // The connect prompt is shown only when the hyperlink is not, and it is left as it was
            // otherwise.
            if (HyperlinkVisible != Visibility.Visible) ConnectTextVisual = Visibility.Visible;
        }
        #endregion
        #endregion

        #region connect
        /// <summary>
        /// 进入添加连接
        /// </summary>
        /// <param name="deviceData"></param>
        /// <param name="enumType"></param>
        public void ChanageCurrPanelContent(DeviceDataViewModel deviceData, ScanEnum enumType)
        {
            // First connected layout for a device. It stores the device, mode and state, sets the
            // connected title, and then animates from the not-connected view into either the scan
            // tiles or the toolbox.
            _scanEnumType = enumType;
            this.DeviceDataVM = deviceData;
            _vcStatus = ViewStatus.Connect;
            switch (enumType)
            {
                case ScanEnum.Slient:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Silent"); ;
                    break;
                case ScanEnum.Quick:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Daily"); ;
                    break;
                case ScanEnum.Internet:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Internet"); ;
                    break;
                case ScanEnum.System:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_System"); ;
                    break;
                case ScanEnum.Privacy:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Privacy"); ;
                    break;
                case ScanEnum.WipeDevice:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Wipe"); ;
                    break;
                // ToolBox gets the title only, so OperationCompleteText keeps its previous value.
                case ScanEnum.ToolBox:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    break;
                default:
                    break;
            }

            // Clearing the mode name hides the not-connected heading in the connected layout.
            OperationText = "";
            // Every mode except ToolBox shows tiles. This branch reads
            // DeviceDataVM._iphone.SerialNumber, so the device passed in must have an _iphone.
            if (enumType != ScanEnum.ToolBox)
            {
                _settingConfigPath = ToolsHelperView.GetSettingConfigPath(DeviceDataVM._iphone.SerialNumber);
                // The tiles are rebuilt on the UI thread because DataItems is bound to the view.
                // Invoke returns only after the rebuild and the width pass have finished.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CreateScanItemClass(_scanEnumType);
                    SetItemPanelWidth();
                }));
            }
            // The calling thread is blocked for 600 ms before the fade animations start, and the
            // scan path waits another 600 ms between the device fade and the tips fade. The
            // toolbox path waits 500 ms between its two fades.
            Thread.Sleep(600);

            if (MainControlInstence != null)
            {
                if (enumType != ScanEnum.ToolBox)
                {
                    MainControlInstence.FadeOutDeviceImageAnimation();
                    Thread.Sleep(600);
                    MainControlInstence.FadeOutConnectTipsAnimation();
                }
                else
                {
                    // An existing toolbox is reused for this device, and the content slot is
                    // pointed at it before the not-connected panel fades out.
                    if (ToolBoxVM == null)
                    {
                        ToolBoxVM = new ToolBoxViewModel(deviceData);
                    }
                    ToolboxRestoreVM = ToolBoxVM;
                    MainControlInstence.FadeOutDeviceImageAnimation();
                    Thread.Sleep(500);
                    MainControlInstence.FadeOutNotConnectPanelAnimation(false);
                }
            }
            else
            {
                // With no view to animate, the end state is set directly: the device picture and
                // not-connected tips are hidden, and the connect tips and scan button are shown.
                DeviceImgVisual = Visibility.Collapsed;
                NotConnectTipsVisible = Visibility.Collapsed;
                ConnectTipsVisible = Visibility.Visible;
                ScanBtnVisual = Visibility.Visible;
            }
        }

        /// <summary>
        /// 生成扫描项
        /// </summary>
        /// <param name="scanEnum"></param>
        private void CreateScanItemClass(ScanEnum scanEnum)
        {
            // Clears the previous tiles, then adds the categories for the mode. Modes with no case
            // here, such as Silent, ToolBox, Restore and WipeDevice, end with an empty list.
            if (DataItems.Count > 0)
            {
                DataItems.Clear();
            }
            _imagePathSource = "/Resources/Image/ScanItem/";
            switch (scanEnum)
            {
                case ScanEnum.Quick:
                    // The app-junk tile is left out for sandboxed devices, so Quick yields four
                    // tiles normally and three in sandbox mode. This reads _deviceDataVM, which
                    // must be set before a Quick rebuild.
                    if (!_deviceDataVM.IsSandbox)
                    {
                        ScanItemClassModel item1 = new ScanItemClassModel()
                        {
                            ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanComplete1"),
                            ClassName = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_1"),
                            ScanFather = ScanFatherEnum.AppJunk,
                            JunkDescription = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_1")
                        };
                        DataItems.Add(item1);
                    }
                    ScanItemClassModel item2 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_UserComplete1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_2"),
                        ScanFather = ScanFatherEnum.UserCaches,
                        JunkDescription = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_2")
                    };
                    DataItems.Add(item2);

                    ScanItemClassModel item3 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_PhotoComplete1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_3"),
                        ScanFather = ScanFatherEnum.PhotoJunks,
                        JunkDescription = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_3")
                    };
                    DataItems.Add(item3);

                    ScanItemClassModel item4 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_LargeComplete1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Title_4"),
                        ScanFather = ScanFatherEnum.LargeOldFiles,
                        ItemThickness = new Thickness(0),
                        JunkDescription = LangResManager.GetResourceValue("IMB_Quick_Clean_Connect_Prompt_4")
                    };
                    // The last tile of each mode gets a zero ItemThickness. Earlier tiles keep the
                    // model's default.
                    DataItems.Add(item4);
                    break;
                // Internet, Privacy and System each add three tiles in a fixed order.
                case ScanEnum.Internet:
                    ScanItemClassModel internetItem1 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_CleanSafari_1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_1"),
                        ScanFather = ScanFatherEnum.SafariJunks,
                        JunkDescription = LangResManager.GetResourceValue("IMB_Internet_Connect_Prompt_1")
                    };
                    DataItems.Add(internetItem1);
                    ScanItemClassModel internetItem2 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanHistory_1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_2"),
                        ScanFather = ScanFatherEnum.BrowsingHistories,
                        JunkDescription = LangResManager.GetResourceValue("IMB_Internet_Connect_Prompt_2")
                    };
                    DataItems.Add(internetItem2);
                    ScanItemClassModel internetItem4 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanWebMail_1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Internet_Connect_Title_3"),
                        ScanFather = ScanFatherEnum.WebmailCaches,
                        ItemThickness = new Thickness(0),
                        JunkDescription = LangResManager.GetResourceValue("IMB_Internet_Connect_Prompt_3")
                    };
                    DataItems.Add(internetItem4);
                    break;
                case ScanEnum.Privacy:
                     ScanItemClassModel privacyItem1 = new ScanItemClassModel()
                     {
                         ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanPersonalInfo_1"),
                         ClassName = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_1"),
                         ScanFather = ScanFatherEnum.PersonalInfo
                            ,
                         JunkDescription = LangResManager.GetResourceValue("IMB_Privacy_Connect_Prompt_1")
                     };
                     DataItems.Add(privacyItem1);

                    ScanItemClassModel privacyItem2 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanAttachment_1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_2_1"),
                        ScanFather = ScanFatherEnum.Attachments,
                        JunkDescription = LangResManager.GetResourceValue("IMB_Privacy_Connect_Prompt_2")
                    };
                    DataItems.Add(privacyItem2);
                    ScanItemClassModel privacyItem3 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanSafeDeletion_1"),
                        ClassName = LangResManager.GetResourceValue("IMB_Privacy_Connect_Title_3"),
                        ScanFather = ScanFatherEnum.SafeDeletion,
                        ItemThickness = new Thickness(0),
                        JunkDescription = LangResManager.GetResourceValue("IMB_Privacy_Connect_Prompt_3"),
                    };
                    DataItems.Add(privacyItem3);
                    break;
                case ScanEnum.System:
                    ScanItemClassModel systemItem1 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanActiveApp_2"),
                        ClassName = LangResManager.GetResourceValue("IMB_System_Connect_Title_3"),
                        ScanFather = ScanFatherEnum.ActiveApps,
                        JunkDescription = LangResManager.GetResourceValue("IMB_System_Connect_Prompt_3"),                        
                    };
                    DataItems.Add(systemItem1);
                    ScanItemClassModel systemItem2 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanIOSNotifation_2"),
                        ClassName = LangResManager.GetResourceValue("scan_iosnotificationjunk"),
                        ScanFather = ScanFatherEnum.Notifications,
                        JunkDescription = LangResManager.GetResourceValue("IMB_System_Connect_Prompt_1")
                    };
                    DataItems.Add(systemItem2);

                    ScanItemClassModel systemItem3 = new ScanItemClassModel()
                    {
                        ImagePath = LangResManager.GetResourceValue("IMG_Device_ScanAppLeftovers_2"),
                        ClassName = LangResManager.GetResourceValue("scan_appremainfilesjunk"),
                        ScanFather = ScanFatherEnum.AppLeftovers,
                        ItemThickness = new Thickness(0),
                        JunkDescription = LangResManager.GetResourceValue("IMB_System_Connect_Prompt_2")
                    };               
                    DataItems.Add(systemItem3);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 设置扫描项的宽度
        /// </summary>
        private void SetItemPanelWidth()
        {
            // Tile width depends only on the count. Quick on a normal device has 4 tiles, which
            // gives 200; sandbox Quick, Internet, Privacy and System have 3, which gives 220. An
            // empty list leaves nothing to set.
            double itemWidth = 0;
            if (DataItems.Count > 3)
            {
                itemWidth = 200;
            }
            else
            {
                itemWidth = 220;
            }
            foreach (ScanItemClassModel data in DataItems)
            {
                data.ItemPanelWidth = itemWidth;
            }
        }

        /// <summary>
        /// 连接后更新视图
        /// </summary>
        /// <param name="deviceData"></param>
        /// <param name="enumType"></param>
        public void ChangeConnectPanelContent(DeviceDataViewModel deviceData, ScanEnum enumType)
        {
            // Reapplies the connected layout for a mode, for example after switching modes or
            // returning from a finished operation. It builds or reuses the child view model for
            // ToolBox, Restore and WipeDevice, resets panels left over from a finished clean or a
            // running process, and rebuilds the tiles.
            _scanEnumType = enumType;
            _vcStatus = ViewStatus.Connect;
            // Shared program state: it supplies the main window model and the IsCleanComplete and
            // IsProcess flags that are read and cleared below.
            var programCaches = ProgramCaches.CreateInstence();
            switch (enumType)
            {
                case ScanEnum.Slient:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                    break;
                case ScanEnum.Quick:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    break;
                case ScanEnum.Internet:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    break;
                case ScanEnum.System:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    break;
                case ScanEnum.Privacy:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    break;
                // A new ToolBoxViewModel is created on every call here, unlike in
                // ChanageCurrPanelContent, which reuses one.
                case ScanEnum.ToolBox:
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    TitleText = LangResManager.GetResourceValue("scanDataTitle");
                    ToolBoxVM = new ToolBoxViewModel(deviceData);
                    ToolboxRestoreVM = ToolBoxVM;
                    break;
                // Restore hides the main background. The first call creates RestoreVM and loads
                // the device's restore list; later calls only rebind it, and only for a non-null,
                // USB-connected device, also telling the main window to refresh its restore view
                // for that phone.
                case ScanEnum.Restore:
                    ToolsHelper.SysLog.LogMessager.WriteInfo("ChangeConnectPanelContent method.Start restore content.");
                    MainBackgroundVisual = System.Windows.Visibility.Collapsed;
                    if (RestoreVM == null)
                    {
                        RestoreVM = new RestoreDataViewModel(deviceData);
                        RestoreVM.LoadDeviceRestoreList();
                    }
                    else
                    {
                        //deviceData可能是空值
                        if (deviceData != null && deviceData.ConnectType == ConnectEnum.UsbConnect)
                        {
                            RestoreVM.ResetDeviceObject(deviceData);
                            MainWindowViewModel mainVM = programCaches.MainWindowVM;
                            if (mainVM != null)
                                mainVM.ResponseRestoreView(false, deviceData._iphone);
                        }
                    }
                    // The restore view is placed in the shared slot even when it was not rebound.
                    ToolboxRestoreVM = RestoreVM;
                    break;
                // On first use the wipe model is built from deviceData._iphone, so deviceData must
                // not be null then. Afterwards the existing instance is reused regardless of the
                // device passed in.
                case ScanEnum.WipeDevice:
                    ToolsHelper.SysLog.LogMessager.WriteInfo("ChangeConnectPanelContent method.Start wipe content.");
                    OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Wipe");
                    if (WipeCleanVM == null)
                    {
                        WipeCleanVM = new WipeCleanViewModel(deviceData._iphone);
                    }
                    ToolboxRestoreVM = WipeCleanVM;
                    break;
                default:
                    break;
            }

            OperationText = "";
            // A finished clean or a running process leaves result or progress panels on screen.
            // This block hides them, narrows the result panel through the view, and clears both
            // flags so the reset happens once.
            if (programCaches.IsCleanComplete || programCaches.IsProcess == true)
            {
                // The tool modes show their area in place of the main panel, while the scan modes
                // drop the shared slot and show the main panel.
                if (enumType == ScanEnum.ToolBox ||
                    enumType == ScanEnum.Restore ||
                    enumType == ScanEnum.WipeDevice)
                {
                    ToolboxRestoreVisual = Visibility.Visible;
                    MainPanelVisual = Visibility.Collapsed;
                }
                else
                {
                    ToolboxRestoreVM = null;
                    ToolboxRestoreVisual = Visibility.Collapsed;
                    MainPanelVisual = Visibility.Visible;
                }
                programCaches.IsCleanComplete = false;
                WipeProcessVisual = Visibility.Collapsed;
                ScanProcessVisual = Visibility.Collapsed;
                ScanDescriptionVisual = Visibility.Visible;
                if (MainControlInstence != null)
                {
                    MainControlInstence.NarrowScanCompleteAnimation();
                }
                programCaches.IsProcess = false;
            }

            // Tiles are rebuilt for every mode except ToolBox and WipeDevice, so Restore and
            // Silent end with an empty list. The device comes from DeviceDataVM, set by an earlier
            // ChanageCurrPanelContent, not from the deviceData argument; without one, the tiles
            // stay as they were.
            if (!(enumType == ScanEnum.ToolBox || enumType == ScanEnum.WipeDevice))
            {
                if (DeviceDataVM != null && DeviceDataVM._iphone != null)
                {
                    _settingConfigPath = ToolsHelperView.GetSettingConfigPath(DeviceDataVM._iphone.SerialNumber);
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        CreateScanItemClass(_scanEnumType);
                        SetItemPanelWidth();
                    }));
                }
            }
            
            // The final visibility pass runs for every mode, including when DeviceDataVM is
            // missing.
            SetViewElementVisualStatus(enumType);
        }

        /// <summary>
        /// Creates DescriptionVM on first use and fills its description list for the mode and
        /// device on the UI thread.
        /// </summary>
        private void CreateUIDescription(DeviceDataViewModel deviceData, ScanEnum enumType)
        {
            if (DescriptionVM == null)
            {
                DescriptionVM = new DescriptionViewModel();
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DescriptionVM.CreateScanDescriptionCollection(enumType, deviceData);
            }));
        }

        /// <summary>
        /// Opens the driver installer through the main window model, and does nothing when that
        /// model is not available.
        /// </summary>
        private void HyperlinkRelayMethod()
        {
            MainWindowViewModel mainVM = ProgramCaches.CreateInstence().MainWindowVM;
            if (mainVM != null)
            {
                mainVM.OpenDriverInstall();
            }
        }

        /// <summary>
        /// Connected visibility: the tool modes show their area instead of the main panel, and the
        /// scan modes show the description and main panel. Both then show the scan button and
        /// connect tips, whose setter also hides the not-connected tips and the device picture.
        /// </summary>
        private void SetViewElementVisualStatus(ScanEnum enumType)
        {
            ScanCleanPanelVisual = Visibility.Collapsed;
            if (enumType == ScanEnum.ToolBox || 
                enumType == ScanEnum.Restore ||
                enumType == ScanEnum.WipeDevice)
            {
                ToolboxRestoreVisual = Visibility.Visible;
                MainPanelVisual = Visibility.Collapsed;
            }
            else
            {
                ScanDescriptionVisual = Visibility.Visible;
                MainPanelVisual = Visibility.Visible;
                ScanProcessVisual = Visibility.Collapsed;
                ToolboxRestoreVisual = Visibility.Collapsed;
                MainPanelVisual = Visibility.Visible;
            }
            ScanBtnVisual = Visibility.Visible;
            ConnectTipsVisible = Visibility.Visible;
        }

        /// <summary>
        /// 开始连接的动画
        /// </summary>
        public void StartConnectingAnimation()
        {
            // Runs the view's connect-text fade on the UI thread, or nothing when no view is
            // attached.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (MainControlInstence != null)
                {
                    MainControlInstence.FadeOutConnectTextAnimation();
                }
            }));
        }
        #endregion

        #region ScanAction
        /// <summary>
        /// 快速扫描的方法
        /// </summary>
        public void StartQuickScan()
        {
            // Starts a scan of the current mode. Nothing happens while a restore is running or
            // when no device with an _iphone is stored.
            var programCaches = ProgramCaches.CreateInstence();
            if (!programCaches.IsRestoring)
            {
                DeviceDataViewModel device = _deviceDataVM;
                if (device != null && device._iphone != null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Start scan {0}", _scanEnumType.ToString()));
                    ScanProcessVM = new ScanProcessViewModel(_deviceDataVM,_scanEnumType);

                    if (device._iphone != null)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Scan iphone UUID :{0},Version:{1}", device._iphone.DeviceId, device._iphone.ProductVersion));
                    }

                    // When the device cannot be scanned, a confirm dialog is shown, and OK jumps
                    // to the device settings for QuickClean. Cancel leaves the panel as it is,
                    // with the new ScanProcessVM assigned but not started.
                    if (!ScanProcessVM.CheckCanScanDevice())
                    {
                        bool result = ToolsHelperView.OpenConfirmWindow(LangResManager.GetResourceValue("IMB_Common_Text_id_29"), ButtonType.OkCancel, true);
                        if (result)
                        {
                            programCaches.JumpToDeviceSettingView(CleanTypeEnum.QuickClean);
                            return;
                        }
                    }
                    else
                    {
                        int restoreResult = 0;
                        // Only non-Quick modes run the pre-scan check, so Quick always proceeds
                        // with a result of 0. Any other result stops the scan without further UI
                        // here.
                        if (this._scanEnumType != ScanEnum.Quick)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo("Scan check.VeriryExcuteScan method start.");
                            restoreResult = VeriryExcuteScan();
                        }
                        
                        if (restoreResult == 0)
                        {
                            ScanProcessUC = new ScanProcessControl();
                            ScanProcessUC.DataContext = ScanProcessVM;
                            // The completion handler is attached before StartScan, so a completion
                            // raised from within StartScan is still handled. The progress control
                            // is shown and the main panel and background are hidden first.
                            ScanProcessVM.ScanCompleteEvent += ScanProcessVM_ScanCompleteEvent;
                            ScanProcessVisual = Visibility.Visible;
                            ScanDescriptionVisual = Visibility.Collapsed;
                            MainPanelVisual = Visibility.Collapsed;
                            MainBackgroundVisual = System.Windows.Visibility.Collapsed;
                            ScanProcessVM.StartScan();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 扫描前先验证，防止卡机的情况
        /// </summary>
        private int VeriryExcuteScan()
        {
            // Returns the value from VerifyRestoreExcute, or 0 when there is no progress
            // view model. On -1 the check runs again until it gives another value, which is
            // returned.
            int restoreResult = 0;
            // StartQuickScan assigns ScanProcessVM just before calling this, so on that path the
            // check always runs.
            if (ScanProcessVM != null)
            {
                restoreResult = ScanProcessVM.VerifyRestoreExcute();
            }
            if(restoreResult != 0)
            {
                while (restoreResult == -1)
                {
                    restoreResult = ScanProcessVM.VerifyRestoreExcute();
                }
            }

            return restoreResult;
        }

        /// <summary>
        /// 扫描完成事件
        /// </summary>
        /// <param name="scanCompleteVM"></param>
        void ScanProcessVM_ScanCompleteEvent(ScanCompleteViewModel scanCompleteVM)
        {
            // Ignores a null result or a scan already released. The handler detaches itself so one
            // scan model delivers only one completion here.
            if (scanCompleteVM == null || ScanProcessVM == null) return;
            ScanProcessVM.ScanCompleteEvent -= ScanProcessVM_ScanCompleteEvent;
            // Without a view nothing more happens, and ScanProcessVM stays set.
            if (MainControlInstence != null)
            {
                if (System.Windows.Application.Current == null) return;
                // After a 300 ms pause, the main background is shown again and the result control
                // is created on the UI thread with the completion model as its DataContext.
                Thread.Sleep(300);
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MainBackgroundVisual = Visibility.Visible;
                    ScanCompleteControl = new ScanCompleteControl();
                    ScanCompleteControl.DataContext = scanCompleteVM;
                }));

                // The result panel is expanded through the view, and then the progress control and
                // model are released, since the result view replaces them.
                MainControlInstence.ExpandScanCompleteAnimation();
                ScanProcessUC = null;
                ScanProcessVM = null;
            }
        }

        /// <summary>
        /// 跳转到主页的方法
        /// </summary>
        public void StartOvertToHomeView()
        {
            // The scan and result views are discarded first. Wipe mode hands the restart to the
            // wipe model; other modes restore the connected scan layout.
            DiscardViewData();
            if (_scanEnumType == ScanEnum.WipeDevice)
            {
                // This applies only when the shared slot currently holds the wipe model; otherwise
                // nothing further happens in wipe mode.
                if (ToolboxRestoreVM != null && ToolboxRestoreVM is WipeCleanViewModel)
                {
                    WipeCleanViewModel wipeCleanVM = ToolboxRestoreVM as WipeCleanViewModel;
                    if (wipeCleanVM != null)
                    {
                        wipeCleanVM.StartOverMethod();
                    }
                }
            }
            else
            { 
                // This branch calls MainControlInstence without a null check, so a view must be
                // attached. Showing the connect tips also hides the not-connected tips and device
                // picture through the setter.
                ScanProcessUC = null;
                ScanProcessVM = null;
                ScanBtnVisual = Visibility.Visible;
                ConnectTipsVisible = Visibility.Visible;
                MainPanelVisual = Visibility.Visible;
                ScanProcessVisual = Visibility.Collapsed;
                ScanDescriptionVisual = Visibility.Visible;
                MainControlInstence.NarrowScanCompleteAnimation();
            }

        }

        /// <summary>
        /// 释放下层的事情，模拟主页的刷新
        /// </summary>
        public void DiscardViewData()
        {
            // Releases the progress and result views. Their panels' visibility flags are left for
            // the caller to reset.
            ScanProcessVM = null;
            ScanProcessUC = null;
            ScanCompleteControl = null;
        }
        #endregion

        #region language Method
        /// <summary>
        /// 改变语言后刷新按钮，文字描述的方法
        /// </summary>
        public void RefreshViewResource()
        {
            // Reloads all localized text for the stored mode after a language change. RemarkText
            // is replaced on the UI thread, and Restore keeps that empty block because no case
            // below fills it.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    RemarkText = new TextBlock();
                }));
            }
            string titleStr = "";
            // The mode name is kept in titleStr and used only if the not-connected layout is
            // active.
            switch (_scanEnumType)
            {
                case ScanEnum.Slient:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_Silent");
                    RemarkText =
                        SetTips("IMB_Silent_Clean_NotConnected_1");
                    ConnectText = LangResManager.GetResourceValue("IMB_Silent_Clean_NotConnected_2");
                    break;
                case ScanEnum.Quick:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_Daily");
                    RemarkText = 
                        SetTips("IMB_Quick_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    break;
                case ScanEnum.Internet:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_Internet");
                    RemarkText = 
                        SetTips("IMB_Internet_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    break;
                case ScanEnum.System:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_System");
                    RemarkText = 
                        SetTips("IMB_System_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    break;
                case ScanEnum.Privacy:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_Privacy");
                    RemarkText = 
                        SetTips("IMB_Privacy_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    break;
                case ScanEnum.ToolBox:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_ToolBox");
                    RemarkText = 
                        SetTips("IMB_ToolBox_Clean_Disconnect_Explain");
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    break;
                case ScanEnum.WipeDevice:
                    titleStr = LangResManager.GetResourceValue("IMB_Main_Window_Wipe");
                    RemarkText =
                                            SetTips("IMB_Wipe_Clean_Disconnect_Explain",true);
                    ConnectText = LangResManager.GetResourceValue("IMB_Quick_Clean_Disconnect_Prompt1");
                    // For wipe, the wipe model's own tips are refreshed too when it occupies the
                    // shared slot.
                    if (ToolboxRestoreVM != null && ToolboxRestoreVM is WipeCleanViewModel)
                    {
                        (ToolboxRestoreVM as WipeCleanViewModel).SetTips();
                    }
                    break;
                default:
                    break;
            }

            // An empty TitleText means the not-connected layout, so only the mode name is set.
            // Otherwise the connected title and completion text are reloaded and the mode name is
            // cleared, just as the connect methods do.
            if (string.IsNullOrEmpty(this.TitleText))
            {
                OperationText = titleStr;
                TitleText = "";
            }
            else
            {
                switch (_scanEnumType)
                {
                    case ScanEnum.Slient:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Silent"); ;
                        break;
                    case ScanEnum.Quick:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Daily"); ;
                        break;
                    case ScanEnum.Internet:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Internet"); ;
                        break;
                    case ScanEnum.System:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_System"); ;
                        break;
                    case ScanEnum.Privacy:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Privacy"); ;
                        break;
                    case ScanEnum.WipeDevice:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        OperationCompleteText = LangResManager.GetResourceValue("IMB_Main_Window_Wipe"); ;
                        break;
                    case ScanEnum.ToolBox:
                        TitleText = LangResManager.GetResourceValue("scanDataTitle");
                        break;
                    default:
                        break;
                }
                OperationText = "";
            }

            // Child views are refreshed only while their panel is Visible. A hidden child keeps
            // its old text until it is shown through a path that reloads it.
            if (DescriptionVM != null && this.ScanDescriptionVisual == Visibility.Visible)
            {
                DescriptionVM.RefreshViewResource();
            }

            // The progress control's DataContext is the ScanProcessViewModel assigned in
            // StartQuickScan, and it is refreshed on the UI thread.
            if (ScanProcessUC != null && this.ScanProcessVisual == Visibility.Visible)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (ScanProcessUC.DataContext as ScanProcessViewModel).RefreshViewResource();
                }));         
            }

            // The result control's DataContext is the ScanCompleteViewModel assigned by the
            // completion handler.
            if (ScanCompleteControl != null && this.ScanCleanPanelVisual == Visibility.Visible)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (ScanCompleteControl.DataContext as ScanCompleteViewModel).RefreshViewResource();
                }));
            }

            // Only restore and toolbox models are refreshed here. The wipe model was refreshed in
            // the switch above.
            if (ToolboxRestoreVM != null && this.ToolboxRestoreVisual == Visibility.Visible)
            {
                if (ToolboxRestoreVM is RestoreDataViewModel)
                {
                    (ToolboxRestoreVM as RestoreDataViewModel).RefreshViewResource();
                }
                else if (ToolboxRestoreVM is ToolBoxViewModel)
                {
                    (ToolboxRestoreVM as ToolBoxViewModel).RefreshViewResource();
                }
              
            }
        }

        /// <summary>
        /// Builds a centered, wrapping TextBlock with an 18-unit line height from one resource key.
        /// It is created on the UI thread and returned after Invoke completes, or null when there
        /// is no running Application.
        /// </summary>
        private TextBlock SetTips(string _resourcesKey, bool _isNeedBold = false)
        {
            TextBlock _textBlock = null;
            if (System.Windows.Application.Current == null)
            {
                return _textBlock;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {

                _textBlock = new TextBlock()
                {
                    TextAlignment = TextAlignment.Center,
                    TextWrapping = TextWrapping.Wrap ,
                    LineHeight = 18,
                };
                // The bold layout applies only when the culture string contains "es" and bold is
                // requested. For every other combination, the plain text and foreground colour are
                // set the same way in both branches.
                if (LangResManager.Culture.Contains("es"))
                {
                    if (_isNeedBold)
                    {
                        string result = LangResManager.GetResourceValue(_resourcesKey);
                        // The resource text is split on "XXXX" and read at indexes 0 to 4, so it
                        // must contain at least four separators. Pieces and bold phrases are added
                        // in this order: piece 0, bold Explain_1, piece 1, piece 2, bold
                        // Explain_2, piece 3, bold Explain_3, piece 4. For example, "a XXXX b XXXX
                        // c XXXX d XXXX e" shows as a, [1], b, c, [2], d, [3], e.
                        string[] boldStr = result.Split(new string[] { "XXXX" }, StringSplitOptions.None);
                        // Each fragment is its own TextBlock. Adding a UIElement to Inlines wraps
                        // it in an InlineUIContainer, so the fragments flow inline inside the
                        // outer block.
                        TextBlock _textBlockTmp = CreatTextBlock(boldStr[0]);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        result = LangResManager.GetResourceValue("IMB_Wipe_Clean_Disconnect_Explain_1");
                        _textBlockTmp = CreatTextBlock(result, true);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        _textBlockTmp = CreatTextBlock(boldStr[1]);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        _textBlockTmp = CreatTextBlock(boldStr[2]);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        result = LangResManager.GetResourceValue("IMB_Wipe_Clean_Disconnect_Explain_2");
                        _textBlockTmp = CreatTextBlock(result, true);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        _textBlockTmp = CreatTextBlock(boldStr[3]);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        result = LangResManager.GetResourceValue("IMB_Wipe_Clean_Disconnect_Explain_3");
                        _textBlockTmp = CreatTextBlock(result, true);
                        _textBlock.Inlines.Add(_textBlockTmp);
                        _textBlockTmp = CreatTextBlock(boldStr[4]);
                        _textBlock.Inlines.Add(_textBlockTmp);

                        // This return leaves only the lambda, so the outer method still returns
                        // the assembled block without setting its Text or Foreground.
                        return;
                    }
                    _textBlock.Text = LangResManager.GetResourceValue(_resourcesKey);
                    _textBlock.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().
                                        ConvertFromString(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));

                }
                else
                {
                    _textBlock.Text = LangResManager.GetResourceValue(_resourcesKey);
                    _textBlock.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().
                                        ConvertFromString(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));
                }
            }));
            return _textBlock;
        }

        /// <summary>
        /// Makes one centered fragment for SetTips. Bold fragments keep the inherited colour, and
        /// plain ones take the foreground colour from the "IMB_TextBox_Foreground" resource.
        /// </summary>
        private TextBlock CreatTextBlock(string _text,bool _isBold=false)
        {
            TextBlock _textBlock = new TextBlock()
            {
                TextAlignment = TextAlignment.Center,
            };
            _textBlock.Text = _text;
            if (_isBold)
            {
                _textBlock.FontWeight = System.Windows.FontWeights.Bold;
            }
            else
            {
                _textBlock.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().
                                ConvertFromString(LangResManager.GetResourceValue("IMB_TextBox_Foreground"));
            }
            return _textBlock;
        }
        #endregion  



        #endregion
    }
}
