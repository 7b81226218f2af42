// Stand-in for the media library's shared table of the devices a program shows, by serial number.
using System.Collections.Generic;

namespace ImobiePodLib
{
    public class DeviceIPodManage
    {
        private static readonly DeviceIPodManage Instance = new DeviceIPodManage();

        public static DeviceIPodManage CreateInstence()
        {
            return Instance;
        }

        public Dictionary<string, IPod> PodDictionary { get; } = new Dictionary<string, IPod>();
    }
}
