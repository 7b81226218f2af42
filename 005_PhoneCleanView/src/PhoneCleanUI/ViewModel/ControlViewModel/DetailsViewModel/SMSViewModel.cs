/*
 * Presents a scan result made of SMS conversations as bindable rows with totals, and keeps those
 * totals in step with what the user checks. The constructor wraps each SMSChatModel in an
 * SMSDataModel row, sums message, size and attachment counts, and formats the size for display.
 * Check changes come in through AllCheckChatMessage or ControlAllCheckState, and both end in
 * ComputeChatMessageInfo, which writes the selected totals into the shared ScanItemModel. Opening
 * a conversation reuses or builds an SMSDetailViewModel per RowId and slides MainPanel left with a
 * margin animation; BackToCurrentView slides it back, and the completion handler pins the final
 * margin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PhoneCleanUI.Command;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.ControlViewModel.DetailsViewModel
{
    public class SMSViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// Starts as the message total of every chat, then SetStatisticesInfo replaces it with the
        /// summed clean count of the selected rows.
        /// </summary>
        public int MsgCount
        {
            get
            {
                return _msgCount;
            }
            set
            {
                _msgCount = value;
                OnPropertyChanged("MsgCount");
            }
        }

        public int AttCount
        {
            get
            {
                return _attCount;
            }
            set
            {
                _attCount = value;
                OnPropertyChanged("AttCount");
            }
        }

        /// <summary>
        /// Raises no change notification; ConvertShowSize turns it into SizeResult and
        /// SizeUnitChar, which do.
        /// </summary>
        public Int64 MsgSize
        {
            get
            {
                return _msgSize;
            }
            set
            {
                _msgSize = value;
            }
        }

        public string SizeResult
        {
            get
            {
                return _sizeResult;
            }
            set
            {
                _sizeResult = value;
                OnPropertyChanged("SizeResult");
            }
        }

        public string SizeUnitChar
        {
            get
            {
                return _sizeUnitChar;
            }
            set
            {
                _sizeUnitChar = value;
                OnPropertyChanged("SizeUnitChar");
            }
        }

        /// <summary>
        /// Set to true at construction only when chats exist; afterwards only ControlAllCheckState
        /// changes it, and AllCheckChatMessage leaves it untouched.
        /// </summary>
        public bool IsAllCheck
        {
            get
            {
                return _isAllCheck;
            }
            set
            {
                _isAllCheck = value;
                OnPropertyChanged("IsAllCheck");
            }
        }

        public string TitleName
        {
            get
            {
                return _titleName;
            }
            set
            {
                _titleName = value;
                OnPropertyChanged("TitleName");
            }
        }

        /// <summary>
        /// Set by IsShowAttchment to Visible while AttCount is above zero, otherwise Collapsed.
        /// </summary>
        public Visibility AttTextVisible
        {
            get
            {
                return _attTextVisible;
            }
            set
            {
                _attTextVisible = value;
                OnPropertyChanged("AttTextVisible");
            }
        }

        /// <summary>
        /// The detail model last opened by DetailFileCommand; going back does not clear it.
        /// </summary>
        public SMSDetailViewModel SmsDetailVM
        {
            get
            {
                return _smsDetailVM;
            }
            set
            {
                _smsDetailVM = value;
                OnPropertyChanged("SmsDetailVM");
            }
        }

        public ObservableCollection<SMSDataModel> SmsDataList
        {
            get
            {
                return _smsDataList;
            }
            set
            {
                _smsDataList = value;
                OnPropertyChanged("SmsDataList");
            }
        }
        #endregion

        #region declartion
        /// <summary>
        /// Assigned from outside; while it is null both slide animations do nothing.
        /// </summary>
        public WrapPanel MainPanel;

        private ScanItemModel _scanItemModel;

        /// <summary>
        /// Caches one detail model per RowId, so reopening a conversation keeps the selection made
        /// in it earlier.
        /// </summary>
        private Dictionary<int, SMSDetailViewModel> _smsDetailDict = new Dictionary<int, SMSDetailViewModel>();

        private ScanViewModel _scanvm;

        List<SMSChatModel> _smsChatList;

        /// <summary>
        /// Shared by StartDetailViewAnimation and storyboard_Completed; the handler reads whichever
        /// storyboard and target margin were set last.
        /// </summary>
        private Storyboard _storyboard;

        private Thickness _targetThickness;

        private int _msgCount;

        private int _attCount;

        private Int64 _msgSize;

        /// <summary>
        /// These two initial values match what ConvertShowSize sets for a zero size.
        /// </summary>
        private string _sizeResult = "0";

        private string _sizeUnitChar = "";

        private bool _isAllCheck;

        private string _titleName = "";

        private Visibility _attTextVisible;

        private SMSDetailViewModel _smsDetailVM;

        private ObservableCollection<SMSDataModel> _smsDataList = new ObservableCollection<SMSDataModel>();

        #endregion

        #region Constructure

        /// <summary>
        /// scanItemModel must not be null because its ScanName is read at once; a null or empty
        /// chat list leaves no rows, zero counts, IsAllCheck false and AttTextVisible at its
        /// default.
        /// </summary>
        public SMSViewModel(List<SMSChatModel> smsChatList,ScanItemModel scanItemModel,ScanViewModel scanVm)
        {
            _scanvm = scanVm;
            _smsChatList = smsChatList;
            _scanItemModel = scanItemModel;
            TitleName = _scanItemModel.ScanName;
            // Set before the rows are built so an empty list still shows a unit; a non-empty list
            // overwrites it through ConvertShowSize.
            SizeUnitChar = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("size_id_1");
            CreateSMSViewModelCollection();
        }
        #endregion

        #region Invoked Method

        private void CreateSMSViewModelCollection()
        {
            if (_smsChatList != null && _smsChatList.Count > 0)
            {
                IsAllCheck = true;
                // For chats holding 10 and 3 messages, MsgCount starts at 13; size and attachments
                // are summed the same way.
                MsgCount = _smsChatList.Sum(s => s.TotalMsgCount);
                MsgSize = _smsChatList.Sum(s => s.TotalMsgSize);
                AttCount = _smsChatList.Sum(s => s.TotalAttCount);
                ConvertShowSize();
                IsShowAttchment();
                foreach (var smsItem in _smsChatList)
                {
                    var SMSDataItem = new SMSDataModel(smsItem);
                    // The IsChecked setter writes the value back into smsItem, so the chat model
                    // keeps the same state.
                    SMSDataItem.IsChecked = smsItem.IsChecked;
                    SMSDataItem.RowId = smsItem.RowId;
                    SMSDataItem.ContactName = smsItem.ContactName;
                    SMSDataItem.MessageCount = smsItem.TotalMsgCount;
                    SMSDataItem.MessageSize = smsItem.TotalMsgSize;
                    // Clean figures start equal to the full totals, so each chat counts in full
                    // toward cleaning until something lowers them.
                    SMSDataItem.CleanMsgCount = smsItem.TotalMsgCount;
                    SMSDataItem.CleanMsgSize = smsItem.TotalMsgSize;
                    // SMSDataItem is declared inside the loop, so each row's command captures its
                    // own RowId.
                    SMSDataItem.DetailsCommand = new RelayCommand((param) => DetailFileCommand(SMSDataItem.RowId));
                    SmsDataList.Add(SMSDataItem);
                }
            }
        }

        public void DetailFileCommand(int ROWID)
        {
            // With duplicate RowIds the first match is used; with no match, or a row without a
            // chat model, nothing happens.
            var SMSChatDataList = SmsDataList.Where(s => s.RowId == ROWID);

            if (SMSChatDataList != null && SMSChatDataList.Count() > 0)
            {
                var SMSChatModel = SMSChatDataList.First();

                if (SMSChatModel.SmsChatItem != null)
                {
                    SMSDetailViewModel SMSDetailVM = null;
                    if (_smsDetailDict.ContainsKey(ROWID))
                    {
                        SMSDetailVM = _smsDetailDict[ROWID];
                        // A cached detail is re-synced only when the row is definitely checked or
                        // unchecked; a null, partial state leaves the detail's own selection as it
                        // was.
                        if (SMSChatModel.IsChecked != null)
                        {
                            SMSDetailVM.ControlListViewCheckedState(SMSChatModel.IsChecked.Value);
                        }
                    }
                    else
                    {
                        var MessageList = SMSChatModel.SmsChatItem.MsgModelList;

                        // Built once per RowId from the chat's message list, then cached below.
                        SMSDetailVM = new SMSDetailViewModel(MessageList, this, SMSChatModel);

                        _smsDetailDict.Add(ROWID, SMSDetailVM);
                    }

                    SmsDetailVM = SMSDetailVM;

                    // A left margin of -704 slides the panel left by 704 units; BackToCurrentView
                    // slides it back with 0.
                    StartDetailViewAnimation(-704);
                }
            }
        }

        public void BackToCurrentView()
        {
            StartDetailViewAnimation(0);
        }

        private void StartDetailViewAnimation(double AnimationVal)
        {
            if (MainPanel != null)
            {
                // The name is removed again right after Begin, because registering a name already
                // present in the scope throws on the next call.
                MainPanel.RegisterName("PanelSlider", MainPanel);

                _storyboard = new Storyboard();

                // Only the left margin moves; top, right and bottom stay 0.
                _targetThickness = new Thickness(AnimationVal, 0, 0, 0);

                ThicknessAnimation ta = new ThicknessAnimation(_targetThickness, new Duration(TimeSpan.FromSeconds(0.5)));

                _storyboard.Children.Add(ta);
                Storyboard.SetTargetProperty(ta, new PropertyPath(WrapPanel.MarginProperty));
                _storyboard.Completed += new EventHandler(storyboard_Completed);
                // isControllable true lets the completion handler Pause and Remove this
                // storyboard; SnapshotAndReplace starts the new slide from the current margin and
                // replaces any running one.
                _storyboard.Begin(MainPanel, HandoffBehavior.SnapshotAndReplace, true);

                MainPanel.UnregisterName("PanelSlider");
            }
        }

        void storyboard_Completed(object sender, EventArgs e)
        {
            // Removing the storyboard releases Margin from the animation, which would otherwise
            // drop back to its base value; assigning _targetThickness below keeps the panel where
            // the slide ended.
            _storyboard.Pause(MainPanel);
            _storyboard.Remove(MainPanel);
            _storyboard = new Storyboard();
            var clock = sender as ClockGroup;
            // The margin is written only when the clock reports Stopped.
            if (clock.CurrentState == ClockState.Stopped)
            {
                MainPanel.Margin = _targetThickness;
                _storyboard = null;

                GC.Collect();
            }
        }
            
        /// <summary>
        /// Rows that are checked or partially checked (null) count as selected; IsAllCheck is true
        /// only when every row is, so true, null, true gives true while true, false, true gives
        /// false, and an empty list gives false.
        /// </summary>
        public void ControlAllCheckState()
        {
            var SMSChatDataList = SmsDataList.Where(s => ((s.IsChecked != null
                                                                      && s.IsChecked == true) ||
                                                                     s.IsChecked == null));
            if (SMSChatDataList != null && SMSChatDataList.Count() > 0)
            {
                if (SMSChatDataList.Count() == SmsDataList.Count)
                {
                    IsAllCheck = true;
                }
                else
                {
                    IsAllCheck = false;
                }
            }
            else
            {
                IsAllCheck = false;
            }

            ComputeChatMessageInfo();
        }

        /// <summary>
        /// With no rows this does nothing and the earlier totals stay in place.
        /// </summary>
        public void ComputeChatMessageInfo()
        {
            if (SmsDataList != null && SmsDataList.Count > 0)
            {
                var SMSChatDataList = SmsDataList.Where(s =>
                {
                    if (s.IsChecked.HasValue)
                    {
                        // Selects rows whose value is true; the else branch treats null, the
                        // partial state, as selected, the same rule ControlAllCheckState uses.
                        return s.IsChecked.GetValueOrDefault() == true && s.IsChecked != null ? true : false;
                    }
                    else
                    {
                        return true;
                    }
                });

                SetStatisticesInfo(SMSChatDataList);
            }
        }

        /// <summary>
        /// Does nothing without a ScanItemModel; otherwise it writes the clean totals of the given
        /// rows into it and mirrors them into the displayed properties.
        /// </summary>
        private void SetStatisticesInfo(IEnumerable<SMSDataModel> SMSDataModelList)
        {
            if (_scanItemModel != null)
            {
                if (SMSDataModelList != null && SMSDataModelList.Count() > 0)
                {
                    // Rows with clean counts 10 and 3 and sizes 2048 and 512 give CleanFileCount
                    // 13 and CleanFileSize 2560.
                    _scanItemModel.CleanFileCount = SMSDataModelList.Sum(s => s.CleanMsgCount);

                    _scanItemModel.CleanFileSize = SMSDataModelList.Sum(s => s.CleanMsgSize);

                    MsgCount = _scanItemModel.CleanFileCount;

                    MsgSize = _scanItemModel.CleanFileSize;

                    // Attachments are summed over every chat passed in, not just the selected
                    // rows, whenever anything is selected.
                    AttCount = _smsChatList.Sum(s => s.TotalAttCount);

                    ConvertShowSize();

                    _scanItemModel.FileCountText = _scanItemModel.CleanFileCount.ToString();
                }
                else
                {
                    // An empty selection zeroes every total, attachments included, so the
                    // attachment text collapses.
                    _scanItemModel.CleanFileCount = 0;

                    _scanItemModel.CleanFileSize = 0;

                    MsgCount = 0;

                    MsgSize = 0;

                    AttCount = 0;

                    ConvertShowSize();

                    _scanItemModel.FileCountText = "0";
                }

                IsShowAttchment();
            }
        }

        private void IsShowAttchment()
        {
            if (AttCount > 0)
            {
                AttTextVisible = System.Windows.Visibility.Visible;
            }
            else
            {
                AttTextVisible = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Checking or unchecking all resets each row's clean figures to its full message count and
        /// size, dropping any partial selection, before the totals are recomputed.
        /// </summary>
        public void AllCheckChatMessage(bool IsCheck)
        {
            if (SmsDataList != null && SmsDataList.Count > 0)
            {
                foreach (var smsChatItem in SmsDataList)
                {
                    smsChatItem.CleanMsgCount = smsChatItem.MessageCount;
                    smsChatItem.CleanMsgSize = smsChatItem.MessageSize;
                    // Passes through the setter, so each chat model receives the same state.
                    smsChatItem.IsChecked = IsCheck;
                }
                ComputeChatMessageInfo();
            }
        }

        /// <summary>
        /// A nonzero size goes through ToolsHelpeView.FileSizeConvert, which fills the number and
        /// unit through its ref arguments; zero shows "0" with the same resource unit the
        /// constructor uses.
        /// </summary>
        private void ConvertShowSize()
        {
            if (MsgSize != 0)
            {
                string ParamterSize = "";

                string ParamterUnitChar = "";

                ToolsHelpeView.FileSizeConvert(MsgSize, 2, ref ParamterSize, ref ParamterUnitChar);

                SizeResult = ParamterSize;

                SizeUnitChar = ParamterUnitChar;
            }
            else
            {
                SizeResult = "0";

                SizeUnitChar = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("size_id_1");
            }
        }

        /// <summary>
        /// Hands control back to the scan view by calling its animation methods; with no
        /// ScanViewModel nothing happens.
        /// </summary>
        private void BackScanCompleteView()
        {
            if (_scanvm != null)
            {
                _scanvm.StartAnimation(0);
                _scanvm.StartListTitleBg(700);
            }
        }
        #endregion
        
        #region Interface

        private ICommand _backCommand;
        /// <summary>
        /// Each read builds a new command that runs BackScanCompleteView.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) => BackScanCompleteView());
            }
            set
            {
            	_backCommand = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// One bindable row per conversation, wrapping the SMSChatModel it came from and keeping a
    /// clean count and size that can differ from the full totals.
    /// </summary>
    public class SMSDataModel : ViewModelBase
    {
        #region Private Field
        private SMSChatModel _smsChatItem;
        /// <summary>
        /// Nullable so a row can be checked, unchecked or partial (null); starts unchecked.
        /// </summary>
        private bool? _isChecked = false;
        private int _rowId;
        private int _messageCount = 0;
        private Int64 _messageSize = 0;
        private string _contactName = "";
        private int _cleanMsgCount = 0;
        private Int64 _cleanMsgSize = 0;
        
        private ICommand _detailsCommand;

        public SMSChatModel SmsChatItem
        {
            get { return _smsChatItem; }
            set { _smsChatItem = value; }
        }
        #endregion

        #region Constructure

        public SMSDataModel(SMSChatModel SmsChatItem)
        {
            _smsChatItem = SmsChatItem;
        }
        #endregion

        #region Public Field

        public int RowId
        {
            get
            {
                return _rowId;
            }
            set
            {
                _rowId = value;
            }
        }
        /// <summary>
        /// Each assignment is copied into the wrapped chat model, when there is one, before the
        /// change is announced.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;

                if (SmsChatItem != null)
                {
                    SmsChatItem.IsChecked = IsChecked;
                }
                
                OnPropertyChanged("IsChecked");
            }
        }

        public string ContactName
        {
            get
            {
                return _contactName;
            }
            set
            {
                _contactName = value;
                OnPropertyChanged("ContactName");
            }
        }

        public int MessageCount
        {
            get
            {
                return _messageCount;
            }
            set
            {
                _messageCount = value;
                OnPropertyChanged("MessageCount");
            }
        }

        public Int64 MessageSize
        {
            get
            {
                return _messageSize;
            }
            set
            {
                _messageSize = value;
                OnPropertyChanged("MessageSize");
            }
        }

        /// <summary>
        /// The part of MessageCount that counts toward cleaning; SetStatisticesInfo sums it and
        /// AllCheckChatMessage resets it. It raises no change notification.
        /// </summary>
        public int CleanMsgCount
        {
            get
            {
                return _cleanMsgCount;
            }
            set
            {
                _cleanMsgCount = value;
            }
        }

        public Int64 CleanMsgSize
        {
            get
            {
                return _cleanMsgSize;
            }
            set
            {
                _cleanMsgSize = value;
            }
        }

        /// <summary>
        /// Set per row by SMSViewModel so that invoking it opens the detail view for that row's
        /// RowId.
        /// </summary>
        public ICommand DetailsCommand
        {
            get
            {
                return _detailsCommand;
            }
            set
            {
                _detailsCommand = value;
                OnPropertyChanged("DetailsCommand");
            }
        }
        #endregion
        
    }
}
