/*
 * Drives the device options screen. It picks button texts and styles for the connected device, and
 * turns the Quick, Deep, ToolBox and Backup commands into panel switches on the device frame view
 * model plus slide animations. The constructor reads the selected device pod from
 * WindowObjectManage, fills the texts and styles, and takes the DeviceFrameViewModel from the data
 * context of the FrameSliderAnimation frame view. Quick and Deep do nothing until
 * SetOptionsContentView has created the options content view model. ToolBox and Backup finish
 * their loading in an animation-complete handler that unsubscribes itself.
 */
using System;
using System.Windows;
using System.Windows.Input;

using ImobiePodLib;

using PhoneCleanUI.Animation;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    /// <summary>
    /// 扫描选项界面模型类
    /// </summary>
    public class ScanOptionsViewModel : ViewModelBase
    {
        #region 字段、属性
        /// <summary>
        /// 设备对象
        /// </summary>
        public IPod _ipod = null;
        /// <summary>
        /// 选项控件内容界面模型
        /// </summary>
        public OptionsContentViewModel _optionvm = null;
        /// <summary>
        /// 扫描方式
        /// </summary>
        public ScanType _scanType = ScanType.Quick;
        /// <summary>
        /// 扫描选项控件对象
        /// </summary>
        public PhoneCleanUI.View.Control.ScanOptionsControl ScanOptionsObj;
        /// <summary>
        /// 设备内框口动画对象
        /// </summary>
        private FrameSliderAnimation _frameSlider = null;
        /// <summary>
        /// 设备内框视图对象
        /// </summary>
        private DeviceFrameViewModel _deviceFrameVm = null;
        /// <summary>
        /// 设备界面序列号
        /// </summary>
        private string _serialNumber = "";
        /// <summary>
        /// Quick扫描按钮名称
        /// </summary>
        private string _quickBtnName = "";
        /// <summary>
        /// 设备界面序列号
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }
        /// <summary>
        /// Quick扫描按钮名称
        /// </summary>
        public string QuickBtnName
        {
            get
            {
                return _quickBtnName;
            }
            set
            {
                _quickBtnName = value;
                OnPropertyChanged("QuickBtnName");
            }
        }
        /// <summary>
        /// Deep扫描按钮名称
        /// </summary>
        private string _deepBtnName = "";
        /// <summary>
        /// Deep扫描按钮名称
        /// </summary>
        public string DeepBtnName
        {
            get
            {
                return _deepBtnName;
            }
            set
            {
                _deepBtnName = value;
                OnPropertyChanged("DeepBtnName");
            }
        }
        /// <summary>
        /// ToolBox扫描按钮名称
        /// </summary>
        private string _toolBoxName = "";
        /// <summary>
        /// ToolBox扫描按钮名称
        /// </summary>
        public string ToolBoxName
        {
            get
            {
                return _toolBoxName;
            }
            set
            {
                _toolBoxName = value;
                OnPropertyChanged("ToolBoxName");
            }
        }
        /// <summary>
        /// Backup扫描按钮名称
        /// </summary>
        private string _backUpName = "";
        /// <summary>
        /// Backup扫描按钮名称
        /// </summary>
        public string BackUpName
        {
            get
            {
                return _backUpName;
            }
            set
            {
                _backUpName = value;
                OnPropertyChanged("BackUpName");
            }
        }
        /// <summary>
        /// 界面页主题
        /// </summary>
        private string _pageSubject = "";
        /// <summary>
        /// 界面页主题
        /// </summary>
        public string PageSubject
        {
            get
            {
                return _pageSubject;
            }
            set
            {
                _pageSubject = value;
                OnPropertyChanged("PageSubject");
            }
        }
        /// <summary>
        /// 界面备注文本
        /// </summary>
        private string _remarkTips = "";
        /// <summary>
        /// 界面备注文本
        /// </summary>
        public string RemarkTips
        {
            get
            {
                return _remarkTips;
            }
            set
            {
                _remarkTips = value;
                OnPropertyChanged("RemarkTips");
            }
        }
        /// <summary>
        /// Quick按钮样式资源名称
        /// </summary>
        private string _quickBtnStyleName = "";
        /// <summary>
        /// 扫描Quick按钮样式资源名称
        /// </summary>
        public string QuickBtnStyleName
        {
            get
            {
                return _quickBtnStyleName;
            }
            set
            {
                _quickBtnStyleName = value;
                OnPropertyChanged("QuickBtnStyleName");
            }
        }
        /// <summary>
        /// Deep按钮样式资源名称
        /// </summary>
        private string _deepBtnStyleName = "";
        /// <summary>
        /// 扫描Deep按钮样式资源名称
        /// </summary>
        public string DeepBtnStyleName
        {
            get
            {
                return _deepBtnStyleName;
            }
            set
            {
                _deepBtnStyleName = value;
                OnPropertyChanged("DeepBtnStyleName");
            }
        }
        /// <summary>
        /// 扫描Quick命令
        /// </summary>
        private ICommand _quickScanCommand;
        /// <summary>
        /// 扫描Quick命令
        /// </summary>
        public ICommand QuickScanCommand
        {
            get
            {
                // Each read returns a new RelayCommand that calls QuickScanMethod. The Deep,
                // ToolBox and Backup command properties follow the same pattern.
                return new RelayCommand(param => QuickScanMethod());
            }
            set
            {
                _quickScanCommand = value;
            }
        }
        /// <summary>
        /// 扫描Deep命令
        /// </summary>
        private ICommand _deepScanCommand;
        /// <summary>
        /// 扫描Deep命令
        /// </summary>
        public ICommand DeepScanCommand
        {
            get
            {
                return new RelayCommand(param => DeepScanMethod());
            }
            set
            {
                _deepScanCommand = value;
            }
        }
        /// <summary>
        /// 工具箱命令
        /// </summary>
        private ICommand _toolBoxCommand;
        /// <summary>
        /// 工具箱命令
        /// </summary>
        public ICommand ToolBoxCommand
        {
            get
            {
                return new RelayCommand(param => ToolBoxMethod());
            }
            set
            {
                _toolBoxCommand = value;
            }
        }
        /// <summary>
        /// 备份命令
        /// </summary>
        private ICommand _backupCommand;
        /// <summary>
        /// 备份命令
        /// </summary>
        public ICommand BackupCommand
        {
            get
            {
                return new RelayCommand(param => BackupMethod());
            }
            set
            {
                _backupCommand = value;
            }
        }
        #endregion

        #region 构造函数
        public ScanOptionsViewModel()
        {
            //获取设备对象
            WindowObjectManage windowObjManage = WindowObjectManage.CreateInstence();
            // The pod must be non-null and have DeviceInfo set, because SetScanOptionViewButton
            // reads its ProType next.
            _ipod = windowObjManage.GetSelectDevicePodObject();
            //初始化扫描选项视图资源数据
            SetScanOptionViewButton();
            //获取设备内框架视图模型
            GetDeviceFrameViewModelObject();
            // Only when the main view model exists does the window state record that the device
            // frame view is showing and that the main window is not in the scan view.
            if (windowObjManage.MainViewModelObject != null)
            {
                //设置当前显示视图类型

                windowObjManage.StayView = CurrentStayView.DeviceFrameView;
                //设置主界面当前是否处于扫描视图
                windowObjManage.MainViewModelObject.IsScanView = false;
            }
        }
        #endregion

        #region 初始化扫描选项视图资源数据
        /// <summary>
        /// 初始化扫描选项视图资源数据
        /// </summary>
        private void SetScanOptionViewButton()
        { 
            //扫描按钮名称
            QuickBtnName = "Quick Clean";
            // The button and page texts here are fixed English strings and do not change with the
            // language resources.
            DeepBtnName = "Deep Clean";
            ToolBoxName = "ToolBox";
            BackUpName = "Backup";
            //界面文本信息
            PageSubject = string.Format("You have {0} without clean up your cell phone","1 days");
            RemarkTips = "Regularly clean up the phone, you can make your phone run faster";
            //按钮样式资源
            string ProType = _ipod.DeviceInfo.ProType;            
            // Styles are chosen by substring tests on ProType, in this order: "iPad" first, then
            // "iPhone", and anything else gets the itouch styles. For example, "iPhone 6" gives
            // iphone_qcb and iphone_dcb.
            if (!string.IsNullOrEmpty(ProType))
            {
                if (ProType.Contains("iPad"))
                { 
                    QuickBtnStyleName = "ipad_qcb";
                    DeepBtnStyleName = "ipad_dcb";
                }
                else if (ProType.Contains("iPhone"))
                {
                    QuickBtnStyleName = "iphone_qcb";
                    DeepBtnStyleName = "iphone_dcb";
                }
                else
                {
                    QuickBtnStyleName = "itouch_qcb";
                    DeepBtnStyleName = "itouch_dcb";
                }
            }
            else
            {
                // Same styles as the iPhone branch, so a device with a null or empty product type
                // gets the iPhone buttons.
                QuickBtnStyleName = "iphone_qcb";
                DeepBtnStyleName = "iphone_dcb";
            }
        }
        #endregion


        #region 快速扫描清理手机垃圾
        /// <summary>
        /// 快速扫描清理手机垃圾
        /// </summary>
        private void QuickScanMethod()
        {
            // Nothing happens until SetOptionsContentView has created _optionvm, so the view must
            // call that method before this command can do anything.
            if (_optionvm != null)
            {
                // _scanType is set first because ShowContentPanel and SetDeviceButtonInteriorImage
                // read it, and it is passed to LoadOptionsContentViewData.
                _scanType = ScanType.Quick;

                //关闭左侧树形菜单结构
                CloseDeviceFrameMenuBorder();

                //显示相应的内容
                ShowContentPanel();

                //设置视图模型界面显示数据
                _optionvm.LoadOptionsContentViewData(_scanType);

                //设置设备按钮内部图片
                SetDeviceButtonInteriorImage();
                //控制显示或隐藏语言菜单
                ToolsHelpeView.ControlHomeViewLangMenu(false);

                //创建界面切换动画对象
                SliderAnimation animationObject = SliderAnimation.CreateInstence();
                //启动背景动画
                animationObject.StartSliderBottomBorderAnimation();

                //创建动画对象
                _frameSlider = FrameSliderAnimation.CreateInstence();
                //启动启动方法
                _frameSlider.StartSliderAnimation(_frameSlider.FrameViewStruce.OptionsContentView);
            }
        }
        #endregion

        #region 高级扫描清理手机垃圾
        /// <summary>
        /// 高级扫描清理手机垃圾
        /// </summary>
        public void DeepScanMethod()
        {
            // Same steps as QuickScanMethod, but with ScanType.Deep. The frame slide starts before
            // the bottom border animation rather than after it.
            if (_optionvm != null)
            {
                _scanType = ScanType.Deep;

                //关闭左侧树形菜单结构
                CloseDeviceFrameMenuBorder();

                //显示相应的内容
                ShowContentPanel();
                //设置视图模型界面显示数据
                _optionvm.LoadOptionsContentViewData(_scanType);
                //设置设备按钮内部图片
                SetDeviceButtonInteriorImage();
                // Hides the home view language menu before switching; each of the four commands
                // does this.
                ToolsHelpeView.ControlHomeViewLangMenu(false);

                //创建动画对象
                _frameSlider = FrameSliderAnimation.CreateInstence();
                //启动启动方法
                _frameSlider.StartSliderAnimation(_frameSlider.FrameViewStruce.OptionsContentView);

                //创建设备框口动画切换view对象
                SliderAnimation animationObject = SliderAnimation.CreateInstence();
                //启动设备框口切换底部边框动画
                animationObject.StartSliderBottomBorderAnimation();
            }
        }
        #endregion

        #region 钉启工具箱
        /// <summary>
        /// 钉启工具箱
        /// </summary>
        private void ToolBoxMethod()
        {
            // ToolBox does not depend on _optionvm, so it works even before SetOptionsContentView
            // has been called.
            _scanType = ScanType.ToolBox;
            //关闭左侧树形菜单结构
            CloseDeviceFrameMenuBorder();
            SetDeviceButtonInteriorImage();
            ShowContentPanel();
            // Disables the device and other buttons and hides the device number before the toolbox
            // panel slides in.
            SetDeviceButtonState();
            if (_deviceFrameVm != null)
            {
                _deviceFrameVm.DeviceNumVisibility = Visibility.Collapsed;
                _deviceFrameVm.IsDeviceBtnEnabled = false;
            }
            ToolsHelpeView.ControlHomeViewLangMenu(false);
            //创建动画对象
            _frameSlider = FrameSliderAnimation.CreateInstence();
            // Adds the completion handler on every click, and the frame then slides to
            // RestoreView, the same target Backup uses. The toolbox view model is created or
            // refreshed only when the animation reports completion.
            _frameSlider.ToolBoxAnimationCompleteEvent += new FrameSliderAnimation.ToolBoxAnimationCompleteHandler(frameSlider_ToolBoxAnimationCompleteEvent);
            //启动启动方法
            _frameSlider.StartSliderAnimation(_frameSlider.FrameViewStruce.RestoreView);
            //创建设备框口动画切换view对象
            SliderAnimation animationObject = SliderAnimation.CreateInstence();
            //启动设备框口切换底部边框动画
            animationObject.StartSliderBottomBorderAnimation();
        }
        /// <summary>
        /// 动画播放完成事件
        /// </summary>
        private void frameSlider_ToolBoxAnimationCompleteEvent()
        {
            // Removing the handler before doing any work means each subscription runs its body
            // once.
            _frameSlider.ToolBoxAnimationCompleteEvent -= new FrameSliderAnimation.ToolBoxAnimationCompleteHandler(frameSlider_ToolBoxAnimationCompleteEvent);
            // _deviceFrameVm is used here without a null check, so the constructor must have found
            // it. The first run creates, initialises and stores a ToolBoxViewModel. Later runs
            // reuse that one, resetting its pod and name resources.
            if (_deviceFrameVm.ToolBoxView == null)
            {
                //创建工具箱视图模型对象
                ToolBoxViewModel toolBoxViewModel = new ToolBoxViewModel();
                // Data is loaded before the view model is assigned, so the frame view model
                // receives it already filled.
                toolBoxViewModel.ToolBoxInitViewData();
                _deviceFrameVm.ToolBoxView = toolBoxViewModel;
            }
            else
            {
                ToolBoxViewModel toolBoxViewModel = _deviceFrameVm.ToolBoxView;
                //重设Pod对象
                toolBoxViewModel.SetDevicePod();
                //重新获取列表名称资源
                toolBoxViewModel.ReGetNameSource();
                //重新加载数据
                if (toolBoxViewModel.IPhoneToolList.Count == 0)
                {
                    // Data is rebuilt only when the tool list is empty, so a list that is already
                    // filled keeps its items across visits.
                    toolBoxViewModel.ToolBoxInitViewData();
                }
            }
        }
        #endregion

        #region 扫描备份
        /// <summary>
        /// 扫描备份
        /// </summary>
        private void BackupMethod()
        {
            // Each call builds a fresh RestoreListViewModel and hands it to the frame view model.
            // Loading the list waits until the slide animation reports completion.
            _scanType = ScanType.BackUp;

            //关闭左侧树形菜单结构
            CloseDeviceFrameMenuBorder();

            SetDeviceButtonInteriorImage();
            ShowContentPanel();
            SetDeviceButtonState();
            //重新构造视图模型对象
            RestoreListViewModel restoreListVM = new RestoreListViewModel();
            if (_deviceFrameVm != null)
            {
                _deviceFrameVm.IsDeviceBtnEnabled = false;
                _deviceFrameVm.DeviceNumVisibility = Visibility.Collapsed;
                _deviceFrameVm.RestoreListVM = restoreListVM;
            }
            ToolsHelpeView.ControlHomeViewLangMenu(false);
            //创建动画对象
            _frameSlider = FrameSliderAnimation.CreateInstence();
            // Like the toolbox handler, restoreAnimationCompleteEvent removes itself when it runs,
            // so each subscription loads the list once.
            _frameSlider.RestoreAnimationCompleteEvent += new FrameSliderAnimation.RestoreAnimationCompleteHandler(restoreAnimationCompleteEvent);
            //启动启动方法
            _frameSlider.StartSliderAnimation(_frameSlider.FrameViewStruce.RestoreView);

            //创建设备框口动画切换view对象
            SliderAnimation animationObject = SliderAnimation.CreateInstence();
            //启动设备框口切换底部边框动画
            animationObject.StartSliderBottomBorderAnimation();
        }
        /// <summary>
        /// 动画播放完成事件
        /// </summary>
        private void restoreAnimationCompleteEvent() 
        {
            _frameSlider.RestoreAnimationCompleteEvent -= new FrameSliderAnimation.RestoreAnimationCompleteHandler(restoreAnimationCompleteEvent);
            // The list is loaded only if both the frame view model and the restore list view model
            // set in BackupMethod are present.
            if (_deviceFrameVm != null && _deviceFrameVm.RestoreListVM != null)
            {
                //加载备份还原列表
                _deviceFrameVm.RestoreListVM.LoadDeviceRestoreList();
            }
        }
        #endregion

        #region 控制页面内容加载
        /// <summary>
        /// 控制页面内容加载
        /// </summary>
        private void ShowContentPanel()
        {
            if (_deviceFrameVm != null)
            {
                // Exactly one of the three panels is made visible. BackUp shows the restore panel,
                // ToolBox shows the toolbox panel, and any other type, such as Quick or Deep,
                // shows the options panel.
                if (_scanType == ScanType.BackUp)
                {
                    _deviceFrameVm.RestoreVisible = Visibility.Visible;
                    _deviceFrameVm.OptionsVisible = Visibility.Collapsed;
                    _deviceFrameVm.ToolBoxVisible = Visibility.Collapsed;
                }
                else if (_scanType == ScanType.ToolBox)
                {
                    _deviceFrameVm.ToolBoxVisible = Visibility.Visible;
                    _deviceFrameVm.RestoreVisible = Visibility.Collapsed;
                    _deviceFrameVm.OptionsVisible = Visibility.Collapsed;
                }
                else
                {
                    _deviceFrameVm.ToolBoxVisible = Visibility.Collapsed;
                    _deviceFrameVm.RestoreVisible = Visibility.Collapsed;
                    _deviceFrameVm.OptionsVisible = Visibility.Visible;
                }
            }
        }
        #endregion

        #region 关闭设备框口左侧树形菜单结构
        /// <summary>
        /// 关闭设备框口左侧树形菜单结构
        /// </summary>
        private void CloseDeviceFrameMenuBorder()
        {
            //创建界面切换动画对象
            SliderAnimation animationObject = SliderAnimation.CreateInstence();
            // When SliderAnimation has no frame view, the menu is left as it is.
            if (animationObject.FrameView != null)
            { 
                //关闭扫描菜单结构
                animationObject.FrameView.CloseMenuBorder();
            }
        }
        #endregion

        #region 设置设备按钮内部图片
        /// <summary>
        /// 设置设备按钮
        /// </summary>
        private void SetDeviceButtonInteriorImage()
        {
            //创建设备框口动画切换view对象
            SliderAnimation animationObject = SliderAnimation.CreateInstence();
            if (animationObject.FrameView != null)
            {
                // The frame view's DataContext is expected to be a DeviceFrameViewModel. The
                // interior image follows the current _scanType, with false passed as the second
                // argument.
                PhoneCleanUI.View.DeviceFrameView deviceFrameView = animationObject.FrameView;
                if (deviceFrameView.DataContext != null)
                {
                    DeviceFrameViewModel deviceFrameVm = deviceFrameView.DataContext as DeviceFrameViewModel;
                    deviceFrameVm.SetInteriorImage(_scanType,false);
                }
            }
        }
        #endregion

        #region 获取设备内框架视图模型对象
        /// <summary>
        /// 获取设备内框架视图模型对象
        /// </summary>
        private void GetDeviceFrameViewModelObject()
        {
            //创建界面切换动画对象
            FrameSliderAnimation animationObject = FrameSliderAnimation.CreateInstence();
            // This lookup goes through FrameSliderAnimation, while the menu and image helpers go
            // through SliderAnimation's FrameView. When no frame view or data context is present,
            // _deviceFrameVm stays null and the guarded steps skip their work.
            if (animationObject.FrameView != null)
            {
                PhoneCleanUI.View.DeviceFrameView deviceFrameView = animationObject.FrameView;
                if (deviceFrameView.DataContext != null)
                {
                    _deviceFrameVm = deviceFrameView.DataContext as DeviceFrameViewModel;
                }
            }
        }
        #endregion

        #region 设置设备按钮状态
        /// <summary>
        /// 设置设备按钮状态
        /// </summary>
        private void SetDeviceButtonState()
        { 
            // Turns off the device button and the other buttons and hides the device number.
            // ToolBoxMethod and BackupMethod call it before their panels slide in.
            if(_deviceFrameVm != null)
            {
                _deviceFrameVm.IsDeviceBtnEnabled = false;
                _deviceFrameVm.DeviceNumVisibility = Visibility.Collapsed;
                _deviceFrameVm.IsOtherEnabled = false;
            }
        }
        #endregion

        #region 创建选项内容视图模型
        /// <summary>
        /// 创建选项内容视图模型
        /// </summary>
        /// <returns></returns>
        public OptionsContentViewModel SetOptionsContentView()
        {
            // Each call replaces _optionvm with a new OptionsContentViewModel and returns it.
            // Quick and Deep then load their data into this latest instance.
            _optionvm = new OptionsContentViewModel();
            return _optionvm;
        }
        #endregion
    }
}
