// Stand-in for the media library's file system of a phone: the device folder's files through its IPhone.
using IPhoneConnector;

namespace CalrivioPodLib.IPodDevice.FileSystems
{
    public class IPhoneFileSystem
    {
        public IPhone Phone { get; set; }

        /// <summary>No drive letter: the phone is reached through its connection.</summary>
        public string DriveLetter
        {
            get { return ""; }
        }

        public string ITunesFolderPath
        {
            get { return "/iTunes_Control/iTunes"; }
        }

        /// <summary>The phone object behind this file system.</summary>
        public object GetProvider()
        {
            return this.Phone;
        }

        public bool FileExists(string path)
        {
            return this.Phone.ItemExists(path) && !this.Phone.IsDirectory(path);
        }

        public bool DirectoryExists(string path)
        {
            return this.Phone.IsDirectory(path);
        }

        public long GetFileLength(string path)
        {
            IPhoneFileInfo info = this.Phone.GetFileInfo(path);
            return info == null ? 0 : info.Size;
        }

        public void CopyFileFromDevice(string devicePath, string localPath)
        {
            this.Phone.CopyFileFromDevice(devicePath, localPath);
        }

        public void CopyFileToDevice(string localPath, string devicePath)
        {
            this.Phone.CopyFileToDevice(localPath, devicePath);
        }

        public void CreateDirectory(string path)
        {
            this.Phone.CreateDirectory(path);
        }

        public void DeleteFile(string path)
        {
            this.Phone.DeleteFile(path);
        }

        public void DeleteItem(string path)
        {
            this.Phone.DeleteItem(path);
        }
    }
}
