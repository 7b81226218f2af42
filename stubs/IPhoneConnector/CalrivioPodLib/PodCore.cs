// Stand-in for the media library's device state, shared by the two faces CalrivioPodLib.IPod and ImobiePodLib.IPod.
using System;
using CalrivioPodLib.IPodDevice.FileSystems;

namespace CalrivioPodLib
{
    internal class PodCore
    {
        private ImobiePodLib.Applications.ApplicationManager _applicationManager;

        public PodCore(IPhoneFileSystem fileSystem)
        {
            if (fileSystem == null || fileSystem.Phone == null)
                throw new ArgumentNullException("fileSystem");
            this.FileSystem = new IPhoneFileSystem { Phone = fileSystem.Phone };
            this.Session = new PodSession(fileSystem.Phone.DeviceId);
            Refresh();
        }

        public IPhoneFileSystem FileSystem { get; private set; }
        public PodDeviceInfo DeviceInfo { get; private set; }
        public PodSession Session { get; private set; }
        public IPodBase.SyncAssetMetricsHandler SyncAssetMetrics;
        public IPod CalrivioFace;
        public ImobiePodLib.IPod ImobieFace;

        public ImobiePodLib.Applications.ApplicationManager ApplicationManager
        {
            get
            {
                if (_applicationManager == null)
                    _applicationManager = new ImobiePodLib.Applications.ApplicationManager(this.FileSystem.Phone);
                return _applicationManager;
            }
        }

        public void Refresh()
        {
            this.FileSystem.Phone.QueryDeviceDiskCapacityInfo();
            this.DeviceInfo = new PodDeviceInfo(this.FileSystem.Phone);
        }
    }
}
