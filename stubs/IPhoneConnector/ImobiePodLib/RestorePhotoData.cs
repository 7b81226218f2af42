// Stand-in for the media library's photo restore: copies the photo folders kept in a local folder
// (its DCIM and PhotoData) back to the device.
using System;
using System.IO;

namespace ImobiePodLib
{
    public class RestorePhotoData
    {
        public delegate void PhotoSyncCompletedHandler(bool isRestarting);

        public event PhotoSyncCompletedHandler PhotoSyncCompletedEvent;

        private readonly CalrivioPodLib.IPodBase _iPod;
        private readonly string _folder;

        public RestorePhotoData(CalrivioPodLib.IPodBase iPod, string folder)
        {
            _iPod = iPod;
            _folder = folder;
        }

        /// <summary>Copies the files; true when the photo database was among them.</summary>
        public bool CopyIosPhotoToDevice()
        {
            bool database = false;
            foreach (string part in new string[] { "DCIM", "PhotoData" })
            {
                string local = Path.Combine(_folder ?? "", part);
                if (!Directory.Exists(local))
                    continue;
                foreach (string file in Directory.GetFiles(local, "*", SearchOption.AllDirectories))
                {
                    string devicePath = "/" + file.Substring(_folder.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
                    _iPod.FileSystem.CopyFileToDevice(file, devicePath);
                    database |= devicePath.Equals("/PhotoData/Photos.sqlite", StringComparison.OrdinalIgnoreCase);
                }
            }
            return database;
        }

        /// <summary>Copies the photos and reports the end; the device restarts when its photo database changed.</summary>
        public void RestorePhotoDataSync()
        {
            bool restart = CopyIosPhotoToDevice();
            if (PhotoSyncCompletedEvent != null)
                PhotoSyncCompletedEvent(restart);
        }
    }
}
