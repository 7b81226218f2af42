/*
 * Code-behind for an attachment detail view: clicking an attachment's border flips that
 * AttachmentModel's IsCheck and passes the item to AttachmentDetailViewModel so it can update the
 * related check-box state.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.Details;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace PhoneCleanView.View.Control.Details
{
    /// <summary>
    /// AttachmentControl.xaml 的交互逻辑
    /// </summary>
    public partial class AttachmentControl : UserControl
    {
        public AttachmentControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 切换选中状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            AttachmentDetailViewModel viewModel = this.DataContext as AttachmentDetailViewModel;
            // The clicked border's DataContext is the attachment for that cell; anything else
            // leaves the click ignored.
            AttachmentModel item = border.DataContext as AttachmentModel;

            if (item != null)
            {
                item.IsCheck = item.IsCheck ? false : true;

                viewModel.ChangePhotoCheckBoxStatus(item);
            }
        }
    }
}
