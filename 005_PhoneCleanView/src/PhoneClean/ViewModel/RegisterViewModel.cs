/*
 * Registers the software with a licence code the user enters, and reports the result in a dialog.
 * RegisterCommand calls RegisterMethod. RegisterMethod passes RegisterNumber to the RegisterClass
 * singleton, then reloads the SoftwareInfo singleton. When that reports the software as
 * registered, it hides the register button on the main window view model.
 */
using System;
using System.Windows.Input;
using PhoneClean.Command;
using System.Windows;
using ToolsHelper.RegisterInfo;
using PhoneClean.Utilities;
using PhoneClean.View.Dialog;
using PhoneClean.View;

namespace PhoneClean.ViewModel
{
    /// <summary>
    /// 软件序列号,验证
    /// </summary>
    public class RegisterViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// RegisterNumber
        /// </summary>
        private string _registerNumber;
        public string RegisterNumber
        {
            get { return _registerNumber; }
            // The setter raises no change notification; the value is only read when the command
            // runs.
            set { _registerNumber = value; }
        }

        /// <summary>
        /// RegisterResult
        /// </summary>
        private bool _registerResult;
        public bool RegisterResult
        {
            get { return _registerResult; }
            set { _registerResult = value; }
        }
        #endregion

        #region Command

        /// <summary>
        /// register license code
        /// </summary>
        private ICommand _registerCommand;
        public ICommand RegisterCommand
        {
            get
            {
                // Each read of the getter builds a new RelayCommand that calls RegisterMethod.
                return new RelayCommand(param => RegisterMethod());
            }
            set
            {
                _registerCommand = value;
            }
        }

        #endregion

        #region RealizeMethod
        /// <summary>
        /// 注册
        /// </summary>
        private void RegisterMethod()
        {
            // A null or empty code does nothing, and no dialog is shown.
            if (!string.IsNullOrEmpty(RegisterNumber))
            {
                ToolsHelper.RegisterInfo.RegisterClass register = RegisterClass.getInstence();
                DialogViewModel diaVM = new DialogViewModel(); //参数传递 
                try
                {
                    // If this returns false, no message is set here, and the dialog below still
                    // opens with whatever DialogMessage the DialogViewModel starts with.
                    if (register.WriteRegisterByLicence(RegisterNumber))
                    {
                        SoftwareInfo soft = SoftwareInfo.getInstence();
                        // The state is read again after writing, so IsRegister reflects the
                        // licence just written.
                        soft.GetRegisterInfo();//刷新状态
                        if (soft.IsRegister)
                        {
                            ControlsManage control = ControlsManage.getInstance();
                            if (control.MainViewBase is MainWindowViewModel)
                            {
                                MainWindowViewModel mainWindowVM = control.MainViewBase as MainWindowViewModel;
                                // Hidden removes the button from view but keeps the layout space
                                // it took.
                                mainWindowVM.IsRegisterBtn = Visibility.Hidden;

                            }
                            diaVM.DialogMessage = "Registered success!";
                        }
                        else
                        {
                            diaVM.DialogMessage = "Registered failed!";
                        }
                    }
                }
                catch (Exception)//注册失败
                {
                    // Any exception from writing the licence or reading the state lands here and
                    // sets the invalid-code message.
                    diaVM.DialogMessage = "The license code is invalid.Please enter a correct code to try again.";
                }
                DiaLogBox dialogbox = new DiaLogBox { DataContext = diaVM };
                // The dialog opens for every non-empty code, whichever branch set the message.
                dialogbox.Show();
            }
        }

        #endregion

    }
}
