// Stand-in for ToolsHelper.RegisterInfo.AppNameEnum of the maker's ToolsHelper library (not
// available): the programs of the suite, by the names they run under.
namespace ToolsHelper.RegisterInfo
{
    public enum AppNameEnum
    {
        PhoneClean,
        PhoneCleanLite,
        SilentCleanServer
    }
}
