/*
 * Drives the app-manager panel. It spins a loading image while data is pending, lets the view
 * model stop that spin through a back-reference, and re-localizes the column headers and the
 * "(count … / size)" summary when the view model raises its language event. It also keeps a
 * select-all checkbox and the per-item IsSelected flags in sync, and forwards per-row uninstall
 * and reinstall clicks to the view model. The header TextBlocks and the checkbox are not fields
 * from the XAML. Each is captured by its own Loaded handler, and the language handler needs all of
 * them to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control.ToolsBoxDetail;

namespace PhoneCleanView.View.Control.ToolsBoxDetail
{
    public partial class AppManagerControl 
    {
        /// <summary>
        /// Select-all checkbox, captured in CheckBox_Loaded; CheckBox_Click_1 writes its tri-state
        /// value.
        /// </summary>
        private CheckBox _checkBox;
        /// <summary>
        /// While true, each completed one-second rotation starts another; StopRenderTransform
        /// clears it to end the loop.
        /// </summary>
        public bool isTransform = true;
        /// <summary>
        /// Built lazily by StartRenderTransform and set to null by StopRenderTransform, so the next
        /// start builds a fresh one.
        /// </summary>
        private Storyboard rotateStoryboard;
        /// <summary>
        /// These header TextBlocks are assigned only in their *_Loaded handlers; they stay null
        /// until those run.
        /// </summary>
        private TextBlock origSize;
        private TextBlock txtappName;
        private TextBlock version;
        private TextBlock docSize;
        private TextBlock operation;
        public AppManagerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the spinner and hands this control to the view model, which gets a reference it
        /// can use to call StopRenderTransform. The language handler is attached here, not in the
        /// constructor, because DataContext is only known once the control is loaded.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartRenderTransform();
            isTransform = true;
            LoadingImge.Visibility = Visibility.Visible;
            var model = this.DataContext as AppManagerViewModel;
            if (model != null)
            {
                model.NoticeLangUpdateEvent += viewModel_NoticeLangUpdateEvent;
                model.appManagerControl = this;
            }
        }

        /// <summary>
        /// Assumes every header TextBlock has loaded, since each is dereferenced without a null
        /// check.
        /// </summary>
        void viewModel_NoticeLangUpdateEvent()
        {
            txtappName.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_6");
            origSize.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_7");
            docSize.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_8");
            version.Text = LangResManager.GetResourceValue("IMB_ToolBox_Text_9");
            operation.Text = LangResManager.GetResourceValue("header_id_68");
            appTitle.Text = LangResManager.GetResourceValue("IMB_ToolBox_Title_5");


            var model = this.DataContext as AppManagerViewModel;
            if (model != null && model.AppInfoList != null)
            {
                // Builds "(N <label> / <size>)". For example, 12 apps give "(12 <label> / "
                // followed by GetConvertSizeText of the summed AppSize and ")". An empty list
                // gives a count of 0 and a sum of 0.
                var sb = new StringBuilder();
                string numString = model.AppInfoList.Count().ToString();
                string sizeString =
                    ToolsHelperView.GetConvertSizeText(
                        model.AppInfoList.ToList().Sum(a => a.AppSize));

                sb.Append("(");
                sb.Append(numString);
                sb.Append(" ");
                sb.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                sb.Append(" / ");
                sb.Append(sizeString);
                sb.Append(")");
                model.CountAppInfo = sb.ToString();
            }


        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _checkBox = sender as CheckBox;
        }

        /// <summary>
        /// Select-all: copies the clicked checkbox's state to every item. A null (indeterminate)
        /// state takes the else branch and clears all items.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as AppManagerViewModel;
            if (model != null && model.AppInfoList != null && model.AppInfoList.Count > 0)
            {
                if ((sender as CheckBox).IsChecked == true)
                {
                    for (int i = 0; i < model.AppInfoList.Count; i++)
                    {
                        model.AppInfoList[i].IsSelected = true;
                    }
                }
                else
                {
                    for (int i = 0; i < model.AppInfoList.Count; i++)
                    {
                        model.AppInfoList[i].IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the select-all state from the items. With 5 items and all 5 selected it
        /// becomes true, with 0 selected false, and with 3 selected null (indeterminate).
        /// </summary>
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as AppManagerViewModel;
            if (model != null && model.AppInfoList != null && model.AppInfoList.Count > 0)
            {
                int totalNumber = model.AppInfoList.Count();
                var selectedList = model.AppInfoList.Where(d => d.IsSelected == true);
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
        /// The button's DataContext is its row's AppInfo; the uninstall itself is left to the view
        /// model.
        /// </summary>
        private void UninstallButton_Click(object sender, RoutedEventArgs e)
        {
            var model = (sender as Button).DataContext as AppInfo;
            if (model != null)
            {
                var appManagerVM = this.DataContext as AppManagerViewModel;
                if (appManagerVM != null)
                {
                    appManagerVM.UnistallSingleApp(model);
                }
            }
        }

        private void ReinstallButton_Click(object sender, RoutedEventArgs e)
        {
            var model = (sender as Button).DataContext as AppInfo;
            if (model != null)
            {
                var appManagerVM = this.DataContext as AppManagerViewModel;
                if (appManagerVM != null)
                {
                    appManagerVM.ReistallSingleApp(model);
                }
            }
        }

        private void appListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


        }

        /// <summary>
        /// Rotates LoadingImge's RenderTransform.Angle from 0 to 360 over one second. The target
        /// path needs the image's RenderTransform to expose an Angle property.
        /// </summary>
        public void StartRenderTransform()
        {
            if (this.rotateStoryboard == null)
            {
                this.rotateStoryboard = new Storyboard();
                DoubleAnimation animation1 = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds( 1)));
                Storyboard.SetTarget(animation1, LoadingImge);
                Storyboard.SetTargetProperty(animation1, new PropertyPath("RenderTransform.Angle", new object[0]));
                this.rotateStoryboard.Children.Add(animation1);
                rotateStoryboard.Completed += new EventHandler(rotateStoryboard_Completed);
                // Stop makes the angle fall back to its base value when each pass ends, so every
                // restart begins again from 0.
                this.rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }
            // SnapshotAndReplace replaces any clocks already running on the image. Passing true
            // makes the storyboard controllable, which Remove in StopRenderTransform relies on.
            LoadingImge.BeginStoryboard(this.rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);
        }

        /// <summary>
        /// Chains passes into a continuous spin for as long as isTransform stays true.
        /// </summary>
        void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            if (isTransform == true)
            {
                StartRenderTransform();
            }
        }
        /// <summary>
        /// Clears isTransform first, so a Completed event arriving afterwards does not restart the
        /// animation.
        /// </summary>
        public void StopRenderTransform()
        {
            isTransform = false;
            if (this.rotateStoryboard != null)
            {
                this.rotateStoryboard.Remove(LoadingImge);
                // Detaches the handler; a new delegate for the same method and instance compares
                // equal, so this removes the one added in StartRenderTransform.
                rotateStoryboard.Completed -= new EventHandler(rotateStoryboard_Completed);
                this.rotateStoryboard = new Storyboard();
                this.rotateStoryboard = null;
            }
            LoadingImge.Visibility = Visibility.Hidden;

            GC.Collect();
        }

        private void appNameH_Loaded(object sender, RoutedEventArgs e)
        {
            txtappName = sender as TextBlock;
        }

        private void origSizeH_Loaded(object sender, RoutedEventArgs e)
        {
            origSize = sender as TextBlock;
        }

        private void docSizeH_Loaded(object sender, RoutedEventArgs e)
        {
            docSize = sender as TextBlock;
        }

        private void versionH_Loaded(object sender, RoutedEventArgs e)
        {
            version = sender as TextBlock;
        }

        private void operationH_Loaded(object sender, RoutedEventArgs e)
        {
            operation = sender as TextBlock;
        }
    }
}
