using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// The choice of the program language (first start and settings).
    /// </summary>
    public partial class LanguageWindow : System.Windows.Window
    {
        public LanguageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True once another language was chosen.
        /// </summary>
        public bool IsSetting { get; set; }

        /// <summary>
        /// The language is applied only through OK. Closing with the close button keeps the current
        /// language.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            LanguageSettingViewModel languageVM = DataContext as LanguageSettingViewModel;
            if (languageVM != null)
            {
                languageVM.UpdateSoftWareLang();
            }
            // The window closes even when no LanguageSettingViewModel is set.
            this.Close();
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
