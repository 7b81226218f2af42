/*
 * Code-behind for a restore view with two backup lists and two loading spinners. On load it hands
 * itself to a RestoreDataViewModel held in DataContext, which gives that view model a reference to
 * this control. UpdateListColumnHeadName fills header TextBlocks from language resources. It needs
 * those fields to have been captured first by their Loaded handlers. The two list methods animate
 * Height over 0.2 s: deviceBackupList moves between 0 and 196, allBackupList between 196 and 440.
 * The vertical scrollbar is hidden during each animation and restored in a Completed handler. Each
 * spinner restarts its one-second turn from its Completed handler while its flag stays true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PhoneCleanView.Utilities;
using PhoneCleanView.ViewModel.Control;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// RestoreDataControl.xaml 的交互逻辑
    /// </summary>
    public partial class RestoreDataControl
    {


        #region 成员变量声明
        /// <summary>
        /// While true, each finished turn of the first spinner starts another; StopRenderTransform
        /// sets it false, and nothing in this class sets it back to true.
        /// </summary>
        public Boolean isTransform = true;
        /// <summary>
        /// Plays the same role for the second spinner and is cleared by StopRenderTransform1.
        /// </summary>
        public Boolean isTransform1 = true;
        #endregion

        #region 构造与析构

        /// <summary>
        /// 构造函数
        /// </summary>
        public RestoreDataControl()
        {
            InitializeComponent();
        }

        #endregion

        #region 控件事件 


        /// <summary>
        /// 画面加载事件（将自身传给ViewModel）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext may hold another type or null; the as-cast plus null check then skips
            // the handoff instead of throwing.
            RestoreDataViewModel vm = DataContext as RestoreDataViewModel;
            if (vm != null) vm.RestoreDataInstence = this;
        }
        #endregion

        /// <summary>
        /// 根据语言重新设置表头文字
        /// </summary>
        public void UpdateListColumnHeadName()
        {
            // Each pair of fields (txtName and txtName1, and so on) gets the same key, so both
            // header rows show the same text; any field whose Loaded handler has not run is still
            // null, and assigning its Text throws NullReferenceException.
            txtName.Text = LangResManager.GetResourceValue("header_id_40");
            txtName1.Text = LangResManager.GetResourceValue("header_id_40");
            txtSize.Text = LangResManager.GetResourceValue("header_id_5");
            txtSize1.Text = LangResManager.GetResourceValue("header_id_5");
            txtDate.Text = LangResManager.GetResourceValue("header_id_10");
            txtDate1.Text = LangResManager.GetResourceValue("header_id_10");
            txtFrom.Text = LangResManager.GetResourceValue("header_id_51");
            txtFrom1.Text = LangResManager.GetResourceValue("header_id_51");
            // Both operation headers share key header_id_68.
            txtCurOperation.Text = LangResManager.GetResourceValue("header_id_68");
            txtOperation.Text = LangResManager.GetResourceValue("header_id_68");
        }

        /// <summary>
        /// 备份列表的高度动画
        /// </summary>
        /// <param name="isNarrow"></param>
        public void ListNarrowHeigthScanButtonAnimation(Boolean isNarrow)
        {
            // The scrollbar is hidden before the early-return checks, so it is hidden even when no
            // animation runs; only the narrowing path's Completed handler sets it back to Auto.
            ScrollViewer.SetVerticalScrollBarVisibility(deviceBackupList, ScrollBarVisibility.Hidden);
            narrow_heigth_StoryBoard = new Storyboard();
            DoubleAnimation animation = null;
            if (isNarrow)
            {
                // A list that is already at 0 returns here before any animation is built, so
                // calling narrow twice does nothing further.
                if (deviceBackupList.ActualHeight == 0) return;
                RestoreDataViewModel vm = DataContext as RestoreDataViewModel;
                // The view model receives the end height before the animation starts, not when it
                // finishes.
                if (vm != null) vm.DeviceBackupHeight = 0;
                // Narrowing starts from the current ActualHeight, for example 196 down to 0 over
                // 0.2 s, so a list caught mid-expansion shrinks from where it is.
                animation = new DoubleAnimation(deviceBackupList.ActualHeight, 0, new Duration(TimeSpan.FromSeconds(0.2)));
            }
            else
            {
                // Expanding always starts from 0 rather than ActualHeight, so a list sitting at
                // 120 jumps to 0 and then grows to 196.
                if (deviceBackupList.ActualHeight == 196) return;
                RestoreDataViewModel vm = DataContext as RestoreDataViewModel;
                if (vm != null) vm.DeviceBackupHeight = 196;
                // The panel is made visible before growing, because the narrowing Completed
                // handler collapses it.
                devicePanel.Visibility = Visibility.Visible;
                animation = new DoubleAnimation(0, 196, new Duration(TimeSpan.FromSeconds(0.2)));
            }
            Storyboard.SetTarget(animation, deviceBackupList);
            Storyboard.SetTargetProperty(animation, new PropertyPath(HeightProperty));
            narrow_heigth_StoryBoard.Children.Add(animation);
            // Completed is hooked only when narrowing, so after an expansion the scrollbar stays
            // Hidden until a later narrowing finishes.
            if (isNarrow) narrow_heigth_StoryBoard.Completed += narrow_heigth_StoryBoard_Completed;
            // SnapshotAndReplace takes over any running height animation at its current value; the
            // DoubleAnimation keeps its default HoldEnd, so Height stays at 0 or 196 afterwards.
            deviceBackupList.BeginStoryboard(narrow_heigth_StoryBoard, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Runs when the narrowing animation ends: it collapses the panel, drops the narrowing
        /// storyboard and turns the scrollbar back to Auto.
        /// </summary>
        private void narrow_heigth_StoryBoard_Completed(object sender, EventArgs e)
        {
            devicePanel.Visibility = Visibility.Collapsed;
            spread_heigth_StoryBoard = new Storyboard();
            narrow_heigth_StoryBoard = null;
            ScrollViewer.SetVerticalScrollBarVisibility(deviceBackupList, ScrollBarVisibility.Auto);
        }

        /// <summary>
        /// 备份列表的高度动画
        /// </summary>
        /// <param name="isNarrow"></param>
        public void ListSpreadHeigthScanButtonAnimation(Boolean isNarrow)
        {
            // Here isNarrow true means 196 and false means 440; both directions start from the
            // current ActualHeight, for example 300 up to 440.
            ScrollViewer.SetVerticalScrollBarVisibility(allBackupList, ScrollBarVisibility.Hidden);
            spread_heigth_StoryBoard = new Storyboard();
            DoubleAnimation animation = null;
            if (isNarrow)
            {
                // The early returns use exact double equality, so a list at 195.5 still animates
                // to 196.
                if (allBackupList.ActualHeight == 196) return;
                RestoreDataViewModel vm = DataContext as RestoreDataViewModel;
                if (vm != null) vm.AllBackupHeight = 196;
                animation = new DoubleAnimation(allBackupList.ActualHeight, 196, new Duration(TimeSpan.FromSeconds(0.2)));
            }
            else
            {
                if (allBackupList.ActualHeight == 440) return;
                RestoreDataViewModel vm = DataContext as RestoreDataViewModel;
                if (vm != null) vm.AllBackupHeight = 440;

                animation = new DoubleAnimation(allBackupList.ActualHeight, 440, new Duration(TimeSpan.FromSeconds(0.2)));
            }
            Storyboard.SetTarget(animation, allBackupList);
            Storyboard.SetTargetProperty(animation, new PropertyPath(HeightProperty));
            spread_heigth_StoryBoard.Children.Add(animation);
            // Unlike the device list, Completed is hooked in both directions, so the scrollbar
            // returns to Auto after either.
            spread_heigth_StoryBoard.Completed += spread_heigth_StoryBoard_Completed;
            allBackupList.BeginStoryboard(spread_heigth_StoryBoard, HandoffBehavior.SnapshotAndReplace);
        }

        private void spread_heigth_StoryBoard_Completed(object sender, EventArgs e)
        {
            spread_heigth_StoryBoard = new Storyboard();
            spread_heigth_StoryBoard = null;
            // Brings back the scrollbar that was hidden when the animation started.
            ScrollViewer.SetVerticalScrollBarVisibility(allBackupList, ScrollBarVisibility.Auto);
        }

        #region Loading Transform

        /// <summary>
        /// The storyboard is built on first use and reused; each call plays one 0 to 360 turn on
        /// LoadingImge's RenderTransform.Angle, which requires that RenderTransform to be a
        /// transform with an Angle property, such as RotateTransform.
        /// </summary>
        public void StartRenderTransform()
        {
            if (rotateStoryboard == null)
            {
                rotateStoryboard = new Storyboard();
                // Create a DoubleAnimation for the rotation
                DoubleAnimation rotationAnim = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(rotationAnim, LoadingImge);
                Storyboard.SetTargetProperty(rotationAnim, new PropertyPath("RenderTransform.Angle"));

                // Add the animation to the storyboard
                rotateStoryboard.Children.Add(rotationAnim);
                // Completed fires after each one-second turn, and the handler starts the next turn
                // while isTransform is true, giving a continuous spin.
                rotateStoryboard.Completed += rotateStoryboard_Completed;
                // With FillBehavior.Stop the angle returns to its base value when a turn ends, so
                // the next turn's start at 0 does not jump.
                rotateStoryboard.FillBehavior = FillBehavior.Stop;
            }
            // Start the storyboard
            LoadingImge.BeginStoryboard(rotateStoryboard, HandoffBehavior.SnapshotAndReplace, true);

        }

        void rotateStoryboard_Completed(object sender, EventArgs e)
        {
            // Once isTransform is false, the current turn finishes and no new one starts.
            if (isTransform == true)
            {
                StartRenderTransform();
            }
        }

        /// <summary>
        /// Sets the flag, detaches the handler and drops the storyboard so the chain cannot
        /// restart, then hides the image; a later StartRenderTransform rebuilds the storyboard but,
        /// with the flag still false, plays a single turn.
        /// </summary>
        public void StopRenderTransform()
        {
            isTransform = false;
            if (rotateStoryboard != null)
            {
                rotateStoryboard.Completed -= rotateStoryboard_Completed;
                rotateStoryboard = new Storyboard();
                rotateStoryboard = null;
            }
            LoadingImge.Visibility = Visibility.Hidden;
            GC.Collect();
        }

        /// <summary>
        /// Mirrors StartRenderTransform for LoadingImge1, using rotateStoryboard1 and isTransform1.
        /// </summary>
        public void StartRenderTransform1()
        {
            if (rotateStoryboard1 == null)
            {
                rotateStoryboard1 = new Storyboard();
                // Create a DoubleAnimation for the rotation
                DoubleAnimation rotationAnim = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(rotationAnim, LoadingImge1);
                Storyboard.SetTargetProperty(rotationAnim, new PropertyPath("RenderTransform.Angle"));

                // Add the animation to the storyboard
                rotateStoryboard1.Children.Add(rotationAnim);
                rotateStoryboard1.Completed += rotateStoryboard_Completed1;
                rotateStoryboard1.FillBehavior = FillBehavior.Stop;
            }
            // Start the storyboard
            LoadingImge1.BeginStoryboard(rotateStoryboard1, HandoffBehavior.SnapshotAndReplace, true);

        }

        void rotateStoryboard_Completed1(object sender, EventArgs e)
        {
            if (isTransform1 == true)
            {
                StartRenderTransform1();
            }
        }

        /// <summary>
        /// Mirrors StopRenderTransform for the second spinner.
        /// </summary>
        public void StopRenderTransform1()
        {
            isTransform1 = false;
            if (rotateStoryboard1 != null)
            {
                rotateStoryboard1.Completed -= rotateStoryboard_Completed1;
                rotateStoryboard1 = new Storyboard();
                rotateStoryboard1 = null;
            }
            LoadingImge1.Visibility = Visibility.Hidden;
            GC.Collect();
        }

        #endregion

        /// <summary>
        /// Each of these Loaded handlers stores its sender in the matching field; the header fields
        /// are set only this way, and sender as TextBlock leaves null if the sender is some other
        /// element.
        /// </summary>
        private void txtName_Loaded(object sender, RoutedEventArgs e)
        {
            txtName = sender as TextBlock;
        }

        private void txtSize_Loaded(object sender, RoutedEventArgs e)
        {
            txtSize = sender as TextBlock;
        }

        private void txtDate_Loaded(object sender, RoutedEventArgs e)
        {
            txtDate = sender as TextBlock;
        }

        private void txtFrom_Loaded(object sender, RoutedEventArgs e)
        {
            txtFrom = sender as TextBlock;
        }


        private void txtName1_Loaded(object sender, RoutedEventArgs e)
        {
            txtName1 = sender as TextBlock;
        }

        private void txtSize1_Loaded(object sender, RoutedEventArgs e)
        {
            txtSize1 = sender as TextBlock;
        }

        private void txtDate1_Loaded(object sender, RoutedEventArgs e)
        {
            txtDate1 = sender as TextBlock;
        }

        private void txtFrom1_Loaded(object sender, RoutedEventArgs e)
        {
            txtFrom1 = sender as TextBlock;
        }

        private void txtOperation_Loaded(object sender, RoutedEventArgs e)
        {
            txtOperation = sender as TextBlock;
        }

        private void txtCurOperation_Loaded(object sender, RoutedEventArgs e)
        {
            txtCurOperation = sender as TextBlock;
        }

        private TextBlock txtName;

        private TextBlock txtName1;

        private TextBlock txtSize;

        private TextBlock txtSize1;

        private TextBlock txtDate;

        private TextBlock txtDate1;

        private TextBlock txtFrom;

        private TextBlock txtFrom1;

        private TextBlock txtCurOperation;

        private TextBlock txtOperation;

        /// <summary>
        /// Set when a device-list animation starts; cleared only by the narrowing Completed
        /// handler.
        /// </summary>
        private Storyboard narrow_heigth_StoryBoard;

        private Storyboard spread_heigth_StoryBoard;

        /// <summary>
        /// Null until the first StartRenderTransform, and reset to null by StopRenderTransform so
        /// that the next start rebuilds it.
        /// </summary>
        private Storyboard rotateStoryboard;

        private Storyboard rotateStoryboard1;
    }
}
