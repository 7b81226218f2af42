/*
 * Builds the message and picture for a tip window from the tip type given at construction. The
 * constructor stores the type and immediately fills TipsMessage and ImagePath, whose setters raise
 * change notifications for the bound view.
 */
using PhoneCleanUI.Command;
using PhoneCleanUI.Utilities;
using PhoneCleanUI.View.Window;

namespace PhoneCleanUI.ViewModel.Window
{
    #region iCloud登录窗口VM类-iCloudWindowViewModel

    /// <summary>
    /// iCloud登录窗口VM类-iCloudWindowViewModel
    /// </summary>
    public class iCloudWindowViewModel : ViewModelBase
    {

        #region 变量定义

        #region 公共变量定义

        /// <summary>
        /// 提示文字
        /// </summary>
        public string TipsMessage
        {
            get { return _tipsMessage; }
            set
            {
                _tipsMessage = value;
                OnPropertyChanged("TipsMessage");
            }
        }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
        #endregion

        #region 私有变量定义

        /// <summary>
        /// 查看类型
        /// </summary>
        private TipType _tipType = TipType.Note;

        /// <summary>
        /// 提示文字
        /// </summary>
        private string _tipsMessage = "";

        /// <summary>
        /// 图片地址
        /// </summary>
        private string _imagePath = "/Resources/Image/ToolBoxImage/MessageImage/contact.png";
        #endregion

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tipType">提示类型</param>
        public iCloudWindowViewModel(TipType tipType)
        {
            _tipType = tipType;
            SetWindowMessage();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 设置窗口提示
        /// </summary>
        private void SetWindowMessage()
        {
            // The base resource text takes one {0} placeholder, filled with a per-type resource
            // text below; a type that matches no case is shown with the placeholder unfilled and
            // the default contact picture.
            string message = LanguageResManager.GetResourceValue("text_id_254");
            switch (_tipType)
            {
                case TipType.Note:
                    message = string.Format(message, LanguageResManager.GetResourceValue("text_id_257"));
                    ImagePath = "/Resources/Image/ToolBoxImage/MessageImage/note.png";
                    break;
                case TipType.Calendar:
                    message = string.Format(message, LanguageResManager.GetResourceValue("text_id_258"));
                    ImagePath = "/Resources/Image/ToolBoxImage/MessageImage/calendar.png";
                    break;
                case TipType.Contact:
                    message = string.Format(message, LanguageResManager.GetResourceValue("text_id_239"));
                    ImagePath = "/Resources/Image/ToolBoxImage/MessageImage/contact.png";
                    break;
            }

            TipsMessage = message;
        }
        #endregion
    }

    #endregion
}
