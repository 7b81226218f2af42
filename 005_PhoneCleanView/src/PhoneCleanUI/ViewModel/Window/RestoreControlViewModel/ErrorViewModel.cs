/*
 * Backs the error step of the restore flow. It captures the selected device and the owning
 * RestoreViewModel, builds localized messages that name the device, and turns the user's choice
 * into an action on the restore window. Construction already sets IsDeletePhoto on that window.
 * Retry asks the device's file-system provider whether iCloud is on and then either sets
 * IsContinue and force-closes the window or restarts RestoreMain; Close and Cancel both mark the
 * restore as failed and force-close it; TurnOff opens a localized web page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.Command;
using ImobiePodLib;

namespace PhoneCleanUI.ViewModel.Window.RestoreControlViewModel
{
    public class ErrorViewModel : ViewModelBase
    {
        #region 私有成员
        private IPod _ipod;
        private RestoreViewModel _restorevm;
        private string _tipsMessage = "";
        private string _errorMessage = "";
        private string _hyperlinkText = "";
        private ErrorType _errorType = ErrorType.Other;
        private ICommand _retryCommand;
        private ICommand _closeCommand;
        private ICommand _cancelCommand;
        private ICommand _turnOffCommand;
        #endregion

        #region 构造函数
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorViewModel"/> class.
        /// </summary>
        public ErrorViewModel(RestoreViewModel restorevm,ErrorType errorType)
        {
            // The device is resolved once here; GetDeivceName and RetryMethod use this same
            // object.
            WindowObjectManage windowManage = WindowObjectManage.CreateInstence();
            _ipod = windowManage.GetSelectDevicePodObject();
            _restorevm = restorevm;
            _errorType = errorType;
            string deviceName = _ipod.DeviceInfo.DeviceName;
            // This message uses the device's own name, while ShowRestoreErrorMessage uses only its
            // product family.
            TipsMessage = string.Format(LanguageResManager.GetResourceValue("text_id_88"), deviceName);
            if (_restorevm != null)
            {
                if (_restorevm.RestoreWindowObj != null)
                {
                    //停止恢复操作;
                    _restorevm.RestoreWindowObj.IsDeletePhoto = true;
                } 
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 设置错误类型
        /// </summary>
        /// <param name="errorTyp"></param>
        public void SetErrorType(ErrorType errorTyp)
        {
            _errorType = errorTyp;
        }

        #endregion
        #region 绑定属性

        /// <summary>
        /// 提示信息
        /// </summary>
        public string TipsMessage
        {
            get { return _tipsMessage; }
            set
            {
                _tipsMessage = value;
                this.OnPropertyChanged("TipsMessage");
            }
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                this.OnPropertyChanged("ErrorMessage");
            }
        }
        /// <summary>
        /// 超链接信息
        /// </summary>
        public string HyperlinkText
        {
            get { return _hyperlinkText; }
            set
            {
                _hyperlinkText = value;
                this.OnPropertyChanged("HyperlinkText");
            }
        }
        /// <summary>
        /// 重试命令
        /// </summary>
        public ICommand RetryCommand
        {
            get
            {
                // Each command getter builds a new RelayCommand bound to its handler on every
                // read.
                return new RelayCommand(param =>
                {
                    RetryMethod();
                });
            }
            set { _retryCommand = value; }
        }

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    CloseMethod();
                });
            }
            set
            {
                _closeCommand = value;
                this.OnPropertyChanged("CloseCommand");
            }
        }
        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    CancelMethod();
                });
            }
            set
            {
                _cancelCommand = value;
                this.OnPropertyChanged("CancelCommand");
            }
        }
        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand TurnOffCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    TurnOffMethod();
                });
            }
            set
            {
                _turnOffCommand = value;
                this.OnPropertyChanged("TurnOffCommand");
            }
        } 

        #endregion

        /// <summary>
        /// 显示错误信息
        /// </summary>
        public void ShowRestoreErrorMessage()
        {
            // Must be called explicitly; the constructor sets only TipsMessage, so ErrorMessage
            // and HyperlinkText stay empty until this runs.
            string deviceName = GetDeivceName();
            ErrorMessage = string.Format(LanguageResManager.GetResourceValue("text_id_101"), deviceName);
            HyperlinkText = string.Format(LanguageResManager.GetResourceValue("text_id_103"), deviceName);
        }

        /// <summary>
        /// Maps ProType to a family name by case-sensitive substring, checking iPad before iPhone;
        /// any other product type becomes iTouch, and with no device the default iPhone is
        /// returned.
        /// </summary>
        private string GetDeivceName()
        {
            string deviceName = "iPhone";
            if (_ipod != null)
            {
                string proType = _ipod.DeviceInfo.ProType;
                if (proType.Contains("iPad"))
                    deviceName = "iPad";
                else if (proType.Contains("iPhone"))
                    deviceName = "iPhone";
                else
                    deviceName = "iTouch";
            }
            return deviceName;
        }

        /// <summary>
        /// 关闭设备上的iCloud开关
        /// </summary>
        private void TurnOffMethod()
        {
            string url = LanguageResManager.GetResourceValue("url_find_my_iphone");
            // An empty or missing resource value opens nothing.
            if (!string.IsNullOrEmpty(url))
                ToolsHelpeView.OpenURL_shellMethod(url);
        }

        /// <summary>
        /// 重试，重新恢复
        /// </summary>
        private void RetryMethod()
        {
            if (_restorevm != null)
            {
                //判断是否开启Icloud账号
                IPhoneConnector.IPhone phone = null;
                // With no device nothing happens; otherwise the provider is cast to
                // IPhoneConnector.IPhone to ask whether iCloud is on.
                if (_ipod != null)
                {
                    phone = _ipod.FileSystem.GetProvider() as IPhoneConnector.IPhone;
                    bool isOpenIcloudAccount = phone.IsOpeniCloud();  //iCloud账号是否开启
                    if (isOpenIcloudAccount)
                    {
                        //开启了账号，直接恢复
                        _restorevm.IsContinue = true;
                        if (_restorevm.RestoreWindowObj != null)
                        {
                            _restorevm.RestoreWindowObj.IsMustClose = true;
                            _restorevm.RestoreWindowObj.Close();
                        }
                    }
                    else
                    {
                        // Otherwise IsContinue is cleared and the flow restarts from RestoreMain
                        // instead of closing the window.
                        _restorevm.IsContinue = false;
                        _restorevm.RestoreMain();
                    }
                }
                
            }
            
        }
        /// <summary>
        /// 关闭恢复出厂主页面
        /// </summary>
        private void CloseMethod()
        {
            CloseRestoreWindow();
        }
        /// <summary>
        /// 取消
        /// </summary>
        private void CancelMethod()
        {
            CloseRestoreWindow();
        }

        /// <summary>
        /// Shared by Close and Cancel. The three flags are set before Close() so they are already
        /// in place when the window's closing logic runs.
        /// </summary>
        private void CloseRestoreWindow()
        {
            if (_restorevm != null)
            {
                if (_restorevm.RestoreWindowObj != null)
                {
                    _restorevm.RestoreWindowObj.IsDeletePhoto = true;
                    _restorevm.RestoreWindowObj.RestoreResult = RestoreResultType.Failed;
                    _restorevm.RestoreWindowObj.IsMustClose = true;
                    _restorevm.RestoreWindowObj.Close();
                }
            }
        }
    }
}
