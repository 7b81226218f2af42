/*
 * Code-behind for a user control that only loads its XAML in the constructor;
 * CreateIndicatorRectangle and the Loaded handler have empty bodies, so no logic runs here beyond
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using PhoneCleanUI.ViewModel;
using PhoneCleanUI.ViewModel.ViewControlViewModel;
using System.Windows.Media.Animation;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Utilities;
using ToolsHelper.SysLog;
using PhoneCleanUI.Model;

namespace PhoneCleanUI.View.ViewControl
{
    /// <summary>
    /// Interaction logic for NotConnectionView.xaml
    /// </summary>
    public partial class NotConnectionView : UserControl
    {
        public NotConnectionView()
        {
            InitializeComponent();
        }

        private void CreateIndicatorRectangle()
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
		}
	}
}
