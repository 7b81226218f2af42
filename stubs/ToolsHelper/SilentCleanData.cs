// Stand-in for ToolsHelper.SilentCleanData of the maker's ToolsHelper library (not available): one
// day's silent cleaning of a device in one mode, as SilentCleanManage reads it from CleanData.db.
using System;

namespace ToolsHelper
{
    public class SilentCleanData
    {
        public int RowId { get; set; }
        public DateTime CleanDate { get; set; }
        public int CleanCount { get; set; }
        public long CleanSize { get; set; }
        /// <summary>"WIFI", or "OTALock" for cleanings over a locked-screen connection.</summary>
        public string CleanMode { get; set; }
    }
}
