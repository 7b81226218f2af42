/*
 * Drives the not-connected screen. For each connection state it sets the tip text, loader
 * visibility and device image from localized resources. It also sweeps an indicator rectangle
 * across the screen by animating its left margin. SetNotConnectionView must receive the rectangle
 * to start a sweep; each sweep lasts 3 s, and on completion the rectangle jumps back left and
 * sweeps again only while the last state given to SetConnectionTipsTextContent is Connecting.
 * Returning to Connecting later does not restart a finished loop; only another
 * SetNotConnectionView call does.
 */
using PhoneCleanUI.Utilities;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    public class NotConnectionViewModel : ViewModelBase
    {
        #region MyRegion
        #region 声明变量

        /// <summary>
        /// 指示器
        /// </summary>
        private Rectangle _indicatorRectangle;

        private DispatcherTimer _timer;

        /// <summary>
        /// Read at the end of each sweep to decide whether the indicator keeps looping.
        /// </summary>
        private ConnectionState _connState;

        /// <summary>
        /// The running sweep; it is cleared on completion, and the completion handler acts only
        /// while it is non-null.
        /// </summary>
        Storyboard storyboard;

        private string _tipsTextConent;

        #endregion 

        /// <summary>
        /// 获取或设置，Tips TextContent
        /// </summary>
        public string TipsTextConent
        {
            get { return _tipsTextConent; }
            set 
            { 
                _tipsTextConent = value;
                base.OnPropertyChanged(() => TipsTextConent);
            }
        } 

        /// <summary>
        /// Shown until a Not or Connecting state replaces it with a resource path.
        /// </summary>
        private string _connDeviceToPcImgPath = "/Resources/Image/ConnImage/conn_img.png";
        /// <summary>
        /// 获取或设置，Connection Device To PC Img Path
        /// </summary>
        public string ConnDeviceToPcImgPath
        {
            get { return _connDeviceToPcImgPath; }
            set { _connDeviceToPcImgPath = value;
                base.OnPropertyChanged(() => ConnDeviceToPcImgPath);
            }
        }

        /// <summary>
        /// Collapsed until the Connecting state shows the loader.
        /// </summary>
        private Visibility _loadImgVisibility = Visibility.Collapsed;
        /// <summary>
        /// 获取或设置，Load Img Visibility
        /// </summary>
        public Visibility LoadImgVisibility
        {
            get { return _loadImgVisibility; }
            set { _loadImgVisibility = value;
                base.OnPropertyChanged(() => LoadImgVisibility); }
        }


        #endregion      

        /// <summary>
        /// 构造函数
        /// </summary>
        public NotConnectionViewModel()
        {
        }

        #region 自定义方法

        /// <summary>
        /// 加载界面角标动画
        /// </summary>
        /// <param name="rectangle"></param>
        public void SetNotConnectionView(Rectangle rectangle)
        {
            _indicatorRectangle = rectangle;
            IndicatorAnimated();
        }

        /// <summary>
        /// 界面角标动画
        /// </summary>
        private void IndicatorAnimated()
        {
            if (_indicatorRectangle != null)
            {
                // Registered in the rectangle's own name scope so the storyboard can resolve
                // txtLoadTips, then unregistered right after Begin.
                _indicatorRectangle.RegisterName("txtLoadTips", this._indicatorRectangle);

                // The sweep ends with the left margin equal to the rectangle's width.
                // FillBehavior.Stop drops the animated value at the end instead of holding it.
                Thickness indicatorRectangleThickness = new Thickness(_indicatorRectangle.Width, 0, 0, 0);

                ThicknessAnimation _animation = new ThicknessAnimation(
                      _indicatorRectangle.Margin,
                      indicatorRectangleThickness,
                     new Duration(TimeSpan.FromSeconds(3)),
                    FillBehavior.Stop);

                Storyboard.SetTargetName(_animation, "txtLoadTips");
                Storyboard.SetTargetProperty(_animation, new PropertyPath(FrameworkElement.MarginProperty));

                storyboard = new Storyboard();

                storyboard.Children.Add(_animation);

                storyboard.Completed += new EventHandler(ThicknessAnimation_Completed);

                // A controllable begin with SnapshotAndReplace, so a new sweep replaces one in
                // progress.
                storyboard.Begin(_indicatorRectangle, HandoffBehavior.SnapshotAndReplace,true);

                _indicatorRectangle.UnregisterName("txtLoadTips");
            }   
        }

        private void ThicknessAnimation_Completed(Object sender, EventArgs e)
        {
            if (storyboard != null) //如果当前正在执行动画
            {
                storyboard.Stop();
                storyboard = null;
                {
                    // The restart point is twice the width to the left, so a 40-wide rectangle
                    // sweeps from left margin -80 to 40 on every sweep after the first. The first
                    // sweep starts from whatever margin the rectangle had.
                    _indicatorRectangle.Margin = new Thickness(-(_indicatorRectangle.Width * 2), 0, 0, 0);
                    if (_connState == ConnectionState.Connecting)
                        IndicatorAnimated();
                }
            }
        }
        #endregion




        /// <summary>
        /// 根据连接状态设置文字信息
        /// </summary>
        /// <param name="ConnState"></param>
        public void SetConnectionTipsTextContent(ConnectionState ConnState)
        {
            // The state is stored before the text changes, so the running sweep sees it at its
            // next completion.
            _connState = ConnState;

            SwitchTips(ConnState);
        }

        private void SwitchTips(ConnectionState ConnState)
        {
            switch (ConnState)
            {
                // Only Not and Connecting change the loader and the image. The other states change
                // the text alone and leave the last image and loader visibility in place. Unknown
                // states fall back to the not-connected text.
                case ConnectionState.Not://"没有连接设备";
                    TipsTextConent = LanguageResManager.GetResourceValue("NotConnectionView_Connection_Not");
                    LoadImgVisibility = Visibility.Collapsed;
                    this.ConnDeviceToPcImgPath = LanguageResManager.GetResourceValue("NotConnection_notConn_Image");
                    break;
                case ConnectionState.Connecting://"正在连接"
                    LoadImgVisibility = Visibility.Visible;
                    TipsTextConent = LanguageResManager.GetResourceValue("NotConnectionView_Connection_Connecting");
                    this.ConnDeviceToPcImgPath = LanguageResManager.GetResourceValue("NotConnection_Conn_Image");
                    break;
                case ConnectionState.LoadData://"正在加载数据，请稍候"
                    TipsTextConent = LanguageResManager.GetResourceValue("NotConnectionView_Connection_LoadData");
                    break;
                case ConnectionState.PreparingView://"正在准备界面，请稍候"
                    TipsTextConent = LanguageResManager.GetResourceValue("NotConnectionView_Connection_PreparingView");
                    break;
                case ConnectionState.ConnectedError:
                    TipsTextConent = LanguageResManager.GetResourceValue("NotConnectionView_Connection_ConnectedError");
                    break;
                default:
                    TipsTextConent = LanguageResManager.GetResourceValue("NotConnectionView_Connection_Not");
                    break;
            }
        }
    }
}
