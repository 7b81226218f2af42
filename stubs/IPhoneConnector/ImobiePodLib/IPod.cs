// Stand-in for the older name of the media library's device object (see CalrivioPodLib.IPodBase):
// converts implicitly to CalrivioPodLib.IPod, the same device under the newer name.
using CalrivioPodLib;
using CalrivioPodLib.IPodDevice.FileSystems;

namespace ImobiePodLib
{
    public class IPod : IPodBase
    {
        public IPod(IPhoneFileSystem fileSystem)
            : this(new PodCore(fileSystem))
        {
        }

        internal IPod(PodCore core)
            : base(core)
        {
            core.ImobieFace = this;
        }

        public static implicit operator CalrivioPodLib.IPod(IPod pod)
        {
            if (pod == null)
                return null;
            lock (pod.Core)
                return pod.Core.CalrivioFace ?? new CalrivioPodLib.IPod(pod.Core);
        }
    }
}
