// Stand-in for ToolsHelper.Tool.LargeVideoConfigContains of the maker's ToolsHelper library (not
// available): the INI file of the large-video size setting.
namespace ToolsHelper.Tool
{
    public static class LargeVideoConfigContains
    {
        public const string LargeVideoConfigFileName = "LargeVideoConfig.ini";
    }
}
