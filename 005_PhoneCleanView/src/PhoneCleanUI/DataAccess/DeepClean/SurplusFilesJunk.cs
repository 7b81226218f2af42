/*
 * Scans a connected device for surplus files and later deletes them, keeping running count and
 * size totals in inherited fields and reporting them through base-class notices. A scan creates
 * the SurplusFileManage helper, subscribes scan handlers, stores the returned list and
 * unsubscribes. A clean reuses that helper and list with handlers that subtract what is deleted,
 * and only reports completion unless a scan left a non-empty list.
 */
namespace PhoneCleanUI.DataAccess.DeepClean
{
    using CalrivioPodLib;
    using PhoneCleanUI;
    using PhoneCleanUI.DataAccess;
    using PhoneCleanUI.DataAccess.DeepClean.SurplusFiles;
    using System;
    using ToolsHelper.SysLog;

    public class SurplusFilesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// This flag is true while the scan handlers are attached and false once CleanJunkFilesData
        /// attaches the delete handlers. CleanSurplusEvent reads it to know which pair to remove.
        /// </summary>
        private bool _isScanData;

        public override void CleanJunkFilesData()
        {
            // With no list or an empty one, nothing is deleted, but completion is still reported
            // below.
            if ((SurplusFileList != null) && (SurplusFileList.Count > 0))
            {
                _isScanData = false;
                SurplusFile.NoticeMessageEvent += new SurplusFileManage.NoticeMessageHandler(NoticeMessageEvent);
                SurplusFile.ProgressEvent += new SurplusFileManage.ProgressHandler(SurplusProgressEvent);
                SurplusFile.SurplusFileCountEvent += new SurplusFileManage.SurplusFileCountHandler(CleanSurplusFileCountEvent);
                SurplusFile.SurplusFileSizeEvent += new SurplusFileManage.SurplusFileSizeHandler(CleanSurplusFileSizeEvent);
                try
                {
                    SurplusFile.DeleteMDBDSurplusFiles(SurplusFileList);
                }
                catch (Exception exception)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Delete SurplusFile Exception：" + exception.Message);
                }
            }
            // This line is reached on every path, including an empty list and a failed delete, so
            // the caller always gets the clean-complete notice.
            base.NoticeCleanComplete();
        }

        private void CleanSurplusEvent()
        {
            // Removing a freshly created delegate works because C# delegates compare equal when
            // they wrap the same method on the same instance.
            SurplusFile.NoticeMessageEvent -= new SurplusFileManage.NoticeMessageHandler(NoticeMessageEvent);
            SurplusFile.ProgressEvent -= new SurplusFileManage.ProgressHandler(SurplusProgressEvent);
            if (_isScanData)
            {
                SurplusFile.SurplusFileCountEvent -= new SurplusFileManage.SurplusFileCountHandler(SurplusFileCountEvent);
                SurplusFile.SurplusFileSizeEvent -= new SurplusFileManage.SurplusFileSizeHandler(SurplusFileSizeEvent);
            }
            else
            {
                SurplusFile.SurplusFileCountEvent -= new SurplusFileManage.SurplusFileCountHandler(CleanSurplusFileCountEvent);
                SurplusFile.SurplusFileSizeEvent -= new SurplusFileManage.SurplusFileSizeHandler(CleanSurplusFileSizeEvent);
            }
        }

        private void CleanSurplusFileCountEvent(int count)
        {
            // Clean events carry the number just deleted. From a scanned total of 5, an event of 2
            // leaves FileCount and FileTotalCount at 3, and the notice reports the 2 deleted, not
            // the remaining 3.
            FileCount -= count;
            FileTotalCount = FileCount;
            NoticeFileTotalCount();
            NoticeFileCountAndSize(count, 0, 0L);
        }

        private void CleanSurplusFileSizeEvent(long fileSize)
        {
            FileSize -= fileSize;
            NoticeFileCountAndSize(0, 0, fileSize);
        }

        private void NoticeMessageEvent(string msgText)
        {
            base.NoticeTipMessage(msgText);
        }

        public override void ScanJunkFilesData(ImobiePodLib.IPod ipod)
        {
            _isScanData = true;
            SurplusFile = new SurplusFileManage(ipod);
            SurplusFile.NoticeMessageEvent += new SurplusFileManage.NoticeMessageHandler(NoticeMessageEvent);
            SurplusFile.ProgressEvent += new SurplusFileManage.ProgressHandler(SurplusProgressEvent);
            SurplusFile.SurplusFileCountEvent += new SurplusFileManage.SurplusFileCountHandler(SurplusFileCountEvent);
            SurplusFile.SurplusFileSizeEvent += new SurplusFileManage.SurplusFileSizeHandler(SurplusFileSizeEvent);
            try
            {
                SurplusFileList = SurplusFile.StartDeviceMDBDSurplusFile();
            }
            catch (Exception exception)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("SurplusFile Exception：" + exception.Message);
            }
            // This runs after the try block, so the scan handlers are removed even when the scan
            // throws. In that case SurplusFileList keeps its previous value.
            CleanSurplusEvent();
            base.NoticeScanComplete();
        }

        private void SurplusFileCountEvent(int count)
        {
            // Scan events add to the running total and report the cumulative value, so events of 3
            // and then 2 give notices of 3 and then 5.
            FileCount += count;
            FileTotalCount = FileCount;
            NoticeFileCountAndSize(FileCount, 0, 0L);
            NoticeFileTotalCount();
        }

        private void SurplusFileSizeEvent(long fileSize)
        {
            // Size notices carry the cumulative FileCount and FileSize, unlike the clean handler,
            // which reports only each event's amount.
            FileSize += fileSize;
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        private void SurplusProgressEvent(double progressVal)
        {
            NoticeProgressMessage(progressVal);
        }
    }
}
