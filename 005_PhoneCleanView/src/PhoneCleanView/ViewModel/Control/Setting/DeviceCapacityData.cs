/*
 * A bindable row for one item in a device capacity view, holding names, count, physical size, bar
 * width, visibility and two images. Every setter raises PropertyChanged so bound controls update.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.Setting
{
    public class DeviceCapacityData : ViewModelBase
    {
        private string _itemName = "";
        public string ItemName
        {
            get { return _itemName; }
            set
            {
                _itemName = value;
                this.OnPropertyChanged("ItemName");
            }
        }

        private string _verifyName = "";
        public string VerifyName
        {
            get { return _verifyName; }
            set { _verifyName = value;
            this.OnPropertyChanged("VerifyName");
            }
        }

        private int _itemCount;
        public int ItemCount
        {
            get { return _itemCount; }
            set
            {
                _itemCount = value;
                this.OnPropertyChanged("ItemCount");
            }
        }

        private string _itemCountText = "";
        public string ItemCountText
        {
            // Worked from _itemCount on every read: 12 gives "12 " followed by the localized
            // IMB_Item_2 text, while 0 or a negative count gives "-".
            get
            {
                if (_itemCount > 0)
                    return _itemCount.ToString() + " " + LangResManager.GetResourceValue("IMB_Item_2");
                else
                    return "-";
            }
            set
            {
                _itemCountText = value;
                this.OnPropertyChanged("ItemCount");
            }
        }

        /// <summary>
        /// Physical size of the item, kept as a long so large totals do not overflow.
        /// </summary>
        private long _itemPhysicalSize;
        public long ItemPhysicalSize
        {
            get { return _itemPhysicalSize; }
            set
            {
                _itemPhysicalSize = value;
                this.OnPropertyChanged("ItemPhysicalSize");
            }
        }

        /// <summary>
        /// Width of the item's bar in the capacity display.
        /// </summary>
        private double _rectWidth;
        public double RectWidth
        {
            get { return _rectWidth; }
            set
            {
                _rectWidth = value;
                this.OnPropertyChanged("RectWidth");
            }
        }

        /// <summary>
        /// The bar starts collapsed until a caller makes it visible.
        /// </summary>
        private Visibility _rectVisible = Visibility.Collapsed;
        public Visibility RectVisible
        {
            get { return _rectVisible; }
            set
            {
                _rectVisible = value;
                this.OnPropertyChanged("RectVisible");
            }
        }

        private BitmapImage _colorText;//设置颜色文字
        public BitmapImage ColorText
        {
            get { return _colorText; }
            set
            {
                _colorText = value;
                this.OnPropertyChanged("ColorText");
            }
        }

        BitmapImage _rectBigImage;
        public BitmapImage RectBigImage
        {
            get { return _rectBigImage; }
            set
            {
                _rectBigImage = value;
                this.OnPropertyChanged("RectBigImage");
            }
        }

        /// <summary>
        /// Not set to anything at first, so it takes Visibility's default value, Visible.
        /// </summary>
        private Visibility _itemCountVisible;
        public Visibility ItemCountVisible
        {
            get
            {
                return _itemCountVisible;
            }
            set
            {
                _itemCountVisible = value;
                this.OnPropertyChanged("ItemCountVisible");
            }
        }
    }
}
