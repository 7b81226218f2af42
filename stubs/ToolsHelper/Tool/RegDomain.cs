// Stand-in for ToolsHelper.Tool.RegDomain of the maker's ToolsHelper library (not available):
// the registry root a Register works under (the code spells the machine root LocalMachien).
namespace ToolsHelper.Tool
{
    public enum RegDomain
    {
        ClassesRoot,
        CurrentUser,
        LocalMachien,
        Users,
        CurrentConfig
    }
}
