/*
 * Holds the items that failed to clean and exposes their total size and count for binding, plus a
 * command that closes the owning window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PhoneCleanView.Model;
using PhoneCleanView.View.Windows;

namespace PhoneCleanView.ViewModel.Windows
{
   public class CleanFailInfoViewModel:ViewModelBase
    {
       /// <summary>
       /// The caller must set this after construction; until then the close command does nothing.
       /// </summary>
       public CleanFailInfoWindow cleanFailWindow;

       private List<CleanFailInfo> _cleanFailList = new List<CleanFailInfo>();

       /// <summary>
       /// Replacing the list raises no change notification and does not recompute the size or
       /// count.
       /// </summary>
       public List<CleanFailInfo> CleanFailList
       {
           get { return _cleanFailList; }
           set { _cleanFailList = value; }
       }

       private long _cleanFailSize = 0;

       public long CleanFailSize
       {
           get { return _cleanFailSize; }
           set { _cleanFailSize = value;
               OnPropertyChanged("CleanFailSize");
           }
       }

       private int _cleanFailCount = 0;

       public int CleanFailCount
       {
           get { return _cleanFailCount; }
           set { _cleanFailCount = value; 
               OnPropertyChanged("CleanFailCount");
           }
       }

       public CleanFailInfoViewModel(List<CleanFailInfo> cleanFailList)
       {
           CleanFailList = cleanFailList;
           InitData();
       }

       private void InitData()
       {
           // Totals come from the list passed to the constructor. For example, entries of 100 and
           // 250 bytes give a size of 350 and a count of 2. A null list makes Sum throw
           // ArgumentNullException.
           CleanFailSize = CleanFailList.Sum(c => c.FileSize);
           CleanFailCount = CleanFailList.Count();
       }


        #region Command

        private ICommand _closeWindow;

        public ICommand CloseWindow
        {
            get
            {
                // A new command is built on every read and has no predicate, so it is always
                // enabled.
                return new RelayCommand((param) =>
                    {
                        CloseWindowMethod();
                    });
            }
            set
            {
                _closeWindow = value;
                base.OnPropertyChanged("CloseWindow");
            }
        }

        private void CloseWindowMethod()
        {
            if (cleanFailWindow != null)
            {
                this.cleanFailWindow.Close();
            }
        }

        #endregion
    }
}
