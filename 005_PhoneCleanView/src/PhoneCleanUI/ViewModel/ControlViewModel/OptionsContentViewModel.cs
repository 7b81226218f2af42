using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PhoneCleanUI.Animation;
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Control;
using PhoneCleanUI.View.Window;
using PhoneCleanUI.ViewModel.Window;

namespace PhoneCleanUI.ViewModel.ControlViewModel
{
    /// <summary>
    /// The items of a quick or deep scan to choose before scanning. A deep scan first backs the
    /// device up, then scans the backup.
    /// </summary>
    public class OptionsContentViewModel : ViewModelBase
    {
        /// <summary>
        /// The items offered for each scan type. The index in the array becomes the option's Key,
        /// so reordering an array changes the keys. Each name is also the loaded class name and the
        /// base of its resource keys.
        /// </summary>
        private static readonly string[] QuickClasses = { "AppCachesJunk", "RadioTempJunk", "StorageJunk" };
        private static readonly string[] DeepClasses = { "AppNotificationJunk", "AppRemainFilesJunk", "RunningAppJunk", "SafariCookieJunk", "SpeedUpJunk", "SurplusFilesJunk" };

        private ScanType _scanType = ScanType.None;

        public OptionsContentViewModel()
        {
            StartScanCommand = new RelayCommand(param => StartScanMethod());
        }

        public ObservableCollection<OptionInfoViewModel> OptionList { get; } = new ObservableCollection<OptionInfoViewModel>();
        public ICommand StartScanCommand { get; private set; }

        private string _titleText = "";
        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; OnPropertyChanged("TitleText"); }
        }

        public void LoadOptionsContentViewData(ScanType scanType)
        {
            _scanType = scanType;
            // Cleared first, so loading again does not add the options twice.
            OptionList.Clear();
            // Any type other than Deep, None included, gets the quick items.
            string[] classes = scanType == ScanType.Deep ? DeepClasses : QuickClasses;
            for (int i = 0; i < classes.Length; i++)
            {
                // The resource keys are "Option_" plus the class name, with "_r" added for the
                // remark and "_i" for the icon. Every option starts checked.
                string resourceName = "Option_" + classes[i];
                OptionList.Add(new OptionInfoViewModel
                {
                    Key = i,
                    KeyName = classes[i],
                    LoadClassName = classes[i],
                    ResourceName = resourceName,
                    Title = LanguageResManager.GetResourceValue(resourceName),
                    Remark = LanguageResManager.GetResourceValue(resourceName + "_r"),
                    OptionIcon = LanguageResManager.GetResourceValue(resourceName + "_i"),
                    ScanState = true
                });
            }
            TitleText = LanguageResManager.GetResourceValue(scanType == ScanType.Deep ? "Option_DeepTitle" : "Option_QuickTitle");
        }

        /// <summary>
        /// Scans the checked items (the edition decides whether the scan may run).
        /// </summary>
        private void StartScanMethod()
        {
            FunctionType functionType = _scanType == ScanType.Deep ? FunctionType.Deep : FunctionType.Quick;
            // The edition check runs before anything else, so the upgrade window can open even
            // when no item is checked.
            if (!ConfigDataManage.CreateInstence().FunctionExecuteVerfiy(functionType, VerifyType.Scan))
            {
                ToolsHelpeView.OpenBuyNowOrUpgradeWindow();
                return;
            }
            var items = OptionList.Where(o => o.ScanState).Select(o => new ScanItemModel
            {
                ScanKey = o.Key,
                ResourceName = o.ResourceName,
                ScanName = o.Title,
                ClassName = o.LoadClassName
            }).ToList();
            // With no item checked nothing happens: no backup is taken and no page changes.
            if (items.Count == 0)
            {
                return;
            }
            // The backup is asked for only once there is something to scan. A backup that fails or
            // is cancelled stops the scan here.
            if (_scanType == ScanType.Deep && !BackupDevice())
            {
                return;
            }
            // The scan control is handed to the frame's view model before the slide, so the scan
            // view already has it when it comes in.
            ScanViewModel scanVM = new ScanViewModel(_scanType, items);
            ScanControl scanControl = new ScanControl(_scanType == ScanType.Deep);
            scanControl.DataContext = scanVM;
            FrameSliderAnimation frameSlider = FrameSliderAnimation.CreateInstence();
            if (frameSlider.FrameView != null)
            {
                DeviceFrameViewModel frameVM = frameSlider.FrameView.DataContext as DeviceFrameViewModel;
                if (frameVM != null)
                {
                    frameVM.ScanControlView = scanControl;
                }
            }
            frameSlider.StartSliderAnimation(frameSlider.FrameViewStruce.ScanView);
        }

        /// <summary>
        /// The backup the deep scan reads; false when it did not complete.
        /// </summary>
        private bool BackupDevice()
        {
            BackUpViewModel backupVM = new BackUpViewModel();
            BackUpWindow backupWindow = new BackUpWindow();
            backupWindow.DataContext = backupVM;
            WindowObjectManage wob = WindowObjectManage.CreateInstence();
            if (wob.MainWindowObject != null)
            {
                backupWindow.Owner = wob.MainWindowObject;
            }
            // ShowDialog blocks until the backup window closes, so BackupResult is read only after
            // the backup has ended.
            backupWindow.ShowDialog();
            return backupWindow.BackupResult == BackupResultType.Success;
        }
    }
}
