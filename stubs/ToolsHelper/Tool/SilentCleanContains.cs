// Stand-in for ToolsHelper.Tool.SilentCleanContains of the maker's ToolsHelper library (not
// available): the file and key in which the silent-clean program records the size it cleaned.
namespace ToolsHelper.Tool
{
    public static class SilentCleanContains
    {
        public const string SilentCleanFileName = "CleanSizeConfig.ini";
        public const string CleanSizeKey = "CleanSize";
    }
}
