/*
 * Removes crash reports from the device over a dedicated crash-log connection opened by
 * OpenWifiCrashLogConnect. The top-level report list is read and each entry is looked up. Files go
 * through DeleteJunkFile and are reported with OnDeleteJunkFile, while folders are walked
 * recursively by ScanDirectoryInfo on the same connection. The connection handle is kept in
 * _afcconn because DeleteJunkFile needs it, so deletion only has a live connection while the scan
 * holds it open.
 */
using System;
using System.Collections.Generic;

using IPhoneConnector;
using PhoneCleanDaemon.Model;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.DataAccess.QuickClean
{
    public class CrashLogJunk : AbstractDeviceJunk
    {
        private IPhone _iphone;
        /// <summary>
        /// Shared with DeleteJunkFile, which has no connection parameter of its own; it is
        /// overwritten at the start of every scan.
        /// </summary>
        private IntPtr _afcconn = IntPtr.Zero;

        public override void ScanJunkFilesData(IPhone iphone)
        {
            this._iphone = iphone;

            if (this._iphone != null)
            {
                IntPtr afcconn = this._iphone.OpenWifiCrashLogConnect();
                _afcconn = afcconn;
                // A zero handle means the connection could not be opened. The listing is then
                // skipped, but completion is still announced.
                if (afcconn != IntPtr.Zero)
                {
                    if (this.ScanFileList == null)
                        this.ScanFileList = new List<ScanFileInfo>();

                    try
                    {
                        List<string> strList = this._iphone.ReadDeviceCrashLog(afcconn);
                        if (strList != null && strList.Count > 0)
                        {
                            foreach (string str in strList)
                            {
                                if (this.IsSkip) break;
                                try
                                {
                                    IPhoneFileInfo info = this._iphone.GetCrashLogFileInfo(afcconn, str);
                                    // Any failure on one entry sets IsSkip, and the check at the
                                    // top of the loop then ends the listing.
                                    if (info.Type == FileType.File && DeleteJunkFile(info.Path))
                                    {
                                        OnDeleteJunkFile(info.Name, info.Size);
                                    }
                                    if (info.Type == FileType.Directory)
                                    {
                                        this.ScanDirectoryInfo(afcconn, info.Path);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.IsSkip = true;
                                }
                            }
                        }
                        // The connection is closed only after every nested folder has been walked,
                        // since ScanDirectoryInfo reuses it.
                        this._iphone.CloseWifiCrashLogConnect(afcconn);
                    }
                    catch (Exception ex)
                    {
                        this.IsSkip = true;
                    }
                }
            }

            NoticeScanComplete();
        }

        /// <summary>
        /// Recursively lists one crash-log folder by path. Unlike the top level, null lookups are
        /// skipped here, and exceptions are not caught, so they reach the per-entry catch in
        /// ScanJunkFilesData and set IsSkip.
        /// </summary>
        void ScanDirectoryInfo(IntPtr afcconn, string scanPath)
        {
            List<string> listFiles = this._iphone.ReadChildDirectory(afcconn, scanPath);
            if (listFiles != null && listFiles.Count > 0)
            {
                foreach (string str in listFiles)
                {
                    if (this.IsSkip) return;
                    IPhoneFileInfo info = this._iphone.GetCrashLogFileInfo(afcconn, str);
                    if (info != null)
                    {
                        if (info.Type == FileType.File && DeleteJunkFile(info.Path))
                        {
                            OnDeleteJunkFile(info.Name, info.Size);
                        }
                        if (info.Type == FileType.Directory)
                        {
                            this.ScanDirectoryInfo(afcconn, info.Path);
                        }
                    }
                }
            }
        }

        public override void DisposableCaches()
        {
            if (this.ScanFileList != null)
            {
                this.ScanFileList.Clear();
            }
        }

        /// <summary>
        /// Returns true without deleting when IsRealDelete is off. Otherwise a failed
        /// DeleteCrashLogFile returns false, and that file is not reported.
        /// </summary>
        public override bool DeleteJunkFile(string filePath)
        {
            if (this._iphone == null) return false;
            if (IsRealDelete)
            {
                try
                {
                    this._iphone.DeleteCrashLogFile(_afcconn, filePath);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }
}
