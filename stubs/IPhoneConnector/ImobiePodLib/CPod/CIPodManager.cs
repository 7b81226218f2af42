// Stand-in for the media library's IPod of each connected phone, by serial number (or device id).
using System.Collections.Generic;
using CalrivioPodLib.IPodDevice.FileSystems;
using IPhoneConnector;
using ToolsHelper.PcCommunicateTool;

namespace ImobiePodLib.CPod
{
    public class CIPodManager
    {
        private static readonly CIPodManager Instance = new CIPodManager();
        private readonly Dictionary<IPhone, IPod> _pods = new Dictionary<IPhone, IPod>();

        public static CIPodManager getInstence()
        {
            return Instance;
        }

        /// <summary>The IPod of the connected phone with that serial number; null when none is connected.</summary>
        public IPod GetCIPodByKey(string serialNumber)
        {
            IPhone phone = IPhoneConnectionListener.FindDevice(serialNumber);
            if (phone == null)
                return null;
            lock (_pods)
            {
                IPod pod;
                if (!_pods.TryGetValue(phone, out pod))
                {
                    pod = new IPod(new IPhoneFileSystem { Phone = phone });
                    _pods[phone] = pod;
                }
                return pod;
            }
        }
    }
}
