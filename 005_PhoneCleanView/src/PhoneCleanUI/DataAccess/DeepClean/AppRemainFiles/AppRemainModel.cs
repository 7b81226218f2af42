/*
 * Holds one app's leftover files for the clean view: a checked flag that starts true, the app
 * domain, a file count, a total size and the per-file list.
 */
using System;
using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.AppRemainFiles
{
    public class AppRemainModel
    {
        private bool _isChecked = true;
        private string _appDomain = "";
        //没有Domain的就算FileCount相等也会重复显示在界面
        private int _fileCount = 0;
        private long _fileSize = 0;
        /// <summary>
        /// The list starts empty rather than null, so files can be added without a check. FileCount
        /// and FileSize are set separately and are not recomputed from this list.
        /// </summary>
        private List<AppRemainFileModel> _appRemainFileList = new List<AppRemainFileModel>();

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }
        public string AppDomain
        {
            get { return _appDomain; }
            set { _appDomain = value; }
        }
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        public List<AppRemainFileModel> AppRemainFileList
        {
            get { return _appRemainFileList; }
            set { _appRemainFileList = value; }
        }
    }
}
