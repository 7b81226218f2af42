// Stand-in for the media library's registry of device file systems: one phone file system, whose
// Phone the caller sets before making an IPod from it.
using System.Collections.Generic;
using CalrivioPodLib.IPodDevice.FileSystems;

namespace CalrivioPodLib
{
    public static class CalrivioPodLib
    {
        public static List<IPhoneFileSystem> RegisteredFileSystems { get; } = new List<IPhoneFileSystem> { new IPhoneFileSystem() };
    }
}
