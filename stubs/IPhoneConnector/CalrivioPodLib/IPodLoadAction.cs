// Stand-in for the media library's load choice of an IPod (the device folder is read on demand either way).
namespace CalrivioPodLib
{
    public enum IPodLoadAction
    {
        FullLoad,
        LoadEverything
    }
}
