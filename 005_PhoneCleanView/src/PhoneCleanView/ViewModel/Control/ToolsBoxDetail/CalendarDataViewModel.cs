/*
 * Holds one calendar event as a row of a WPF list. It stores text fields for the event's ID,
 * dates, summary, location, description and URL, plus view state for the row's check box,
 * background colour, detail expander and expander button. Each property is a plain accessor over
 * its field. Most setters raise OnPropertyChanged with the property's own name so that bound
 * controls refresh, while a few only store the value. CalendarViewModel fills the rows in, and
 * later reads IsChecked and EventID to choose which events to delete.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    /// <summary>
    /// Has no logic beyond storage, and every value is assigned from outside. String fields start
    /// as empty strings rather than null, so bindings show blank text before a value is set.
    /// </summary>
    public class CalendarDataViewModel : ViewModelBase
    {
        #region Constructor

        public CalendarDataViewModel()
        {

        }
        #endregion

        #region Private Variables

        private bool _isChecked = false;
        private string _eventID = "";
        private string _startDate = "";
        private string _endDate = "";
        private string _summary = "";
        private string _eventUrl = "";
        private string _location = "";
        private string _description = "";
        private bool _isExpaned = false;
        /// <summary>
        /// Name of a style resource, kept as a string so it can be changed by setting
        /// ButtonStyleName.
        /// </summary>
        private string _buttonStyleName = "DetailDownBtnStyle";
        private string _bgColorVal = "";
        private string _sourceColor = "";
        /// <summary>
        /// The detail area starts hidden, which matches IsExpaned starting as false.
        /// </summary>
        private Visibility _contentVisibility = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// The URL line starts visible; CalendarViewModel collapses it when the event has no URL.
        /// </summary>
        private Visibility _urlVisible = System.Windows.Visibility.Visible;
        /// <summary>
        /// The expander starts enabled and its button shown. CalendarViewModel turns both off
        /// together when an event has neither a description nor a URL.
        /// </summary>
        private bool _isEnabledExpaned = true;
        private Visibility _isExpanedBtnVisible = System.Windows.Visibility.Visible;
        #endregion

        #region Binding Properties
        /// <summary>
        /// Bound to the row's check box; the clean step deletes only the rows where this is true.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                this._isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Key of the event in the device's event dictionary. It is passed back unchanged to delete
        /// the event, and it is used to find the row again afterwards.
        /// </summary>
        public string EventID
        {
            get
            {
                return this._eventID;
            }
            set
            {
                this._eventID = value;
                this.OnPropertyChanged("EventID");
            }
        }

        /// <summary>
        /// Display text, not a DateTime. It is already shifted by the device's time-zone offset and
        /// formatted, or it is "-" when the event's date value is null.
        /// </summary>
        public string StartDate
        {
            get
            {
                return this._startDate;
            }
            set
            {
                this._startDate = value;
                this.OnPropertyChanged("StartDate");
            }
        }

        public string EndDate
        {
            get
            {
                return this._endDate;
            }
            set
            {
                this._endDate = value;
                this.OnPropertyChanged("EndDate");
            }
        }

        public string Summary
        {
            get
            {
                return this._summary;
            }
            set
            {
                this._summary = value;
                this.OnPropertyChanged("Summary");
            }
        }

        /// <summary>
        /// The setter raises no change notification. The value is assigned while the row is built,
        /// before the row is added to the bound list.
        /// </summary>
        public string EventUrl
        {
            get
            {
                return this._eventUrl;
            }
            set
            {
                this._eventUrl = value;
            }
        }

        /// <summary>
        /// Filled with "-" when the key is missing or the value is null or empty, so rows built
        /// from event content never show a blank location.
        /// </summary>
        public string Location
        {
            get
            {
                return this._location;
            }
            set
            {
                this._location = value;
                this.OnPropertyChanged("Location");
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// if expaned the detail of the list data display
        /// </summary>
        public bool IsExpaned
        {
            get
            {
                return this._isExpaned;
            }
            // Stores the flag only. ContentVisibility and ButtonStyleName are separate properties
            // that are not updated here, so code that toggles this must set them as well.
            set
            {
                this._isExpaned = value;
            }
        }

        public string ButtonStyleName
        {
            get
            {
                return this._buttonStyleName;
            }
            set
            {
                this._buttonStyleName = value;
                this.OnPropertyChanged("ButtonStyleName");
            }
        }

        /// <summary>
        /// Alternates row by row between two resource values; SourceColor is given a copy of
        /// whatever is first assigned here.
        /// </summary>
        public string BgColorVal
        {
            get
            {
                return this._bgColorVal;
            }
            set
            {
                this._bgColorVal = value;
                this.OnPropertyChanged("BgColorVal");
            }
        }

        public string SourceColor
        {
            get
            {
                return this._sourceColor;
            }
            set
            {
                this._sourceColor = value;
            }
        }

        public Visibility ContentVisibility
        {
            get
            {
                return this._contentVisibility;
            }
            set
            {
                this._contentVisibility = value;
                this.OnPropertyChanged("ContentVisibility");
            }
        }

        public Visibility UrlVisible
        {
            get
            {
                return this._urlVisible;
            }
            set
            {
                this._urlVisible = value;
                this.OnPropertyChanged("UrlVisible");
            }
        }

        /// <summary>
        /// Set without notification, and only while the row is being built, before it is shown.
        /// </summary>
        public bool IsEnabledExpaned
        {
            get
            {
                return this._isEnabledExpaned;
            }
            set
            {
                this._isEnabledExpaned = value;
            }
        }

        public Visibility IsExpanedBtnVisible
        {
            get
            {
                return this._isExpanedBtnVisible;
            }
            set
            {
                this._isExpanedBtnVisible = value;
                this.OnPropertyChanged("IsExpanedBtnVisible");
            }
        }
        #endregion
    }
}
