/*
 * Backs the voicemail detail panel. CreateInitData turns the parent item's VoiceMailModel list
 * into VoiceMailData rows on the calling thread, converting dates and read flags and wiring a
 * click command into each row. A row click recomputes the parent's clean count, clean size and
 * three-state check, and mirrors that state on the select-all CheckBox. The ChangeCheckBoxState
 * override pushes the parent's state down to every row from a worker thread. VoiceMailData wraps a
 * VoiceMailModel, so a row's IsCheck reads and writes the model directly.
 */
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.VoiceMailDB;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Control.Details.PrivacyDetail;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ToolsHelper.SysLog;
using ToolsHelper.Tool;

namespace PhoneCleanView.ViewModel.Control.Details.Privacy
{
    public class VoiceMailDetailViewModel : BaseDetailViewModel
    {
        /// <summary>
        /// Serializes the worker threads started by the public ChangeCheckBoxState override.
        /// </summary>
        private object lockParentChecked = new object();
        private ObservableCollection<VoiceMailData> _voiceMailDataList = new ObservableCollection<VoiceMailData>();
        private List<VoiceMailModel> _voiceMailList;

        /// <summary>
        /// The select-all box that both ChangeCheckBoxState overloads keep in step with the rows.
        /// </summary>
        public CheckBox _allCheckBox;
        public VoiceMailControl DetailInstance;

        public ObservableCollection<VoiceMailData> VoiceMailDataList
        {
            get
            {
                return _voiceMailDataList;
            }

            set
            {
                _voiceMailDataList = value;
                this.OnPropertyChanged("VoiceMailDataList");
            }
        }

        /// <summary>
        /// Unlike the SMS panel, rows are built and added synchronously on the caller's thread.
        /// </summary>
        public void CreateInitData()
        {
            if (this.ParentItemVM == null)
            {
                return;
            }

            if (this.VoiceMailDataList != null && this.VoiceMailDataList.Count > 0)
            {
                this.VoiceMailDataList.Clear();
            }

            // The list is taken only when JunkClassName is "VoiceMailJunk"; otherwise the list
            // from an earlier call is reused.
            if (ParentItemVM.JunkClassName == "VoiceMailJunk")
            {
                _voiceMailList = this.ParentItemVM.DeviceItemJunk.VoiceMailList;
            }

            if (_voiceMailList != null && this._voiceMailList.Count > 0)
            {
                SetShowNoDataBorder(this.ParentItemVM.ScanName, true);
                foreach (VoiceMailModel model in _voiceMailList)
                {
                    VoiceMailData voiceMailDataItem = new VoiceMailData(model);
                    // Date is seconds added to this fixed base time: a Date of 3600 gives the base
                    // plus one hour, and 0 gives the base itself.
                    DateTime Call_Stamp = new DateTime(2001, 1, 1, 8, 0, 0);
                    Call_Stamp = Call_Stamp.AddSeconds(model.Date);
                    voiceMailDataItem.CallDate = Call_Stamp;

                    // A null parent state keeps each model's own check; true or false from the
                    // parent applies to every row.
                    if (!this.ParentItemVM.IsCheck.HasValue)
                    {
                        voiceMailDataItem.IsCheck = model.IsCheck;
                    }
                    else
                    {
                        voiceMailDataItem.IsCheck = this.ParentItemVM.IsCheck;
                    }

                    voiceMailDataItem.Duration = model.Duration;
                    // Flags "3" shows the read text and "2" the unread text. Any other value
                    // leaves State unset.
                    if (model.Flags == "3")
                    {
                        voiceMailDataItem.State =LangResManager.GetResourceValue("text_voicemail_read");
                    }
                    if (model.Flags == "2")
                    {
                        voiceMailDataItem.State = LangResManager.GetResourceValue("text_voicemail_unread");
                    }
                    voiceMailDataItem.FileName = model.FileName;
                    voiceMailDataItem.FilePath = model.FilePath;
                    voiceMailDataItem.FileSize = model.FileSize;
                    voiceMailDataItem.Name = model.Sender;
                    voiceMailDataItem.Token = model.Token;
                    voiceMailDataItem.TrashedDate = model.TrashedDate;
                    // The command captures this row, so a click recomputes totals and the
                    // tri-state from the row's current IsCheck.
                    voiceMailDataItem.ClickCleanItemCheck = new RelayCommand((object parameter) =>
                    {
                        this.ChangeCheckBoxState(voiceMailDataItem);
                    });

                    VoiceMailDataList.Add(voiceMailDataItem);
                }
            }
            else
            {
                SetShowNoDataBorder(this.ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Called when the parent's checkbox changes. For the matching junk name it sets every row
        /// and the select-all box, on the dispatcher thread. A null parent state counts as checked.
        /// </summary>
        public override void ChangeCheckBoxState(ParentItemViewModel parentState)
        {
            Thread refreshCheckboxThread = new Thread(new ThreadStart(() => 
            {
                lock (this.lockParentChecked)
                {
                    bool checkBoxStatus = !parentState.IsCheck.HasValue || parentState.IsCheck.Value;
                    if (parentState.DeviceJunkName == this.ParentItemVM.DeviceJunkName)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            foreach (VoiceMailData voiceMailItem in this.VoiceMailDataList)
                            {
                                voiceMailItem.IsCheck = checkBoxStatus;
                            }

                            this._allCheckBox.IsChecked = checkBoxStatus;
                        }));
                    }
                }
            }));
            refreshCheckboxThread.Start();
        }

        /// <summary>
        /// Recomputes the parent's clean totals from the rows that are checked and then derives the
        /// three-state value shared by the parent and the select-all box.
        /// </summary>
        private void ChangeCheckBoxState(VoiceMailData fileItemVM)
        {
            // CleanFileCount is the number of rows checked and CleanFileSize is the sum of their
            // FileSize values. For example, rows of 100 and 250 bytes with only the second checked
            // give a count of 1 and a size of 250.
            List<VoiceMailData> checkedFiles = this.VoiceMailDataList != null ? this.VoiceMailDataList.ToList().FindAll((VoiceMailData n) => n.IsCheck == true) : null;
            this.ParentItemVM.CleanFileCount = checkedFiles != null ? checkedFiles.Count : 0;
            this.ParentItemVM.CleanFileSize = checkedFiles != null ? checkedFiles.Sum((VoiceMailData n) => n.FileSize) : 0;

            List<VoiceMailData> selectedFiles = this.VoiceMailDataList.ToList().FindAll((VoiceMailData itemFile) =>
            {
                return itemFile.IsCheck.Value;
            });

            // All rows checked gives true, none gives false, and some gives null (indeterminate):
            // two of three rows checked yields null. With an empty list, 0 equals the count of 0,
            // so the first branch sets true.
            int n1 = selectedFiles != null ? selectedFiles.Count() : 0;
            if (n1 == this.VoiceMailDataList.Count())
            {
                if (this._allCheckBox != null)
                {
                    this._allCheckBox.IsChecked = true;
                }
                this.ParentItemVM.IsCheck = true;
            }
            else if (n1 == 0)
            {
                if (this._allCheckBox != null)
                {
                    this._allCheckBox.IsChecked = false;
                }
                this.ParentItemVM.IsCheck = false;
            }
            else if (n1 < this.VoiceMailDataList.Count() && n1 != 0)
            {
                if (this._allCheckBox != null)
                {
                    this._allCheckBox.IsChecked = null;
                }
                this.ParentItemVM.IsCheck = null;
            }
        }
    }

    /// <summary>
    /// Bindable row for one voicemail. Most setters raise change notifications, but FilePath,
    /// FileSize and FileName do not.
    /// </summary>
    public class VoiceMailData : ViewModelBase
    {
        private VoiceMailModel _voicemailModel;

        private string _name;

        private string _date;
        private double _duration;
        private string _state;
        private double _expiration;
        private double _trashedDate;
        private bool? _isCheck = false;
        private string _callbackNum = "";
        private string _token = "";
        private string _filePath;
        private long _fileSize;

        private ICommand _clickCleanItemCheck;
        public VoiceMailData(VoiceMailModel voiceMailModel)
        {
            this._voicemailModel = voiceMailModel;
        }

        /// <summary>
        /// The getter reads the wrapped model rather than _isCheck, so the model holds the true
        /// state and a check changed on the model shows up here.
        /// </summary>
        public bool? IsCheck
        {
            get
            {
                return _voicemailModel.IsCheck;
            }

            set
            {
                _isCheck = value;
                if (this._voicemailModel != null)
                {
                    this._voicemailModel.IsCheck = this._isCheck;
                }
                this.OnPropertyChanged("IsCheck");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public DateTime CallDate { get; set; }

        /// <summary>
        /// Computed from CallDate as the long date and long time joined by a space. The value
        /// stored by the setter is not used by the getter.
        /// </summary>
        public string Date
        {
            get
            {
                return this.CallDate.ToLongDateString() + " " + this.CallDate.ToLongTimeString();
            }

            set
            {
                _date = value;
                this.OnPropertyChanged("Date");
            }
        }

        public double Duration
        {
            get
            {
                return _duration;
            }

            set
            {
                _duration = value;
                this.OnPropertyChanged("Duration");
            }
        }

        public string State
        {
            get
            {
                return _state;
            }

            set
            {
                _state = value;
                this.OnPropertyChanged("State");
            }
        }

        public double Expiration
        {
            get
            {
                return _expiration;
            }

            set
            {
                _expiration = value;
                this.OnPropertyChanged("Expiration");
            }
        }

        public double TrashedDate
        {
            get
            {
                return _trashedDate;
            }

            set
            {
                _trashedDate = value;
                this.OnPropertyChanged("TrashedDate");
            }
        }

        public string CallbackNum
        {
            get
            {
                return _callbackNum;
            }

            set
            {
                _callbackNum = value;
                this.OnPropertyChanged("CallbackNum");
            }
        }

        public string Token
        {
            get
            {
                return _token;
            }

            set
            {
                _token = value;
                this.OnPropertyChanged("Token");
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }

            set
            {
                _filePath = value;
            }
        }

        public long FileSize
        {
            get
            {
                return _fileSize;
            }

            set
            {
                _fileSize = value;
            }
        }

        public string FileName
        {
            get; set;
        }

        public ICommand ClickCleanItemCheck
        {
            get
            {
                return _clickCleanItemCheck;
            }

            set
            {
                _clickCleanItemCheck = value;
                this.OnPropertyChanged("ClickCleanItemCheck");
            }
        }
    }
}
