// Stand-in for the media library's device object under this library's name (see IPodBase): converts
// implicitly to ImobiePodLib.IPod, the same device under the older name.
using CalrivioPodLib.IPodDevice.FileSystems;

namespace CalrivioPodLib
{
    public class IPod : IPodBase
    {
        public IPod(IPhoneFileSystem fileSystem)
            : this(fileSystem, IPodLoadAction.FullLoad)
        {
        }

        public IPod(IPhoneFileSystem fileSystem, IPodLoadAction loadAction)
            : this(new PodCore(fileSystem))
        {
        }

        internal IPod(PodCore core)
            : base(core)
        {
            core.CalrivioFace = this;
        }

        public static implicit operator ImobiePodLib.IPod(IPod pod)
        {
            if (pod == null)
                return null;
            lock (pod.Core)
                return pod.Core.ImobieFace ?? new ImobiePodLib.IPod(pod.Core);
        }
    }
}
