/*
 * Wraps one ApplicationEntry as a bindable item for an app list. Name, version, key and icon bytes
 * are read and written straight through to the wrapped entry. The displayed icon, sizes, progress
 * and visibility values are kept in this object's own fields, so setting them leaves the entry
 * untouched.
 */
using ImobiePodLib.Applications;
using System;
using System.Windows.Media.Imaging;
using System.Windows;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    public class AppInfo : ViewModelBase
    {
        /// <summary>
        /// Each instance loads the packaged default image when it is created, and AppIcon keeps
        /// that image until a different one is assigned.
        /// </summary>
        private BitmapSource _appIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/Image/ToolBoxImage/AppImage/app_default.png"));
        /// <summary>
        /// 应用程序对象
        /// </summary>
        public ApplicationEntry _applicationEntry;

        /// <summary>
        /// The entry is stored without a check, so with a null entry the pass-through properties
        /// throw NullReferenceException when read.
        /// </summary>
        public AppInfo(ApplicationEntry applicationEntry)
        {
            _applicationEntry = applicationEntry;
           
        }

        /// <summary>
        /// Writes change the wrapped entry's AppName, then raise the notification for this
        /// property.
        /// </summary>
        public string AppName
        {
            get { return _applicationEntry.AppName; }
            set
            {
                _applicationEntry.AppName = value;
                OnPropertyChanged("AppName");
            }
        }

        public string AppVersion
        {
            get { return _applicationEntry.Version; }
            set
            {
                _applicationEntry.Version = value;
                OnPropertyChanged("AppVersion");
            }
        }

        public string AppKey
        {
            get { return _applicationEntry.AppKey; }
            set
            {
                _applicationEntry.AppKey = value;
                OnPropertyChanged("AppKey");
            }
        }

        /// <summary>
        /// The setter ignores the same reference, so reassigning the current image raises no
        /// notification.
        /// </summary>
        public BitmapSource AppIcon
        {
            get
            {
                return _appIcon;
            }
            set
            {
                if (value == _appIcon)
                {
                    return;
                }
                _appIcon = value;
                OnPropertyChanged("AppIcon");
            }
        }

        /// <summary>
        /// Raw icon bytes from the entry. Setting them does not update AppIcon and raises no
        /// notification.
        /// </summary>
        public byte[] AppIconByte
        {
            get { return _applicationEntry.AppIcon; }
            set { _applicationEntry.AppIcon = value; }
        }

        /// <summary>
        /// AppSize and DocumentSize are held here rather than taken from the entry.
        /// </summary>
        private long _appSize;
        public long AppSize
        {
            get { return _appSize; }
            set
            {
                _appSize = value;
                OnPropertyChanged("AppSize");
            }
        }

        private long _documentSize;
        public long DocumentSize
        {
            get { return _documentSize; }
            set
            {
                _documentSize = value;
                OnPropertyChanged("DocumentSize");
            }
        }

        private string _progressState = "";
        public string ProgressState
        {
            get { return _progressState; }
            set
            {
                _progressState = value;
                OnPropertyChanged("ProgressState");
            }
        }

        /// <summary>
        /// The progress bar starts hidden, while UninstallBTVisibility starts at Visibility's
        /// default value, Visible.
        /// </summary>
        private Visibility _progressBarVisibility = Visibility.Hidden;
        public Visibility ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged("ProgressBarVisibility");
            }
        }

        private Visibility _uninstallBTVisibility;
        public Visibility UninstallBTVisibility
        {
            get { return _uninstallBTVisibility; }
            set
            {
                _uninstallBTVisibility = value;
                OnPropertyChanged("UninstallBTVisibility");
            }
        }

        private bool _isSelected;
        /// <summary>
        /// 是否被选择（更新）
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private double _progressValue;
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }
    }
}
