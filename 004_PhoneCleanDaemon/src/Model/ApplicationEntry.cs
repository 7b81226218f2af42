namespace PhoneCleanDaemon.Model
{
    /// <summary>
    /// 应用实体
    /// </summary>
    public class ApplicationEntry
    {
        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// 应用id
        /// </summary>
        public string AppStoreID { get; set; }
        /// <summary>
        /// 应用大小
        /// </summary>
        public long AppSize { get; set; }
        /// <summary>
        /// 应用icon
        /// </summary>
        public byte[] AppIcon { get; set; }
        /// <summary>
        /// 应用key
        /// </summary>
        public string AppKey { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 最小系统版本号
        /// </summary>
        public string MinimumOSVersion { get; set; }
        /// <summary>
        /// 运行系统名称
        /// </summary>
        public string DTPlatformName { get; set; }
        /// <summary>
        /// 应用购买时间
        /// </summary>
        public string PurchaseDate { get; set; }
        /// <summary>
        /// 版权
        /// </summary>
        public string Copyright { get; set; }
    }
}
