/*
 * Holds the display and selection state of one scan category in a WPF view, for data binding. Most
 * setters store the value and then call OnPropertyChanged with the property's name, so bound
 * elements refresh. The counters, sizes, result keys, category, cleaning flag, check box control
 * and child list are stored without any notification. Bound views see new values in those only
 * when some other notifying property changes or the binding is refreshed. Disabling the check box
 * through CbIsEnabled also hides the check box and review button.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;

using PhoneCleanView.Utilities;
using PhoneCleanView.Controls;
using PhoneCleanView.DataAccess;

namespace PhoneCleanView.ViewModel.Control
{
    public class ScanItemClassModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// The constructor does nothing, so every starting value comes from the field initializers
        /// below.
        /// </summary>
        public ScanItemClassModel()
        {
        }
        
        #endregion

        #region field

        /// <summary>
        /// Starts true, so a new item's check box is enabled and its visibility fields are left as
        /// they are.
        /// </summary>
        private bool _cbIsEnabled = true;
        private ItemCheckBoxControl _itemCheckBox;
        private bool _isStartAnimation;
        private bool _isCleaning = false;
        /// <summary>
        /// These four visibility fields have no initializer and start at Visibility's default,
        /// Visible, so the check box, review button and result content show until a caller hides
        /// them.
        /// </summary>
        private Visibility _checkboxVisual;
        private Visibility _cbVisual;
        private Visibility _reviewBtnVisual;
        private Visibility _resultContentVisual;
        /// <summary>
        /// Unlike the visibility fields above it, the cleaning indicator starts hidden.
        /// </summary>
        private Visibility _cleaningVisual = Visibility.Collapsed;
        /// <summary>
        /// Nullable, so the check state can be true, false or null; a new item starts checked.
        /// </summary>
        private bool? _isCheck = true;
        private string _styleName = "";
        private string _resourceKeyName = "";
        private string _className = "";
        private string _imagePath = "";
        private string _disabledImagePath = "";
        private string _junkDescription = "";
        /// <summary>
        /// A new item belongs to ActiveApps until a caller assigns another category.
        /// </summary>
        private ScanFatherEnum _scanFather = ScanFatherEnum.ActiveApps;
        private int _itemCount = 0;
        private int _fileCount = 0;
        private long _fileSize = 0;
        private long _cleanSize = 0;
        private string _resultContentKey = "";
        private int _resultContentType = 0;
        private string _resultContent = "";
        private ICommand _clickCheckBoxCommand;
        private ICommand _reviewDetailCommand;
        /// <summary>
        /// Default margin is 80 on the right and zero on the other three sides.
        /// </summary>
        private Thickness _itemThickness = new Thickness(0.0, 0.0, 80, 0.0);
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it or enumerate it right
        /// away.
        /// </summary>
        private List<AbstractDeviceJunk> _childDevicJunk = new List<AbstractDeviceJunk>();
        /// <summary>
        /// No initializer, so the width starts at 0 while the height below starts at 200.
        /// </summary>
        private double _itemPanelWidth;
        private double _itemPanelHeight = 200;
        #endregion
        #region public model

        /// <summary>
        /// Holds a reference to a control, not bound data; the setter raises no change
        /// notification.
        /// </summary>
        public ItemCheckBoxControl ItemCheckBox
        {
            get { return _itemCheckBox; }
            set { _itemCheckBox = value; }
        }

        public bool IsStartAnimation
        {
            get { return _isStartAnimation; }
            set { _isStartAnimation = value; this.OnPropertyChanged("IsStartAnimation"); }
        }

        /// <summary>
        /// Plain flag with no notification; the visible cleaning state is driven separately through
        /// CleaningVisual.
        /// </summary>
        public bool IsCleaning
        {
            get { return _isCleaning; }
            set { _isCleaning = value; }
        }

        public Visibility CheckboxVisual
        {
            get { return _checkboxVisual; }
            set { _checkboxVisual = value; this.OnPropertyChanged("CheckboxVisual"); }
        }

        public bool CbIsEnabled
        {
            get { return _cbIsEnabled; }
            // Disabling also collapses CbVisual and ReviewBtnVisual, and each raises its own
            // notification before CbIsEnabled does. Enabling again restores neither, so a caller
            // must set both back to Visible itself. For example, setting false then true leaves
            // the check box enabled but still collapsed.
            set 
            { 
                _cbIsEnabled = value;
                if (!_cbIsEnabled)
                {
                    CbVisual = Visibility.Collapsed;
                    ReviewBtnVisual = Visibility.Collapsed;
                }
                
                this.OnPropertyChanged("CbIsEnabled");
            }
        }

        public Visibility CbVisual
        {
            get { return _cbVisual; }
            set { _cbVisual = value; this.OnPropertyChanged("CbVisual"); }
        }

        public Visibility ReviewBtnVisual
        {
            get { return _reviewBtnVisual; }
            set { _reviewBtnVisual = value; this.OnPropertyChanged("ReviewBtnVisual"); }
        }

        public Visibility ResultContentVisual
        {
            get { return _resultContentVisual; }
            set { _resultContentVisual = value; this.OnPropertyChanged("ResultContentVisual"); }
        }

        public Visibility CleaningVisual
        {
            get { return _cleaningVisual; }
            set { _cleaningVisual = value; this.OnPropertyChanged("CleaningVisual"); }
        }

        /// <summary>
        /// Raises a notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool? IsCheck
        {
            get { return _isCheck; }
            set { _isCheck = value;  this.OnPropertyChanged("IsCheck");}
        }

        public string StyleName
        {
            get { return _styleName; }
            set { _styleName = value; this.OnPropertyChanged("StyleName"); }
        }

        /// <summary>
        /// Stored without notification, like the other keys, counts and sizes up to
        /// ResultContentType.
        /// </summary>
        public string ResourceKeyName
        {
            get { return _resourceKeyName; }
            set { _resourceKeyName = value; }
        }

        public string ClassName
        {
            get { return _className; }
            set { _className = value; this.OnPropertyChanged("ClassName"); }
        }

        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; this.OnPropertyChanged("ImagePath"); }
        }

        public string DisabledImagePath
        {
            get { return _disabledImagePath; }
            set { _disabledImagePath = value; this.OnPropertyChanged("DisabledImagePath"); }
        }

        public string JunkDescription
        {
            get { return _junkDescription; }
            set { _junkDescription = value; this.OnPropertyChanged("JunkDescription"); }
        }

        public ScanFatherEnum ScanFather
        {
            get { return _scanFather; }
            set { _scanFather = value; }
        }

        public int ItemCount
        {
            get { return _itemCount; }
            set { _itemCount = value;  }
        }

        /// <summary>
        /// FileCount, FileSize and CleanSize are separate from ItemCount and from each other, and
        /// nothing here keeps them in step.
        /// </summary>
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        public long CleanSize
        {
            get { return _cleanSize; }
            set { _cleanSize = value; }
        }

        public string ResultContentKey
        {
            get { return _resultContentKey; }
            set { _resultContentKey = value; }
        }

        public int ResultContentType
        {
            get { return _resultContentType; }
            set { _resultContentType = value; }
        }

        /// <summary>
        /// Unlike ResultContentKey and ResultContentType, this text raises a notification, so a
        /// view bound to it updates when it is assigned.
        /// </summary>
        public string ResultContent
        {
            get { return _resultContent; }
            set { _resultContent = value; this.OnPropertyChanged("ResultContent"); }
        }

        public Thickness ItemThickness
        {
            get { return _itemThickness; }
            set { _itemThickness = value; this.OnPropertyChanged("ItemThickness"); }
        }

        public ICommand ClickCheckBoxCommand
        {
            get { return _clickCheckBoxCommand; }
            set { _clickCheckBoxCommand = value;  this.OnPropertyChanged("ClickCheckBoxCommand");}
        }

        public ICommand ReviewDetailCommand
        {
            get { return _reviewDetailCommand; }
            set {_reviewDetailCommand = value;  this.OnPropertyChanged("ReviewDetailCommand");}
        }

        /// <summary>
        /// The setter swaps the whole list without notification and accepts null, which replaces
        /// the empty list made at construction.
        /// </summary>
        public List<AbstractDeviceJunk> ChildDevicJunk
        {
            get { return _childDevicJunk; }
            set { _childDevicJunk = value; }
        }

        public double ItemPanelWidth
        {
            get { return _itemPanelWidth; }
            set { _itemPanelWidth = value; this.OnPropertyChanged("ItemPanelWidth"); }
        }

        /// <summary>
        /// Raises a notification so the bound panel resizes; it starts at 200.
        /// </summary>
        public double ItemPanelHeight
        {
            get { return _itemPanelHeight; }
            set { _itemPanelHeight = value;  this.OnPropertyChanged("ItemPanelHeight"); }
        }

        #endregion
    }
}
