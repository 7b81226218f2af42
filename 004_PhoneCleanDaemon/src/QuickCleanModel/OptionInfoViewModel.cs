/*
 * Holds the display state of one option tile in the WPF interface: a numeric key and key name,
 * title and remark, icon paths and opacity, colors, margins, images, and enabled and scan flags.
 * The properties are plain fields with no change notification. A bound view reads each value when
 * the binding is evaluated and does not see later assignments unless the binding is refreshed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PhoneCleanDaemon.QuickCleanModel
{
    public class OptionInfoViewModel
    {
        #region properties

        private int _key = 0;
        private string _resourceName = "";
        private string _optionIcon;
        private string _optionHoverIcon;
        /// <summary>
        /// 1 means fully opaque; WPF opacity runs from 0 to 1.
        /// </summary>
        private double _optionIconOpacity = 1;
        private string _keyName = "";
        private string _loadClassName = "";
        private string _title = "";
        private string _remark = "";
        /// <summary>
        /// Options start with scanning on, and the button starts enabled.
        /// </summary>
        private bool _scanState = true;
        /// <summary>
        /// Hex color string; #000000 is black, the starting title color.
        /// </summary>
        private string _titleColor = "#000000";
        /// <summary>
        /// Thickness(0) gives zero on all four sides.
        /// </summary>
        private Thickness _buttonThickness = new Thickness(0);
        /// <summary>
        /// WPF reads these values as left 25, top 8, right 45 and bottom 0.
        /// </summary>
        private Thickness _layoutThickness = new Thickness(25, 8, 45, 0);
        /// <summary>
        /// Unlike the image path strings, the content picture is held as a loaded BitmapImage and
        /// starts null.
        /// </summary>
        private BitmapImage _contentImg;
        private string _maskImg;
        private string _maskOverImg;
        private bool _isBtnEnable = true;
        /// <summary>
        /// Holds a WPF Image control, not a path; a UI element can have only one visual parent, so
        /// one instance cannot be shown in two places at once.
        /// </summary>
        private Image _btnImage;
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        public string OptionIcon
        {
            get { return _optionIcon; }
            set { _optionIcon = value; }
        }

        public string OptionHoverIcon
        {
            get { return _optionHoverIcon; }
            set { _optionHoverIcon = value; }
        }
        public double OptionIconOpacity
        {
            get { return _optionIconOpacity; }
            set { _optionIconOpacity = value; }
        }
        public string KeyName
        {
            get { return _keyName; }
            set { _keyName = value; }
        }

        public string LoadClassName
        {
            get { return _loadClassName; }
            set { _loadClassName = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        public bool ScanState
        {
            get { return _scanState; }
            set { _scanState = value; }
        }

        public string TitleColor
        {
            get { return _titleColor; }
            set { _titleColor = value; }
        }

        public Thickness ButtonThickness
        {
            get { return _buttonThickness; }
            set { _buttonThickness = value; }
        }
        public Thickness LayoutThickness
        {
            get { return _layoutThickness; }
            set { _layoutThickness = value; }
        }

        public BitmapImage ContentImg
        {
            get { return _contentImg; }
            set { _contentImg = value; }
        }

        public string MaskImg
        {
            get { return _maskImg; }
            set { _maskImg = value; }
        }

        public string MaskOverImg
        {
            get { return _maskOverImg; }
            set { _maskOverImg = value; }
        }

        public bool IsBtnEnable
        {
            get { return _isBtnEnable; }
            set { _isBtnEnable = value; }
        }
        public Image BtnImage
        {
            get { return _btnImage; }
            set { _btnImage = value; }
        }
        #endregion
    }
}
