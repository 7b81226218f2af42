// Stand-in for ToolsHelper.Tool.PhoneDataAnalysis of the maker's ToolsHelper library (not
// available): the keys of the plist in which the app records its last clean of a device.
namespace ToolsHelper.Tool
{
    public static class PhoneDataAnalysis
    {
        public static class Contains
        {
            public static class DataTrackKey
            {
                public const string FilePath = "FilePath";
                public const string LastCleanFile = "LastCleanFile";
                public const string LastCleanSize = "LastCleanSize";
            }
        }
    }
}
