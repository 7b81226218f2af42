using System.Windows;

namespace PhoneClean.View.Windows
{
    /// <summary>
    /// Shown after a clean with the space it saved.
    /// </summary>
    public partial class Support : Window
    {
        public Support()
        {
            InitializeComponent();
        }

        public void SetCleanSize(string cleanSize)
        {
            txtCleanSize.Text = cleanSize;
        }
    }
}
