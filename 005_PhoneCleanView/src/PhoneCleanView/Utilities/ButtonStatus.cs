namespace PhoneCleanView.Utilities {
    /// <summary>
    /// The backup result type.
    /// </summary>
    public enum BackupResultType
    {
        /// <summary>
        /// No explicit values: Failed is zero and is the default, so an unset result reads as
        /// failure.
        /// </summary>
        Failed,
        Success,
        BreakOff,
        Stop
    }

    /// <summary>
    /// The button type.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// Values follow declaration order, so inserting a member shifts every later number.
        /// </summary>
        Ok,
        OkCancel,
        Yes,
        Continue,
        YesNO,
        NoButton,
        RetryCancel,
        ContinueCancel,
        Close
    }

    /// <summary>
    /// The clean type enum.
    /// </summary>
    public enum CleanTypeEnum
    {
        /// <summary>
        /// Implicit numbering; reordering changes any stored or compared integer values.
        /// </summary>
        Usage,
        SilentClean,
        QuickClean,
        InternetClean,
        SystemClean,
        PrivacyClean,
        BackupSettings
    }

    /// <summary>
    /// The current stay View.
    /// </summary>
    public enum CurrentStayView
    {
        /// <summary>
        /// Implicit numbering from zero, so the default is the welcome view.
        /// </summary>
        WelcomeView,
        DeviceFrameView,
        ScanView,
        ToolBoxView,
        ResultView,
        RestoreView,
        ProgressView
    }

    /// <summary>
    /// The daily scan type.
    /// </summary>
    public enum DailyScanType
    {
        DailyGarbage,
        SystemGarbage,
        InvalidData,
        UserStorage
    }

    /// <summary>
    /// The deep class type.
    /// </summary>
    public enum DeepClassType
    {
        /// <summary>
        /// Members are numbered by position; append new kinds at the end to keep existing values.
        /// </summary>
        DeviceSMSJunk,
        SuspendPageJunk,
        SafariCookieJunk,
        WebHistoryJunk,
        CallHistoryJunk,
        WebAppCookieJunk,
        RunningAppJunk,
        WebEmailJunk,
        AppNotificationJunk,
        AppRemainFilesJunk,
        SurplusFilesJunk,
        SpeedUpJunk,
        ContactJunk,
        NoteJunk,
        CalendarJunk,
        VoiceMailJunk
    }

    /// <summary>
    /// The deep clean type.
    /// </summary>
    public enum DeepCleanType
    {
        SystemClean,
        PrivacyClean
    }

    /// <summary>
    /// The deep Execute SQLString.
    /// </summary>
    public enum DeepExecute
    {
        /// <summary>
        /// Zero is the unknown member, so an unset value reads as unknown.
        /// </summary>
        Unkonw,
        SMS,
        Attachment,
        SuspendState,
        SafariCookie,
        WebHistory,
        WebAppCache,
        BackgroundRunningApps,
        ContactBooks,
        ContactBooksImages,
        CallingHistory,
        Webmail,
        Note,
        VoiceMail,
        Calendar
    }

    /// <summary>
    /// The device load status.
    /// </summary>
    public enum DeviceLoadStatus
    {
        /// <summary>
        /// Zero is Loading, so a default status reads as still loading.
        /// </summary>
        Loading,
        Finished
    }

    /// <summary>
    /// The device of type.
    /// </summary>
    public enum DeviceTypeEnum
    {
        iPhone,
        iPad,
        iPod,
    }

    /// <summary>
    /// The device view type.
    /// </summary>
    public enum DeviceViewEnum
    {
        DeviceSettingView,
        DefaultView
    }
    /// <summary>
    /// The device view connect status.
    /// </summary>
    public enum DeviceViewStatus
    {
        /// <summary>
        /// Zero is no connection, so a default status reads as disconnected.
        /// </summary>
        NoConnection,
        Connections
    }
    /// <summary>
    /// The suffix of iTunes tyep.
    /// </summary>
    public enum DowniTunesType
    {
        /// <summary>
        /// None is last, so the default zero value is NeedUpdate rather than None.
        /// </summary>
        NeedUpdate,
        NoInstall,
        Phishing,
        UpgradeiTunes,
        UpgradeSoftWare,
        None
    }

    /// <summary>
    /// The enuqire enum.
    /// </summary>
    public enum EnquireEnum
    {
        /// <summary>
        /// NoButton is last, so the default zero value is BeforeButton.
        /// </summary>
        BeforeButton,
        AfterButton,
        AllButton,
        NoButton
    }

    /// <summary>
    /// The routine type.
    /// </summary>
    public enum EnumVersion
    {
        /// <summary>
        /// Zero is Official, so a default value selects the official version.
        /// </summary>
        Official,
        ProxyVersion_JP,
    }

    /// <summary>
    /// The execute type.
    /// </summary>
    public enum ExecuteType
    {
        Update,
        Delete
    }


    /// <summary>
    /// The idevice queue interface.
    /// </summary>
    public interface IDeviceQueue<T>
    {
        /// <summary>
        /// Gets the length of this instance.
        /// </summary>
        int GetLength();
        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        bool IsEmpty();

        /// <summary>
        /// Determines whether this instance is full.
        /// </summary>
        bool Full();

        /// <summary>
        /// Clears this instance 's.
        /// </summary>
        void Clear();

        /// <summary>
        /// Ins the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
        void In(T item);
        /// <summary>
        /// Outs the item.
        /// </summary>
        /// <returns>The out.</returns>
        T Out();
    }

    /// <summary>
    /// The media file type.
    /// </summary>
    public enum MediaFileType
    {
        /// <summary>
        /// This type is declared again in the ToolsBoxDetail namespace; the two are separate types
        /// and do not convert implicitly.
        /// </summary>
        Damaged,
        Duplicate
    }


    /// <summary>
    /// The product type.
    /// </summary>
    public enum ProductType
    {
        Free,
        Demo
    }


    /// <summary>
    /// The progress type.
    /// </summary>
    public enum ProgressType
    {
        ScanProgress,
        CleanProgress
    }

    /// <summary>
    /// The quick return type.
    /// </summary>
    public enum QuickClassType
    {
        AppCachesJunk,
        AppCookiesJunk,
        AppTempJunk,
        CrashLogJunk,
        DownloadsTempJunk,
        PhotosJunk,
        StorageJunk,
        RadioTempJunk,
        ArtworkCachesJunk
    }

    /// <summary>
    /// The record type.
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// Unknown is last, so a default record type is LastScan.
        /// </summary>
        LastScan,
        LastClean,
        LastBackup,
        UnKonw
    }

    /// <summary>
    /// The restore result type.
    /// </summary>
    public enum RestoreResultType
    {
        /// <summary>
        /// The numbering differs from BackupResultType because NoConnection sits at two; don't cast
        /// between the two by value.
        /// </summary>
        Failed,
        Success,
        NoConnection,
        BreakOff,
        Stop
    }

    /// <summary>
    /// The Scan child item.
    /// </summary>
    public enum ScanChildItem
    {
        /// <summary>
        /// Numbered by position; appending keeps existing values stable.
        /// </summary>
        AppCachesJunk,
        AppCookiesJunk,
        AppTempJunk,
        CrashLogJunk,
        DownloadTempJunk,
        RadioTempJunk,
        StorageJunk,
        InvalidDataJunk,
        PhotoCachesJunk,
        LargeMediaJunk,
        LargePhotoJunk,
        FilterPhotoJunk,
        OtherPhotoJunk,
        PhotosTrashJunk,
        ArtworkCachesJunk,
        BrowsingHistoryJunk,
        SafariCachesJunk,
        SafariCookieJunk,
        SafariHistoryJunk,
        WebEmailJunk,
        CallHistoryJunk,
        CallHistorysDeleteJunk,
        ContactJunk,
        DeviceSMSJunk,
        SMSDeleteJunk,
        SMSAttachmentsJunk,
        NoteJunk,
        NoteDeleteJunk,
        NoteAttachmentsJunk,
        VoiceMailJunk,
        AppRemainFilesJunk,
        IOSNotificationJunk,
        RunningAppJunk,
        SmsAttSurplusFilesJunk
    }

    /// <summary>
    /// The ScanEnum.
    /// </summary>
    public enum ScanEnum
    {
        /// <summary>
        /// Zero is AllItem, so the default value selects all items.
        /// </summary>
        AllItem,
        Slient,
        Quick,
        Internet,
        System,
        Privacy,
        ToolBox,
        Restore,
        Setting,
        Device,
        WipeDevice
    }

    /// <summary>
    /// The Scan fatherEnum.
    /// </summary>
    public enum ScanFatherEnum
    {
        UserCaches,
        AppJunk,
        PhotoJunks,
        LargeOldFiles,
        SafariJunks,
        BrowsingHistories,
        WebmailCaches,
        PersonalInfo,
        Attachments,
        SafeDeletion,
        Notifications,
        AppLeftovers,
        ActiveApps
    }

    /// <summary>
    /// The Scan type.
    /// </summary>
    public enum ScanType
    {
        /// <summary>
        /// None and Waiting are last, so the default zero value is Quick.
        /// </summary>
        Quick,
        Deep,
        ToolBox,
        BackUp,
        None,
        Waiting
    }

    /// <summary>
    /// The sort direction.
    /// </summary>
    public enum SortDirection
    {
        Ascending,
        Descending,
    }

    /// <summary>
    /// The statue enum.
    /// </summary>
    public enum StatueEnum
    {
        /// <summary>
        /// Zero is Success, so a default status reads as success.
        /// </summary>
        Success,
        Failed,
        ServerRespondError,
        NetworkOrNotAllowAccess,
        BadRequest,
        NoDownLoadDLL,
        StartError,
        Waiting
    }

    /// <summary>
    /// The toolbox enum.
    /// </summary>
    public enum ToolBoxEnum
    {
        ContactClean,
        NoteClean,
        CalendarClean,
        MediaClean,
        MediaRepair,
        AppClean,
        CameraClean
    }

    /// <summary>
    /// The toolbox view type.
    /// </summary>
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
    /// The verify result.
    /// </summary>
    public enum VerifyResultEnum
    {
        /// <summary>
        /// Zero is Ordinary, so a default result reads as ordinary.
        /// </summary>
        Ordinary,
        OnceRestore,
        MultiRestore,
        Invalid
    }

    /// <summary>
    /// The window name.
    /// </summary>
    public enum WindowsNameEnum
    {
        /// <summary>
        /// Zero is NoneName, so a default value names no window.
        /// </summary>
        NoneName,
        DeviceSettingWindow,
        MessageWindow,
        limitWindow,
        AboutWindow,
        RestoreWindow,
        WebBrowserWindow,
        RestoreDelFileWindow
    }
}
