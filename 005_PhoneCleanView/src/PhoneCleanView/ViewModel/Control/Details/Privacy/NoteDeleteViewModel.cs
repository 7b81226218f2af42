/*
 * Builds the list of notes shown for one scanned junk item: CreateInitData copies each NoteModel
 * from the parent's SafeDeleteNoteList into a NoteDetailModel and shows or hides the no-data
 * border. ChangeCheckBoxState copies the parent's check state onto the junk item's
 * IsCleanDeleteData flag from a background thread.
 */
using System;
using System.Collections.Generic;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace PhoneCleanView.ViewModel.Control.Details.Privacy
{
    public class NoteDeleteViewModel : BaseDetailViewModel
    {
        private object lockParentChecked = new object();

        #region 字段和属性
        private ObservableCollection<NoteDetailModel> _noteDataList = new ObservableCollection<NoteDetailModel>();
        public ObservableCollection<NoteDetailModel> NoteDataList
        {
            get { return _noteDataList; }
            set { _noteDataList = value; OnPropertyChanged("NoteDataList"); }
        }

        /// <summary>
        /// Only reassigned when the junk class name is "NoteDeleteJunk", so otherwise it keeps the
        /// list from an earlier call, null at first.
        /// </summary>
        private List<NoteModel> _noteList;

        #endregion

        public void CreateInitData()
        {
            if (ParentItemVM == null)
            {
                return;
            }
            // The collection is cleared in place rather than replaced before rows are added.
            if (NoteDataList != null && NoteDataList.Count > 0)
            {
                NoteDataList.Clear();
            }
            if (ParentItemVM.JunkClassName == "NoteDeleteJunk")
            {
                _noteList = ParentItemVM.DeviceItemJunk.SafeDeleteNoteList;
            }

            if (_noteList != null && _noteList.Count > 0)
            {
                SetShowNoDataBorder(ParentItemVM.ScanName, true);

                foreach (NoteModel item in _noteList)
                {
                    NoteDetailModel noteDetailModel = new NoteDetailModel(item);
                    noteDetailModel.RowId = item.RowId;
                    noteDetailModel.Author = item.Author;
                    noteDetailModel.Content = item.Content;
                    // A null parent check state keeps each note's own flag; otherwise the parent's
                    // nullable state is assigned to every note.
                    if (ParentItemVM.IsCheck == null)
                    {
                        noteDetailModel.IsCheck = item.IsCheck;
                    }
                    else
                    {
                        noteDetailModel.IsCheck = ParentItemVM.IsCheck;
                    }
                    noteDetailModel.CreatDate = item.CreatDate;
                    noteDetailModel.IsDeleteData = item.IsDeleteData;
                    noteDetailModel.ModifyDate = item.ModifyDate;
                    noteDetailModel.Title = item.Title;
                    noteDetailModel.NoteSize = item.NoteSize;
                    NoteDataList.Add(noteDetailModel);
                }
            }
            else
            {
                // A null or empty note list passes false to SetShowNoDataBorder.
                SetShowNoDataBorder(ParentItemVM.ScanName, false);
            }
        }

        /// <summary>
        /// Starts a thread and returns at once; a null parent state counts as true, and the flag is
        /// only set, through the dispatcher, when the DeviceJunkName values match.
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
}
