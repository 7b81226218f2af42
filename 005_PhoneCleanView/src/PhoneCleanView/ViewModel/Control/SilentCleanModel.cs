/*
 * Holds one silent-clean entry for display: when it ran, how much and how many items were cleaned,
 * over which connection, plus a removal command and its button text. Most setters store the value
 * and call OnPropertyChanged with the property name. The two identifier properties do not, and
 * RemoveBtnText falls back to a localized resource when it is empty.
 */
using System;
using System.Collections.Generic;
using PhoneCleanView.Utilities;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// 静默清理的ViewModel
    /// </summary>
    public class SilentCleanModel : ViewModelBase
    {
        /// <summary>
        /// RowId and RowIds have setters that raise no change notification, so replacing them after
        /// a view has bound leaves that view with the old values.
        /// </summary>
        int _rowId;
        /// <summary>
        /// Starts as an empty list, so RowIds is non-null until a caller assigns null.
        /// </summary>
        List<int> rowIds=new List<int>();
        DateTime _cleanDate;
        long _cleanSize;
        int _cleanCount;
        /// <summary>
        /// Defaults to WIFI; the other documented mode is USB.
        /// </summary>
        string _cleanMode="WIFI";
        ICommand _removeCleanData;
        string _removeBtnText="";

        /// <summary>
        /// 静默清理的ID
        /// </summary>
        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; }
        }
        /// <summary>
        /// 静默清理的ID集合
        /// </summary>
        public List<int> RowIds
        {
            get { return rowIds; }
            set { rowIds = value; }
        }
        /// <summary>
        /// 静默清理的时间
        /// </summary>
        public DateTime CleanDate
        {
            get { return _cleanDate; }
            set 
            {
                _cleanDate = value;
                base.OnPropertyChanged("CleanDate");
            }
        }
        /// <summary>
        /// 清理大小
        /// </summary>
        public long CleanSize
        {
            get { return _cleanSize; }
            set 
            {
                _cleanSize = value; 
                base.OnPropertyChanged("CleanSize");
            }
        }
        /// <summary>
        /// 清理的数量
        /// </summary>
        public int CleanCount
        {
            get { return _cleanCount; }
            set 
            {
                _cleanCount = value;
                base.OnPropertyChanged("CleanCount");
            }
        }
        /// <summary>
        /// 清理方式 USB 或者 WIFI
        /// </summary>
        public string CleanMode
        {
            get { return _cleanMode; }
            set 
            { _cleanMode = value;
                base.OnPropertyChanged("CleanMode");
            }
        }
        /// <summary>
        /// 删除时的Command
        /// </summary>
        public ICommand RemoveCleanData
        {
            get { return _removeCleanData; }
            set 
            { 
                _removeCleanData = value;
                base.OnPropertyChanged("RemoveCleanData");
            }
        }
        /// <summary>
        /// 删除按钮的文本
        /// </summary>
        public string RemoveBtnText
        {
            get 
            {
                // Null or empty falls back to the IMB_Silent_Clean_Remove resource, so setting an
                // empty string restores the localized default rather than showing a blank button.
                if (string.IsNullOrEmpty(_removeBtnText))
                {
                    return LangResManager.GetResourceValue("IMB_Silent_Clean_Remove");
                }
                return _removeBtnText; 
            }
            set 
            { 
                _removeBtnText = value;
                base.OnPropertyChanged("RemoveBtnText");
            }
        }
    }
}
