using IPhoneConnector;
using PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB;
using System;
using ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.SystemClean
{
    /// <summary>
    /// Scans leftover files of removed apps through AppRemainManage and deletes them later, turning
    /// its events into the base class progress, count and size notices.
    /// </summary>
    public class AppRemainFilesJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Chooses which count and size handlers CleanAppRemainEvent detaches: true for the scan
        /// pair, false for the clean pair.
        /// </summary>
        private bool _isScanData = true;
        public override void ScanJunkFilesData(IPhone iphone)
        {
            this._isScanData = true;
            // A new manager per scan. CleanJunkFilesData reuses it together with the list it
            // returns.
            this.RemainManage = new AppRemainManage(iphone);
            this.CurrScanObj = this.RemainManage;
            this.RemainManage.NoticeMessageEvent += new AppRemainManage.NoticeMessageHandler(this.AppRemainMessageEvent);
            this.RemainManage.ProgressEvent += new AppRemainManage.ProgressHandler(this.AppRemainProgressEvent);
            this.RemainManage.AppRemainCountEvent += new AppRemainManage.AppRemainCountHandler(this.AppRemainCountEvent);
            this.RemainManage.AppRemainSizeEvent += new AppRemainManage.AppRemainSizeHandler(this.AppRemainSizeEvent);
            try
            {
                // A failure here is only logged. Handlers are still detached and completion is
                // still reported.
                this.AppRemainList = this.RemainManage.StartFindAllRemainAppRecord();
            }
            catch (Exception exception)
            {
                LogMessager.WriteInfo("Scan App Remain File Exception. Exception:" + exception.Message);
            }
            // Detach before the next run subscribes again, or each event would reach these
            // handlers twice.
            this.CleanAppRemainEvent();
            this.NoticeScanComplete();
        }

        #region ScanEvent
        private void AppRemainMessageEvent(string msgText)
        {
            base.NoticeTipMessage(msgText);
        }

        private void AppRemainProgressEvent(double progressVal)
        {
            base.NoticeProgressMessage(progressVal);
        }

        private void AppRemainCountEvent(int count)
        {
            this.FileCount += count;
            this.FileTotalCount = this.FileCount;
            // Only the count changed, so size is sent as 0.
            base.NoticeFileCountAndSize(this.FileCount, 0, 0L);
            base.NoticeFileTotalCount();
        }

        private void AppRemainSizeEvent(long size)
        {
            this.FileSize += size;
            base.NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);
        }

        private void CleanAppRemainEvent()
        {
            if (this._isScanData)
            {
                this.RemainManage.AppRemainCountEvent -= new AppRemainManage.AppRemainCountHandler(this.AppRemainCountEvent);
                this.RemainManage.AppRemainSizeEvent -= new AppRemainManage.AppRemainSizeHandler(this.AppRemainSizeEvent);
            }
            else
            {
                this.RemainManage.AppRemainCountEvent -= new AppRemainManage.AppRemainCountHandler(this.CleanAppRemainCountEvent);
                this.RemainManage.AppRemainSizeEvent -= new AppRemainManage.AppRemainSizeHandler(this.CleanAppRemainSizeEvent);
            }
            this.RemainManage.NoticeMessageEvent -= new AppRemainManage.NoticeMessageHandler(this.AppRemainMessageEvent);
            this.RemainManage.ProgressEvent -= new AppRemainManage.ProgressHandler(this.AppRemainProgressEvent);
        }
        #endregion
        public override void CleanJunkFilesData()
        {
            // Set before subscribing so CleanAppRemainEvent removes the clean handlers, not the
            // scan ones.
            this._isScanData = false;
            // With no list or an empty list nothing is deleted, but clean completion is still
            // reported.
            if ((this.AppRemainList != null) && (this.AppRemainList.Count > 0))
            {
                this.RemainManage.NoticeMessageEvent += new AppRemainManage.NoticeMessageHandler(this.AppRemainMessageEvent);
                this.RemainManage.ProgressEvent += new AppRemainManage.ProgressHandler(this.AppRemainProgressEvent);
                this.RemainManage.AppRemainCountEvent += new AppRemainManage.AppRemainCountHandler(this.CleanAppRemainCountEvent);
                this.RemainManage.AppRemainSizeEvent += new AppRemainManage.AppRemainSizeHandler(this.CleanAppRemainSizeEvent);
                try
                {
                    this.RemainManage.DeleteRemainAppRecordFiles(this.AppRemainList);
                }
                catch (Exception exception)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", exception.StackTrace, exception.Message), LogMessager.LogMessageType.Error);
                }
                this.CleanAppRemainEvent(); 
            }
            base.NoticeCleanComplete();
        }

        #region CleanEvent
        /// <summary>
        /// FileSize drops by each deleted batch, while the notice carries only that batch. If
        /// FileSize is 500 and MsgSize is 200, FileSize becomes 300 and the notice gets 200.
        /// </summary>
        private void CleanAppRemainSizeEvent(long MsgSize)
        {
            this.FileSize -= MsgSize;
            base.NoticeFileCountAndSize(0, 0, MsgSize);
        }

        private void CleanAppRemainCountEvent(int MsgCount)
        {
            this.FileCount -= MsgCount;
            this.FileTotalCount = this.FileCount;
            base.NoticeFileTotalCount();
            base.NoticeFileCountAndSize(MsgCount, 0, 0L);
        }
        #endregion

        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            bool newChecked = !isChecked.HasValue || isChecked.Value;
            if (this.AppRemainList != null)
            {
                foreach (AppRemainModel remain in this.AppRemainList)
                {
                    remain.IsChecked = newChecked;
                }
            }
        }
    }
}
