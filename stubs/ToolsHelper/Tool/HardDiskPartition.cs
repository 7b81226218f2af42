// Stand-in for ToolsHelper.Tool.HardDiskPartition of the maker's ToolsHelper library (not
// available): one disk partition of this computer, as the app lists them.
namespace ToolsHelper.Tool
{
    public class HardDiskPartition
    {
        public string PartitionName { get; set; }
        public double SumSpace { get; set; }
        public double FreeSpace { get; set; }
    }
}
