/*
 * Shows a dialog that asks the user whether to continue and records the answer in IsContinue.
 * Continue sets it to true and Cancel sets it to false, and both then close the window. The close
 * button leaves IsContinue unchanged, which is false unless it was set earlier. The hyperlink
 * opens a localized URL read from the language resources, and the title comes from ToolsHelpeView.
 * The MainPanel shadow is stronger while the window is active.
 */
using PhoneCleanUI.Controls;
using PhoneCleanUI.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// iCloudWindow.xaml 的交互逻辑
    /// </summary>
    public partial class iCloudWindow : System.Windows.Window
    {
        #region 变量
        private bool _isContinue;
        #endregion
        #region 属性
        public bool IsContinue
        {
            get
            {
                return this._isContinue;

            }
            set
            {
                this._isContinue = value;
            }
        }
        #endregion
        #region 构造
        public iCloudWindow()
        {
            InitializeComponent();
            // The title is applied to both the window's Title and the lblTitle label.
            this.SetWindowTitle();
        }
        public void SetWindowTitle()
        {
            string title = ToolsHelpeView.GetWindowTitle();
            this.Title = title;
            this.lblTitle.Content = title;
        }
        #endregion
        #region Event Methods
        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // A new effect is built each time. The blur is 5 while inactive and 8 while active, so
            // an inactive window looks flatter.
            System.Windows.Media.Effects.DropShadowEffect effect = new System.Windows.Media.Effects.DropShadowEffect();
            effect.Color = Colors.Black;
            effect.BlurRadius = 5;
            effect.ShadowDepth = 0;
            this.MainPanel.Effect = effect;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect effect = new System.Windows.Media.Effects.DropShadowEffect();
            effect.Color = Colors.Black;
            effect.BlurRadius = 8;
            effect.ShadowDepth = 0;
            this.MainPanel.Effect = effect;
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            string onlineURL = LanguageResManager.GetResourceValue("url_turn_off_icloud");
            // If the resource key is missing or empty, nothing is opened.
            if (!string.IsNullOrEmpty(onlineURL))
            {
                ToolsHelpeView.OpenURL_shellMethod(onlineURL);
            }

        }

        private void continueBtn_Click(object sender, RoutedEventArgs e)
        {
            // The answer is stored before Close, so code that reads IsContinue after the window
            // closes sees the user's choice.
            this.IsContinue = true;
            this.Close();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsContinue = false;
            this.Close();
        }
        #endregion
    }
}
