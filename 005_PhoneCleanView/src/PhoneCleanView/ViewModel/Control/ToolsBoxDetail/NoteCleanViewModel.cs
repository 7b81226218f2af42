/*
 * Reads notes from a connected phone into a list of row view models and deletes the rows the user
 * checks. Each NotesManager read or delete is wrapped in OpenMobileSync and CloseMobileSync.
 * ReadDeviceNotes resets the view on the UI thread; a worker thread then queries all notes,
 * CreateNotesContentList turns each dictionary entry into a NotesDataViewModel, and a final UI
 * step shows either the count or the no-data panel. CleanNotesContent asks for confirmation,
 * deletes by note id on the device, then removes the matching rows and refreshes the count and the
 * selection. NotesDataViewModel is the bindable row type.
 */
using DllRegSvrLibrary.Register;
using PhoneCleanView.DataAccess.Toolbox;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    /// <summary>
    /// View model for the notes tool page. _notesManager exists only when the constructor was given
    /// a phone, and every method that reads, verifies or deletes notes relies on it.
    /// </summary>
    public class NoteCleanViewModel : ToolboxVMBase
    {
        private System.Collections.ObjectModel.ObservableCollection<NotesDataViewModel> _notesDataVmList =
            new System.Collections.ObjectModel.ObservableCollection<NotesDataViewModel>();

        private IPhoneConnector.IPhone _iphone;

        /// <summary>
        /// The view's list, used only to select the first row after a load or a delete.
        /// </summary>
        public ListView dataView;

        private NotesManager _notesManager;
        public NoteCleanControl _notesControl;

        private string _title = "";

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value; OnPropertyChanged("Title");
            }
        }

        private string _countNoteInfo = "";

        public string CountNoteInfo
        {
            get
            {
                return _countNoteInfo;
            }
            set
            {
                _countNoteInfo = value; OnPropertyChanged("CountNoteInfo");
            }
        }

        private bool _isCleanBtnEnabled = true;

        public bool IsCleanBtnEnabled
        {
            get
            {
                return _isCleanBtnEnabled;
            }
            set { _isCleanBtnEnabled = value; OnPropertyChanged("IsCleanBtnEnabled"); }
        }

        private Visibility _noDataVisual = Visibility.Collapsed;

        public Visibility NoDataVisual
        {
            get { return _noDataVisual; }
            set
            {
                _noDataVisual = value; OnPropertyChanged("NoDataVisual");
            }
        }

        private Visibility _buttonVisible = Visibility.Collapsed;

        public Visibility ButtonVisible
        {
            get { return _buttonVisible; }
            set { _buttonVisible = value; OnPropertyChanged("ButtonVisible"); }
        }

        private ICommand _backCommand;

        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) => { BackToView(); });
            }
            set { _backCommand = value; }
        }

        private ICommand _refreshCommand;

        public ICommand RefreshCommand
        {
            get { return new RelayCommand((param) => { ReadDeviceNotes(); }); }
            set { _refreshCommand = value; }
        }

        private ICommand _cleanCommand;

        public ICommand CleanCommand
        {
            get { return new RelayCommand((param) => { CleanNotesContent(); }); }
            set { _cleanCommand = value; }
        }

        public System.Collections.ObjectModel.ObservableCollection<NotesDataViewModel> NotesDataVmList
        {
            get { return _notesDataVmList; }
            set { _notesDataVmList = value; OnPropertyChanged("NotesDataVmList"); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public NoteCleanViewModel(IPhoneConnector.IPhone iphone)
        {
            this._iphone = iphone;

            if (_iphone != null)
            {
                _notesManager = new NotesManager(_iphone);
            }
        }

        public bool VerifyDeviceOpeniCloudService()
        {
            // Opens a sync session only long enough to ask CheckNotesValid, closes it, and returns
            // that answer.
            _notesManager.OpenMobileSync();
            bool notesCanRead = _notesManager.CheckNotesValid();
            _notesManager.CloseMobileSync();

            return notesCanRead;
        }

        public void ReadDeviceNotes()
        {
            // Dispatcher.Invoke finishes this reset before the worker thread starts, and clearing
            // the rows keeps a refresh from appending to the earlier results.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                NoDataVisual = Visibility.Collapsed;
                this.Title = LangResManager.GetResourceValue("SELLEVEX_ToolBox_Title_2");
                this.CountNoteInfo = "";

                if (_notesControl != null)
                {
                    _notesControl.StartRenderTransform();
                    _notesControl.isTransform = true;
                    _notesControl.LoadingImge.Visibility = Visibility.Visible;
                }

                if (NotesDataVmList != null && NotesDataVmList.Count > 0)
                {
                    NotesDataVmList.Clear();
                }
            }));

            System.Threading.Thread readThread = new System.Threading.Thread(() =>
           {
               // The worker waits 200 ms before opening the sync session.
               System.Threading.Thread.Sleep(200);
               _notesManager.OpenMobileSync();

               Dictionary<string, object> notesDict = null;
               try
               {
                   _notesManager.QueryAllNotes();
                   notesDict = _notesManager.AllNotesDic;
               }
               catch (Exception ex)
               {
                   // A failed query is logged and treated as an empty result, so the no-data panel
                   // appears.
                   ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                   notesDict = null;
               }

               if (notesDict != null && notesDict.Count > 0)
               {
                   CreateNotesContentList(notesDict);
               }

               Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (_notesControl != null)
                    {
                        _notesControl.StopRenderTransform();
                    }

                    // No rows shows the no-data panel. Otherwise the label reads, for 4 notes, "(4
                    // " followed by the SELLEVEX_ToolBox_Text_12 text and ")".
                    if (NotesDataVmList.Count == 0)
                    {
                        NoDataVisual = Visibility.Visible;
                    }
                    else
                    {
                        StringBuilder countNum = new StringBuilder();
                        string itemCount = NotesDataVmList.Count().ToString();
                        countNum.Append("(");
                        countNum.Append(itemCount);
                        countNum.Append(" ");
                        countNum.Append(LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_12"));
                        countNum.Append(")");
                        CountNoteInfo = countNum.ToString();
                    }
                }));

               // The session closes only after the UI step, because Dispatcher.Invoke waits for
               // that step to finish.
               _notesManager.CloseMobileSync();
           });

            readThread.Start();
        }

        /// <summary>
        /// Builds one row per entry whose value is a non-empty string-keyed dictionary and skips
        /// any other entry. addNum still counts the skipped entries.
        /// </summary>
        private void CreateNotesContentList(Dictionary<string, object> notesDict)
        {
            int addNum = 0;
            foreach (var item in notesDict)
            {
                NotesDataViewModel notesDatavm = new NotesDataViewModel();

                notesDatavm.NotesId = item.Key;

                //设置背景色
                if (addNum % 2 != 0)
                {
                    // Colors alternate by dictionary position, skipped entries included: entry 0
                    // gets Background_1, entry 1 gets Background and entry 2 gets Background_1.
                    notesDatavm.BgColorVal = LangResManager.GetResourceValue("SELLEVEX_Calender_Background");
                }
                else
                {
                    notesDatavm.BgColorVal = LangResManager.GetResourceValue("SELLEVEX_Calender_Background_1");
                }

                // SourceColor starts out equal to the row's background color.
                notesDatavm.SourceColor = notesDatavm.BgColorVal;

                // Keys that are missing leave the row's default empty strings; a null value
                // becomes an empty string.
                Dictionary<string, object> itemContent = item.Value as Dictionary<string, object>;
                if (itemContent != null && itemContent.Count > 0)
                {
                    if (itemContent.ContainsKey("subject"))
                    {
                        notesDatavm.Subject = itemContent["subject"] != null ? itemContent["subject"].ToString() : "";
                    }

                    if (itemContent.ContainsKey("content"))
                    {
                        notesDatavm.NotesContent = itemContent["content"] != null ? itemContent["content"].ToString() : "";
                    }

                    if (itemContent.ContainsKey("dateCreated"))
                    {
                        string createDate = itemContent["dateCreated"] != null ? itemContent["dateCreated"].ToString() : "";
                        // Keeps the text before the first space, so "a b" gives "a". A value with
                        // no space is kept whole, and an empty value stays empty.
                        string newCreatDate = createDate.Split(new char[] { ' ' })[0] != null ? createDate.Split(new char[] { ' ' })[0] : createDate;
                        notesDatavm.CreateDate = newCreatDate;
                    }

                    if (itemContent.ContainsKey("dateModified"))
                    {
                        notesDatavm.ModifiedDate = itemContent["dateModified"] != null ? itemContent["dateModified"].ToString() : "";
                    }

                    // The size is the sum of the subject and content byte counts under
                    // Encoding.Default. For example, "abc" and "hello" give 3 + 5 = 8 in an
                    // encoding that stores ASCII in one byte.
                    long notesSize = 0;
                    if (!string.IsNullOrEmpty(notesDatavm.Subject))
                    {
                        notesSize += GetTextByte(notesDatavm.Subject);
                    }

                    if (!string.IsNullOrEmpty(notesDatavm.NotesContent))
                    {
                        notesSize += GetTextByte(notesDatavm.NotesContent);
                    }
                    notesDatavm.FileSize = notesSize;


                    // Each row is added on the UI thread, because this method runs on the worker
                    // thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        NotesDataVmList.Add(notesDatavm);
                    }));
                }

                addNum++;
            }

            // After all entries have been processed, the first row is selected and the action
            // buttons are shown, but only when at least one row exists.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (dataView != null && NotesDataVmList.Count > 0)
                {
                    dataView.SelectedIndex = 0;
                    ButtonVisible = Visibility.Visible;
                }
            }));
        }

        private long GetTextByte(string text)
        {
            // The length of the encoded bytes; an empty result gives 0.
            byte[] arrByte = Encoding.Default.GetBytes(text);

            if (arrByte != null && arrByte.Length > 0)
            {
                return arrByte.Length;
            }
            else
            {
                return 0;
            }
        }

        private void BackToView()
        {
            OnBackToToolBoxView();
        }

        public bool PopNoticeWindow(string message, ButtonType buttonType)
        {
            // Returns the dialog result, which CleanNotesContent reads as the Yes/No answer.
            bool result = ToolsHelperView.OpenConfirmWindow(message, buttonType, false);
            return result;
        }

        private void CleanNotesContent()
        {
            // With no row checked, an OK notice with SELLEVEX_ToolBox_Text_4 is shown. With rows
            // checked, nothing changes unless the user confirms the SELLEVEX_ToolBox_Text_28
            // prompt.
            var checkedTemplist = NotesDataVmList.Where(n => n.IsChecked == true);
            if (checkedTemplist != null && checkedTemplist.Count() > 0)
            {
                List<object> delNodesIdList = new List<object>();
                foreach (var checkTemp in checkedTemplist)
                {
                    delNodesIdList.Add(checkTemp.NotesId);
                }

                if (delNodesIdList.Count > 0)
                {
                    string notice = LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_28");
                    bool ifDeleteCalendar = PopNoticeWindow(notice, ButtonType.YesNO);
                    if (ifDeleteCalendar)
                    {
                        if (_notesControl != null)
                        {
                            _notesControl.StartRenderTransform();
                            _notesControl.isTransform = true;
                            _notesControl.LoadingImge.Visibility = Visibility.Visible;
                        }

                        // The clean button stays disabled for the whole delete and is enabled
                        // again at the end.
                        IsCleanBtnEnabled = false;

                        // The notes are deleted on the device by id, in their own sync session,
                        // before any row is removed from the list.
                        _notesManager.OpenMobileSync();
                        _notesManager.DelNotes(delNodesIdList);
                        _notesManager.CloseMobileSync();

                        foreach (var Id in delNodesIdList)
                        {
                            // Each deleted id is matched to its row, and the row is removed by
                            // index through the dispatcher, one at a time.
                            var itemData = NotesDataVmList.First(n => n.NotesId == Id.ToString());
                            if (itemData != null)
                            {
                                int indexof = NotesDataVmList.IndexOf(itemData);
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    NotesDataVmList.RemoveAt(indexof);
                                }));
                            }
                        }

                        // The count text is rebuilt from the rows left after deletion.
                        CountNoteInfo = NotesDataVmList.Count > 0 ? "(" + NotesDataVmList.Count.ToString() + " " + LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_12") + ")" : "";

                        // When rows remain, the first one is selected; when none remain, the
                        // no-data panel is shown.
                        if (dataView != null && NotesDataVmList.Count > 0)
                        {
                            dataView.SelectedIndex = 0;
                        }
                        else if (NotesDataVmList.Count == 0)
                        {
                            NoDataVisual = Visibility.Visible;
                        }

                        if (_notesControl != null)
                        {
                            _notesControl.StopRenderTransform();
                        }

                        delNodesIdList.Clear();

                        IsCleanBtnEnabled = true;
                    }
                }
            }
            else
            {
                PopNoticeWindow(LangResManager.GetResourceValue("SELLEVEX_ToolBox_Text_4"), ButtonType.Ok);
            }
        }
    }

    /// <summary>
    /// Bindable row for one note; IsChecked marks it for deletion in CleanNotesContent.
    /// </summary>
    public class NotesDataViewModel : ViewModelBase
    {
        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        private string _notesId = "";

        /// <summary>
        /// Raises no change notification; it is set once when the row is built and is the key used
        /// to delete the note and to find its row afterwards.
        /// </summary>
        public string NotesId
        {
            get { return _notesId; }
            set { _notesId = value; }
        }

        private string _subject = "";

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; OnPropertyChanged("Subject"); }
        }

        private string _notesContent = "";

        public string NotesContent
        {
            get { return _notesContent; }
            set { _notesContent = value; OnPropertyChanged("NotesContent"); }
        }

        private string _createDate = "";

        public string CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }

        private string _modifiedDate = "";

        public string ModifiedDate
        {
            get { return _modifiedDate; }
            set { _modifiedDate = value; OnPropertyChanged("ModifiedDate"); }
        }

        private long _fileSize = 0;

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }


        private Visibility _contentVisibility = Visibility.Collapsed;

        public Visibility ContentVisibility
        {
            get { return _contentVisibility; }
            set { _contentVisibility = value; OnPropertyChanged("ContentVisibility"); }
        }

        private string _sourceColor = "";

        public string SourceColor
        {
            get { return _sourceColor; }
            set { _sourceColor = value; OnPropertyChanged("SourceColor"); }
        }

        private string _bgColorVal = "";

        public string BgColorVal
        {
            get { return _bgColorVal; }
            set { _bgColorVal = value; OnPropertyChanged("BgColorVal"); }
        }

        /// <summary>
        /// Starts as "DetailDownBtnStyle"; the setter raises a change notification, so a bound view
        /// picks up any later value.
        /// </summary>
        private string _buttonStyleName = "DetailDownBtnStyle";

        public string ButtonStyleName
        {
            get { return _buttonStyleName; }
            set { _buttonStyleName = value; OnPropertyChanged("ButtonStyleName"); }
        }

        private bool _isExpaned = false;

        public bool IsExpaned
        {
            get { return _isExpaned; }
            set { _isExpaned = value; }
        }
    }
}
