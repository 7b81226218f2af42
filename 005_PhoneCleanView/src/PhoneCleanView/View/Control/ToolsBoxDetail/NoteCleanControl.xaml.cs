/*
 * Code-behind for a WPF control that lists notes with check boxes, spins a loading image while
 * work runs, and shows the selected note's date and content in a detail panel. On load it starts
 * the spin, subscribes to the view model's language-update event, and hands the view model this
 * control and its list view, so the view model can stop the spinner and reach the list. Header
 * text blocks and the select-all check box are captured by their own Loaded handlers and used
 * later. The spin repeats each second until StopRenderTransform clears isTransform.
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
    /// Interaction logic for NoteCleanControl.xaml
    /// </summary>
    public partial class NoteCleanControl : UserControl
    {
        /// <summary>
        /// Select-all check box captured by CheckBox_Loaded; CheckBox_Click_1 writes true, false or
        /// null into it, so it must have loaded before any item is clicked.
        /// </summary>
        private CheckBox _checkBox;
        private Storyboard rotateStoryboard;
        /// <summary>
        /// Header text blocks captured by nameH_Loaded and timeH_Loaded; the language handler
        /// writes into them, so they must exist before the view model raises its event.
        /// </summary>
        private TextBlock txtName;
        private TextBlock txtTime;

        public NoteCleanControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Read by rotateStoryboard_Completed to decide whether to spin again; only
        /// StopRenderTransform sets it to false.
        /// </summary>
        public bool isTransform = true;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting the spin before setting the flag still works, because the flag is first
            // read when the one-second turn completes.
            StartRenderTransform();
            this.isTransform = true;
            this.LoadingImge.Visibility = Visibility.Visible;
            NoteCleanViewModel viewModel = this.DataContext as NoteCleanViewModel;
            if (null != viewModel)
            {
                viewModel.NoticeLangUpdateEvent += new ToolboxVMBase.NoticeLangUpdateHandler(this.noteCleanVM_NoticeLangUpdateEvent);
                // With this control and the list view, the view model can call StopRenderTransform
                // and work with the list directly.
                viewModel._notesControl = this;
                viewModel.dataView = this.listview;
            }
        }
        /// <summary>
        /// Note Clean VM Notice Lang Update Event
        /// </summary>
        private void noteCleanVM_NoticeLangUpdateEvent()
        {
            txtName.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_26");
            txtTime.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_27");
            this.noteTitle.Text = LangResManager.GetResourceValue("IMB_ToolBox_Title_2");
            NoteCleanViewModel noteVM = this.DataContext as NoteCleanViewModel;
            if (null != noteVM && null != noteVM.NotesDataVmList)
            {
                StringBuilder _countInfo = new StringBuilder();
                // With three notes this builds "(3 ", the resource word, " / ", the formatted
                // total of their FileSize values and ")"; an empty list gives a count of 0 and a
                // total of 0.
                string _countTemp = noteVM.NotesDataVmList.Count().ToString();
                string _sizeTemp = ToolsHelperView.GetConvertSizeText(noteVM.NotesDataVmList.ToList().Sum(a => a.FileSize));
                _countInfo.Append("(");
                _countInfo.Append(_countTemp);
                _countInfo.Append(" ");
                _countInfo.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                _countInfo.Append(" / ");
                _countInfo.Append(_sizeTemp);
                _countInfo.Append(")");
                noteVM.CountNoteInfo = _countInfo.ToString();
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
            NoteCleanViewModel _vm = this.DataContext as NoteCleanViewModel;
            if (null != _vm && null != _vm.NotesDataVmList && _vm.NotesDataVmList.Count > 0)
            {
                // Only true checks every item; false and the indeterminate null both uncheck them
                // all, so clicking a partly checked box clears the list.
                if (true == (sender as CheckBox).IsChecked)
                {
                    for (int i = 0; i < _vm.NotesDataVmList.Count; i++)
                    {
                        _vm.NotesDataVmList[i].IsChecked = true;
                    }
                }
                else
                {
                    for (int j = 0; j < _vm.NotesDataVmList.Count; j++)
                    {
                        _vm.NotesDataVmList[j].IsChecked = false;
                    }
                }
            }
        }
        /// <summary>
        /// CheckBox Click1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            NoteCleanViewModel _vm = this.DataContext as NoteCleanViewModel;
            if (null != _vm && null != _vm.NotesDataVmList && _vm.NotesDataVmList.Count > 0)
            {
                // Syncs the select-all box with the items: of 5 items, 5 checked gives true, 0
                // gives false and 2 gives null, the indeterminate state. The query is lazy and is
                // counted again for each comparison; an empty list leaves the box unchanged.
                int count = _vm.NotesDataVmList.Count();
                var sItem = from p in _vm.NotesDataVmList where p.IsChecked == true select p;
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
        /// ListView Selection Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null != listview.SelectedItem)
            {
                // Any selection shows the panel; an item that is not a note shows it with blank
                // text, and clearing the selection hides it.
                detailPanel.Visibility = Visibility.Visible;
                NotesDataViewModel n = listview.SelectedItem as NotesDataViewModel;
                if (null != n)
                {
                    dateBlock.Text = n.ModifiedDate;
                    contentBlock.Text = n.NotesContent;
                }
                else
                {
                    dateBlock.Text = "";
                    contentBlock.Text = "";
                }
            }
            else
            {
                detailPanel.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// start render transform
        /// </summary>
        public void StartRenderTransform()
        {
            if (null == this.rotateStoryboard)
            {
                // Turns the loading image from 0 to 360 degrees in one second; the target path
                // requires the image's RenderTransform to have an Angle property.
                this.rotateStoryboard = new Storyboard();
                var animation = new System.Windows.Media.Animation.DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(animation, this.LoadingImge);
                Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.Angle"));
                this.rotateStoryboard.Children.Add(animation);
                // Completed chains the next turn, and FillBehavior.Stop returns the angle to its
                // base value at the end, so restarting from 0 continues the turn without a jump.
                this.rotateStoryboard.Completed += this.rotateStoryboard_Completed;
                this.rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }
            // SnapshotAndReplace replaces any animation already on the image, and the controllable
            // flag lets StopRenderTransform remove this storyboard later.
            this.LoadingImge.BeginStoryboard(this.rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }
        /// <summary>
        /// RotateStoryboard Completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rotateStoryboard_Completed(object sender, EventArgs e)
        {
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
            isTransform = false;
            if (null != this.rotateStoryboard)
            {
                // Removing the storyboard ends the animation, unhooking Completed breaks the
                // restart chain, and the null field makes the next start build a fresh storyboard.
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
        /// time loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeH_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtTime = sender as TextBlock;
        }

    }
}
