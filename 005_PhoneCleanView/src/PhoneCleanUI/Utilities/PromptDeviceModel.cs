/*
 * Holds the details of a device that needs a version prompt: its name, its version, and whether it
 * may still be used. The values live in plain backing fields, with empty strings and true as the
 * starting values.
 */
using System.Windows;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// 提示用户升级的界面，数据清理
    /// </summary>
    public class PromptDeviceModel
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        private string _deviceName = "";

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        /// <summary>
        /// 设备Version
        /// </summary>
        private string _deviceVersion = "";

        /// <summary>
        /// 设备Version
        /// </summary>
        public string DeviceVersion
        {
            get { return _deviceVersion; }
            set { _deviceVersion = value; }
        }

        /// <summary>
        /// Starts as true, so a model whose caller never sets the flag counts as still usable.
        /// </summary>
        private bool _isContinue = true;

        /// <summary>
        /// 是否可以继续使用
        /// </summary>
        public bool IsContinue
        {
            get { return _isContinue; }
            set { _isContinue = value; }
        }
    }
}
