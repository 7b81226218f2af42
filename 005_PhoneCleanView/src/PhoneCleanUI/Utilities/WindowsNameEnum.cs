namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Names given to windows so that an open one can be found again.
    /// </summary>
    public enum WindowsNameEnum
    {
        DeviceSettingWindow,
        RestoreWindow
    }
}
