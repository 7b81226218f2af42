/*
 * Holds the bindable state for one toolbox button: label, style, command and enabled flag. Each
 * setter raises a property-change notification through ViewModelBase, so a bound view updates.
 * NameKey keeps the resource key the label came from, so the label can be looked up again.
 */
using PhoneCleanUI.Utilities;
using System.Windows.Input;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    public class ToolBoxButtonModel : ViewModelBase
    {
        /// <summary>
        /// Starts false, so a new button stays disabled until IsBtnEnabled is set.
        /// </summary>
        private bool _isBtnEnabled;
        public string NameKey {get;set;}

        public bool IsBtnEnabled
        {
            get { return _isBtnEnabled; }
            set
            {
                _isBtnEnabled = value;
                OnPropertyChanged("IsBtnEnabled");
            }
        }
        private string _buttonName = "";
        public string ButtonName
        {
            get { return _buttonName; }
            set
            {
                _buttonName = value;
                OnPropertyChanged("ButtonName");
            }
        }
        private string _styleName = "";
        public string StyleName
        {
            get { return _styleName; }
            set
            {
                _styleName = value;
                OnPropertyChanged("StyleName");
            }
        }
        private ICommand _buttonCommand;
        public ICommand ButtonCommand
        {
            get
            {
                return _buttonCommand;
            }
            set
            {
                _buttonCommand = value;

                OnPropertyChanged("ButtonCommand");
            }
        }
        /// <summary>
        /// The setter raises no notification. The toolbox view model sets this once when it builds
        /// the button and reads it when the button's command runs.
        /// </summary>
        private bool _isCharge;
		public bool IsCharge
		{
			get
			{
				return _isCharge;
			}
			set
			{
				_isCharge = value;
			}
		}


    }
}
