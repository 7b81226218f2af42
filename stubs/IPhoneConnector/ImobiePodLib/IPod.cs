// Stand-in for the older name of the media library's device object: the same device as
// CalrivioPodLib.IPod (this class adds nothing); the stand-in makes every IPod as this class, so one
// value is accepted under both names.
using CalrivioPodLib.IPodDevice.FileSystems;

namespace ImobiePodLib
{
    public class IPod : CalrivioPodLib.IPod
    {
        public IPod(IPhoneFileSystem fileSystem)
            : base(fileSystem)
        {
        }
    }
}
