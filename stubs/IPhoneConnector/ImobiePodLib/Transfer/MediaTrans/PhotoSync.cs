// Stand-in for the older media library's photo sync: hands the sync plist the program made
// (PhotoLibrary.plist: libraryUUID and its updates) to the device's photo sync folder (/PhotoData/Sync).
using System.IO;

namespace ImobiePodLib.Transfer.MediaTrans
{
    public class PhotoSync
    {
        public delegate void SyncFinishedHandler();
        public delegate void SyncErrorMsgHandler();

        public event SyncFinishedHandler SyncFinishedEvent;
        public event SyncErrorMsgHandler SyncErrorMsgEvent;

        private readonly CalrivioPodLib.IPodBase _iPod;
        private readonly string _syncPlistPath;

        public PhotoSync(CalrivioPodLib.IPodBase iPod, string syncPlistPath, string photoFolder)
        {
            _iPod = iPod;
            _syncPlistPath = syncPlistPath;
        }

        public bool IsDelPhoto { get; set; }

        public void StartSyncPhotoData()
        {
            if (string.IsNullOrEmpty(_syncPlistPath) || !File.Exists(_syncPlistPath))
            {
                if (SyncErrorMsgEvent != null)
                    SyncErrorMsgEvent();
                return;
            }
            _iPod.FileSystem.CopyFileToDevice(_syncPlistPath, "/PhotoData/Sync/" + Path.GetFileName(_syncPlistPath));
            if (SyncFinishedEvent != null)
                SyncFinishedEvent();
        }
    }
}
