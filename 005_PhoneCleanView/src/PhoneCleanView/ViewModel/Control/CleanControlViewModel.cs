/*
 * Holds the bindable state for the cleaning screen: a status tip, the current file name and type,
 * the progress bar width and an animation control. The stop command does not stop anything itself;
 * it raises StopCleanEvent for whichever owner subscribed.
 */
using PhoneCleanView.Utilities;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhoneCleanView.ViewModel.Control
{
    /// <summary>
    /// 清理控制类
    /// </summary>
    public class CleanControlViewModel : ViewModelBase
    {
        #region 属性
        #region 私有变量
        /// <summary>
        /// Created by this view model in the constructor instead of by the view.
        /// </summary>
        private UserControl _animationControl = null;
        private string _cleanningTips;//清理状态提示
        private string _cleanningFileName;//当前清理的设备数据
        private string _cleanningFileTypeName;//当前清理的文件类型
        /// <summary>
        /// Bar width in pixels, set by the owner as cleaning progresses.
        /// </summary>
        private double _clenningProgressWidth = 0;//清理进度条的长度
        private ICommand _stopCleanCommand;
        #endregion

        #region public attribute
        public UserControl AnimationControl
        {
            get { return _animationControl; }
            set { _animationControl = value;
            OnPropertyChanged("AnimationControl"); }
        }
        public string CleanningTips
        {
            get { return _cleanningTips; }
            set { _cleanningTips = value; OnPropertyChanged("CleanningTips"); }
        }
        public string CleanningFileName
        {
            get { return _cleanningFileName; }
            set { _cleanningFileName = value; OnPropertyChanged("CleanningFileName"); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand that calls StopClean.
        /// </summary>
        public ICommand StopCleanCommand
        {
            get
            {
                return new RelayCommand(p => this.StopClean());
            }
            set
            {
                _stopCleanCommand = value;
                OnPropertyChanged("StopCleanCommand");
            }
        }

        public string CleanningFileTypeName
        {

            get
            {
                return _cleanningFileTypeName;
            }
            set
            {
                _cleanningFileTypeName = value;
                OnPropertyChanged("CleanningFileTypeName");
            }
            
        }
        public double CleanningProgressWidth
        {
            get { return _clenningProgressWidth; }
            set { _clenningProgressWidth = value; 
            OnPropertyChanged("CleanningProgressWidth"); }
        }
        #endregion
        #endregion

        #region 构造函数
        /// <summary>
        /// Creates a WPF UserControl, so construction must run on an STA thread, normally the UI
        /// thread.
        /// </summary>
        public CleanControlViewModel()
        {
            // The file name line starts out showing the localized cleaning prompt until the owner
            // sets a real name.
            CleanningFileName = LangResManager.GetResourceValue("IMB_Quick_Clean_Cleaning_Prompt");
            AnimationControl = new View.Control.CleanAnimationControl();
        }
        #endregion

        #region StopCleanEvent
        public delegate void StopCleanHandle();
        public event StopCleanHandle StopCleanEvent;
        /// <summary>
        /// Does nothing when no handler is subscribed; otherwise the subscribers run synchronously
        /// on the caller's thread.
        /// </summary>
        private void StopClean()
        {
            if (StopCleanEvent != null)
            {
                StopCleanEvent();
            }
        }
        #endregion

    }
}
