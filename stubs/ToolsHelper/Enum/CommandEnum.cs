// Stand-in for ToolsHelper.Enum.CommandEnum of the maker's ToolsHelper library (not available): the
// commands the silent-clean program and the app send each other (as their names).
namespace ToolsHelper.Enum
{
    public enum CommandEnum
    {
        Connected,
        DisConnected,
        Start,
        Still,
        UserPause,
        Terminate,
        Completed,
        FinishedByUser,
        ImproWifiScanIsLimit,
        Response,
        UpdateItemFeature,
        CleanComplete,
        CleanFailedFromDevice,
        ReturnCleanOverPassFromDevice,
        ReturnCleanStopFromDevice
    }
}
