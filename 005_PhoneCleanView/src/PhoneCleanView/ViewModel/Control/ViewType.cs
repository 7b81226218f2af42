namespace PhoneCleanView.ViewModel.Control {
    /// <summary>
    /// 有关连接的枚举
    /// </summary>
    public enum ConnectEnum {
        /// <summary>
        /// USB连接
        /// </summary>
        UsbConnect,

        /// <summary>
        /// 无线连接
        /// </summary>
        WifiConnect,

        /// <summary>
        /// 无线同步
        /// </summary>
        WifiCacheConnect,
    }

    /// <summary>
    /// The curremt or new device.
    /// </summary>
    public enum DeviceCategory
    {
        /// <summary>
        /// Zero is the current device, so a default value refers to it.
        /// </summary>
        CurrDevice,
        OtherDevice
    }
    
    /// <summary>
    /// The silent view status.
    /// </summary>
    public enum SilentCleanEnum
    {
        /// <summary>
        /// Zero means no silent data, which is the default state.
        /// </summary>
        NoSilentData,
        ExistSilentData,
        Scannin,
        Waiting,
        Failed
    }

    /// <summary>
    /// The view status.
    /// </summary>
    public enum ViewStatus
    {
        NotConnect,
        Connect,
        ToolBox,
        Restore
    }

    /// <summary>
    /// The end of wipe device.
    /// </summary>
    public enum WipeEnum
    {
        /// <summary>
        /// Zero is None, so a default value means no wipe step.
        /// </summary>
        None,
        Manifest,
        Safari,
        Books,
        Media,
        App,
        Voicememos
    }
}
