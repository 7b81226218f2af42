/*
 * Holds the state of one folder entry for a scan: the folder paths, whether it takes part, the
 * targeted file type, an image path and a count of failed scans. Every property only reads or
 * writes its own backing field. The class has no logic of its own, so callers must update the
 * failure counter themselves.
 */
using System;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.Model
{
    public class ScanFolderModel
    {
        private String[] _folderPath;

        /// <summary>
        /// 获取或设置，File Folder Path
        /// </summary>
        public String[] FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }

        private Boolean _isScan;


        /// <summary>
        /// 获取或设置，Is Scan Folder
        /// </summary>
        public Boolean IsScan
        {
            get { return _isScan; }
            set { _isScan = value; }
        }

        private ScanFileType _scanFileType;

        public ScanFileType ScanFileType
        {
            get { return _scanFileType; }
            set { _scanFileType = value; }
        }


        private string _imgPath = "";

        public string ImgPath
        {
            get { return _imgPath; }
            set { _imgPath = value; }
        }

        private int _scanFailedNum = 0;
        public int ScanFailedNum
        {
            get { return _scanFailedNum; }
            set { _scanFailedNum = value; }
        }
    }
}
