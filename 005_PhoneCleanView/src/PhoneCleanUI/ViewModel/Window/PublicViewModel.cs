/*
 * Backs a window that shows an error message and offers a support link. The constructor takes the
 * selected device from the shared window manager and stores the message. InitPublicLoadData then
 * passes the device and message to a child error view model. The support command formats a support
 * address from resources and opens it on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Input;

using PhoneCleanUI.Command;

using CalrivioPodLib;
using PhoneCleanUI.Utilities;

using ToolsHelper.RegisterInfo;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.ViewModel.Window
{
    public class PublicViewModel : ViewModelBase
    {
        #region fields

        private IPod _ipod;
        private GraveErrorViewModel _graveErrorVm;
        private ICommand _supportCommand;

        private string _messageText = "";

        #endregion

        #region 属性

        #region MessageText

        /// <summary>
        /// Raises a change notification on every set, even when the value is the same.
        /// </summary>
        public string MessageText
        {
            get { return _messageText; }
            set
            {
                _messageText = value;
                this.OnPropertyChanged("MessageText");
            }
        }

        #endregion

        #region GraveErrorVm

        public GraveErrorViewModel GraveErrorVm
        {
            get { return _graveErrorVm; }
            set
            {
                _graveErrorVm = value;
                this.OnPropertyChanged("GraveErrorVm");
            }
        }

        #endregion

        #region SupportCommand

        /// <summary>
        /// Each read of the getter builds a new command that runs SupportCommandMethod.
        /// </summary>
        public ICommand SupportCommand
        {
            get
            {
                return new RelayCommand(param => this.SupportCommandMethod());
            }
            set
            {
                _supportCommand = value;
                this.OnPropertyChanged("SupportCommand");
            }
        }

        #endregion

        #endregion

        public PublicViewModel(IPod ipod, string tipsMessage)
        {
            #region 获取设备对象

            WindowObjectManage windowObjManage = WindowObjectManage.CreateInstence();
            // The device comes from the window manager's current selection.
            _ipod = windowObjManage.GetSelectDevicePodObject();

            #endregion

            #region 加载设置的messagge

            this.MessageText = tipsMessage;

            #endregion
        }

        /// <summary>
        /// Call this after construction, since it passes the stored MessageText on. The child view
        /// model is created on the first call and reused afterwards, and each call loads the device
        /// again before showing the message.
        /// </summary>
        public void InitPublicLoadData()
        {
            if (this.GraveErrorVm == null)
            {
                this.GraveErrorVm = new GraveErrorViewModel();
            }

            this.GraveErrorVm.SetIPodObject();
            this.GraveErrorVm.SetErrorToView(this.MessageText);
        }

        /// <summary>
        /// 跳转到Support
        /// </summary>
        private void SupportCommandMethod()
        {
            // Invoke runs the work on the UI thread and waits until it is done.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                #region 跳转到客服系统

                string url = LanguageResManager.GetResourceValue("email_url_1");

                // An empty template from resources skips the support step entirely.
                if (!string.IsNullOrEmpty(url))
                {
                    SoftwareInfo info = SoftwareInfo.getInstence();
                    string versionStr = LanguageResManager.GetResourceValue("PhoneClean_Version");

                    string tempTitle = ToolsHelpeView.GetWindowTitle();
                    // The window title and version are joined as "Title[Version]" and placed into
                    // the template's {0}; for example, title T and version V give "T[V]".
                    string tempContent = string.Format("{0}[{1}]", tempTitle, versionStr);

                    url = string.Format(url, tempContent);

                    try
                    {
                        // A failure to open the address is logged with its stack trace and does
                        // not leave this method.
                        ToolsHelpeView.OpenSupportEmail(url);
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }

                #endregion
            }));
        }
    }
}
