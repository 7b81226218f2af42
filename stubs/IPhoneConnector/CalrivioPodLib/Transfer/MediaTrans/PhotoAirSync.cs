// Stand-in for the media library's photo transfer from the computer: puts the photos waiting in the
// session's "PhotoSync" folder (the IPod's Session.TempFilesPath/PhotoSync) into the device's camera
// roll (/DCIM/100APPLE), reporting progress and the end.
using System;
using System.IO;
using System.Linq;
using IPhoneConnector;

namespace CalrivioPodLib.Transfer.MediaTrans
{
    public class PhotoAirSync
    {
        public delegate void PhotoProgressValueHandler(double percentage);
        public delegate void SyncFinishedHandler(bool isSuccess);

        public event PhotoProgressValueHandler PhotoProgressValueEvent;
        public event SyncFinishedHandler SyncFinishedEvent;

        public bool _syncCompleted;

        private readonly IPodBase _iPod;
        private string[] _files;

        public PhotoAirSync(IPodBase iPod, SyncCtrType type)
        {
            _iPod = iPod;
        }

        internal static string SourceFolder(IPodBase iPod)
        {
            return Path.Combine(iPod.Session.TempFilesPath, "PhotoSync");
        }

        /// <summary>Whether a device is there and photos wait to be sent.</summary>
        public bool PrepareData()
        {
            if (_iPod == null)
                return false;
            string source = SourceFolder(_iPod);
            _files = Directory.Exists(source) ? Directory.GetFiles(source).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            return _files.Length > 0;
        }

        public void StartTransfer()
        {
            IPhone phone = _iPod.FileSystem.Phone;
            for (int i = 0; i < _files.Length; i++)
            {
                phone.CopyFileToDevice(_files[i], "/DCIM/100APPLE/" + Path.GetFileName(_files[i]));
                if (PhotoProgressValueEvent != null)
                    PhotoProgressValueEvent((i + 1) * 100.0 / _files.Length);
            }
            _syncCompleted = true;
            if (SyncFinishedEvent != null)
                SyncFinishedEvent(true);
        }
    }
}
