// Stand-in for ToolsBag.Tool.RegDomain of the maker's ToolsBag library (not available):
// the registry root a Register works under.
namespace ToolsBag.Tool
{
    public enum RegDomain
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
        Users,
        CurrentConfig
    }
}
