/*
 * View model for the restore result view holding two localized messages: TipsMessage, formatted
 * from resource text_id_104 with the device name, and TipsText, from text_id_105 with the clean
 * count and size.
 */
using CalrivioPodLib;
using System.Resources;

namespace PhoneCleanUI.ViewModel.Window.RestoreControlViewModel
{
    public class ResultViewModel : ViewModelBase
    {
        private IPod _ipod = null;

        private string _tipsMessage = "";
        /// <summary>
        /// 恢复提示语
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

        private string _tipsText = "";
        /// <summary>
        /// 垃圾文件提示语
        /// </summary>
        public string TipsText
        {
            get { return _tipsText; }
            set
            {
                _tipsText = value;
                OnPropertyChanged("TipsText");
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="ipod">设备对象</param>
        /// <param name="CleanCount">垃圾文件数</param>
        /// <param name="CleanSize">垃圾文件大小</param>
        public ResultViewModel(IPod ipod, int CleanCount, long CleanSize)
        {
            _ipod = ipod;
            // With a null device TipsMessage keeps its empty default; TipsText is built either
            // way.
            if (this._ipod != null)
            {
                string deviceName = this._ipod.DeviceInfo.DeviceName;
                this.TipsMessage = string.Format(PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("text_id_104"), deviceName);
            }
            string resourceValue = PhoneCleanUI.Utilities.LanguageResManager.GetResourceValue("text_id_105");
            // CleanCount and CleanSize go into the format as arguments 0 and 1 exactly as given,
            // with no unit conversion.
            this.TipsText = string.Format(resourceValue, CleanCount, CleanSize);
        }
    }
}
