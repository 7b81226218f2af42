namespace PhoneCleanUI.Utilities
{
    public enum BackupResultType
    {
        Failed,
        Success,
        BreakOff,
        Stop
    }

    public enum ButtonType
    {
        Ok,
        OkCancel,
        Yes,
        YesNO,
        NoButton,
        RetryCancel,
        Close
    }

    public enum CurrentStayView
    {
        WelcomeView,
        DeviceFrameView,
        ScanView,
        ToolBoxView,
        ResultView,
        RestoreView,
        ProgressView
    }

    public enum DeepClassType
    {
        AppNotificationJunk,
        AppRemainFilesJunk,
        RunningAppJunk,
        SafariCookieJunk,
        SpeedUpJunk,
        SurplusFilesJunk
    }

    public enum DeviceLoadStatus
    {
        Loading,
        Finished
    }

    public enum DeviceViewStatus
    {
        NoConnection,
        Connections
    }

    public enum DowniTunesType
    {
        NeedUpdate,
        NoInstall,
        Phishing,
        UpgradeiTunes,
        UpgradeSoftWare,
        None
    }

    public enum EnquireEnum
    {
        BeforeButton,
        AfterButton,
        AllButton
    }

    public enum ExecuteType
    {
        Update,
        Delete
    }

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

    public enum ProgressType
    {
        ScanProgress,
        CleanProgress
    }

    public enum RecordType
    {
        LastScan,
        LastClean,
        LastBackup
    }

    public enum ReplaceEnum
    {
        Buy,
        Upgrade
    }

    public enum RestoreResultType
    {
        Failed,
        Success,
        BreakOff,
        Stop
    }

    public enum ScanType
    {
        Quick,
        Deep,
        ToolBox,
        BackUp,
        None,
        Waiting
    }

    public enum SortDirection
    {
        Ascending,
        Descending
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

    public enum ToolboxViewType
    {
        Contact,
        Note,
        Calendar,
        MediaClean,
        MediaRepaired,
        AppClean,
        Photo,
        Recordings,
        JailbreakClean,
        AppShrink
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

    public enum VerifyResultEnum
    {
        Ordinary,
        OnceRestore,
        MultiRestore,
        Invalid
    }

    public enum VerifyType
    {
        Scan,
        Clean,
        Restore
    }
}
