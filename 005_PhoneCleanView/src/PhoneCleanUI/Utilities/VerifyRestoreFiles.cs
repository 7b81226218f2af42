/*
 * Compares what a device holds after a restore with what the backup held. The constructor resolves
 * an IPhone file accessor and a procedure ini path for the device. The private checks count files
 * on the device through GetItemsInDirectory. They compare those counts with either local folders
 * under the iTunes backup directory or records read from the backup's Manifest.mbdb. The
 * VerifyFrom value gates the side effects: the ini is written and builders are cleared only when
 * the check comes from the device view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CalrivioPodLib;
using IPhoneConnector;
using PhoneCleanUI.DataAccess.BackUpRestore;
using ToolsHelper.SysLog;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using System.Windows;
using mbdbdump;

namespace PhoneCleanUI.Utilities
{
    #region VerifyRestoreFiles
    public class VerifyRestoreFiles
    {
        /// <summary>
        /// These device-side paths use forward slashes inside the device file system, while the
        /// local paths built below use backslashes.
        /// </summary>
        private const string PHOTODATA_SYNC = "/PhotoData/Sync/";
        private const string RECORDINGS = "/Recordings";
        private const string DCIMPATH = "/DCIM";
        private string _restoreName = "";//还原文件夹名称
        private bool _isRestoreSuccess = false;//还原是否成功
        private IPod _ipod = null;
        private IPhone _iphone = null;
        private string _iniPath = "";
        private VerifyFrom _verifyFrom;


        public VerifyRestoreFiles(IPod ipod, string RestoreName, bool isRestoreSuccess, VerifyFrom verifyFrom)
        {
            _ipod = ipod;
            _iphone = RestoreTools.GetiPhoneObject(_ipod);
            _restoreName = RestoreName;
            _isRestoreSuccess = isRestoreSuccess;
            _iniPath = RestoreTools.GetProcedureIniPath(_ipod);
            _verifyFrom = verifyFrom;
        }

        /// <summary>
        /// 开始校验还原结果
        /// </summary>
        /// <returns></returns>
        public string StartVerfiyResult()
        {
            StringBuilder builder = new StringBuilder();

            return builder.ToString();
        }

        /// <summary>
        /// 获取resotre的路径
        /// </summary>
        /// <returns>返回restore的路径，否则为空</returns>
        private string GetBackupPath()
        {
            // Appends the restore name when the helper's path does not already contain it. An
            // empty helper result gives an empty string, which callers treat as having no backup
            // to compare.
            string backupPath = HelperClass.CreateInfoPlistOutPutPath(_restoreName);
            if (string.IsNullOrEmpty(backupPath))
            {
                return "";
            }
            else
            {
                if (!backupPath.Contains(this._restoreName))
                {
                    backupPath = Path.Combine(backupPath, this._restoreName);
                }
            }
            return backupPath;
        }

        private void CleanBuilder(StringBuilder builder)
        {
            // Clears the caller's builder only for device-view checks that have content; other
            // callers keep their text.
            if (this._verifyFrom == VerifyFrom.DeviceView)
            {
                if (builder.Length > 0)
                {
                    builder.Clear();
                    builder = null;
                }
            }
        }

        private void RecordFaildFiles(string keyName, string RecordVal)
        {
            // Records the key/value pair in the procedure ini only for device-view checks.
            if (_verifyFrom == VerifyFrom.DeviceView)
            {
                RestoreTools.RecordRunningResult(_iniPath, keyName, RecordVal);
            }
        }

        /// <summary>
        /// 获取iTunes资料库还原文件夹
        /// </summary>
        /// <param name="RestoreName"></param>
        /// <returns></returns>
        private string GetLoseFilePath(string RestoreName)
        {
            // Joins the iTunes backup directory with the instance's restore folder name. It then
            // passes that path and the device serial number to ToolsHelpeView and returns the
            // result; an empty result means there is nothing to compare.
            string deviceUUID = this._ipod.DeviceInfo.SerialNumber;
            string iTunesRestorePath = HelperClass.GetiTunesBackupDirectory();
            iTunesRestorePath = Path.Combine(iTunesRestorePath, _restoreName);

            if (string.IsNullOrEmpty(iTunesRestorePath))
            {
                LogMessager.WriteInfo("Target object is null(error 2).VerfiyPhotoDataSyncData()");
                return "";
            }
            string lastModifyPath = ToolsHelpeView.AccordingiTunesPathGetLastLoseFile(iTunesRestorePath, deviceUUID);
            return lastModifyPath;
        }

        /// <summary>
        /// 判断PhotoData->Sync文件夹丢失
        /// </summary>
        /// <returns>如果丢失则返回false</returns>
        private bool VerfiyPhotoDataSyncData()
        {
            // Returns true when the data is considered present or cannot be checked: no restore
            // name, no local path, or no local files. It returns false only when the local and
            // device counts differ; for example, 10 local files against 8 on the device gives
            // false. This is the opposite sense from the DCIM and Recordings checks, which return
            // true for loss.
            bool isExist = false;

            if (string.IsNullOrEmpty(_restoreName))
            {
                LogMessager.WriteInfo("Target object is null(error 1).VerfiyPhotoDataSyncData()");
                return true;
            }
            string restoreInITunesPath = GetLoseFilePath(_restoreName);
            if (!string.IsNullOrEmpty(restoreInITunesPath))
            {
                string verifyPath = restoreInITunesPath + @"\PhotoData\Sync";

                int localCount = VerifyLocalIsExistFiles(verifyPath);
                if (localCount > 0)
                {
                    int deviceCount = VerifyDeviceIsExistFiles(PHOTODATA_SYNC);
                    if (localCount == deviceCount)
                    {
                        isExist = true;
                    }
                    else
                    {
                        isExist = false;
                    }
                }
                else
                {
                    isExist = true;
                }
            }
            else
            {
                isExist = true;
            }

            return isExist;
        }

        /// <summary>
        /// 判断Recordings文件丢失
        /// </summary>
        /// <returns></returns>
        private bool VerfiyRecordingsData()
        {
            // Returns true when the device holds fewer Recordings entries than the backup manifest
            // lists; for example, 3 on the device against 5 records gives true. With no backup or
            // no manifest the record count is 0, so the result is false.
            int devicefilecount = 0;
            List<IPhoneFileInfo> deviceOldInfo = this._iphone.GetItemsInDirectory(RECORDINGS);
            devicefilecount = deviceOldInfo != null ? deviceOldInfo.Count : 0;

            #region 取出Backup文件夹中Recordings文件

            string backupPath = GetBackupPath();
            int mbdbFileCount = 0;

            if (!string.IsNullOrEmpty(backupPath))
            {
                string mbdbFile = Path.Combine(backupPath, "Manifest.mbdb");
                if (File.Exists(mbdbFile))
                {
                    ManifestDataManage mander = new ManifestDataManage(_ipod, backupPath, mbdbFile);
                    if (mander != null)
                    {
                        List<MBFileRecord> recordingFilelist = mander.GetRecordingsData();
                        mbdbFileCount = recordingFilelist != null ? recordingFilelist.Count : 0;
                    }
                }
            }
            #endregion
            if (devicefilecount < mbdbFileCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断DCIM文件夹丢失
        /// </summary>
        /// <returns>如果丢失则返回true</returns>
        private bool VerfiyDCIMData()
        {
            #region Camera Roll 拷贝与删除校验方式
            string backupPath = GetBackupPath();
            int mbdbFileCount = 0;
            int deviceFileCount = 0;

            // Device count: for each folder directly under /DCIM whose path has no dot and which
            // holds files, its file count plus one is added. For example, folders with 3 and 0
            // files give 4.
            List<IPhoneFileInfo> DCIMlist = this._iphone.GetItemsInDirectory(DCIMPATH, DirectoryItems.All);
            if (DCIMlist != null && DCIMlist.Count > 0)
            {
                List<IPhoneFileInfo> DCIMPathList = DCIMlist.FindAll(f => f.Type == FileType.folder && !(f.Path.Contains(".")));
                foreach (IPhoneFileInfo info in DCIMPathList)
                {
                    List<IPhoneFileInfo> photoInfoList = this._iphone.GetItemsInDirectory(info.Path, DirectoryItems.Files);
                    if (photoInfoList != null && photoInfoList.Count > 0)
                    {
                        deviceFileCount = deviceFileCount + photoInfoList.Count;
                        deviceFileCount += 1;
                    }
                }
            }
            if (!string.IsNullOrEmpty(backupPath))
            {
                string mbdbFile = Path.Combine(backupPath, "Manifest.mbdb");
                if (File.Exists(mbdbFile))
                {
                    ManifestDataManage mander = new ManifestDataManage(_ipod, backupPath, mbdbFile);
                    if (mander != null)
                    {
                        List<MBFileRecord> cameraList = mander.GetCameraRollData();
                        // Manifest records whose path contains .MISC or .THMB are left out of the
                        // backup count. The result is true only when the device count is lower,
                        // for example 4 on the device against 6 records.
                        List<MBFileRecord> mbdbListCount = cameraList.FindAll(c =>
                            !(c.Path.Contains(".MISC")) &&
                            !(c.Path.Contains(".THMB")));

                        mbdbFileCount = mbdbListCount != null ? mbdbListCount.Count : 0;
                    }
                }
            }
            if (deviceFileCount < mbdbFileCount)
            {
                return true;
            }

            return false;
            #endregion
        }

        private int VerifyLocalIsExistFiles(string verifyPath)
        {
            // Counts files only in the immediate subfolders of verifyPath, not in verifyPath
            // itself or in deeper levels. GetDirectories returns full paths, so Path.Combine
            // yields each subfolder path unchanged. A missing folder gives 0.
            int LocalCount = 0;
            if (Directory.Exists(verifyPath))
            {
                string[] Directories = Directory.GetDirectories(verifyPath);
                if (Directories != null && Directories.Count() > 0)
                {
                    //循环本地的文件夹个数
                    foreach (string dir in Directories)
                    {
                        string directoryPath = Path.Combine(verifyPath, dir);
                        string[] files = Directory.GetFiles(directoryPath);
                        if (files != null)
                        {
                            LocalCount = LocalCount + files.Count();
                        }
                    }
                }
            }
            return LocalCount;
        }

        private int VerifyDeviceIsExistFiles(string verifyPath)
        {
            // Counts the entries listed in each folder directly under verifyPath on the device.
            // Entries at the top level are not counted, and an empty or missing listing gives 0.
            int deviceCount = 0;
            List<IPhoneFileInfo> deviceInfolist = _iphone.GetItemsInDirectory(verifyPath);
            if (deviceInfolist != null && deviceInfolist.Count > 0)
            {
                List<IPhoneFileInfo> deviceDirLsit = deviceInfolist.FindAll(f => f.Type == FileType.folder);
                if (deviceDirLsit != null && deviceDirLsit.Count > 0)
                {
                    foreach (IPhoneFileInfo info in deviceDirLsit)
                    {
                        List<IPhoneFileInfo> deviceFilelist = _iphone.GetItemsInDirectory(info.Path);
                        if (deviceFilelist != null && deviceFilelist.Count > 0)
                        {
                            deviceCount = deviceCount + deviceFilelist.Count;
                        }
                    }
                }
            }

            return deviceCount;
        }
    }
    #endregion
}
