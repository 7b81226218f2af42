/*
 * Drives a confirmation dialog. The constructor takes a message and a button layout, and
 * InitializeWindow turns the layout into Yes/No button visibility, margin and localized captions.
 * The two commands record the user's choice in ConfirmResult and then close the window. The caller
 * creates the view model, assigns ConfirmInstence so the commands can close the window, shows it,
 * and then reads ConfirmResult. Every other property setter raises PropertyChanged so the bound
 * window updates, but ConfirmResult raises no notification.
 */
using System.Windows;
using System.Windows.Input;
using PhoneCleanView.Utilities;
using PhoneCleanView.View.Windows;

namespace PhoneCleanView.ViewModel.Windows
{
    public class ConfirmViewModel:ViewModelBase
    {
        /// <summary>
        /// The caller assigns this. While it is null, the Yes and No commands only set the result
        /// and the window stays open.
        /// </summary>
        public ConfirmWindow ConfirmInstence;

        #region Member

        /// <summary>
        /// Records the layout chosen in InitializeWindow; the parameterless constructor leaves it
        /// at NoButton.
        /// </summary>
        private ButtonType _btnType = ButtonType.NoButton;         //button type of button showed;

        /// <summary>
        /// Starts as false, so a window closed without either command reports false.
        /// </summary>
        private bool _confirmResult = false;     //the result of confirm window's click

        public bool ConfirmResult
        {
            get { return _confirmResult; }
            set
            {
                _confirmResult = value;
            }
        }
        /// <summary>
        /// Only the YesNO layout reads this flag, and it changes which resource key supplies the
        /// Yes caption. It must be set before InitializeWindow runs, which is the order the
        /// three-argument constructor uses.
        /// </summary>
        private bool _isStop = false;
        #endregion

        #region properties

        private string _imagePath = "";                     // the path of image

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                base.OnPropertyChanged("ImagePath");
            }
        }

        private string _message = "";                        //warning message

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                base.OnPropertyChanged("Message");
            }
        }

        private string _yesBtnText = "";                       //The Yes button text

        public string YesBtnText
        {
            get { return _yesBtnText; }
            set
            {
                _yesBtnText = value;
                base.OnPropertyChanged("YesBtnText");
            }
        }

        private string _noBtnText = "";                         //the No button text

        public string NoBtnText
        {
            get { return _noBtnText; }
            set
            {
                _noBtnText = value;
                base.OnPropertyChanged("NoBtnText");
            }
        }

        private Visibility _yesBtnVisual = Visibility.Collapsed;          //rhe visual state of the yes button

        public Visibility YesBtnVisual
        {
            get { return _yesBtnVisual; }
            set
            {
                _yesBtnVisual = value;
                base.OnPropertyChanged("YesBtnVisual");
            }
        }

        private Visibility _noBtnVisual = Visibility.Collapsed;             // the visual state of the No button

        public Visibility NoBtnVisual
        {
            get { return _noBtnVisual; }
            set
            {
                _noBtnVisual = value;
                base.OnPropertyChanged("NoBtnVisual");
            }
        }

        /// <summary>
        /// Defaults to a right margin of 10. The layouts that collapse the No button (Yes, Ok,
        /// Continue) reset it to zero, while NoButton keeps the default.
        /// </summary>
        private Thickness _noBtnThickness = new Thickness(0.0, 0.0, 10.0, 0.0);

        public Thickness NoBtnThickness
        {
            get { return _noBtnThickness; }
            set
            {
                _noBtnThickness = value;
                base.OnPropertyChanged("NoBtnThickness");
            }
        }

        /// <summary>
        /// Has no initializer, so it starts at Visibility.Visible, the enum's zero value; nothing
        /// in this class changes it.
        /// </summary>
        private Visibility _closeBtnVisual;

        public Visibility CloseBtnVisual
        {
            get { return _closeBtnVisual; }
            set
            {
                _closeBtnVisual = value;
                base.OnPropertyChanged("CloseBtnVisual");
            }
        }
        #endregion

        #region Command
        private ICommand _noCancelCommand;

        public ICommand NoCancelCommand
        {
            get
            {
                // A new command is created on every read and has no predicate, so the button is
                // always enabled.
                return new RelayCommand((param) =>
                    {
                        OnNoCancelCommandMethod();
                    });
            }
            set
            {
                _noCancelCommand = value;
                base.OnPropertyChanged("NoCancelCommand");

            }
        }

        private ICommand _yesOkCommand;

        public ICommand YesOkCommand
        {
            get
            {
                // Follows the same pattern as the No command: rebuilt on each read and always
                // enabled.
                return new RelayCommand((param) =>
                    {
                        OnYesOkCommandMethod();
                    });
            }
            set
            {
                _yesOkCommand = value;
                base.OnPropertyChanged("YesOkCommand");
            }
        }
        #endregion

        /// <summary>
        /// InitializeWindow is not called here, so both buttons stay collapsed and every caption
        /// stays empty.
        /// </summary>
        public ConfirmViewModel()
        {

        }

        public ConfirmViewModel(string message, ButtonType buttonType)
        {
            Message = message;
            InitializeWindow(buttonType);
        }

        public ConfirmViewModel(string message, ButtonType buttonType, bool IsStop)
        {
            _isStop = IsStop;
            Message = message;
            InitializeWindow(buttonType);
        }

        private void InitializeWindow(ButtonType type)
        {
            this._btnType = type;
            // Each case sets both visibilities and the captions of the visible buttons. A
            // collapsed button keeps its previous caption, which is empty after construction. A
            // ButtonType value with no case matches nothing and changes only _btnType.
            switch (type)
            {
                case ButtonType.Yes:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Collapsed;
                        NoBtnThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                        YesBtnText = LangResManager.GetResourceValue("button_id_3");
                        break;
                    }

                case ButtonType.YesNO:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Visible;
                        // When _isStop is set, the Yes caption comes from IMB_Confirm_Btn_2;
                        // otherwise it uses the same key as the single Yes layout. The No caption
                        // is the same in both branches.
                        if (_isStop)
                        {
                            YesBtnText = LangResManager.GetResourceValue("IMB_Confirm_Btn_2");
                            NoBtnText = LangResManager.GetResourceValue("IMB_Confirm_Btn_1");
                        }
                        else
                        {
                            YesBtnText = LangResManager.GetResourceValue("button_id_3");
                            NoBtnText = LangResManager.GetResourceValue("IMB_Confirm_Btn_1");
                        }
                        break;
                    }
                case ButtonType.Ok:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Collapsed;
                        NoBtnThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                        YesBtnText = LangResManager.GetResourceValue("button_id_1");
                        break;
                    }

                case ButtonType.OkCancel:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Visible;
                        YesBtnText = LangResManager.GetResourceValue("button_id_1");
                        NoBtnText = LangResManager.GetResourceValue("button_id_9");
                        break;
                    }

                case ButtonType.RetryCancel:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Visible;
                        YesBtnText = LangResManager.GetResourceValue("button_id_2");
                        NoBtnText = LangResManager.GetResourceValue("button_id_9");
                        break;
                    }

                case ButtonType.Continue:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Collapsed;
                        NoBtnThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                        YesBtnText = LangResManager.GetResourceValue("button_id_13");
                        break;
                    }
                case ButtonType.ContinueCancel:
                    {
                        YesBtnVisual = Visibility.Visible;
                        NoBtnVisual = Visibility.Visible;
                        YesBtnText = LangResManager.GetResourceValue("button_id_13");
                        NoBtnText = LangResManager.GetResourceValue("button_id_9");
                        break;
                    }
                // Hides both buttons; CloseBtnVisual is not touched and stays visible by default.
                case ButtonType.NoButton:
                    {
                        YesBtnVisual = Visibility.Collapsed;
                        NoBtnVisual = Visibility.Collapsed;
                        break;
                    }
            }
        }

        public void OnNoCancelCommandMethod()
        {
            // The result is stored before Close, so it is already in place by the time the window
            // closes.
            this._confirmResult = false;
            if (ConfirmInstence != null)
            {
                this.ConfirmInstence.Close();
            }
        }

        public void OnYesOkCommandMethod()
        {
            // Mirrors the No handler but records true before closing.
            this._confirmResult = true;
            if (ConfirmInstence != null)
            {
                this.ConfirmInstence.Close();
            }
        }
    }
}
