/*
 * Code-behind for a user control with no logic of its own; the constructor only loads its XAML
 * content.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// WipeCleanControl.xaml 的交互逻辑
    /// </summary>
    public partial class WipeCleanControl : UserControl
    {

        public WipeCleanControl()
        {
            InitializeComponent();
        }
    }
}
