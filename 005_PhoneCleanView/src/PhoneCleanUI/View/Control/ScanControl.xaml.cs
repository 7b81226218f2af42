/*
 * Hosts the paged list of scan items and its selection marker, and drives paging with margin
 * animations. On load it hands its panels to the ScanViewModel, works out how far the list can
 * scroll, and starts a one-shot timer that starts a quick scan or, for a deep scan shown as a
 * result, runs the backup-success step. The page buttons slide the list between two positions: top
 * 0 and minus item height times the scroll count. If an item is selected, the selection border
 * slides by the same amount. The storyboard fields double as a busy flag. Completion handlers
 * commit the final margins, set the up and down enabled flags, and show or hide the selection
 * border.
 */
using PhoneCleanUI.ViewModel.ControlViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PhoneCleanUI.View.Control
{
    public partial class ScanControl : System.Windows.Controls.UserControl
    {
        private Storyboard _controlStoryBoard = null;
        private Storyboard _sliderstoryboard = null;
        private Thickness _targetPanelThick;
        private Thickness _targetthick;
        /// <summary>
        /// Row height in pixels. Multiplied by _sliderval, it gives how far one page move shifts
        /// the list and the border.
        /// </summary>
        private double _itemHeight = 42;
        /// <summary>
        /// Set on load to the item count minus 10. For example, 14 items give 4, so the second page
        /// puts the list's top margin at -168.
        /// </summary>
        private int _sliderval = 0;
        private ScanViewModel _scanvm;
        private bool _isResult;
        public ScanControl(bool isReuslt)
        {
            this._isResult = isReuslt;
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _scanvm = this.DataContext as ScanViewModel;
            if (_scanvm != null)
            {
                _scanvm.AnimationPanel = this.DetailPanel;
                _scanvm.SelectSliderBorder = this.selborder;
                _scanvm.ListTitleBorder = this.titleBorder;
                _scanvm.ItemControlPanel = this.ICList;
                // ScanItemVMList must already be filled when Loaded fires, since its count fixes
                // the scroll distance for the life of the control.
                _sliderval = _scanvm.ScanItemVMList.Count - 10;
                DispatcherTimer dt = new DispatcherTimer();
                dt.Tick += new EventHandler(TimerOnTick);
                dt.Interval = TimeSpan.FromSeconds(0.5);
                dt.Start();
            }
        }
        /// <summary>
        /// The timer stops itself on its first tick, so this runs once, half a second after load.
        /// Scan types other than Quick and Deep do nothing, and a Deep scan acts only when the
        /// control was built with isReuslt true.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Stop();
            if (_scanvm != null)
            {
                if (_scanvm.ScanDataType == ScanType.Quick)
                {
                    _scanvm.MainStartScanDeviceContent();
                }
                else if (_scanvm.ScanDataType == ScanType.Deep)
                {
                    if (_isResult)
                    {
                        _scanvm.BackupSuccessMethod();
                    }
                }
            }
        }
        private void ScanItemButton_MouseClick(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while either storyboard field is non-null, so a page move cannot
            // start while a previous one is still pending.
            if (_controlStoryBoard == null && _sliderstoryboard == null)
            {
                Button butbtn = sender as Button;
                if (butbtn.Tag != null)
                {
                    if (butbtn.Tag.ToString() == "0")//上一页
                    {
                        // Going up only animates when the list is scrolled down; going down only
                        // when it sits at the top. The list therefore has exactly two resting
                        // positions.
                        if (this.ICList.Margin.Top < 0)
                        {
                            StartMoveAnimation(0);
                        }
                    }
                    else if (butbtn.Tag.ToString() == "1")//下一页
                    {
                        if (this.ICList.Margin.Top == 0)
                        {
                            StartMoveAnimation(0 - _itemHeight * _sliderval);
                        }
                    }
                }
            }
        }
        public void StartMoveAnimation(double topval)
        {
            // The name is registered only around Begin and removed right after it.
            this.ICList.RegisterName("Panelslider", this.ICList);
            _targetPanelThick = new Thickness(0, topval, 0, 0);
            ThicknessAnimation accAc = new ThicknessAnimation(this.ICList.Margin, _targetPanelThick, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTargetProperty(accAc, new PropertyPath(FrameworkElement.MarginProperty));
            this._controlStoryBoard = new Storyboard();
            this._controlStoryBoard.Children.Add(accAc);
            this._controlStoryBoard.Completed += new EventHandler(ItemStoryboard_Completed);
            // The storyboard is begun as controllable, which the completion handler needs for its
            // Pause and Remove calls on ICList.
            this._controlStoryBoard.Begin(this.ICList, HandoffBehavior.SnapshotAndReplace, true);
            this.ICList.UnregisterName("Panelslider");

            ScanViewModel scanvm = this.DataContext as ScanViewModel;
            // With no item selected (LastClickKey -1), only the list moves and the border stays
            // where it is.
            if (scanvm != null && scanvm.LastClickKey != -1)
            {
                StartRectMoveAnimation(topval);
            }
        }
        private void StartRectMoveAnimation(double topval)
        {
            this.selborder.RegisterName("slider", this.selborder);
            double topdiff = 0D;
            // A target of 0 means returning to the top, so the border moves down by the full
            // scroll distance; otherwise it moves up. With _sliderval 4 and the border at 84,
            // paging down puts it at -84, and returning puts it back at 84.
            if (topval == 0)
            {
                topdiff = this.selborder.Margin.Top + _itemHeight * _sliderval;
            }
            else
            {
                topdiff = this.selborder.Margin.Top - _itemHeight * _sliderval;
            }
            double leftdiff = this.selborder.Margin.Left;
            _targetthick = new Thickness(leftdiff, topdiff, 0, 0);
            ThicknessAnimation accAc = new ThicknessAnimation(this.selborder.Margin, _targetthick, new Duration(TimeSpan.FromSeconds(0.3)));
            Storyboard.SetTargetProperty(accAc, new PropertyPath(FrameworkElement.MarginProperty));
            this._sliderstoryboard = new Storyboard();
            this._sliderstoryboard.Children.Add(accAc);
            this._sliderstoryboard.Completed += new EventHandler(storyboard_Completed);
            this._sliderstoryboard.Begin(this.selborder, HandoffBehavior.SnapshotAndReplace, true);
            this.selborder.UnregisterName("slider");
        }
        /// <summary>
        /// The sender is taken to be the storyboard's ClockGroup. The final state is committed only
        /// when its state is Stopped; otherwise the field keeps a fresh empty Storyboard and stays
        /// non-null.
        /// </summary>
        private void ItemStoryboard_Completed(object sender, EventArgs e)
        {
            if (this._controlStoryBoard != null)
            {
                // Removing the animation releases its hold on Margin, so the local Margin
                // assignment below takes effect.
                this._controlStoryBoard.Pause(this.ICList);
                this._controlStoryBoard.Remove(this.ICList);
                this._controlStoryBoard = new Storyboard();
                ClockGroup cbg = sender as ClockGroup;
                if (cbg.CurrentState == ClockState.Stopped)
                {
                    this.ICList.Margin = _targetPanelThick;
                    ScanViewModel scanvm = this.DataContext as ScanViewModel;
                    if (scanvm != null)
                    {
                        // At the top, only "down" is enabled; after scrolling, only "up". Index 9
                        // assumes the list holds at least ten items, and its line is shown only
                        // when scrolled down.
                        if (_targetPanelThick.Top == 0)
                        {
                            scanvm.ScanUpEnabled = false;
                            scanvm.ScanDownEnabled = true;
                            if (scanvm.IsVerticalAnimation)
                            {
                                scanvm.ScanItemVMList[9].LineVisible = Visibility.Collapsed;
                            }
                            ControlSelBorderVisible(scanvm, true);
                        }
                        else
                        {
                            scanvm.ScanUpEnabled = true;
                            scanvm.ScanDownEnabled = false;
                            if (scanvm.IsVerticalAnimation)
                            {
                                scanvm.ScanItemVMList[9].LineVisible = Visibility.Visible;
                            }
                            ControlSelBorderVisible(scanvm, false);
                        }
                    }
                    // Clearing the field re-opens the page buttons once the list animation has
                    // finished.
                    this._controlStoryBoard = null;
                    GC.Collect();
                }
            }
        }
        /// <summary>
        /// Mirrors ItemStoryboard_Completed for the border. It removes the animation, writes the
        /// target margin, and frees the guard field only when the clock has stopped.
        /// </summary>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            if (this._sliderstoryboard != null)
            {
                this._sliderstoryboard.Pause(this.selborder);
                this._sliderstoryboard.Remove(this.selborder);
                this._sliderstoryboard = new Storyboard();
                ClockGroup cbg = sender as ClockGroup;
                if (cbg.CurrentState == ClockState.Stopped)
                {
                    this.selborder.Margin = _targetthick;
                    this._sliderstoryboard = null;
                    GC.Collect();
                }
            }
        }
        /// <summary>
        /// Hides the border when the selected item scrolls out of view and shows it when the item
        /// comes back. isUp means the list has just returned to the top. With 14 items (_sliderval
        /// 4) and key 2, paging down hides the border because 2 &lt; 4, and returning up shows it
        /// again. A key of 12 is hidden at the top because 12 &gt; 9, and shown after paging down.
        /// </summary>
        private void ControlSelBorderVisible(ScanViewModel scanvm, bool isUp)
        {
            if (scanvm.LastClickKey == -1)
            {
                return;
            }
            if (isUp)
            {
                if (this.selborder.Visibility == Visibility.Visible)
                {
                    if (scanvm.LastClickKey > 9)
                    {
                        this.selborder.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    if (scanvm.LastClickKey < _sliderval)
                    {
                        this.selborder.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                if (this.selborder.Visibility == Visibility.Visible)
                {
                    if (scanvm.LastClickKey < _sliderval)
                    {
                        this.selborder.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    if (scanvm.LastClickKey > 9)
                    {
                        this.selborder.Visibility = Visibility.Visible;
                    }
                }
            }
        }
    }
}
