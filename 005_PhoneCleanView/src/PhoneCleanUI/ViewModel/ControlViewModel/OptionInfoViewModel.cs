/*
 * Holds display state for a single option entry: key, icon paths and opacity, title, remark,
 * colours, margins, images and an enable flag. It has no logic beyond storing values. Most setters
 * raise PropertyChanged through base.OnPropertyChanged so bound WPF elements refresh.
 * ResourceName, OptionHoverIcon and KeyName are stored without notification, so a binding won't
 * pick up later changes to them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PhoneCleanUI.Command;
using System.Windows.Controls;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    /// <summary>
    /// 选项信息视图模型
    /// </summary>
    public class OptionInfoViewModel : ViewModelBase
    {
        private String _resourceName = "";
        private int _key;
        private String _optionIcon;
        private String _optionHoverIcon;
        /// <summary>
        /// Fully opaque on WPF's 0 to 1 opacity scale.
        /// </summary>
        private double _optionIconOpacity = 1.0;
        private String _keyName = "";
        private String _loadClassName = "";
        private String _title = "";
        private String _remark = "";
        /// <summary>
        /// Scanning is reported as supported unless set otherwise.
        /// </summary>
        private Boolean _scanState = true;
        /// <summary>
        /// Kept as a hex colour string so the view can bind it directly.
        /// </summary>
        private String _titleColor = "#000000";
        /// <summary>
        /// Zero margin on all four sides.
        /// </summary>
        private Thickness _buttonThickness = new Thickness(0);
        /// <summary>
        /// Thickness takes left, top, right, bottom, so this is 25 left, 8 top, 45 right and 0
        /// bottom.
        /// </summary>
        private Thickness _layoutThickness = new Thickness(25,8,45,0);
        private BitmapImage _contentImg;
        private String _maskImg;
        private String _maskOverImg;
        /// <summary>
        /// The button starts enabled.
        /// </summary>
        private Boolean _isBtnEnable = true;
        /// <summary>
        /// Holds an Image control rather than an image source; as a WPF element, it can have only
        /// one visual parent at a time.
        /// </summary>
        private Image _btnImage;

        public int Key
        {
            get { return _key; }
            set
            {
                _key = value;
                // Notifies so that a binding on the key refreshes when it is reassigned.
                base.OnPropertyChanged("Key");
            }
        }

        public String ResourceName
        {
            get { return _resourceName; }
            set
            {
                // Stored without notification.
                _resourceName = value;
            }
        }

        /// <summary>
        /// 图标显示路径
        /// </summary>
        public String OptionIcon
        {
            get { return _optionIcon; }
            set
            {
                _optionIcon = value;
                base.OnPropertyChanged("OptionIcon");
            }
        }

        public String OptionHoverIcon
        {
            get { return _optionHoverIcon; }
            set
            {
                // Stored without notification, unlike OptionIcon, so it is read only when a
                // binding first evaluates.
                _optionHoverIcon = value;
            }
        }

        public double OptionIconOpacity
        {
            get { return _optionIconOpacity; }
            set
            {
                // Notifies so the bound icon's opacity follows each change.
                _optionIconOpacity = value;
                base.OnPropertyChanged("OptionIconOpacity");
            }
        }

        /// <summary>
        /// 类名称
        /// </summary>
        public String KeyName
        {
            get { return _keyName; }
            set { 
                // Stored without notification.
                _keyName = value;
            }
        }

        /// <summary>
        /// 加载模块的路径和类名称
        /// </summary>
        public String LoadClassName
        {
            get { return _loadClassName; }
            set
            {
                _loadClassName = value;
                base.OnPropertyChanged("LoadClassName");
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public String Title
        {
            get { return _title; }
            set
            {
                _title = value;
                base.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remark
        {
            get { return _remark; }
            set
            {
                _remark = value;
                base.OnPropertyChanged("Remark");
            }
        }

        /// <summary>
        /// 是否支持扫描
        /// </summary>
        public Boolean ScanState
        {
            get { return _scanState; }
            set
            {
                _scanState = value;
                base.OnPropertyChanged("ScanState");
            }
        }

        /// <summary>
        /// 标题颜色
        /// </summary>
        public String TitleColor
        {
            get { return _titleColor; }
            set
            {
                _titleColor = value;
                base.OnPropertyChanged("TitleColor");
            }
        }

        /// <summary>
        /// 按钮的边距
        /// </summary>
        public Thickness ButtonThickness
        {
            get { return _buttonThickness; }
            set
            {
                _buttonThickness = value;
                base.OnPropertyChanged("ButtonThickness");
            }
        }

        /// <summary>
        /// 所有panel容器的边距
        /// </summary>
        public Thickness LayoutThickness
        {
            get { return _layoutThickness; }
            set
            {
                _layoutThickness = value;
                base.OnPropertyChanged("LayoutThickness");
            }
        }

        /// <summary>
        /// 下方显示的图片
        /// </summary>
        public BitmapImage ContentImg
        {
            get { return _contentImg; }
            set
            {
                // A loaded BitmapImage, unlike the mask properties, which hold paths as strings.
                _contentImg = value;
                base.OnPropertyChanged("ContentImg");
            }
        }

        /// <summary>
        /// 显示在图片上方的遮罩
        /// </summary>
        public String MaskImg
        {
            get { return _maskImg; }
            set
            {
                _maskImg = value;
                base.OnPropertyChanged("MaskImg");
            }
        }

        /// <summary>
        /// 遮罩内的图片
        /// </summary>
        public String MaskOverImg
        {
            get { return _maskOverImg; }
            set {
                _maskOverImg = value;
                base.OnPropertyChanged("MaskOverImg");
            }
        }

        /// <summary>
        /// 按钮是否可点击
        /// </summary>
        public Boolean IsBtnEnable
        {
            get { return _isBtnEnable; }
            set
            {
                _isBtnEnable = value;
                base.OnPropertyChanged("IsBtnEnable");
            }
        }
        /// <summary>
        /// 按钮图片
        /// </summary>
        public Image BtnImage
        {
            get { return _btnImage; }
            set
            {
                // Assigning a new Image element replaces the button's image through the binding.
                _btnImage = value;
                base.OnPropertyChanged("BtnImage");
            }
        }
      
    }
}
