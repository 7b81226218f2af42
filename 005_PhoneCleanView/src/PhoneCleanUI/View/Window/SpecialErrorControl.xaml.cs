namespace PhoneCleanUI.View.Window
{
    public partial class SpecialErrorControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// This control has no behaviour of its own beyond its markup.
        /// </summary>
        public SpecialErrorControl()
        {
            InitializeComponent();
        }
    }
}
