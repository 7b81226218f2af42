/*
 * Backs a message dialog. A constructor takes the text and an optional ButtonType, and SetButton
 * turns that type into button sizes, captions from the language resources, and commands. Every
 * button command records a result in DiaResult and closes MessageViewObject, which the caller must
 * assign for the close to happen. DiaResult starts false, so a dialog closed without a button
 * press reports false.
 */
using PhoneCleanUI.View.Dialog;
using System.Windows.Input;
using PhoneCleanUI.Command;
using System.Windows;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.Dialog
{
    public class MessageViewModel : ViewModelBase
    {
        #region 事件

        /// <summary>
        /// Signature of WaitEvent; the sender passed is the dialog view.
        /// </summary>
        public delegate void WaitHandle(object sender);

        public event WaitHandle WaitEvent;

        #endregion

        #region 全局变量

        /// <summary>
        /// Assigned by the caller. The button commands and NoticeWaitMessage use it, and the
        /// commands skip closing while it is null.
        /// </summary>
        public MessageView MessageViewObject;

        /// <summary>
        /// Read only by SetButton, which runs only from the constructors, so changing this
        /// afterward does not change the buttons.
        /// </summary>
        public ButtonType _buttonType = ButtonType.NoButton;

        #endregion

        #region 消息窗体属性

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Neither this value nor IsCheckBox is set by this class; both keep their defaults unless
        /// assigned from outside.
        /// </summary>
        private double _checkboxVisibiltiy;
        public double CheckboxVisibiltiy
        {
            get { return _checkboxVisibiltiy; }
            set
            {
                _checkboxVisibiltiy = value;
                OnPropertyChanged("CheckboxVisibiltiy");
            }
        }

        private bool _isCheckBox;
        public bool IsCheckBox
        {
            get { return _isCheckBox; }
            set
            {
                _isCheckBox = value;
                OnPropertyChanged("IsCheckBox");
            }
        }

        /// <summary>
        /// SetButton assigns 73 to each button its type includes and 0 to the others.
        /// </summary>
        private double _confirmButtonVisibility;
        public double ConfirmButtonVisibility
        {
            get { return _confirmButtonVisibility; }
            set
            {
                _confirmButtonVisibility = value;
                OnPropertyChanged("ConfirmButtonVisibility");
            }
        }

        private double _cancelButtonVisibility;
        public double CancelButtonVisibility
        {
            get { return _cancelButtonVisibility; }
            set
            {
                _cancelButtonVisibility = value;
                OnPropertyChanged("CancelButtonVisibility");
            }
        }

        private Visibility _minBtnVisibility = Visibility.Visible;
        public Visibility MinBtnVisibility
        {
            get { return _minBtnVisibility; }
            set
            {
                _minBtnVisibility = value;
                OnPropertyChanged("MinBtnVisibility");
            }
        }

        /// <summary>
        /// Starts at 20 and is set to 0 only in SetButton's fallback branch.
        /// </summary>
        private double _buttonPanelVisibility = 20;
        public double ButtonPanelVisibility
        {
            get { return _buttonPanelVisibility; }
            set
            {
                _buttonPanelVisibility = value;
                OnPropertyChanged("ButtonPanelVisibility");
            }
        }

        private string _confirmButtonText;
        public string ConfirmButtonText
        {
            get { return _confirmButtonText; }
            set
            {
                _confirmButtonText = value;
                OnPropertyChanged("ConfirmButtonText");
            }
        }

        private string _cancelButtonText;
        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set
            {
                _cancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        /// <summary>
        /// The setter ignores an unchanged value and raises no change notification.
        /// </summary>
        private bool? _diaResult = false;
        public bool? DiaResult
        {
            set
            {
                if (value == _diaResult)
                {
                    return;
                }
                _diaResult = value;
            }
            get
            {
                return _diaResult;
            }
        }

        private uint _refreshTimer = 3;

        public uint RefreshTimer
        {
            get { return _refreshTimer; }
            set { _refreshTimer = value; }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// Uses the field default ButtonType.NoButton, which falls through to SetButton's last
        /// branch, so no commands are created.
        /// </summary>
        public MessageViewModel(string MessageInfo)
        {
            Message = MessageInfo;
            SetButton();
        }

        /// <summary>
        /// 若设置参数，不用再去设置ShowMessageDialog的参数
        /// </summary>
        /// <param name="MessageInfo"></param>
        /// <param name="buttonType"></param>
        public MessageViewModel(string MessageInfo, ButtonType buttonType)
        {
            Message = MessageInfo;
            _buttonType = buttonType;
            SetButton();
        }

        #endregion

        #region 设置对话框属性

        /// <summary>
        /// Ok, Close, OkCancel and RetryCancel confirm through OnOkButtonCommand, while Yes and
        /// YesNO confirm through OnYesButtonCommand, and both handlers set DiaResult to true. Any
        /// other type, including NoButton, leaves both commands null.
        /// </summary>
        private void SetButton()
        {
            if (_buttonType == ButtonType.Ok)
            {
                ConfirmButtonVisibility = 73;
                CancelButtonVisibility = 0;
                ConfirmButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_22");
                ConfirmButtonCommand = new RelayCommand((param) => OnOkButtonCommand());
            }
            else if (_buttonType == ButtonType.Close)
            {
                ConfirmButtonVisibility = 73;
                CancelButtonVisibility = 0;
                // Close takes its caption from a fixed literal instead of the language resources,
                // so it does not follow the resource language.
                ConfirmButtonText = "閉じる";
                ConfirmButtonCommand = new RelayCommand((param) => OnOkButtonCommand());
            }
            else if (_buttonType == ButtonType.OkCancel)
            {
                ConfirmButtonVisibility = 73;
                CancelButtonVisibility = 73;
                ConfirmButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_22");
                CancelButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_8");
                ConfirmButtonCommand = new RelayCommand((param) => OnOkButtonCommand());
                CancelButtonCommand = new RelayCommand((param) => OnCancelButtonCommand());
            }
            else if (_buttonType == ButtonType.RetryCancel)
            {
                // Retry goes through the OK handler, so callers see true for Retry just as they do
                // for OK.
                ConfirmButtonVisibility = 73;
                CancelButtonVisibility = 73;
                ConfirmButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_23");
                CancelButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_8");
                ConfirmButtonCommand = new RelayCommand((param) => OnOkButtonCommand());
                CancelButtonCommand = new RelayCommand((param) => OnCancelButtonCommand());
            }
            else if (_buttonType == ButtonType.Yes)
            {
                ConfirmButtonVisibility = 73;
                CancelButtonVisibility = 0;
                ConfirmButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_24");
                ConfirmButtonCommand = new RelayCommand((param) => OnYesButtonCommand());
            }
            else if (_buttonType == ButtonType.YesNO)
            {
                ConfirmButtonVisibility = 73;
                CancelButtonVisibility = 73;
                ConfirmButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_24");
                CancelButtonText = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("button_id_25");
                ConfirmButtonCommand = new RelayCommand((param) => OnYesButtonCommand());
                CancelButtonCommand = new RelayCommand((param) => OnNoButtonCommand());
            }
            else
            {
                ButtonPanelVisibility = 0;
                ConfirmButtonVisibility = 0;
                CancelButtonVisibility = 0;
            }
        }
        #endregion

        #region 设置按钮命令操作

        /// <summary>
        /// These setters raise no change notification; SetButton assigns the commands during
        /// construction.
        /// </summary>
        private ICommand _cancelButtonCommand;
        public ICommand CancelButtonCommand
        {
            get { return _cancelButtonCommand; }
            set { _cancelButtonCommand = value; }
        }

        private ICommand _confirmButtonCommand;
        public ICommand ConfirmButtonCommand
        {
            get { return _confirmButtonCommand; }
            set { _confirmButtonCommand = value; }
        }

        /// <summary>
        /// OK and Yes have the same effect, as do Cancel and No: each handler sets DiaResult and
        /// closes the view.
        /// </summary>
        private void OnOkButtonCommand()
        {
            DiaResult = true;
            if (MessageViewObject != null)
            {
                MessageViewObject.Close();
            }
        }

        private void OnCancelButtonCommand()
        {
            DiaResult = false;
            if (MessageViewObject != null)
            {
                MessageViewObject.Close();
            }
        }

        private void OnYesButtonCommand()
        {
            DiaResult = true;
            if (MessageViewObject != null)
            {
                MessageViewObject.Close();
            }
        }

        private void OnNoButtonCommand()
        {
            DiaResult = false;
            if (MessageViewObject != null)
            {
                MessageViewObject.Close();
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Raises WaitEvent with the dialog view as the sender, and does nothing without
        /// subscribers. The sender is null if the caller has not assigned MessageViewObject.
        /// </summary>
        public void NoticeWaitMessage()
        {
            if (WaitEvent != null)
            {
                WaitEvent(MessageViewObject);
            }
        }
        #endregion
    }
}
