/*
 * Code-behind for a WPF control that lists photos with check boxes and spins a loading image while
 * work runs. On load it starts the spin, subscribes to the view model's language-update event and
 * gives the view model this control, through which the view model can call StopRenderTransform.
 * The language handler relabels three header text blocks and the title, then stores a count and
 * size summary on the view model. A select-all box in the header checks or clears every photo, and
 * each item click brings it back in line as checked, unchecked or indeterminate.
 */
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.ToolsBoxDetail;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control.ToolsBoxDetail
{
    /// <summary>
    /// Interaction logic for PhotoCleanControl.xaml
    /// </summary>
    public partial class PhotoCleanControl : UserControl
    {
        /// <summary>
        /// Header select-all box, saved by CheckBox_Loaded and set by CheckBox_Click_1; it must
        /// have loaded before an item click reaches that handler.
        /// </summary>
        private CheckBox _checkBox;
        private Storyboard rotateStoryboard;
        /// <summary>
        /// Name, date and size headers captured by their Loaded handlers; the language handler
        /// assumes all three are set.
        /// </summary>
        private TextBlock txtName;
        private TextBlock txtDate;
        private TextBlock txtSize;

        public PhotoCleanControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Keeps the one-second spin repeating while true; StopRenderTransform is the only place
        /// that clears it.
        /// </summary>
        public bool isTransform = true;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartRenderTransform();
            this.isTransform = true;
            this.LoadingImge.Visibility = Visibility.Visible;
            PhotoCleanViewModel viewModel = this.DataContext as PhotoCleanViewModel;
            if (null != viewModel)
            {
                viewModel.NoticeLangUpdateEvent += new ToolboxVMBase.NoticeLangUpdateHandler(this.viewModel_NoticeLangUpdateEvent);
                // This reference lets the view model reach the control, for example to stop the
                // spinner when its work ends.
                viewModel.photoCleanControl = this;
            }
        }
        /// <summary>
        /// PhotoViewModel_NoticeLangUpdateEvent
        /// </summary>
        private void viewModel_NoticeLangUpdateEvent()
        {
            txtName.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_26");
            txtDate.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_30");
            txtSize.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_31");
            this.PhoneCleanTitle.Text = LangResManager.GetResourceValue("IMB_ToolBox_Title_6");
            PhotoCleanViewModel photoVM = this.DataContext as PhotoCleanViewModel;
            if (null != photoVM && null != photoVM.PhotoVmList)
            {
                StringBuilder _countInfo = new StringBuilder();
                // Two photos yield "(2 ", the resource word, " / ", the formatted sum of their
                // PhotoSize values and ")", which goes to CountPhotoInfo on the view model.
                string _countTemp = photoVM.PhotoVmList.Count().ToString();
                string _sizeTemp = ToolsHelperView.GetConvertSizeText(photoVM.PhotoVmList.ToList().Sum(a => a.PhotoSize));
                _countInfo.Append("(");
                _countInfo.Append(_countTemp);
                _countInfo.Append(" ");
                _countInfo.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                _countInfo.Append(" / ");
                _countInfo.Append(_sizeTemp);
                _countInfo.Append(")");
                photoVM.CountPhotoInfo = _countInfo.ToString();
            }
        }
        /// <summary>
        /// CheckBox Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _checkBox = sender as CheckBox;
        }
        /// <summary>
        /// CheckBox Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            PhotoCleanViewModel _vm = this.DataContext as PhotoCleanViewModel;
            if (null != _vm && null != _vm.PhotoVmList && _vm.PhotoVmList.Count > 0)
            {
                // A checked box marks every photo; unchecked or null unmarks every photo. Nothing
                // happens without a view model or with an empty list.
                if (true == (sender as CheckBox).IsChecked)
                {
                    for (int i = 0; i < _vm.PhotoVmList.Count; i++)
                    {
                        _vm.PhotoVmList[i].IsChecked = true;
                    }
                }
                else
                {
                    for (int j = 0; j < _vm.PhotoVmList.Count; j++)
                    {
                        _vm.PhotoVmList[j].IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// CheckBox Click_1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            PhotoCleanViewModel _vm = this.DataContext as PhotoCleanViewModel;
            if (null != _vm && null != _vm.PhotoVmList && _vm.PhotoVmList.Count > 0)
            {
                // Three photos with one checked leave the header box indeterminate (null); all
                // three checked give true and none give false.
                int count = _vm.PhotoVmList.Count();
                var sItem = from p in _vm.PhotoVmList where p.IsChecked == true select p;
                if (sItem.Count() == count)
                {
                    _checkBox.IsChecked = true;
                }
                else if (sItem.Count() == 0)
                {
                    _checkBox.IsChecked = false;
                }
                else
                {
                    _checkBox.IsChecked = null;
                }
            }
        }
        /// <summary>
        /// start render transform
        /// </summary>
        public void StartRenderTransform()
        {
            // The storyboard is built once and reused until StopRenderTransform discards it; each
            // run turns the image a full 360 degrees in one second.
            if (null == this.rotateStoryboard)
            {
                this.rotateStoryboard = new Storyboard();
                var animation = new System.Windows.Media.Animation.DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(animation, this.LoadingImge);
                Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.Angle"));
                this.rotateStoryboard.Children.Add(animation);
                this.rotateStoryboard.Completed += this.rotateStoryboard_Completed;
                // With FillBehavior.Stop the angle falls back to its base value when a turn ends,
                // and Completed then starts the next turn from 0.
                this.rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }
            // The controllable begin, replacing any running animation, is what lets Remove in
            // StopRenderTransform halt it.
            this.LoadingImge.BeginStoryboard(this.rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }
        /// <summary>
        /// RotateStoryboard Complete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            // Restarts the turn only while isTransform is true, so clearing the flag ends the loop
            // after the current turn.
            if (this.isTransform)
            {
                this.StartRenderTransform();
            }
        }
        /// <summary>
        /// stop render transform
        /// </summary>
        public void StopRenderTransform()
        {
            // Clearing the flag, removing the storyboard and unhooking Completed together stop any
            // further turn; a later StartRenderTransform builds a new storyboard.
            isTransform = false;
            if (null != this.rotateStoryboard)
            {
                this.rotateStoryboard.Remove(this.LoadingImge);
                this.rotateStoryboard.Completed -= this.rotateStoryboard_Completed;
                this.rotateStoryboard = new Storyboard();
                this.rotateStoryboard = null;
            }
            this.LoadingImge.Visibility = Visibility.Hidden;
            GC.Collect();
        }
        /// <summary>
        /// name loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nameH_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.txtName = sender as TextBlock;
        }
        /// <summary>
        /// date loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dateH_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.txtDate = sender as TextBlock;
        }
        /// <summary>
        /// size loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sizeH_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.txtSize = sender as TextBlock;
        }
    }
}
