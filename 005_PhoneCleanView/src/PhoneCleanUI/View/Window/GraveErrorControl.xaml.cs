/*
 * Code-behind for a user control whose constructor only loads its XAML, with no other logic.
 */
using System.Windows.Controls;
using System.Windows;

namespace PhoneCleanUI.View.Window
{
    /// <summary>
    /// GraveErrorControl.xaml 的交互逻辑
    /// </summary>
    public partial class GraveErrorControl : UserControl
    {
        public GraveErrorControl()
        {
            InitializeComponent();
        }
    }
}
