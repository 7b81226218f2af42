/*
 * Loads the XAML layout of a WPF wait control; the code-behind adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhoneCleanView.View.Control.ToolsBoxDetail
{
    /// <summary>
    /// Interaction logic for WaitControl.xaml
    /// </summary>
    public partial class WaitControl : UserControl
    {
        public WaitControl()
        {
            InitializeComponent();
        }
    }
}
