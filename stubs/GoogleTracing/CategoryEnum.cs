// Stand-in for GoogleTracing.CategoryEnum of the maker's older usage-tracking library (not available):
// the event categories, sent as the event name.
namespace GoogleTracing
{
    public enum CategoryEnum
    {
        App,
        Main,
        WindowMenu,
        SilentClean,
        DailyClean,
        QuickClean,
        Clean,
        InternetClean,
        PrivacyClean,
        SystemClean,
        SystemMaintenance,
        WipeClean,
        ConfirmErase,
        ToolBox,
        RestoreMenu,
        Restore,
        RestoreBackup,
        ActivateVerification,
        Registration,
        ClickBuy,
        PhoneClean_Agent,
        PopupWindow,
        ACTION,
        ACTION_ACTION
    }
}
