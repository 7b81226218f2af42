/*
 * A small loading dialog whose title comes from ToolsHelpeView and whose text is either a default
 * resource or a given message. Callers can replace the text through SetTipMsgText, which also
 * hides the loading image and can reveal an OK button. Both overloads marshal onto the application
 * dispatcher, so they may be called from worker threads. LoadDataEvent fires from Window_Loaded,
 * so a subscriber attached before showing the window can start work once it is loaded. The drop
 * shadow is stronger while the window is active.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using PhoneCleanUI.Utilities;
using PhoneCleanUI.ViewModel;

namespace PhoneCleanUI.View.Dialog
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : System.Windows.Window
    {
        /// <summary>
        /// Raised once with this window as argument when it loads. Handlers attached after Loaded
        /// are never called.
        /// </summary>
        public delegate void LoadDataHanlder(LoadingWindow window);
        public event LoadDataHanlder LoadDataEvent;

        /// <summary>
        /// 初始化 LoadingWindow 类的新实例。
        /// </summary>
        public LoadingWindow()
        {
            this.InitializeComponent();

            this.SetWindowTitle();
            this.labText.Text = LanguageResManager.GetResourceValue("text_id_238");
        }

        public LoadingWindow(string tipsMessage)
        {
            this.InitializeComponent();

            this.SetWindowTitle();
            this.labText.Text = tipsMessage;
        }

        /// <summary>
        /// 设置提示信息
        /// </summary>
        /// <param name="tipsMessage"></param>
        public void SetTipMsgText(string tipsMessage)
        {
            // Invoke blocks the calling thread until the UI thread has applied the change.
            // Collapsing the image replaces the loading animation with the message.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                //GIF 可能存在多线程问题 导致空指针异常，故继续使用线程
                this.loadImage.Visibility = System.Windows.Visibility.Collapsed;
                this.labText.Text = tipsMessage;
            }));
        }
        public void SetTipMsgText(string tipsMessage,bool IsButton)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(()=>{
                // The OK button appears only when IsButton is true, with a 10-unit bottom margin.
                // The text is updated either way.
                if (IsButton)
                {
                    this.BtnOk.Content = LanguageResManager.GetResourceValue("button_id_22");
                    this.BtnOk.Visibility = System.Windows.Visibility.Visible;
                    this.BtnOk.Margin = new Thickness(0, 0, 0, 10.0);
                }

                //GIF 可能存在多线程问题 导致空指针异常，故继续使用线程
                this.loadImage.Visibility = System.Windows.Visibility.Collapsed;
                this.labText.Text = tipsMessage;
            }));
        }

        private void SetWindowTitle()
        {
            // The same application name fills both the custom title label and the window's own
            // Title.
            string applicationName = ToolsHelpeView.GetWindowTitle();
            this.lblTitle.Content = applicationName;
            this.Title = applicationName;
        }


        /// <summary>
        /// 当窗口不是激活窗口时发生
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // A fresh effect is assigned on each change. The blur radius is 5 while inactive and 8
            // while active (see Window_Activated), with zero depth, so the shadow surrounds the
            // panel evenly.
            System.Windows.Media.Effects.DropShadowEffect myDropShadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
            myDropShadowEffect.Color = System.Windows.Media.Colors.Black;
            myDropShadowEffect.BlurRadius = 5;
            myDropShadowEffect.ShadowDepth = 0;
            MainPanel.Effect = myDropShadowEffect;
        }
        /// <summary>
        /// 当窗口变成激活窗口是发生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Activated(object sender, EventArgs e)
        {
            System.Windows.Media.Effects.DropShadowEffect myDropShadowEffect = new System.Windows.Media.Effects.DropShadowEffect();
            myDropShadowEffect.Color = System.Windows.Media.Colors.Black;
            myDropShadowEffect.BlurRadius = 8;
            myDropShadowEffect.ShadowDepth = 0;
            MainPanel.Effect = myDropShadowEffect;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 窗口最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Minimizes the owner, not this window, so it requires Owner to have been set.
            this.Owner.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 窗口拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeadStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is valid only while the left mouse button is down, which this handler
            // guarantees.
            this.DragMove();
        }

        private void Button_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Button myBtn = sender as Button;
            // On each size change, a button with MinWidth 0 has its Width forced to 0.
            if (myBtn.MinWidth ==0)
            {
                myBtn.Width = 0;
            }
        }

        private void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TextBlock myTxt = sender as TextBlock;
            Thickness mymargin = myTxt.Margin;
            double top = mymargin.Top;
            double bottom = myTxt.Margin.Bottom;
            double height = e.NewSize.Height;
        }

        private void PanelContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check lets the window load with no subscribers.
            if (LoadDataEvent != null)
            {
                LoadDataEvent(this);
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    
    }
}
