/*
 * Holds the state of one junk category shown as a parent entry: names, icons, layout visibility,
 * source and clean totals, and the AbstractDeviceJunk it represents. The IsCheck and CleanFileSize
 * setters write through to that junk object, so the view model and the scan data stay in step. The
 * detail view models read DeviceItemJunk's lists and compare DeviceJunkName to decide which parent
 * a check change belongs to.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using PhoneCleanView.DataAccess;
using PhoneCleanView.Model;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.Details {
    public class ParentItemViewModel : ViewModelBase {
        private bool _isSuspect = false;
        private string _fatherTypeName = "";
        /// <summary>
        /// Tri-state: true, false, or null when only some child items are checked.
        /// </summary>
        private bool? _isCheck = false;
        private bool _isSelected = false;
        private string _junkClassName = "";
        private string _scanName = "";
        private string _description = "";
        private BitmapSource _itemIcon;
        private BitmapSource _itemSelIcon;
        private BitmapSource _itemSourceImg;
        private Visibility _proVisual = Visibility.Collapsed;
        private Thickness _textThickness = new Thickness(0);
        private Visibility _quickSizeVisual = Visibility.Collapsed;
        private Visibility _deepCountVisual = Visibility.Collapsed;
        private long _sourceSize;
        private int _sourceCount;
        private int _cleanFileCount;
        private long _cleanFileSize;
        private ICommand _clickCleanItemCheck;
        private AbstractDeviceJunk _deviceItemJunk;
        public bool IsSuspect {
            get { return _isSuspect; }
            set { _isSuspect = value; }
        }
        public string FatherTypeName {
            get { return _fatherTypeName; }
            set {
                _fatherTypeName = value;
            }
        }
        public bool? IsCheck {
            get {
                return _isCheck;
            }
            // Only a real change is stored, copied to DeviceItemJunk.IsChecked when a junk object
            // is set, and announced. Assigning the same value does nothing, which keeps repeated
            // tri-state updates from the detail views from raising extra notifications.
            set {
                if (value != _isCheck) {
                    _isCheck = value;
                    if (DeviceItemJunk != null)
                        DeviceItemJunk.IsChecked = _isCheck;
                    OnPropertyChanged("IsCheck");
                }
            }
        }
        public bool IsSelected {
            get {
                return _isSelected;
            }
            set {
                if (value != _isSelected) {

                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public string JunkClassName {
            get { return _junkClassName; }
            set { _junkClassName = value; }
        }
        public string ScanName {
            get { return _scanName; }
            set {
                _scanName = value;
                OnPropertyChanged("ScanName");
            }
        }
        public string Description {
            get { return _description; }
            set {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        public BitmapSource ItemIcon {
            get { return _itemIcon; }
            set { _itemIcon = value; OnPropertyChanged("ItemIcon"); }
        }

        public BitmapSource ItemSelIcon {
            get { return _itemSelIcon; }
            set { _itemSelIcon = value; OnPropertyChanged("ItemSelIcon"); }
        }
        public BitmapSource ItemSourceImg {
            get { return _itemSourceImg; }
            set { _itemSourceImg = value; }
        }
        /// <summary>
        /// Visible progress gets no text indent, and any other visibility indents the text by 12 on
        /// the left. TextThickness raises its own change before ProVisual does.
        /// </summary>
        public Visibility ProVisual {
            get { return _proVisual; }
            set {
                _proVisual = value;
                if (_proVisual == Visibility.Visible) {
                    TextThickness = new Thickness(0);
                } else {
                    TextThickness = new Thickness(12, 0, 0, 0);
                }
                OnPropertyChanged("ProVisual");
            }
        }
        public Thickness TextThickness {
            get { return _textThickness; }
            set { _textThickness = value; OnPropertyChanged("TextThickness"); }
        }
        public Visibility QuickSizeVisual {
            get { return _quickSizeVisual; }
            set { _quickSizeVisual = value; OnPropertyChanged("QuickSizeVisual"); }
        }
        public Visibility DeepCountVisual {
            get { return _deepCountVisual; }
            set { _deepCountVisual = value; OnPropertyChanged("DeepCountVisual"); }
        }
        /// <summary>
        /// Plain value with no change notification, so a new value does not reach a bound view
        /// until another property change refreshes it.
        /// </summary>
        public long SourceSize {
            get { return _sourceSize; }
            set { _sourceSize = value; }
        }
        public int SourceCount {
            get { return _sourceCount; }
            set { _sourceCount = value; }
        }

        /// <summary>
        /// Number of checked items, set by the note detail view. It raises a change but, unlike
        /// CleanFileSize, is not copied to DeviceItemJunk.
        /// </summary>
        public int CleanFileCount {
            get { return _cleanFileCount; }
            set { _cleanFileCount = value; OnPropertyChanged("CleanFileCount"); }
        }
        /// <summary>
        /// Writes through to DeviceItemJunk.CleanFileSize, so DeviceItemJunk must be assigned
        /// before this is set. The video detail view adjusts it by one file's size per click, while
        /// the note detail view replaces it with a fresh sum.
        /// </summary>
        public long CleanFileSize {
            get { return _cleanFileSize; }
            set {
                _cleanFileSize = value;
                DeviceItemJunk.CleanFileSize = _cleanFileSize;
                OnPropertyChanged("CleanFileSize");
            }
        }
        public ICommand ClickCleanItemCheck {
            get { return _clickCleanItemCheck; }
            set { _clickCleanItemCheck = value; OnPropertyChanged("ClickCleanItemCheck"); }
        }
        public AbstractDeviceJunk DeviceItemJunk {
            get { return _deviceItemJunk; }
            set { _deviceItemJunk = value; }
        }
		private string _deviceJunkName = "";
        /// <summary>
        /// Derived from the runtime type name of DeviceItemJunk, or UnkownClassName when none is
        /// set. The detail view models compare it to tell whether a check change is for the parent
        /// they show, so two parents whose junk objects share a type match.
        /// </summary>
        public string DeviceJunkName {
			get
			{
				if(DeviceItemJunk != null)
				{
					return DeviceItemJunk.GetType().Name;
				}
				else
				{
					return "UnkownClassName";
				}
			}
            set { _deviceJunkName = value; }
        }
    }
}
