namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The features the edition limits.
    /// </summary>
    public enum FunctionType
    {
        Quick,
        Deep,
        Toolbox,
        Restore
    }

    public enum ReplaceEnum
    {
        Buy,
        Upgrade
    }

    /// <summary>
    /// The iCloud tips of the toolbox: notes, contacts and calendar.
    /// </summary>
    public enum TipType
    {
        Note,
        Contact,
        Calendar
    }

    /// <summary>
    /// The editions: Free, Demo (scan only) and Pro (registration required).
    /// </summary>
    public enum UseLevelType
    {
        Free,
        Demo,
        Pro
    }

    public enum VerifyFrom
    {
        DeviceView,
        Connection
    }

    public enum VerifyType
    {
        Scan,
        Clean,
        Restore
    }
}
