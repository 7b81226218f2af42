using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// What the upgrade adds, with the registration of a key.
    /// </summary>
    public partial class UpgradeWindow : System.Windows.Window
    {
        public UpgradeWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True once a valid key was registered.
        /// </summary>
        public bool IsRegister { get; private set; }

        private void RegisterBtn_Click(object sender, RoutedEventArgs e)
        {
            // Trimming stops stray spaces around a pasted key from failing the check. IsRegister
            // is set before Close, so a caller sees true after ShowDialog.
            if (ActivateManager.CreateInstence().RegisterActivateSoftware(this.txtKey.Text.Trim()))
            {
                IsRegister = true;
                this.Close();
            }
            else
            {
                // On a failed key the window stays open with the key still typed in.
                this.txtError.Text = LanguageResManager.GetResourceValue("RegisterWindow_Fail");
            }
        }

        private void BuyBtn_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open so a bought key can be entered.
            ToolsHelpeView.OpenURL_shellMethod(AffiliateManage.GetAffiliateReplaceURL(ReplaceEnum.Buy));
        }

        public void SetWindowTitle()
        {
            string title = ToolsHelpeView.GetWindowTitle();
            this.lblTitle.Content = title;
            this.Title = title;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetWindowTitle();
            // Content is loaded only in Loaded, after the title is set, and only when the
            // DataContext is an UpgradeViewModel.
            UpgradeViewModel upgradeVM = DataContext as UpgradeViewModel;
            if (upgradeVM != null)
            {
                upgradeVM.LoadContentToView();
            }
        }

        private void HeadPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
