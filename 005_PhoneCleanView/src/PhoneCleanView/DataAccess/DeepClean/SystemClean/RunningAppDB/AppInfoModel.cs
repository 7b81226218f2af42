/*
 * Describes one app found in the device's recent-apps plist: its app key, display name, icon bytes
 * and a size. RunningAppsManage fills AppSize with the icon's byte count, not the app's size.
 * IsChecked starts true, and only checked entries are later removed from the plist and counted.
 */
namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.RunningAppDB
{
    public class AppInfoModel
    {
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsChecked { get; set; } = true;

        /// <summary>
        /// 显示的应用标识
        /// </summary>
        public string AppKey { get; set; } = "";

        /// <summary>
        /// 显示的应用名称
        /// </summary>
        public string AppName { get; set; } = "";

        /// <summary>
        /// 显示的应用图标
        /// </summary>
        private byte[] _appIcons;
        public byte[] AppIcons
        {
            get
            {
                return _appIcons;
            }
            set
            {
                _appIcons = value;
            }
        }

        /// <summary>
        /// 应用图标大小
        /// </summary>
        private long _appSize;
        public long AppSize
        {
            get
            {
                return _appSize;
            }
            set
            {
                _appSize = value;
            }
        }
    }
}
