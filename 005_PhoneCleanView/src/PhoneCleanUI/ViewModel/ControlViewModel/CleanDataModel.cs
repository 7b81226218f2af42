/*
 * Holds one row of a cleaning result: a source text, an item name, an item count and a size, each
 * setter storing the value and passing the property's name to OnPropertyChanged. ResultViewModel
 * shows these rows and sums CleanItemCount and CleanItemSize over them for its totals.
 */
namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    using PhoneCleanUI.Command;

    public class CleanDataModel : ViewModelBase
    {
        private string _itemSource = "";
        public string ItemSource
        {
            get { return _itemSource; }
            set
            {
                _itemSource = value;
                OnPropertyChanged("ItemSource");
            }
        }

        private string _cleanItemName = "";
        public string CleanItemName
        {
            get { return _cleanItemName; }
            set
            {
                _cleanItemName = value;
                OnPropertyChanged("CleanItemName");
            }
        }

        private int _cleanItemCount = 0;
        public int CleanItemCount
        {
            get { return _cleanItemCount; }
            set
            {
                _cleanItemCount = value;
                OnPropertyChanged("CleanItemCount");
            }
        }

        /// <summary>
        /// A long, like ResultViewModel.TotalSize, which sums it over all rows.
        /// </summary>
        private long _cleanItemSize = 0;
        public long CleanItemSize
        {
            get { return _cleanItemSize; }
            set
            {
                _cleanItemSize = value;
                OnPropertyChanged("CleanItemSize");
            }
        }

        public CleanDataModel()
            : base()
        {
        }
    }
}
