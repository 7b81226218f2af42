// Stand-in for ToolsHelper.Tool.FileExtension of the maker's ToolsHelper library (not available):
// media file extensions, lower case with the dot, as Path.GetExtension(...).ToLower() gives them.
namespace ToolsHelper.Tool
{
    public static class FileExtension
    {
        public const string Mp3 = ".mp3";
        public const string M4a = ".m4a";
        public const string M4p = ".m4p";
        public const string M4v = ".m4v";
        public const string Mov = ".mov";
        public const string MP4 = ".mp4";
    }
}
