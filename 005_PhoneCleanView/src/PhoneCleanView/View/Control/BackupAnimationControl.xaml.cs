/*
 * A user control shown during backup that chooses the picture for its Img_device2 image from the
 * device type string passed to its constructor. InitializeComponent has to run before
 * SetImgSource, because Img_device2 exists only after the XAML is loaded. Each picture's location
 * comes from a localized resource key and is loaded as a BitmapImage.
 */
using PhoneCleanView.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// BackupAnimationControl.xaml 的交互逻辑
    /// </summary>
    public partial class BackupAnimationControl : UserControl
    {
        public BackupAnimationControl(string DeviceType)
        {
            InitializeComponent();
            SetImgSource(DeviceType);
        }
        private void SetImgSource(string type)
        {
            // The type is compared with enum member names. Any other string, including null, falls
            // through to the phone image.
            if (type == DeviceTypeEnum.iPad.ToString())
            {
                this.Img_device2.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Backup_iPad_black")));
                return;
            }
            if (type == DeviceTypeEnum.iPod.ToString())
            {
                this.Img_device2.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Backup_iPod_black")));
                return;
            }
            this.Img_device2.Source = new BitmapImage(new Uri(LangResManager.GetResourceValue("IMG_Restor_Backup_Phone_black")));
        }
    }
}
