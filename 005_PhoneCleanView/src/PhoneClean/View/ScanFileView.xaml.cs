using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneClean.View
{
    /// <summary>
    /// Scan results: the app and media lists under their headers. The view model collapses a list
    /// by setting its panel's Height to 0 and Tag to 1; a click on a header arrow opens or closes it.
    /// </summary>
    public partial class ScanFileView : UserControl
    {
        public ScanFileView()
        {
            InitializeComponent();
        }

        private void Expander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image expander = (Image)sender;
            StackPanel panel = expander == ImgAppExpander ? AppDatePanel : MediaDatePanel;
            if (panel.Height == 0)
            {
                panel.Height = double.NaN;
                panel.Tag = 2;
                expander.SetResourceReference(StyleProperty, "UpExpanderImage");
            }
            else
            {
                panel.Height = 0;
                panel.Tag = 1;
                expander.SetResourceReference(StyleProperty, "DownExpanderImage");
            }
        }
    }
}
