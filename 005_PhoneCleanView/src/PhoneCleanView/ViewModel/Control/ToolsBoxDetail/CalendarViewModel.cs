/*
 * Drives the calendar tool page: it loads the events stored on a connected phone into a bound list
 * of CalendarDataViewModel rows, and it deletes the rows the user checks. All device access goes
 * through one CalendarsManager, and every check, read or delete happens inside an
 * OpenMobileSync/CloseMobileSync pair. Loading resets the view on the UI dispatcher, then queries
 * on a background thread and passes each row and the final count back through Dispatcher.Invoke.
 * Cleaning asks for confirmation, deletes the events on the device, then removes the matching rows
 * and refreshes the count. The optional calendarControl only receives loading-animation calls.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;

using PhoneCleanView.DataAccess.Toolbox;
using PhoneCleanView.Utilities;
using System.Threading;
using System.Windows;
using PhoneCleanView.View.Control.ToolsBoxDetail;
using ToolsHelper.SysLog;

#endregion // Using directives

namespace PhoneCleanView.ViewModel.Control.ToolsBoxDetail
{
    public class CalendarViewModel : ToolboxVMBase
    {
        #region Constructor
        /// <summary>
        /// The manager is created only for a non-null phone. VerifyDeviceOpeniCloudService checks
        /// for that case and returns false, while the load and clean paths use the manager
        /// directly.
        /// </summary>
        public CalendarViewModel(IPhoneConnector.IPhone iphone)
        {
            this._iPhone = iphone;
            if (this._iPhone != null)
            {
                this._calendarsManager = new CalendarsManager(this._iPhone);
            }
        }
        #endregion

        #region Private Member Variable Declaration
        IPhoneConnector.IPhone _iPhone = null;
        private CalendarsManager _calendarsManager = null;
        /// <summary>
        /// Public and assigned from outside. Every use checks it for null, so without a control the
        /// view model still works, just with no loading animation.
        /// </summary>
        public CalendarControl calendarControl = null;
        private string _title = "";
        private string _countCalendarInfo = "";
        private bool _isCleanBtnEnabled = true;
        private Visibility _noDataVisual = Visibility.Collapsed;
        /// <summary>
        /// Created once here. Loading and cleaning change this same instance through Clear, Add and
        /// RemoveAt rather than replacing it.
        /// </summary>
        private ObservableCollection<CalendarDataViewModel> _calendarDataVmList = new ObservableCollection<CalendarDataViewModel>();
        #endregion

        #region Command Definition
        /// <summary>
        /// Back Command
        /// </summary>
        private ICommand _backCommand;
        /// <summary>
        /// Each read of the getter builds a new RelayCommand bound to BackToView.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(param => this.BackToView());
            }
            set
            {
                this._backCommand = value;
            }
        }

        /// <summary>
        /// set refresh command
        /// </summary>
        private ICommand _refreshCommand;
        /// <summary>
        /// Refresh reruns the whole load, and the list is cleared first.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(param => this.ReadCalendarContent());
            }
            set
            {
                _refreshCommand = value;
            }
        }

        /// <summary>
        /// Clean Command
        /// </summary>
        private ICommand _cleanCommand;
        public ICommand CleanCommand
        {
            get
            {
                return new RelayCommand(param => this.CleanCalendarContent());
            }
            set
            {
                this._cleanCommand = value;
            }
        }
        #endregion

        #region Binding Properties
        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// After a successful load or clean this holds "(N text)". It is an empty string while
        /// loading and when no events remain.
        /// </summary>
        public string CountCalendarInfo
        {
            get
            {
                return this._countCalendarInfo;
            }
            set
            {
                this._countCalendarInfo = value;
                this.OnPropertyChanged("CountCalendarInfo");
            }
        }

        /// <summary>
        /// Turned off only for the duration of a confirmed delete.
        /// </summary>
        public bool IsCleanBtnEnabled
        {
            get
            {
                return this._isCleanBtnEnabled;
            }
            set
            {
                this._isCleanBtnEnabled = value;
                this.OnPropertyChanged("IsCleanBtnEnabled");
            }
        }

        public Visibility NoDataVisual
        {
            get
            {
                return this._noDataVisual;
            }
            set
            {
                this._noDataVisual = value;
                this.OnPropertyChanged("NoDataVisual");
            }
        }

        public ObservableCollection<CalendarDataViewModel> CalendarDataVmList
        {
            get
            {
                return this._calendarDataVmList;
            }
            set
            {
                this._calendarDataVmList = value;
                this.OnPropertyChanged("CalendarDataVmList");
            }
        }
        #endregion

        #region "Method"

        /// <summary>
        /// Check CalendarsInfo db device is valid
        /// </summary>
        /// <returns></returns>
        public bool VerifyDeviceOpeniCloudService()
        {
            bool result = false;

            // Returns false without touching the device when the constructor received no phone.
            if (this._calendarsManager == null)
            {
                return result;
            }

            // The validity check runs inside its own open/close pair, the same pattern the load
            // and clean paths use.
            this._calendarsManager.OpenMobileSync();

            result = this._calendarsManager.CheckCalendarsValid();

            this._calendarsManager.CloseMobileSync();

            return result;
        }

        /// <summary>
        /// Back to ToolBox view
        /// </summary>
        private void BackToView()
        {
            this.OnBackToToolBoxView();
        }

        /// <summary>
        /// Read all of CalendarEvent datas
        /// </summary>
        public void ReadCalendarContent()
        {
            // Invoke blocks until the UI reset has run, so the list is already empty before the
            // worker thread starts adding rows.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.NoDataVisual = Visibility.Collapsed;
                this.Title = LangResManager.GetResourceValue("IMB_ToolBox_Title_7");
                this.CountCalendarInfo = "";

                if (null != calendarControl)
                {
                    calendarControl.StartRenderTransform();
                    calendarControl.isTransform = true;
                    calendarControl.LoadingImge.Visibility = Visibility.Visible;
                }

                if (this.CalendarDataVmList != null && this.CalendarDataVmList.Count > 0)
                {
                    this.CalendarDataVmList.Clear();
                }
            });

            //set task
            Thread task = new Thread(() =>
            {
                Thread.Sleep(200);
                this._calendarsManager.OpenMobileSync();

                Dictionary<string, object> CalendarsDict = null;

                // A query failure is logged and treated like an empty result. The worker then
                // finishes normally and the page ends in the no-data state.
                try
                {
                    this._calendarsManager.QueryAllCalendars();
                    CalendarsDict = this._calendarsManager.AllCalendarsDic;
                }
                catch (Exception ex)
                {
                    CalendarsDict = null;

                    //error log
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message),ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                }

                if (CalendarsDict != null && CalendarsDict.Count > 0)
                {
                    //convert and create the view data list
                    this.CreateCalendarDataList(CalendarsDict);
                }

                // The session stays open while rows are built and is closed only after the
                // conversion finishes.
                this._calendarsManager.CloseMobileSync();

                // Runs after all rows are in the list, because each Add inside
                // CreateCalendarDataList was itself a blocking Invoke.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (null != calendarControl)
                    {
                        calendarControl.StopRenderTransform();
                    }

                    // The early return leaves CountCalendarInfo at the empty string set during the
                    // reset.
                    if (this.CalendarDataVmList.Count == 0)
                    {
                        this.NoDataVisual = Visibility.Visible;
                        return;
                    }
                    
                    // For example, 3 rows give "(3 " followed by the resource text and ")".
                    StringBuilder countStr = new StringBuilder();
                    string count = this.CalendarDataVmList.Count().ToString();
                    countStr.Append("(");
                    countStr.Append(count);
                    countStr.Append(" ");
                    countStr.Append(LangResManager.GetResourceValue("IMB_ToolBox_Text_12"));
                    countStr.Append(")");
                    this.CountCalendarInfo = countStr.ToString();
                });
            });
            task.Start();
        }

        /// <summary>
        /// Create CalendarData list for DataShow
        /// </summary>
        /// <param name="calendarsDict"></param>
        private void CreateCalendarDataList(Dictionary<string, object> calendarsDict)
        {
            // The outer dictionary has one entry per calendar. Only entries whose value holds the
            // event key produce rows.
            foreach (KeyValuePair<string, object> item in calendarsDict)
            {
                Dictionary<string, object> content = item.Value as Dictionary<string, object>;
                //Event Info
                string eventKey = "com.apple.calendars.Event";
                if (content.ContainsKey(eventKey))
                {
                    Dictionary<string, object> eventListDict = content[eventKey] as Dictionary<string, object>;
                    if (eventListDict != null && eventListDict.Count > 0)
                    {
                        // The counter restarts for every calendar, so the striping restarts too.
                        // Index 0, the first event of each calendar, gets
                        // IMB_Calender_Background_1, index 1 gets IMB_Calender_Background, and the
                        // two keep alternating.
                        int index = 0;
                        foreach (KeyValuePair<string, object> eventItem in eventListDict)
                        {
                            Dictionary<string, object> eventContentDict = eventItem.Value as Dictionary<string, object>;
                            CalendarDataViewModel CalendarDataVm = this.AnalyseEventDictionaryReadData(eventItem.Key, eventContentDict);

                            if (index % 2 != 0)
                            {
                                CalendarDataVm.BgColorVal = LangResManager.GetResourceValue("IMB_Calender_Background");
                            }
                            else
                            {
                                CalendarDataVm.BgColorVal = LangResManager.GetResourceValue("IMB_Calender_Background_1");
                            }
                            CalendarDataVm.SourceColor = CalendarDataVm.BgColorVal;
                            
                            // This method runs on the worker thread, so the bound
                            // ObservableCollection is changed on the UI thread one row at a time,
                            // and rows appear as they are converted.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                this.CalendarDataVmList.Add(CalendarDataVm);
                            });
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// convert Event list data
        /// </summary>
        /// <param name="eventContentDict"></param>
        /// <returns></returns>
        private CalendarDataViewModel AnalyseEventDictionaryReadData(string eventKey, Dictionary<string, object> eventContentDict)
        {
            // EventID is always the dictionary key. With null or empty content the row keeps only
            // that key and its defaults: blank text, URL line visible and expander enabled.
            CalendarDataViewModel CalendarDataVm = new CalendarDataViewModel();
            CalendarDataVm.EventID = eventKey;
            if (eventContentDict != null && eventContentDict.Count > 0)
            {
                //description 
                if (eventContentDict.ContainsKey("description"))
                {
                    // A missing key leaves Description empty, and a present key with a null value
                    // also gives an empty string.
                    CalendarDataVm.Description = eventContentDict["description"] != null ? eventContentDict["description"].ToString() : "";
                }

                //start date
                if (eventContentDict.ContainsKey("start date"))
                {
                    // A date key present with a null value shows "-"; a missing key leaves the
                    // field as an empty string.
                    object startDate = eventContentDict["start date"];
                    if (null != startDate)
                    {
                        // TimeZoneOffset is added in seconds. For example, a start of 10:00 with
                        // an offset of 3600 becomes 11:00. The result is formatted with the
                        // current culture's short date and long time patterns.
                        long offnum = this._iPhone.DeviceBaseInfo.TimeZoneOffset;
                        DateTime dt = Convert.ToDateTime(startDate).AddSeconds(offnum);
                        string weekname = this.GetDateTimeWeek(dt);
                        CalendarDataVm.StartDate = dt.ToShortDateString() + " " + dt.ToLongTimeString();
                    }
                    else
                    {
                        CalendarDataVm.StartDate = "-";
                    }
                }

                //end date
                if (eventContentDict.ContainsKey("end date"))
                {
                    object endDate = eventContentDict["end date"];
                    if (endDate != null)
                    {
                        // Same conversion as the start date, with the same "-" fallback for a null
                        // value.
                        long offnum = this._iPhone.DeviceBaseInfo.TimeZoneOffset;
                        DateTime dt = Convert.ToDateTime(endDate).AddSeconds(offnum);
                        string weekname = this.GetDateTimeWeek(dt);
                        CalendarDataVm.EndDate = dt.ToShortDateString() + " " + dt.ToLongTimeString();
                    }
                    else
                    {
                        CalendarDataVm.EndDate = "-";
                    }
                }

                //summary
                if (eventContentDict.ContainsKey("summary"))
                {
                    CalendarDataVm.Summary = eventContentDict["summary"] != null ? eventContentDict["summary"].ToString() : "";
                }

                //location
                if (eventContentDict.ContainsKey("location"))
                {
                    CalendarDataVm.Location = eventContentDict["location"] != null ? eventContentDict["location"].ToString() : "";
                }

                // Location falls back to "-" whether its key was missing or its value was null or
                // empty.
                if (string.IsNullOrEmpty(CalendarDataVm.Location))
                {
                    CalendarDataVm.Location = "-";
                }

                // UrlVisible is collapsed both when the key is missing and when its value is null
                // or empty.
                if (eventContentDict.ContainsKey("url"))
                {
                    CalendarDataVm.EventUrl = eventContentDict["url"] != null ? eventContentDict["url"].ToString() : "";
                    if (string.IsNullOrEmpty(CalendarDataVm.EventUrl))
                    {
                        CalendarDataVm.UrlVisible = Visibility.Collapsed;
                    }
                    else
                    {
                        CalendarDataVm.UrlVisible = Visibility.Visible;
                    }
                }
                else
                {
                    CalendarDataVm.UrlVisible = Visibility.Collapsed;
                }

                //set Expander button visibility 
                if (string.IsNullOrEmpty(CalendarDataVm.Description) && string.IsNullOrEmpty(CalendarDataVm.EventUrl))
                {
                    CalendarDataVm.IsEnabledExpaned = false;
                    CalendarDataVm.IsExpanedBtnVisible = Visibility.Collapsed;
                }
                else
                {
                    CalendarDataVm.IsEnabledExpaned = true;
                    CalendarDataVm.IsExpanedBtnVisible = Visibility.Visible;
                }
            }

            return CalendarDataVm;
        }

        /// <summary>
        /// Get DateTime Week
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string GetDateTimeWeek(DateTime dt)
        {
            // DayOfWeek.ToString gives the enum name, such as "Monday", whatever the current
            // culture.
            DayOfWeek week = dt.DayOfWeek;
            return week.ToString();
        }

        /// <summary>
        /// PopNoticeWindow
        /// </summary>
        /// <param name="message"></param>
        public bool PopNoticeWindow(string message, ButtonType buttonType)
        {
            // Returns whatever the confirm window returns; CleanCalendarContent treats true as the
            // user's consent.
            bool result = ToolsHelperView.OpenConfirmWindow(message, buttonType, false);
            return result;
        }

        /// <summary>
        /// Clean Calendar content
        /// </summary>
        private void CleanCalendarContent()
        {
            // Where is lazy, so the filter runs again for Count() and for the foreach below, each
            // time against the current IsChecked values.
            IEnumerable<CalendarDataViewModel> CheckedVmList = this.CalendarDataVmList.Where(n => n.IsChecked == true);
            if (CheckedVmList != null && CheckedVmList.Count() > 0)
            {
                // The checked IDs are collected and sent to the device in a single DelCalendars
                // call.
                List<object> EventIDList = new List<object>();
                foreach (CalendarDataViewModel item in CheckedVmList)
                {
                    EventIDList.Add(item.EventID);
                }

                if (EventIDList.Count > 0)
                {
                    //alert window
                    string message = LangResManager.GetResourceValue("IMB_ToolBox_Text_25");
                    // Nothing changes, on the device or in the list, unless the user confirms.
                    // Declining leaves the rows and their checks as they were.
                    bool isOpenWindow = this.PopNoticeWindow(message, ButtonType.YesNO);
                    if (isOpenWindow == true)
                    {
                        if (null != calendarControl)
                        {
                            calendarControl.StartRenderTransform();
                            calendarControl.isTransform = true;
                            calendarControl.LoadingImge.Visibility = Visibility.Visible;
                        }
                        //Try Delete EventId content from iphone
                        this.IsCleanBtnEnabled = false;

                        //Del Calendar content by using MobileSync
                        this._calendarsManager.OpenMobileSync();
                        // The delete runs synchronously on the thread that executed the command,
                        // inside its own sync session.
                        this._calendarsManager.DelCalendars(EventIDList);
                        this._calendarsManager.CloseMobileSync();

                        //Remove the CalendarData for Data List View
                        foreach (var item in EventIDList)
                        {
                            // Rows are removed only after the device call returns, and each is
                            // matched by EventID. The index is looked up outside the dispatcher
                            // call and used inside it.
                            CalendarDataViewModel CalendarDataVm = this.CalendarDataVmList.First(n=>n.EventID == item.ToString());
                            if (CalendarDataVm != null)
                            {
                                int indexof = this.CalendarDataVmList.IndexOf(CalendarDataVm);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    this.CalendarDataVmList.RemoveAt(indexof);
                                });
                            }
                        }
                        EventIDList.Clear();

                        // The count text is rebuilt in the same "(N text)" form as after loading.
                        // When no rows are left it is cleared and the no-data panel is shown
                        // instead.
                        this.IsCleanBtnEnabled = true;
                        if (this.CalendarDataVmList.Count == 0)
                        {
                            this.CountCalendarInfo = "";
                            this.NoDataVisual = Visibility.Visible;
                        }
                        else
                        {
                            this.CountCalendarInfo = "(" + this.CalendarDataVmList.Count.ToString() + " " + LangResManager.GetResourceValue("IMB_ToolBox_Text_12") + ")";
                        }
                        
                        if (null != calendarControl)
                        {
                            calendarControl.StopRenderTransform();
                        }

                    }

                }
            }
            else
            {
                // With nothing checked, the user only sees a notice with an OK button, and the
                // device is not touched.
                string message = LangResManager.GetResourceValue("IMB_ToolBox_Text_4");
                this.PopNoticeWindow(message, ButtonType.Ok);
            }
        }
        #endregion
    }
}
