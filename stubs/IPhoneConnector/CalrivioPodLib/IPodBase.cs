// Stand-in for the media library's device object, the part shared by its two names
// CalrivioPodLib.IPod and ImobiePodLib.IPod: both are faces of one device (one PodCore); each converts
// implicitly to the other, giving the other face of the same device, so a value made under one name is
// accepted under the other. It wraps the phone (IPhone) of a device folder.
using System;
using CalrivioPodLib.IPodDevice.FileSystems;

namespace CalrivioPodLib
{
    public abstract class IPodBase
    {
        public delegate void SyncAssetMetricsHandler(object assetMetrics);

        internal IPodBase(PodCore core)
        {
            this.Core = core;
        }

        internal PodCore Core { get; private set; }

        public event SyncAssetMetricsHandler SyncAssetMetricsEvent
        {
            add { lock (this.Core) this.Core.SyncAssetMetrics += value; }
            remove { lock (this.Core) this.Core.SyncAssetMetrics -= value; }
        }

        public IPhoneFileSystem FileSystem
        {
            get { return this.Core.FileSystem; }
        }

        public PodDeviceInfo DeviceInfo
        {
            get { return this.Core.DeviceInfo; }
        }

        public PodSession Session
        {
            get { return this.Core.Session; }
        }

        public ImobiePodLib.Applications.ApplicationManager ApplicationManager
        {
            get { return this.Core.ApplicationManager; }
        }

        /// <summary>Whether the device plist says the phone is jailbroken (key "Jailbroken").</summary>
        public bool IsJailbreaked
        {
            get { return IPhoneConnector.PlistData.GetBool(this.FileSystem.Phone.Folder.Identity, "Jailbroken"); }
        }

        /// <summary>The whole-device file system of a jailbroken phone; null otherwise.</summary>
        public IPhoneFileSystem JailbreakFileSystem
        {
            get { return this.IsJailbreaked ? this.FileSystem : null; }
        }

        public void RefreshDeviceInfo()
        {
            this.Core.Refresh();
        }

        /// <summary>Ends the sync session of the phone (nothing to stop on a device folder).</summary>
        public void ManualStopIOS5Service()
        {
        }

        internal void RaiseSyncAssetMetrics(object assetMetrics)
        {
            SyncAssetMetricsHandler handler = this.Core.SyncAssetMetrics;
            if (handler != null)
                handler(assetMetrics);
        }
    }
}
