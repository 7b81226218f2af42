// Stand-in for ToolsHelper.Tool.FileNameFileExtension of the maker's ToolsHelper library (not
// available): file names inside a device backup folder.
namespace ToolsHelper.Tool
{
    public static class FileNameFileExtension
    {
        public const string Info = "Info.plist";
    }
}
