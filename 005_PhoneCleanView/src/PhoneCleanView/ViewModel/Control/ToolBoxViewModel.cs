/*
 * Switches the toolbox area between its tool screens (apps, calendar, photos, contacts, media,
 * media repair, notes) for one connected device. ChangeToViewControl turns a tag string into a
 * ToolBoxEnum, lazily creates the matching child view model with the shared device, reloads its
 * data, hooks its Back event and publishes it through ToolBoxVM for binding. Child view models are
 * cached in their properties, so revisiting a tool reuses the same instance. Going back runs
 * ToolBoxVM_BackEvent, which animates the ToolboxObject control and restores the bottom panel with
 * the device's name and class. RefreshViewResource re-reads item texts on the control and on the
 * current tool.
 */
using System;
using PhoneCleanView.Utilities;
using System.Windows;
using PhoneCleanView.View.Control;
using PhoneCleanView.ViewModel.Control.ToolsBoxDetail;
using ToolsHelper.SysLog;
using GoogleTracing;

namespace PhoneCleanView.ViewModel.Control
{
    public class ToolBoxViewModel : ViewModelBase
    {
        /// <summary>
        /// Takes the device from deviceData; when it is null, _iPhone stays null and every child
        /// view model created later receives null.
        /// </summary>
        public ToolBoxViewModel(DeviceDataViewModel deviceData) 
        {
            var phone = deviceData._iphone;
            if (phone != null)
                _iPhone = phone;
        }
        /// <summary>
        /// Starts as AppClean. The setter raises no notification, and ChangeToViewControl writes
        /// the backing field directly.
        /// </summary>
        public Utilities.ToolBoxEnum ToolboxEnumType { get { return _toolboxEnumType; } set { _toolboxEnumType = value; } }
        IPhoneConnector.IPhone _iPhone;

        /// <summary>
        /// ToolboxObject is a public field set from outside; while it is null, Back does nothing
        /// and RefreshViewResource skips the control.
        /// </summary>
        public ToolBoxControl ToolboxObject;


        #region 自定义属性 绑定工具界面
        /// <summary>
        /// 关联小程序
        /// </summary>
        private ToolsBoxDetail.ToolboxVMBase _toolBoxVM;
        /// <summary>
        /// 小程序变更通知
        /// </summary>
        public ToolsBoxDetail.ToolboxVMBase ToolBoxVM
        {
            get { return _toolBoxVM; }
            set { _toolBoxVM = value; base.OnPropertyChanged("ToolBoxVM"); }
        }

        /// <summary>
        /// 关联应用管理
        /// </summary>
        private AppManagerViewModel _appManagerVM;
        /// <summary>
        /// 应用管理变更通知
        /// </summary>
        public AppManagerViewModel AppManagerVM
        {
            get { return _appManagerVM; }
            set { _appManagerVM = value; base.OnPropertyChanged("AppManagerVM"); }
        }

        /// <summary>
        /// 关联日历管理
        /// </summary>
        private CalendarViewModel _calendarVM;
        /// <summary>
        /// 日历管理变更通知
        /// </summary>
        public CalendarViewModel CalendarVM
        {
            get { return _calendarVM; }
            set { _calendarVM = value; base.OnPropertyChanged("CalendarVM"); }
        }

        /// <summary>
        /// 关联照片管理
        /// </summary>
        private PhotoCleanViewModel _photoVM;

        /// <summary>
        /// 照片管理通知
        /// </summary>
        public PhotoCleanViewModel PhotoVM
        {
            get { return _photoVM; }
            set { _photoVM = value; base.OnPropertyChanged("PhotoVM"); }
        }

        /// <summary>
        /// 关联笔记管理
        /// </summary>
        private NoteCleanViewModel _notesVM;

        /// <summary>
        /// 笔记管理变更通知
        /// </summary>
        public NoteCleanViewModel NotesVM
        {
            get { return _notesVM; }
            set { _notesVM = value; base.OnPropertyChanged("NotesVM"); }
        }

        /// <summary>
        /// 关联联系人管理
        /// </summary>
        private ContactViewModel _contactVM;

        /// <summary>
        /// 关联联系人管理变更通知
        /// </summary>
        public ContactViewModel ContactVM
        {
            get { return _contactVM; }
            set { _contactVM = value; base.OnPropertyChanged("ContactVM"); }
        }

        private MediaCleanViewModel _mediaCleanVM;

        public MediaCleanViewModel MediaCleanVM
        {
            get { return _mediaCleanVM; }
            set { _mediaCleanVM = value; base.OnPropertyChanged("MediaCleanVM"); }
        }

        private MediaRepairViewModel _mediaRepairVM;
        public MediaRepairViewModel MediaRepairVM
        {
            get { return _mediaRepairVM; }
            set { _mediaRepairVM = value; base.OnPropertyChanged("MediaRepairVM"); }
        }


        /// <summary>
        /// 工具箱类型
        /// </summary>
        private ToolBoxEnum _toolboxEnumType = ToolBoxEnum.AppClean;

        /// <summary>
        /// ToolBox组件显示控制
        /// </summary>
        private Visibility _toolBoxBaseVisual;
        /// <summary>
        /// ToolBox组件显示命令
        /// </summary>
        public Visibility ToolBoxBaseVisual
        {
            get { return _toolBoxBaseVisual; }
            set { _toolBoxBaseVisual = value; base.OnPropertyChanged("ToolBoxBaseVisual"); }
        }

        /// <summary>
        /// 应用程序组件显示控制
        /// </summary>
        private Visibility _appCleanVisual = Visibility.Collapsed;
        /// <summary>
        /// 应用程序组件显示命令
        /// </summary>
        public Visibility AppCleanVisual
        {
            // Starts Collapsed, while ToolBoxBaseVisual starts as Visible, the enum's zero value;
            // nothing in this class changes either one.
            get { return _appCleanVisual; }
            set { _appCleanVisual = value; base.OnPropertyChanged("AppCleanVisual"); }
        }
        #endregion

        #region 控制属性
        public void ChangeToViewControl(string ChangeTag)
        {
            // AppClean is the fallback: if parsing fails, the catch only logs, so the AppClean
            // tool opens.
            ToolBoxEnum Enum = ToolBoxEnum.AppClean;
            try
            {
                // Parsing is case-sensitive and accepts member names or numbers. For example,
                // CalendarClean selects the calendar tool; calendarclean throws, is logged and
                // opens AppClean; and 99 parses to an undefined value that matches no case, which
                // leaves ToolBoxVM unchanged while the bottom panel is still updated.
                Enum = (ToolBoxEnum)System.Enum.Parse(typeof(ToolBoxEnum), ChangeTag, false);
            }
            catch 
            {
                LogMessager.WriteInfo("Enum parse [" + ChangeTag + "] Failed.");
            }

            // Stored before the switch, so ToolboxEnumType reports the parsed value even when no
            // case handles it.
            this._toolboxEnumType = Enum;

            switch (Enum)
            {
                case ToolBoxEnum.AppClean:
                    // The app view model is created on the first visit only and kept afterwards.
                    // LoadApps runs on every visit, so the list is reloaded each time.
                    // AppManagerViewModel is the only child that also receives this view model.
                    if (AppManagerVM == null)
                        AppManagerVM = new AppManagerViewModel(_iPhone, this);
                    AppManagerVM.LoadApps();

                    // The handler is removed before it is added, so one Back runs
                    // ToolBoxVM_BackEvent once however often the tool is visited. Each case here
                    // repeats this pattern.
                    AppManagerVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    AppManagerVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    // Assigning ToolBoxVM calls OnPropertyChanged, so views bound to it see the
                    // new tool; this happens after loading and hooking Back.
                    ToolBoxVM = AppManagerVM;

                    // Records one analytics action per visit with a fixed 0 value; each case sends
                    // its own ActionEnum member.
                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_Applications, "0");
                    break;
                case ToolBoxEnum.CalendarClean:
                    // The calendar, photo, contact, media, media repair and note tools repeat the
                    // app case: create once, reload content, rehook Back, publish, record
                    // analytics.
                    if (CalendarVM == null)
                        CalendarVM = new CalendarViewModel(_iPhone);
                    CalendarVM.ReadCalendarContent();

                    CalendarVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    CalendarVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ToolBoxVM = CalendarVM;

                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_Calendars, "0");
                    break;
                case ToolBoxEnum.CameraClean:
                    if (PhotoVM == null)
                        PhotoVM = new PhotoCleanViewModel(_iPhone);
                    PhotoVM.LoadPhotoData();

                    PhotoVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    PhotoVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ToolBoxVM = PhotoVM;

                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_Photos, "0");
                    break;
                case ToolBoxEnum.ContactClean:
                    if (ContactVM == null)
                        ContactVM = new ContactViewModel(_iPhone);
                    ContactVM.RevealDataMain();

                    ContactVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ContactVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ToolBoxVM = ContactVM;

                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_Contacts, "0");
                    break;
                case ToolBoxEnum.MediaClean:
                    if (MediaCleanVM == null)
                        MediaCleanVM = new MediaCleanViewModel(_iPhone);
                    MediaCleanVM.LoadedMediaCleanData();

                    MediaCleanVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    MediaCleanVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ToolBoxVM = MediaCleanVM;

                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_Ipod, "0");
                    break;
                // MediaClean and MediaRepair both call LoadedMediaCleanData on their own view
                // model and report different actions.
                case ToolBoxEnum.MediaRepair:
                    if (MediaRepairVM == null)
                        MediaRepairVM = new MediaRepairViewModel(_iPhone);
                    MediaRepairVM.LoadedMediaCleanData();

                    MediaRepairVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    MediaRepairVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ToolBoxVM = MediaRepairVM;

                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_IpodRepair, "0");
                    break;
                case ToolBoxEnum.NoteClean:
                    if (NotesVM == null)
                        NotesVM = new NoteCleanViewModel(_iPhone);
                    NotesVM.ReadDeviceNotes();

                    NotesVM.BackEvent -= new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    NotesVM.BackEvent += new ToolboxVMBase.BackHandler(ToolBoxVM_BackEvent);
                    ToolBoxVM = NotesVM;

                    GoogleTracing.TracingUserAction.getInstence().CreateActionToAnayticsLibrary(GoogleTracing.CategoryEnum.ACTION_ACTION, ActionEnum.Mgr_Notes, "0");
                    break;
            }

            // After any tag, including one that matches no case, the bottom panel is shown with an
            // empty name and class and the flags true, false. ToolBoxVM_BackEvent later calls it
            // with the device name and class and the flags reversed. The main window view model
            // comes from ProgramCaches and is skipped when null.
            MainWindowViewModel MainVM = ProgramCaches.CreateInstence().MainWindowVM;
            if (MainVM != null)
                MainVM.ShowBottomPanel("", "", true, false);

        }

        /// <summary>
        /// Handles Back from any child tool. It runs only when ToolboxObject is set, then plays the
        /// control's NarrowScanCompleteAnimation. If the main window view model exists, it also
        /// shows the bottom panel with the device's name and class read from _iPhone.
        /// </summary>
        void ToolBoxVM_BackEvent()
        {
            if (ToolboxObject != null)
            {
                ((ToolBoxControl)ToolboxObject).NarrowScanCompleteAnimation();
                MainWindowViewModel MainVM = ProgramCaches.CreateInstence().MainWindowVM;
                if (MainVM != null)
                    MainVM.ShowBottomPanel(_iPhone.DeviceBaseInfo.DeviceName, _iPhone.DeviceBaseInfo.DeviceClass, false, true);
            }
        }

        /// <summary>
        /// 刷新视图资源
        /// </summary>
        public void RefreshViewResource()
        {
            //刷新工具箱
            if (ToolboxObject != null)
            {
                // Asks the control to update its toolbox items; this is skipped while no control
                // is attached.
                ToolboxObject.UpdateToolBoxItems();
            }

            //刷新小程序
            if (ToolBoxVM != null)
            {
                // Only the tool currently in ToolBoxVM is reset. Other cached child view models
                // keep their old names and descriptions until they become current and this runs
                // again.
                ToolBoxVM.ResetItemNameAndDescription();
            }
        }
        #endregion


    }
}
