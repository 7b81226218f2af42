namespace PhoneCleanUI.View.Control
{
    public partial class ResultControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// This control only loads its XAML and has no code of its own.
        /// </summary>
        public ResultControl()
        {
            InitializeComponent();
        }
    }
}
