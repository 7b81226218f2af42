// Stand-in for the program-facts object that SoftwareInfo.ProgramBaseInfo of the maker's
// ToolsHelper library returns (not available): the program's name and version.
namespace ToolsHelper.RegisterInfo
{
    public class ProgramBaseInfo
    {
        public AppNameEnum AppName { get; set; }
        public string AppVersion { get; set; }
    }
}
