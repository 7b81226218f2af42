// Stand-in for GoogleTracing.ActionEnum of the maker's older usage-tracking library (not available):
// the event actions, sent by name.
namespace GoogleTracing
{
    public enum ActionEnum
    {
        Startup,
        OpenApplication,
        CloseApplication,
        OpenWindow,
        Delete,
        Activate_Failed,
        Verify_Failed,
        Mgr_Applications,
        Mgr_Calendars,
        Mgr_Photos,
        Mgr_Contacts,
        Mgr_Ipod,
        Mgr_IpodRepair,
        Mgr_Notes
    }
}
