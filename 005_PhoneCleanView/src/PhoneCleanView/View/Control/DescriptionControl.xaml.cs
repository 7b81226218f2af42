/*
 * Code-behind for a user control that only loads its XAML-defined content and has no logic or
 * state of its own.
 */
namespace PhoneCleanView.View.Control {
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// Interaction logic for DescriptionControl.xaml
    /// </summary>
    public partial class DescriptionControl : System.Windows.Controls.UserControl {
        
        public DescriptionControl() {
            this.InitializeComponent();
        }
    }
}
