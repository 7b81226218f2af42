// Stand-in for the media library's device object (also known under the older library name
// ImobiePodLib.IPod, which derives from this class: every IPod the stand-in makes is an
// ImobiePodLib.IPod, so it is accepted under both names). It wraps the phone (IPhone) of a device folder.
using System;
using System.IO;
using CalrivioPodLib.IPodDevice.FileSystems;
using IPhoneConnector;

namespace CalrivioPodLib
{
    public class IPod
    {
        public delegate void SyncAssetMetricsHandler(object assetMetrics);

        public event SyncAssetMetricsHandler SyncAssetMetricsEvent;

        private ImobiePodLib.Applications.ApplicationManager _applicationManager;

        public IPod(IPhoneFileSystem fileSystem)
            : this(fileSystem, IPodLoadAction.FullLoad)
        {
        }

        public IPod(IPhoneFileSystem fileSystem, IPodLoadAction loadAction)
        {
            if (fileSystem == null || fileSystem.Phone == null)
                throw new ArgumentNullException("fileSystem");
            this.FileSystem = new IPhoneFileSystem { Phone = fileSystem.Phone };
            this.Session = new PodSession(fileSystem.Phone.DeviceId);
            RefreshDeviceInfo();
        }

        public IPhoneFileSystem FileSystem { get; private set; }

        public PodDeviceInfo DeviceInfo { get; private set; }

        public PodSession Session { get; private set; }

        public ImobiePodLib.Applications.ApplicationManager ApplicationManager
        {
            get
            {
                if (_applicationManager == null)
                    _applicationManager = new ImobiePodLib.Applications.ApplicationManager(this.FileSystem.Phone);
                return _applicationManager;
            }
        }

        /// <summary>Whether the device plist says the phone is jailbroken (key "Jailbroken").</summary>
        public bool IsJailbreaked
        {
            get { return this.FileSystem.Phone.Folder.Identity.ContainsKey("Jailbroken") && Convert.ToBoolean(this.FileSystem.Phone.Folder.Identity["Jailbroken"]); }
        }

        /// <summary>The whole-device file system of a jailbroken phone; null otherwise.</summary>
        public IPhoneFileSystem JailbreakFileSystem
        {
            get { return IsJailbreaked ? this.FileSystem : null; }
        }

        public void RefreshDeviceInfo()
        {
            this.FileSystem.Phone.QueryDeviceDiskCapacityInfo();
            this.DeviceInfo = new PodDeviceInfo(this.FileSystem.Phone);
        }

        /// <summary>Ends the sync session of the phone (nothing to stop on a device folder).</summary>
        public void ManualStopIOS5Service()
        {
        }

        internal void RaiseSyncAssetMetrics(object assetMetrics)
        {
            if (SyncAssetMetricsEvent != null)
                SyncAssetMetricsEvent(assetMetrics);
        }
    }
}
