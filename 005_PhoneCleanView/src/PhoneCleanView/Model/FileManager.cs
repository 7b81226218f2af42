/*
 * Moves a prepared backup into an iTunes backup folder and repairs its manifest afterwards.
 * CopyFilesToiTunesBackupFolder walks the source tree recursively and copies every file except
 * BackupInfo.plist into the target, recording the manifest path and the target path in the static
 * fields. VerifyReplaceBackupManifestFile restores the manifest from its -backup copy.
 * VerifyReplaceFileHashVal checks files against ManifestDataManage and rewrites the manifest when
 * needed. Each method picks Manifest.db when the version's major number is 10 or more and
 * Manifest.mbdb otherwise, and most failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PhoneCleanView.DataAccess.ManifestMBDB;
using ToolsHelper.SysLog;
using IPhoneConnector;

namespace PhoneCleanView.Model
{
    public static class FileManager
    {
        /// <summary>
        /// 将iMobie备份文件拷贝到iTunes备份目录下
        /// </summary>
        /// <param name="calrivioPath">iMobie备份路径</param>
        /// <param name="iTunesPath">iTunes同步目录信息</param>
        public static void CopyFilesToiTunesBackupFolder(string calrivioPath, string iTunesPath, Version currentVersion)
        {
            // Recorded in the shared static fields before copying starts. currentVersion must not
            // be null, since its Major is read here and in every helper.
            iTunesBPath = iTunesPath;
            if (currentVersion.Major >= 10)
            {
                manifestCPath = Path.Combine(calrivioPath, "Manifest.db");
            }
            else
            {
                manifestCPath = Path.Combine(calrivioPath, "Manifest.mbdb");
            }

            // Only the root's direct files and folders are listed here. GetCalrivioBackupFolders
            // recurses into each folder, so the whole tree is copied depth first.
            string[] curFiles = Directory.GetFiles(calrivioPath);
            string[] curFolders = Directory.GetDirectories(calrivioPath);
            CommonCopyFilesToiTunesBackup(curFiles, calrivioPath, iTunesPath, currentVersion);
            if (curFolders != null && curFolders.Count() > 0)
            {
                foreach (string path in curFolders)
                {
                    GetCalrivioBackupFolders(path, calrivioPath, iTunesPath, currentVersion);
                }
            }
        }
        /// <summary>
        /// 读取文件夹方法,并将文件拷贝到iTunes目录
        /// </summary>
        /// <param name="folderPath">当前目录路径</param>
        /// <param name="calrivioPath">iMobie备份文件路径</param>
        /// <param name="iTunesPath">iTunes同步目录信息</param>
        private static void GetCalrivioBackupFolders(string folderPath, string calrivioPath, string iTunesPath, Version currentVersion)
        {
            // Repeats the root step for one folder: copy its files, then descend into each
            // subfolder. The unchanged root path is passed down so destinations are always decided
            // relative to it.
            string[] curFiles = Directory.GetFiles(folderPath);
            string[] curFolders = Directory.GetDirectories(folderPath);
            CommonCopyFilesToiTunesBackup(curFiles, calrivioPath, iTunesPath, currentVersion);
            if (curFolders != null && curFolders.Count() > 0)
            {
                foreach (string path in curFolders)
                {
                    GetCalrivioBackupFolders(path, calrivioPath, iTunesPath, currentVersion);
                }
            }
        }
        /// <summary>
        /// 公共copy用法
        /// </summary>
        /// <param name="files"></param>
        /// <param name="calrivioPath"></param>
        /// <param name="iTunesPath"></param>
        private static void CommonCopyFilesToiTunesBackup(string[] files, string calrivioPath, string iTunesPath, Version currentVersion)
        {
            if (files != null && files.Length > 0)
            {
                foreach (string str in files)
                {
                    if (!string.IsNullOrEmpty(str) && File.Exists(str))
                    {
                        string fileName = Path.GetFileName(str);
                        if (string.IsNullOrEmpty(fileName))
                        {
                            // Fallback for a path with no file part: the root prefix and forward
                            // slashes are stripped to get a name.
                            fileName = str.Replace(calrivioPath, "").Replace("/", "");
                        }

                        // BackupInfo.plist is skipped in any letter case, so the target folder
                        // keeps its own copy of that file.
                        if (!string.IsNullOrEmpty(fileName) && fileName.ToLower() != "backupinfo.plist")
                        {
                            string copyToFile = "";
                            // For version 10 and later, a file below the root goes into a
                            // subfolder named by the first two characters of its name. For
                            // example, sub\ab12cd becomes iTunesPath\ab\ab12cd. Files directly in
                            // the root, such as the manifest, go to the target root. Trailing
                            // separators are trimmed from the root so a root given with a final
                            // slash still matches.
                            if (currentVersion.Major >= 10 && !string.Equals(Path.GetDirectoryName(str), calrivioPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                            {
                                copyToFile = Path.Combine(Path.Combine(iTunesPath, fileName.Substring(0, 2)), fileName);
                            }
                            else
                            {
                                // Before version 10 every file lands directly in the target root,
                                // so the folder structure is flattened and a later file with the
                                // same name replaces an earlier one.
                                copyToFile = Path.Combine(iTunesPath, fileName);
                            }

                            if (!string.IsNullOrEmpty(copyToFile))
                            {
                                FileInfo fileInfo = new FileInfo(str);
                                try
                                {
                                    // The existing target is deleted, and the copy also
                                    // overwrites. CopyTo does not create the two-character
                                    // subfolder, so it must already exist. Any failure is logged
                                    // and that file is skipped without stopping the walk.
                                    if (File.Exists(copyToFile))
                                    {
                                        File.Delete(copyToFile);
                                    }
                                    fileInfo.CopyTo(copyToFile, true);
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.EXCEPTION);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the manifest from its -backup copy in the given folder, deleting the current
        /// manifest first. Nothing happens when no backup copy exists, and a failed delete or copy
        /// is only logged.
        /// </summary>
        public static void VerifyReplaceBackupManifestFile(string validatePath, Version currentVersion)
        {
            if (!string.IsNullOrEmpty(validatePath))
            {
                if (Directory.Exists(validatePath))
                {
                    string backupManifestPath = "";
                    string manifestPath = "";
                    if (currentVersion.Major >= 10)
                    {
                        backupManifestPath = Path.Combine(validatePath, "Manifest-backup.db");
                        manifestPath = Path.Combine(validatePath, "Manifest.db");
                    }
                    else
                    {
                        backupManifestPath = Path.Combine(validatePath, "Manifest-backup.mbdb");
                        manifestPath = Path.Combine(validatePath, "Manifest.mbdb");
                    }

                    if (File.Exists(backupManifestPath))
                    {
                        try
                        {
                            if (File.Exists(manifestPath))
                            {
                                File.Delete(manifestPath);
                            }
                            File.Copy(backupManifestPath, manifestPath);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.EXCEPTION);
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo("Backup Directory Not Exist!");
                }
            }
            else
            {
                LogMessager.WriteInfo("Validate Path Is Null!");
            }
        }

        /// <summary>
        /// Needs the iTunes device folder and the folder to verify to both exist, with a manifest
        /// of the version's format in the latter. Any missing piece is logged and the method
        /// returns without changes.
        /// </summary>
        public static void VerifyReplaceFileHashVal(IPhone iphone, string dicrectyPath, string itunesPath, Version currentVersion)
        {
            if (string.IsNullOrEmpty(itunesPath))
            {
                LogMessager.WriteInfo("iTunes Backup Device Path Is Null.");
                return;
            }

            if (!Directory.Exists(itunesPath))
            {
                LogMessager.WriteInfo("iTunes Backup Device Path Not Exist.");
                return;
            }

            if (!Directory.Exists(dicrectyPath))
            {
                LogMessager.WriteInfo("Verify Directory Not Exist. Path:" + dicrectyPath);
                return;
            }

            string manifestPath = "";
            if (currentVersion.Major >= 10)
            {
                manifestPath = Path.Combine(dicrectyPath, "Manifest.db");
            }
            else
            {
                manifestPath = Path.Combine(dicrectyPath, "Manifest.mbdb");
            }

            if (!File.Exists(manifestPath))
            {
                LogMessager.WriteInfo("Manifest.mbdb Not Exist.Method Name: VerifyReplaceFileHashVal.");
                return;
            }

            // Only files directly in the folder are checked, not files in its subfolders.
            string[] verifyFiles = Directory.GetFiles(dicrectyPath);
            if (verifyFiles == null || verifyFiles.Count() <= 0)
            {
                LogMessager.WriteInfo("Verify Directory Files Is Null.");
                return;
            }

            // A single ManifestDataManage is built from the device, the iTunes folder and the
            // manifest path, and every file in the loop is checked against it.
            ManifestDataManage manifestManage = new ManifestDataManage(iphone, itunesPath, manifestPath);
            int mismatchCount = 0;
            LogMessager.WriteInfo("----verify backup files hash start----");
            foreach (string filePath in verifyFiles)
            {
                // Any path containing Manifest is skipped, which keeps the manifest files
                // themselves out of the check; the test is case-sensitive.
                if (filePath.Contains("Manifest"))
                {
                    continue;
                }

                try
                {
                    string fileName = Path.GetFileName(filePath);
                    // For version 10 and later, the file's size and hash are computed and written
                    // straight to the database entry named after the file.
                    if (currentVersion.Major >= 10)
                    {
                        long fileSize;
                        byte[] fileHash;
                        manifestManage.UpdateManifestDBFile(filePath, out fileSize, out fileHash);
                        manifestManage.UpdateManifestDB(fileName, fileSize, fileHash);
                    }
                    else if (!string.IsNullOrEmpty(fileName))
                    {
                        // Before version 10, a true result from the lookup is counted as a hash
                        // mismatch, and any mismatch later triggers a rewrite of the mbdb.
                        if (manifestManage.FindFileKeyItemRecord(fileName, filePath))
                        {
                            mismatchCount++;
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Verify Directory Is Error.");
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one file is logged and the loop moves on to the next.
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.EXCEPTION);
                }
            }

            // The rewrite goes to a new file named Manifest- plus the current time in
            // yyyyMMddHHmmss form. Only after a successful write is the original deleted and
            // replaced by a copy, and the timestamped file is left in the folder.
            if (mismatchCount > 0)
            {
                LogMessager.WriteInfo("Files Hash != MBDB Hash Count:" + mismatchCount.ToString());
                string newManifestPath = "";
                if (currentVersion.Major >= 10)
                {
                    newManifestPath = Path.Combine(dicrectyPath, "Manifest-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".db");
                }
                else
                {
                    newManifestPath = Path.Combine(dicrectyPath, "Manifest-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".mbdb");
                    bool writeResult = manifestManage.WriteMBDBToTargetPath(newManifestPath);
                    LogMessager.WriteInfo("write mbdb to target path Result:" + writeResult.ToString());
                    if (writeResult)
                    {
                        try
                        {
                            File.Delete(manifestPath);
                            File.Copy(newManifestPath, manifestPath);
                        }
                        catch (Exception)
                        {
                            LogMessager.WriteInfo("move manifest file is error.");
                        }
                    }
                }
            }
            LogMessager.WriteInfo("----verify backup files hash end----");
        }

        /// <summary>
        /// Process-wide state set by CopyFilesToiTunesBackupFolder: the source manifest path and
        /// the target folder of the last copy. Nothing in this class reads them, and a second copy
        /// overwrites the values of the first.
        /// </summary>
        public static string manifestCPath = "";
        public static string iTunesBPath = "";
    }
}
