/*
 * Code-behind for a device options panel that shows a free-space warning and highlights or dims
 * four cleanup options (media, cookies, caches and temp files). On load it takes its
 * DeviceOptionsViewModel from DataContext and gives that view model a reference back to this view.
 * It then fills the warning text and icon from the capacity figures, styles each option row from
 * the view model's flags, and finally calls EJectWindow. Afterwards, a click on an option check
 * box restyles only the row named by that check box's Tag. The enabled and disabled colors and
 * opacities appear in both UpdateFontColors and CheckBox_Click, so a change to one needs the same
 * change in the other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PhoneCleanUI.Controls;

using PhoneCleanUI.Utilities;

using PhoneCleanUI.ViewModel.ViewControlViewModel;

using ToolsHelper.SysLog;
using System.Windows.Media.Animation;

namespace PhoneCleanUI.View.ViewControl
{
    /// <summary>
    /// Interaction logic for DeviceOptionsView.xaml
    /// </summary>
    public partial class DeviceOptionsView : UserControl
    { 
        public DeviceOptionsView()
        {
            InitializeComponent();
        }

        #region UserControl Event

        /// <summary>
        /// Does nothing unless DataContext is a DeviceOptionsViewModel, in which case the control
        /// keeps its XAML defaults.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceOptionsViewModel DeviceOptionvm = this.DataContext as DeviceOptionsViewModel;
            if (DeviceOptionvm != null)
            {
                // The back reference is stored first, so it is already in place while the later
                // steps and EJectWindow run.
                DeviceOptionvm.deviceOptionsView = this;
                LoadRemarkInfo(DeviceOptionvm);
                UpdateFontColors(DeviceOptionvm);
                DeviceOptionvm.EJectWindow();
            }
        }

        /// <summary>
        /// Builds the warning sentence with the free-space tag spliced into it, distributes its
        /// pieces over WarningPanel's text blocks, and picks one of three warning background images
        /// by how much capacity is used.
        /// </summary>
        public void LoadRemarkInfo(DeviceOptionsViewModel DeviceOptionvm)
        {
            // CapacityUseds is read as a fraction, so 0.72 becomes 72, which selects the middle
            // image below.
            double PercentageValue = DeviceOptionvm.CapacityUseds * 100;
            string strWarning = LanguageResManager.GetResourceValue("DeviceOptions_DeviceBaseInfo_WarningTips");
            // Formatting with "|" puts a pipe where the {0} placeholder was, marking the spot for
            // the size tag.
            strWarning = string.Format(strWarning,"|");

            // The tag uses DeviceFree and CapacityPercentage, while the image choice uses
            // CapacityUseds. With CapacityPercentage 0.12 the percentage part reads "(12%)".
            string strTag = CommonTools.GetFileSizeString(DeviceOptionvm.DeviceFree,2) + " ("
                + (DeviceOptionvm.CapacityPercentage * 100).ToString() + "%)";

            // Each pipe becomes pipe, tag, pipe, so the split yields the text before the tag, the
            // tag itself and the text after it. For example, "Only | left" gives "Only ", the tag,
            // " left". Any pipe already in the resource text adds more pieces.
            strWarning = strWarning.Replace("|", "|" + strTag + "|");
            string[] ArrWarning = strWarning.Split('|');

            // Texts are copied only when the piece count equals the panel's child count exactly.
            // On a mismatch the panel keeps its previous texts. Children are filled in order, one
            // piece each, and are expected to be TextBlocks.
            if (WarningPanel.Children != null && ArrWarning != null && ArrWarning.Count() > 0 && ArrWarning.Length == WarningPanel.Children.Count)
            {
                for (int i = 0; i < ArrWarning.Length; i++)
                {
                    TextBlock thisBlock = WarningPanel.Children[i] as TextBlock;
                    thisBlock.Text = ArrWarning[i];
                }
            }
            
            // Below 60 uses image 3, 60 up to but not including 80 uses image 2, and 80 or more
            // uses image 1. For example, 59.9 goes to image 3 and 80 goes to image 1.
            if (PercentageValue < 60)
            {
                // The resource value is passed straight to the Uri constructor, so it must hold a
                // full URI string. Only this branch makes WarningPanel visible; the other two
                // branches leave its Visibility unchanged.
                ImageBrush myBrush = new ImageBrush(new BitmapImage(new Uri(LanguageResManager.GetResourceValue("Image_Warning_" + "3"))));
                WarningColumn.Background = myBrush;
                WarningPanel.Visibility = Visibility.Visible;
            }
            else if (PercentageValue >= 60 && PercentageValue < 80)
            {
                ImageBrush myBrush = new ImageBrush(new BitmapImage(new Uri(LanguageResManager.GetResourceValue("Image_Warning_" + "2"))));
                WarningColumn.Background = myBrush;
            }
            else
            {
                ImageBrush myBrush = new ImageBrush(new BitmapImage(new Uri(LanguageResManager.GetResourceValue( "Image_Warning_" +"1"))));
                WarningColumn.Background = myBrush;
            }

            LogMessager.WriteDebug("Load Complete Device Remark Info!");
        }

        /// <summary>
        /// Sets the initial look of the four option rows from the view model's flags, using the
        /// same styles that CheckBox_Click applies later.
        /// </summary>
        private void UpdateFontColors(DeviceOptionsViewModel DeviceOptionvm)
        {
            // A translucent gray (alpha 142) is used for both the label and the tag text of a
            // disabled row.
            Color bgFontDisabled = Color.FromArgb(142, 157, 157, 157);  //DisableColor
            Color bgTag = Color.FromArgb(142, 157, 157, 157);  //DisableColor

            // Each row follows the same rule: when enabled, the label is black, the tag text is
            // dark gray and the icon is fully opaque; when disabled, both texts are translucent
            // gray and the icon is at half opacity.
            if (DeviceOptionvm.IsScanMedia)
            {
                lblmedia.Foreground = new SolidColorBrush(Colors.Black);
                txtmedia.Foreground = new SolidColorBrush(Color.FromArgb(255, 98, 98, 98));
                MediaImg.Opacity = 1;
            }
            else
            {
                lblmedia.Foreground = new SolidColorBrush(bgFontDisabled);
                txtmedia.Foreground = new SolidColorBrush(bgTag);
                MediaImg.Opacity = 0.5;
            }

            if (DeviceOptionvm.IsLibraryCookies)
            {
                lblcookies.Foreground = new SolidColorBrush(Colors.Black);
                txtcookies.Foreground = new SolidColorBrush(Color.FromArgb(255, 98, 98, 98));
                CookieImg.Opacity = 1;
            }
            else
            {
                lblcookies.Foreground = new SolidColorBrush(bgFontDisabled);
                txtcookies.Foreground = new SolidColorBrush(bgTag);
                CookieImg.Opacity = 0.5;
            }

            if (DeviceOptionvm.IsLibraryCaches)
            {
                lblcaches.Foreground = new SolidColorBrush(Colors.Black);
                txtcaches.Foreground = new SolidColorBrush(Color.FromArgb(255, 98, 98, 98));
                CacheImg.Opacity = 1;
            }
            else
            {
                lblcaches.Foreground = new SolidColorBrush(bgFontDisabled);
                txtcaches.Foreground = new SolidColorBrush(bgTag);
                CacheImg.Opacity = 0.5;
            }

            if (DeviceOptionvm.IsScanTemp)
            {
                lblTemp.Foreground = new SolidColorBrush(Colors.Black);
                txtTemp.Foreground = new SolidColorBrush(Color.FromArgb(255, 98, 98, 98));
                TempImg.Opacity = 1;
            }
            else
            {
                lblTemp.Foreground = new SolidColorBrush(bgFontDisabled);
                txtTemp.Foreground = new SolidColorBrush(bgTag);
                TempImg.Opacity = 0.5;
            }
            LogMessager.WriteDebug("Load Complete Device RemarkInfo Font Colors!");
        }
        #endregion

        #region UserControl Event For CheckBox

        /// <summary>
        /// Restyles the single row that matches the clicked check box, reading only the check box's
        /// own state and Tag.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                //Checked & UnChecked
                if (checkBox.IsChecked.Value)
                {
                    LogMessager.WriteDebug(string.Format("Checked {0} option!", checkBox.Tag.ToString()));
                    Color bgFont = Colors.Black;
                    Color bgTag = Color.FromArgb(255, 98, 98, 98);

                    // The Tag values map to rows as follows: "tmp" to Temp, "caches", "cookies"
                    // and "media" to their rows. Any other Tag is only logged.
                    switch (checkBox.Tag.ToString())
                    {
                        case "tmp":
                            lblTemp.Foreground = new SolidColorBrush(bgFont);
                            txtTemp.Foreground = new SolidColorBrush(bgTag);
                            TempImg.Opacity = 1;
                            break;
                        case "caches":
                            lblcaches.Foreground = new SolidColorBrush(bgFont);
                            txtcaches.Foreground = new SolidColorBrush(bgTag);
                            CacheImg.Opacity = 1;
                            break;
                        case "cookies":
                            lblcookies.Foreground = new SolidColorBrush(bgFont);
                            txtcookies.Foreground = new SolidColorBrush(bgTag);
                            CookieImg.Opacity = 1;
                            break;
                        case "media":
                            lblmedia.Foreground = new SolidColorBrush(bgFont);
                            txtmedia.Foreground = new SolidColorBrush(bgTag);
                            MediaImg.Opacity = 1;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // These values match the disabled colors in UpdateFontColors.
                    Color bgFont = Color.FromArgb(142, 157, 157, 157);  //DisableColor
                    Color bgTag = Color.FromArgb(142, 157, 157, 157);  //DisableColor
                    LogMessager.WriteDebug(string.Format("Cancel the {0} choice!", checkBox.Tag.ToString()));

                    switch (checkBox.Tag.ToString())
                    {
                        case "tmp":
                            lblTemp.Foreground = new SolidColorBrush(bgFont);
                            txtTemp.Foreground = new SolidColorBrush(bgTag);
                            TempImg.Opacity = 0.5;
                            break;
                        case "caches":
                            lblcaches.Foreground = new SolidColorBrush(bgFont);
                            txtcaches.Foreground = new SolidColorBrush(bgTag);
                            CacheImg.Opacity = 0.5;
                            break;
                        case "cookies":
                            lblcookies.Foreground = new SolidColorBrush(bgFont);
                            txtcookies.Foreground = new SolidColorBrush(bgTag);
                            CookieImg.Opacity = 0.5;
                            break;
                        case "media":
                            lblmedia.Foreground = new SolidColorBrush(bgFont);
                            txtmedia.Foreground = new SolidColorBrush(bgTag);
                            MediaImg.Opacity = 0.5;
                            break;
                        default:
                            break;
                    }
                }
            }
        }        

        #endregion
    }
}
