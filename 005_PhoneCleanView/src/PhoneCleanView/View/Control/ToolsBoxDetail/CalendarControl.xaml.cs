/*
 * Drives the calendar panel. It spins a loading image until the view model calls
 * StopRenderTransform through the back-reference set on load. It re-localizes the column headers
 * and the "(count label)" summary when the view model raises its language event. It also keeps a
 * select-all checkbox consistent with the IsChecked flags on CalendarDataVmList, and captures each
 * header TextBlock and the checkbox in its own Loaded handler.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.ToolsBoxDetail;

namespace PhoneCleanView.View.Control.ToolsBoxDetail
{
    public partial class CalendarControl
    {
        /// <summary>
        /// Select-all checkbox, captured in CheckBox_Loaded and given its tri-state value by
        /// CheckBox_Click_1.
        /// </summary>
        private CheckBox _checkBox;
        /// <summary>
        /// While true, each finished rotation restarts the spinner; StopRenderTransform sets it
        /// false.
        /// </summary>
        public bool isTransform = true;
        private Storyboard rotateStoryboard;
        /// <summary>
        /// Header TextBlocks, set only by their *_Loaded handlers and used by the language handler.
        /// </summary>
        private TextBlock txtSummary;
        private TextBlock txtLocation;
        private TextBlock txtFrom;
        private TextBlock txtTo;
        public CalendarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to the language event and gives the view model this control once DataContext
        /// is available.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartRenderTransform();
            isTransform = true;
            LoadingImge.Visibility = Visibility.Visible;
            var model = this.DataContext as CalendarViewModel;
            if (model != null)
            {
                model.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;
                model.calendarControl = this;
            }
        }

        /// <summary>
        /// Needs all four header TextBlocks to have loaded, since none is null-checked.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            txtSummary.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_21");
            txtLocation.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_22");
            txtFrom.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_23");
            txtTo.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_24");
            calendarTitle.Text = LangResManager.GetResourceValue("IMB_ToolBox_Title_7");


            var model = this.DataContext as CalendarViewModel;
            if (model != null && model.CalendarDataVmList != null)
            {
                // Yields "(N <label>)". For example, 4 entries give "(4 " plus the resource text
                // and ")". Unlike the app summary, no size is shown.
                var sb = new StringBuilder();
                string numString = model.CalendarDataVmList.Count().ToString();

                sb.Append("(");
                sb.Append(numString);
                sb.Append(" ");
                sb.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                sb.Append(")");
                model.CountCalendarInfo = sb.ToString();
            }
        }
        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _checkBox = sender as CheckBox;
        }

        /// <summary>
        /// Applies the select-all state to every entry. An indeterminate (null) state clears them
        /// all.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CalendarViewModel;
            if (model != null && model.CalendarDataVmList != null && model.CalendarDataVmList.Count > 0)
            {
                if ((sender as CheckBox).IsChecked == true)
                {
                    for (int i = 0; i < model.CalendarDataVmList.Count; i++)
                    {
                        model.CalendarDataVmList[i].IsChecked = true;
                    }
                }
                else
                {
                    for (int i = 0; i < model.CalendarDataVmList.Count; i++)
                    {
                        model.CalendarDataVmList[i].IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Derives the select-all state. With 6 entries, 6 checked gives true, 0 gives false, and 2
        /// gives null.
        /// </summary>
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {

            var model = this.DataContext as CalendarViewModel;
            if (model != null && model.CalendarDataVmList != null && model.CalendarDataVmList.Count > 0)
            {
                int totalNumber = model.CalendarDataVmList.Count();
                var selectedList = model.CalendarDataVmList.Where(d => d.IsChecked == true);
                if (selectedList.Count() == totalNumber)
                {
                    _checkBox.IsChecked = true;
                }
                else if (selectedList.Count() == 0)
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
        /// A one-second 0→360 rotation of LoadingImge, created once and reused until
        /// StopRenderTransform discards it.
        /// </summary>
        public void StartRenderTransform()
        {
            if (this.rotateStoryboard == null)
            {
                this.rotateStoryboard = new Storyboard();
                DoubleAnimation animation1 = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(animation1, LoadingImge);
                Storyboard.SetTargetProperty(animation1, new PropertyPath("RenderTransform.Angle", new object[0]));
                this.rotateStoryboard.Children.Add(animation1);
                rotateStoryboard.Completed += new EventHandler(rotateStoryboard_Completed);
                this.rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }
            // Replaces any running clocks on the image. It is controllable so that Remove can
            // later detach it.
            LoadingImge.BeginStoryboard(this.rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Restarts the pass while isTransform is true, making the spin continuous.
        /// </summary>
        void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            if (isTransform == true)
            {
                StartRenderTransform();
            }
        }
        /// <summary>
        /// Turns off the restart flag before removing the storyboard, then hides the image. Calling
        /// it again is harmless, because the storyboard is already null.
        /// </summary>
        public void StopRenderTransform()
        {
            isTransform = false;
            if (this.rotateStoryboard != null)
            {
                this.rotateStoryboard.Remove(LoadingImge);
                rotateStoryboard.Completed -= new EventHandler(rotateStoryboard_Completed);
                this.rotateStoryboard = new Storyboard();
                this.rotateStoryboard = null;
            }
            LoadingImge.Visibility = Visibility.Hidden;

            GC.Collect();
        }

        /// <summary>
        /// Captures the header TextBlock for later re-localization.
        /// </summary>
        private void summaryH_Loaded(object sender, RoutedEventArgs e)
        {
            txtSummary = sender as TextBlock;
        }

        private void locationH_Loaded(object sender, RoutedEventArgs e)
        {
            txtLocation = sender as TextBlock;
        }

        private void fromH_Loaded(object sender, RoutedEventArgs e)
        {
            txtFrom = sender as TextBlock;
        }

        private void toH_Loaded(object sender, RoutedEventArgs e)
        {
            txtTo = sender as TextBlock;
        }
    }
}
