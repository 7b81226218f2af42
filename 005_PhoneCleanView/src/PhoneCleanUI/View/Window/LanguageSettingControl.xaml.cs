/*
 * Code-behind for a user control whose hyperlink opens a link read from the localized resources
 * through a shell helper.
 */
using PhoneCleanUI.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// LanguageSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class LanguageSettingControl : UserControl
    {
        public LanguageSettingControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            string url = LanguageResManager.GetResourceValue("url_contributors");
            // A missing or empty resource value is skipped, so nothing is launched.
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelpeView.OpenURL_shellMethod(url);
            }
        }
    }
}
