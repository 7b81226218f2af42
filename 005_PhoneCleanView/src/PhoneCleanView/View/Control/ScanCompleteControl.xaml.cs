/*
 * Drives the scan-complete screen's transitions by building WPF storyboards in code and starting
 * them on named elements from the XAML. The detail border and the clean-complete border pop in
 * from the current scale to 1 and fade in; in the toolbox case ScanResultPanel grows to 1.2 at the
 * same time. Narrowing reverses this and hides DetailBorder once its storyboard completes. Clean
 * buttons are scaled individually, with their item model flags switched around the animation.
 * MoveScanSizePanel collapses the size and remark panels and lifts CleanPanel, and that
 * storyboard's completion chains into the restore-panel fade-in.
 */
using PhoneCleanView.Controls;
using PhoneCleanView.ViewModel.Control;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// Interaction logic for ScanCompleteControl.xaml
    /// </summary>
    public partial class ScanCompleteControl : UserControl
    {        
        #region Storyboard 色块选中，色块显示扫描详情动画

        /// <summary>
        /// Holds the storyboard from the latest expand call; each call replaces it, so the
        /// Completed handler detaches from whatever storyboard the field holds when it runs.
        /// </summary>
        private Storyboard expand_itemDetail_storyboard;

        /// <summary>
        /// Length in seconds of every scale key frame in the detail and result-panel animations;
        /// the clean-button animation uses its own 0.5 seconds instead.
        /// </summary>
        private double scaleSeconds = 0.4;

        /// <summary>
        /// Callable from any thread, because the work is marshalled to the UI dispatcher. isToolbox
        /// picks the target: true animates DetailBorder and also enlarges ScanResultPanel, while
        /// false animates CleanComleteBorder only.
        /// </summary>
        public void ExpandItemDetailAnimation(bool isToolbox)
        {
            // Without a running Application there is no dispatcher to marshal to, so the call
            // silently does nothing.
            if (Application.Current == null)
            {
                return;
            }

            // Invoke is synchronous, so the method returns only after the storyboard has been
            // started on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {                
                // The border is made fully transparent before it becomes visible, so it starts
                // from nothing and is then faded in by the opacity animation below.
                if(isToolbox)
                {
                    DetailBorder.Opacity = 0;
                    DetailBorder.Visibility = Visibility.Visible;   
                }
                else
                {
                    CleanComleteBorder.Opacity = 0;
                    CleanComleteBorder.Visibility = Visibility.Visible;                    
                }

                expand_itemDetail_storyboard = new Storyboard();

                DoubleAnimationUsingKeyFrames keyFrames_sx = new DoubleAnimationUsingKeyFrames();

                EasingDoubleKeyFrame scaleX = new EasingDoubleKeyFrame();

                // A single key frame with no starting value animates from the property's current
                // value, so after a narrow left the scale at 0 this runs 0 to 1 over 0.4 seconds,
                // easing out.
                scaleX.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                scaleX.Value = 1;
                scaleX.EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                };

                keyFrames_sx.KeyFrames.Add(scaleX);
                if(isToolbox)
                {
                    Storyboard.SetTarget(keyFrames_sx, DetailBorder);
                }
                else
                {
                    Storyboard.SetTarget(keyFrames_sx, CleanComleteBorder);                    
                }
                
                // This path needs the target's RenderTransform to be a transform exposing ScaleX,
                // such as a ScaleTransform set in XAML; otherwise the storyboard cannot resolve
                // its target when it begins.
                Storyboard.SetTargetProperty(keyFrames_sx, new PropertyPath("RenderTransform.ScaleX"));
                expand_itemDetail_storyboard.Children.Add(keyFrames_sx);

                DoubleAnimationUsingKeyFrames keyFrames_sy = new DoubleAnimationUsingKeyFrames();

                EasingDoubleKeyFrame scaleY = new EasingDoubleKeyFrame();

                scaleY.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                scaleY.Value = 1;
                scaleY.EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                };

                keyFrames_sy.KeyFrames.Add(scaleY);
                if(isToolbox)
                {
                    Storyboard.SetTarget(keyFrames_sy, DetailBorder);
                }
                else
                {
                    Storyboard.SetTarget(keyFrames_sy, CleanComleteBorder);
                }
                
                Storyboard.SetTargetProperty(keyFrames_sy, new PropertyPath("RenderTransform.ScaleY"));
                expand_itemDetail_storyboard.Children.Add(keyFrames_sy);               

                // The fade lasts 0.1 seconds, well under the 0.4-second scale, so the border is
                // opaque for most of the growth. The storyboard's Completed event fires only after
                // its longest child ends.
                DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.1)));
                if(isToolbox)
                {
                    Storyboard.SetTarget(opacityAnimation, DetailBorder);
                    Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Border.OpacityProperty));
                }
                else
                {
                    Storyboard.SetTarget(opacityAnimation, CleanComleteBorder);
                    Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Border.OpacityProperty));
                }
                
                expand_itemDetail_storyboard.Children.Add(opacityAnimation);

                // The handler added here removes itself when it runs.
                expand_itemDetail_storyboard.Completed += expand_itemDetail_storyboard_Completed;

                if(isToolbox)
                {
                    // SnapshotAndReplace drops any running animation on these properties, such as
                    // a narrow still in progress, and continues from the value it had reached.
                    DetailBorder.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);
                    // Runs on the UI thread because it is inside the dispatcher callback, which
                    // ExpandScanCompleteAnimation relies on since it does no dispatching of its
                    // own.
                    this.ExpandScanCompleteAnimation(isToolbox);
                }
                else
                {
                    CleanComleteBorder.BeginStoryboard(expand_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);
                }
                
            }));

        }

        /// <summary>
        /// Only unsubscribes; it changes no visibility, so the expanded border stays shown with its
        /// animated values held.
        /// </summary>
        private void expand_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            expand_itemDetail_storyboard.Completed -= expand_itemDetail_storyboard_Completed;

        }
        #endregion      

        #region 扫描完成扩大动画

        private Storyboard expand_scancomplete_storyboard;

        /// <summary>
        /// Must be called on the UI thread. Both scale tracks of ScanResultPanel are animated
        /// together, so the panel grows evenly in both directions.
        /// </summary>
        private void ExpandScanCompleteAnimation(bool isToolbox)
        {
            expand_scancomplete_storyboard = new Storyboard();

            DoubleAnimationUsingKeyFrames keyFrames_sx = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame scaleX = new EasingDoubleKeyFrame();

            scaleX.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            // Result panel grows to 120 percent; NarrowScanCompleteAnimation brings it back to 1.
            scaleX.Value = 1.2;
            scaleX.EasingFunction = new CircleEase()
            {
                EasingMode = EasingMode.EaseOut
            };

            keyFrames_sx.KeyFrames.Add(scaleX);
            Storyboard.SetTarget(keyFrames_sx, ScanResultPanel);
            Storyboard.SetTargetProperty(keyFrames_sx, new PropertyPath("RenderTransform.ScaleX"));
            expand_scancomplete_storyboard.Children.Add(keyFrames_sx);

            DoubleAnimationUsingKeyFrames keyFrames_sy = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame scaleY = new EasingDoubleKeyFrame();

            scaleY.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            scaleY.Value = 1.2;
            scaleY.EasingFunction = new CircleEase()
            {
                EasingMode = EasingMode.EaseOut
            };

            keyFrames_sy.KeyFrames.Add(scaleY);
            Storyboard.SetTarget(keyFrames_sy, ScanResultPanel);
            Storyboard.SetTargetProperty(keyFrames_sy, new PropertyPath("RenderTransform.ScaleY"));
            expand_scancomplete_storyboard.Children.Add(keyFrames_sy);            

            ScanResultPanel.BeginStoryboard(expand_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        #endregion

        #region Storyboard 扫描详情缩小动画

        private Storyboard narrow_itemDetail_storyboard;

        /// <summary>
        /// Shrinks DetailBorder to nothing and returns ScanResultPanel to normal size. Unlike
        /// expand, this always targets DetailBorder and never CleanComleteBorder.
        /// </summary>
        public void NarrowItemDetailAnimation()
        {
            if (Application.Current == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Made visible first so the shrink can be seen even if the border had been hidden
                // by an earlier narrow.
                DetailBorder.Visibility = Visibility.Visible;

                narrow_itemDetail_storyboard = new Storyboard();

                DoubleAnimationUsingKeyFrames keyFrames_sx = new DoubleAnimationUsingKeyFrames();

                EasingDoubleKeyFrame scaleX = new EasingDoubleKeyFrame();

                scaleX.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                // The default fill behavior holds the end value, so the border stays at scale 0
                // after the storyboard ends until an expand animates it back.
                scaleX.Value = 0;
                scaleX.EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                };

                keyFrames_sx.KeyFrames.Add(scaleX);
                Storyboard.SetTarget(keyFrames_sx, DetailBorder);
                Storyboard.SetTargetProperty(keyFrames_sx, new PropertyPath("RenderTransform.ScaleX"));
                narrow_itemDetail_storyboard.Children.Add(keyFrames_sx);

                DoubleAnimationUsingKeyFrames keyFrames_sy = new DoubleAnimationUsingKeyFrames();

                EasingDoubleKeyFrame scaleY = new EasingDoubleKeyFrame();

                scaleY.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
                scaleY.Value = 0;
                scaleY.EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                };

                keyFrames_sy.KeyFrames.Add(scaleY);
                Storyboard.SetTarget(keyFrames_sy, DetailBorder);
                Storyboard.SetTargetProperty(keyFrames_sy, new PropertyPath("RenderTransform.ScaleY"));
                narrow_itemDetail_storyboard.Children.Add(keyFrames_sy);

                // A 0.04-second fade makes the border vanish almost at once, while the scale
                // continues to 0 over the full 0.4 seconds.
                DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.04)));
                Storyboard.SetTarget(opacityAnimation, DetailBorder);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Border.OpacityProperty));
                narrow_itemDetail_storyboard.Children.Add(opacityAnimation);

                narrow_itemDetail_storyboard.Completed += narrow_itemDetail_storyboard_Completed;

                DetailBorder.BeginStoryboard(narrow_itemDetail_storyboard, HandoffBehavior.SnapshotAndReplace);

                // Started in the same dispatcher callback so the result panel shrinks back from
                // 1.2 to 1 alongside the detail border.
                this.NarrowScanCompleteAnimation();
            }));
        }

        /// <summary>
        /// Runs about 0.4 seconds after the narrow starts, when its longest child, the scale, has
        /// finished.
        /// </summary>
        private void narrow_itemDetail_storyboard_Completed(object sender, EventArgs e)
        {
            narrow_itemDetail_storyboard.Completed -= narrow_itemDetail_storyboard_Completed;
            // Hidden rather than Collapsed keeps the border's layout space, so surrounding
            // elements do not move.
            DetailBorder.Visibility = Visibility.Hidden;
        }
        #endregion

        #region 扫描完成缩小动画

        private Storyboard narrow_scancomplete_storyboard;

        /// <summary>
        /// Mirrors ExpandScanCompleteAnimation with a target of 1, so a narrow after an expand
        /// animates ScanResultPanel from 1.2 back to 1 over 0.4 seconds.
        /// </summary>
        private void NarrowScanCompleteAnimation()
        {
            narrow_scancomplete_storyboard = new Storyboard();

            DoubleAnimationUsingKeyFrames keyFrames_sx = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame scaleX = new EasingDoubleKeyFrame();

            scaleX.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            scaleX.Value = 1;
            scaleX.EasingFunction = new CircleEase()
            {
                EasingMode = EasingMode.EaseOut
            };

            keyFrames_sx.KeyFrames.Add(scaleX);
            Storyboard.SetTarget(keyFrames_sx, ScanResultPanel);
            Storyboard.SetTargetProperty(keyFrames_sx, new PropertyPath("RenderTransform.ScaleX"));
            narrow_scancomplete_storyboard.Children.Add(keyFrames_sx);

            DoubleAnimationUsingKeyFrames keyFrames_sy = new DoubleAnimationUsingKeyFrames();

            EasingDoubleKeyFrame scaleY = new EasingDoubleKeyFrame();

            scaleY.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(scaleSeconds));
            scaleY.Value = 1;
            scaleY.EasingFunction = new CircleEase()
            {
                EasingMode = EasingMode.EaseOut
            };

            keyFrames_sy.KeyFrames.Add(scaleY);
            Storyboard.SetTarget(keyFrames_sy, ScanResultPanel);
            Storyboard.SetTargetProperty(keyFrames_sy, new PropertyPath("RenderTransform.ScaleY"));
            narrow_scancomplete_storyboard.Children.Add(keyFrames_sy);           

            ScanResultPanel.BeginStoryboard(narrow_scancomplete_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        #endregion

        #region Storyboard 清理按钮缩放动画

        private Storyboard expand_narrow_cleanBtn_storyboard;

        /// <summary>
        /// Scales one item control to the given factors over 0.5 seconds. isExpand decides when the
        /// item's model flags change: immediately when shrinking, only after completion when
        /// expanding.
        /// </summary>
        public void StartCleanBtnAnimation(ItemCheckBoxControl checkBoxItem, double scaleX, double scaleY, bool isExpand)
        {
            if (Application.Current == null)
            {
                return; 
            }

            // A null item gives nothing to animate, so the call is ignored rather than failing
            // inside the dispatcher callback.
            if(checkBoxItem == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {                
                // The item's DataContext is expected to be a ScanItemClassModel; the flag updates
                // below dereference it without a null check.
                ScanItemClassModel _ItemClassModel = checkBoxItem.DataContext as ScanItemClassModel;
                // When shrinking, the cleaning visual is removed and the animation flag cleared
                // before the scale starts, so they do not show on a shrinking button.
                if (!isExpand)
                {
                    _ItemClassModel.CleaningVisual = Visibility.Collapsed;
                    _ItemClassModel.IsStartAnimation = false;
                }
                expand_narrow_cleanBtn_storyboard = new Storyboard();

                DoubleAnimationUsingKeyFrames keyFrames_sx = new DoubleAnimationUsingKeyFrames();

                EasingDoubleKeyFrame newScaleX = new EasingDoubleKeyFrame();

                // Unlike the detail animations, the button scale runs 0.5 seconds and ends at
                // caller-supplied values; for example, passing 1.1 and 1.1 grows a button at scale
                // 1 to 110 percent.
                newScaleX.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5));
                newScaleX.Value = scaleX;
                newScaleX.EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                };

                keyFrames_sx.KeyFrames.Add(newScaleX);
                Storyboard.SetTarget(keyFrames_sx, checkBoxItem);
                Storyboard.SetTargetProperty(keyFrames_sx, new PropertyPath("RenderTransform.ScaleX"));
                expand_narrow_cleanBtn_storyboard.Children.Add(keyFrames_sx);

                DoubleAnimationUsingKeyFrames keyFrames_sy = new DoubleAnimationUsingKeyFrames();

                EasingDoubleKeyFrame newScaleY = new EasingDoubleKeyFrame();

                newScaleY.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5));
                newScaleY.Value = scaleY;
                newScaleY.EasingFunction = new CircleEase()
                {
                    EasingMode = EasingMode.EaseOut
                };

                keyFrames_sy.KeyFrames.Add(newScaleY);
                Storyboard.SetTarget(keyFrames_sy, checkBoxItem);
                Storyboard.SetTargetProperty(keyFrames_sy, new PropertyPath("RenderTransform.ScaleY"));
                expand_narrow_cleanBtn_storyboard.Children.Add(keyFrames_sy);                

                if(isExpand)
                {
                    // Capturing the storyboard in a local makes the handler detach from this exact
                    // storyboard, even if a later call has already replaced the field.
                    Storyboard storyboard = expand_narrow_cleanBtn_storyboard;
                    EventHandler completed = null;
                    completed = (s, args) =>
                    {
                        storyboard.Completed -= completed;
                        ScanItemClassModel itemModel = checkBoxItem.DataContext as ScanItemClassModel;
                        itemModel.CleaningVisual = Visibility.Visible;
                        itemModel.IsStartAnimation = true;
                    };
                    storyboard.Completed += completed;
                }

                // SnapshotAndReplace lets a new call interrupt a running expand or shrink on the
                // same button and continue from its current scale.
                checkBoxItem.BeginStoryboard(expand_narrow_cleanBtn_storyboard, HandoffBehavior.SnapshotAndReplace);

            }));

        }

        #endregion

        #region 扫描完成、可清理、备注面板收缩动画

        private Storyboard move_sizepanel_storyboard;
        private Storyboard move_remarkpanel_storyboard;
        private Storyboard move_cleanpanel_storyboard;

        /// <summary>
        /// Has no dispatcher guard, so callers must already be on the UI thread. It starts three
        /// storyboards at once and chains the restore panel to the third.
        /// </summary>
        public void MoveScanSizePanel()
        {
            // Hidden keeps the button border's layout space while the panels animate.
            this.BtnBorder.Visibility = Visibility.Hidden;

            move_sizepanel_storyboard = new Storyboard();

            // With only a target given, the margin animates from its current value to zero over
            // 0.4 seconds.
            ThicknessAnimation marginThickness = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.4)));
            Storyboard.SetTarget(marginThickness, ScanSizePanel);
            Storyboard.SetTargetProperty(marginThickness, new PropertyPath(Border.MarginProperty));
            move_sizepanel_storyboard.Children.Add(marginThickness);

            // The panel fades out in 0.2 seconds, half the margin animation, so it is invisible
            // before it finishes moving.
            DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(opacityAnimation, ScanSizePanel);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Border.OpacityProperty));
            move_sizepanel_storyboard.Children.Add(opacityAnimation);

            ScanSizePanel.BeginStoryboard(move_sizepanel_storyboard, HandoffBehavior.SnapshotAndReplace);

            move_remarkpanel_storyboard = new Storyboard();

            ThicknessAnimation marginThickness2 = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromSeconds(0.4)));
            Storyboard.SetTarget(marginThickness2, ScanRemarkPanel);
            Storyboard.SetTargetProperty(marginThickness2, new PropertyPath(Border.MarginProperty));
            move_remarkpanel_storyboard.Children.Add(marginThickness2);

            DoubleAnimation opacityAnimation2 = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.2)));
            Storyboard.SetTarget(opacityAnimation2, ScanRemarkPanel);
            Storyboard.SetTargetProperty(opacityAnimation2, new PropertyPath(Border.OpacityProperty));
            move_remarkpanel_storyboard.Children.Add(opacityAnimation2);

            ScanRemarkPanel.BeginStoryboard(move_remarkpanel_storyboard, HandoffBehavior.SnapshotAndReplace);

            move_cleanpanel_storyboard = new Storyboard();

            // CleanPanel moves to a top margin of -16 rather than zero, pulling it up over the
            // space the other panels give up.
            ThicknessAnimation marginThickness3 = new ThicknessAnimation(new Thickness(0, -16, 0, 0), new Duration(TimeSpan.FromSeconds(0.4)));
            Storyboard.SetTarget(marginThickness3, CleanPanel);
            Storyboard.SetTargetProperty(marginThickness3, new PropertyPath(Border.MarginProperty));
            move_cleanpanel_storyboard.Children.Add(marginThickness3);
            // The restore panel is opened only when this 0.4-second move ends, so it appears after
            // CleanPanel has settled.
            move_cleanpanel_storyboard.Completed += move_cleanpanel_storyboard_Completed;

            CleanPanel.BeginStoryboard(move_cleanpanel_storyboard, HandoffBehavior.SnapshotAndReplace);
        }

        #endregion

        #region 恢复面板打开动画
        private Storyboard restorepanel_storyboard;

        /// <summary>
        /// Opens the restore panel: its view-model visibility is set and restoreBorder fades in
        /// from 0 to 1 over 0.4 seconds.
        /// </summary>
        private void move_cleanpanel_storyboard_Completed(object sender, EventArgs e)
        {
            ScanCompleteViewModel viewModel = this.DataContext as ScanCompleteViewModel;

            // Opacity is zeroed before the border is shown so the fade starts from fully
            // transparent.
            this.restoreBorder.Opacity = 0;            
            // The view-model update is skipped if the DataContext is not a ScanCompleteViewModel,
            // yet restoreBorder is still shown and faded in.
            if (viewModel != null)
            {
                viewModel.RestoreControlVisual = Visibility.Visible;
            } 
            this.restoreBorder.Visibility = Visibility.Visible;

            restorepanel_storyboard = new Storyboard();

            DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.4)));
            Storyboard.SetTarget(opacityAnimation, restoreBorder);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Border.OpacityProperty));
            restorepanel_storyboard.Children.Add(opacityAnimation);

            restoreBorder.BeginStoryboard(restorepanel_storyboard, HandoffBehavior.SnapshotAndReplace);
        }
        #endregion

        public ScanCompleteControl()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Gives the view model a reference to this control so it can call the public animation
        /// methods. The DataContext must already be a ScanCompleteViewModel here, because the cast
        /// result is used without a check.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ScanCompleteViewModel viewModel = this.DataContext as ScanCompleteViewModel;
            viewModel.ScanCompleteInstence = this;
        }

        /// <summary>
        /// Stores each item control on its own ScanItemClassModel, so code that holds only the
        /// model can reach the control that StartCleanBtnAnimation takes as its argument.
        /// </summary>
        private void ItemCheckBoxControl_Loaded(object sender, RoutedEventArgs e)
        {
            ItemCheckBoxControl itemCheckBoxControl = sender as ItemCheckBoxControl;
            ScanItemClassModel itemClassModel = itemCheckBoxControl.DataContext as ScanItemClassModel;
            itemClassModel.ItemCheckBox = itemCheckBoxControl;            
        }
    }
}
