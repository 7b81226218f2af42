// Stand-in for the media library's photo sync from the computer: the device folder has no computer
// photo library behind it, so the photos synced from the computer that the device holds set aside
// (/Photos_1) are sent back into its synced-photo folder (/Photos), reporting progress and the end.
using System.Collections.Generic;
using IPhoneConnector;

namespace CalrivioPodLib.Transfer.MediaTrans
{
    public class PhotoAirSync
    {
        public delegate void PhotoProgressValueHandler(double percentage);
        public delegate void SyncFinishedHandler(bool isSuccess);

        public event PhotoProgressValueHandler PhotoProgressValueEvent;
        public event SyncFinishedHandler SyncFinishedEvent;

        private const string SourceFolder = "/Photos_1";
        private const string TargetFolder = "/Photos";

        public bool _syncCompleted;

        private readonly IPodBase _iPod;
        private List<string> _files;

        public PhotoAirSync(IPodBase iPod, SyncCtrType type)
        {
            _iPod = iPod;
        }

        /// <summary>Whether a device is there and photos wait to be sent.</summary>
        public bool PrepareData()
        {
            if (_iPod == null)
                return false;
            _files = new List<string>();
            Collect(_iPod.FileSystem.Phone, SourceFolder);
            return _files.Count > 0;
        }

        public void StartTransfer()
        {
            IPhone phone = _iPod.FileSystem.Phone;
            for (int i = 0; i < _files.Count; i++)
            {
                phone.CopyFile(_files[i], TargetFolder + _files[i].Substring(SourceFolder.Length));
                if (PhotoProgressValueEvent != null)
                    PhotoProgressValueEvent((i + 1) * 100.0 / _files.Count);
            }
            _syncCompleted = true;
            if (SyncFinishedEvent != null)
                SyncFinishedEvent(true);
        }

        private void Collect(IPhone phone, string folder)
        {
            foreach (IPhoneFileInfo item in phone.GetItemsInDirectory(folder))
            {
                if (item.Type == FileType.Folder)
                    Collect(phone, item.Path);
                else
                    _files.Add(item.Path);
            }
        }
    }
}
