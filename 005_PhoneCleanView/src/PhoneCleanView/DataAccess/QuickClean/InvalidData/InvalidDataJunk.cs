/*
 * Runs three child junk scanners, keyed book, media and photo, one after another as a single
 * invalid-data category. Scanning and cleaning each walk the dictionary. For each child they
 * attach this object's handlers to its events, run it, then merge its scanned files or clean
 * failures into this object's own lists. The field abstractDeviceJunk holds the child currently
 * running, and the complete handler detaches from whichever child that field points to when it
 * fires. Child progress is rescaled, and child counts are summed or forwarded, before being passed
 * on through this object's own notifications.
 */
using PhoneCleanView.Model;
using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.QuickClean.InvalidData
{
    /// <summary>
    /// 无效数据垃圾类
    /// </summary>
    public class InvalidDataJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Keyed by category name. The three entries added in the constructor are the only
        /// children, which matches the divisor 3 in deviceJunk_CaptureProgressEvent.
        /// </summary>
        private Dictionary<string, AbstractDeviceJunk> _invalidDict = new Dictionary<string, AbstractDeviceJunk>();
        /// <summary>
        /// Child currently being scanned or cleaned. The loops and deviceJunk_CompleteEvent share
        /// it, so the handlers are detached from the child this field points at when the complete
        /// event fires.
        /// </summary>
        private AbstractDeviceJunk abstractDeviceJunk;

        public InvalidDataJunk()
        {
            _invalidDict.Add("book", new BookInvalidJunk());
            _invalidDict.Add("media", new MediaInvalidJunk());
            _invalidDict.Add("photo", new PhotoInvalidJunk());
        }

        /// <summary>
        /// 扫描无效数据垃圾文件(iphone or ipad or ipodtouch)
        /// </summary>
        /// <param name="iphone"></param>
        public override void ScanJunkFilesData(IPhoneConnector.IPhone iphone)
        {
            if (ScanFileList == null)
            {
                ScanFileList = new List<ScanFileInfo>();
            }


            foreach (KeyValuePair<string, AbstractDeviceJunk> kvp in _invalidDict)
            {
                abstractDeviceJunk = kvp.Value;
                // Handlers are attached before the child runs so that its progress, message and
                // count events reach this object during the child's scan.
                abstractDeviceJunk.CaptureProgressEvent += deviceJunk_CaptureProgressEvent;
                abstractDeviceJunk.CaptureMessageEvent += deviceJunk_CaptureMessageEvent;
                abstractDeviceJunk.CaptureFileCountSizeEvent += deviceJunk_CaptureFileCountSizeEvent;
                abstractDeviceJunk.CaptureScanFileTotalCountEvent += deviceJunk_CaptureScanFileTotalCountEvent;
                abstractDeviceJunk.CompleteEvent += deviceJunk_CompleteEvent;
                abstractDeviceJunk.ScanJunkFilesData(iphone);
                // Entries are added by reference, so the merged list and the child's list hold the
                // same ScanFileInfo objects.
                if (abstractDeviceJunk.ScanFileList != null
                    && abstractDeviceJunk.ScanFileList.Count > 0)
                {
                    ScanFileList.AddRange(abstractDeviceJunk.ScanFileList);
                }
            }

            NoticeScanComplete();
        }

        private void deviceJunk_CompleteEvent()
        {
            abstractDeviceJunk.CaptureProgressEvent -= deviceJunk_CaptureProgressEvent;
            abstractDeviceJunk.CaptureMessageEvent -= deviceJunk_CaptureMessageEvent;
            abstractDeviceJunk.CaptureFileCountSizeEvent -= deviceJunk_CaptureFileCountSizeEvent;
            // The clean count handler is removed as well because CleanJunkFilesData attaches
            // deviceJunk_CleanFileCountSizeEvent in place of the scan handler, and this one
            // complete handler serves both passes.
            abstractDeviceJunk.CaptureFileCountSizeEvent -= deviceJunk_CleanFileCountSizeEvent;
            abstractDeviceJunk.CaptureScanFileTotalCountEvent -= deviceJunk_CaptureScanFileTotalCountEvent;
            abstractDeviceJunk.CompleteEvent -= deviceJunk_CompleteEvent;
        }

        private void deviceJunk_CaptureProgressEvent(double progressVal)
        {
            // A child's progress is divided by three, matching the three children: a child value
            // of 60 is passed on as 20.
            NoticeProgressMessage(progressVal / 3);
        }

        private void deviceJunk_CaptureMessageEvent(string messageTips)
        {
            NoticeTipMessage(messageTips);
        }

        private void deviceJunk_CaptureFileCountSizeEvent(int fileCount, int suspectCount, long fileSize)
        {
            // Each report is added to running totals: reports of 2 files/100 bytes, then 3
            // files/50 bytes, pass on 5 files and 150 bytes. FileTotalCount simply follows
            // FileCount, and the suspect count is always sent as 0.
            this.FileCount = this.FileCount + fileCount;
            this.FileSize = this.FileSize + fileSize;
            this.FileTotalCount = this.FileCount;

            NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);
        }

        private void deviceJunk_CleanFileCountSizeEvent(int fileCount, int suspectCount, long fileSize)
        {
            // During cleaning, the child's figures are forwarded unchanged and no totals are kept
            // here.
            NoticeFileCountAndSize(fileCount, 0, fileSize);
        }
        private void deviceJunk_CaptureScanFileTotalCountEvent(int fileTotalCount)// 文件总数
        {
            // The child's total argument is not used; the notice is raised without it.
            NoticeFileTotalCount();
        }

        /// <summary>
        /// 清理无效数据垃圾文件(iphone or ipad or ipodtouch)
        /// </summary>
        public override void CleanJunkFilesData()
        {
            foreach (KeyValuePair<string, AbstractDeviceJunk> kvp in _invalidDict)
            {
                abstractDeviceJunk = kvp.Value;
                abstractDeviceJunk.CaptureProgressEvent += deviceJunk_CaptureProgressEvent;
                abstractDeviceJunk.CaptureMessageEvent += deviceJunk_CaptureMessageEvent;
                // Cleaning attaches the pass-through count handler, so per-deletion figures go out
                // as the child reports them instead of being added to the scan totals.
                abstractDeviceJunk.CaptureFileCountSizeEvent += deviceJunk_CleanFileCountSizeEvent;
                abstractDeviceJunk.CaptureScanFileTotalCountEvent += deviceJunk_CaptureScanFileTotalCountEvent;
                abstractDeviceJunk.CompleteEvent += deviceJunk_CompleteEvent;
                abstractDeviceJunk.CleanJunkFilesData();
                if (abstractDeviceJunk.CleanFailedList != null
                    && abstractDeviceJunk.CleanFailedList.Count > 0)
                {
                    // The children's failures are gathered here, where the clean-fail log reads
                    // them.
                    CleanFailedList.AddRange(abstractDeviceJunk.CleanFailedList);
                }
            }
            NoticeCleanComplete();
        }

        /// <summary>
        ///  修改所有扫描的垃圾文件对象的复选框状态
        /// </summary>
        /// <param name="isChecked"></param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Null is treated as unchecked here, unlike MediaInvalidJunk, where null means
            // checked.
            bool bl = isChecked == null ? false : (bool)isChecked;
            foreach (KeyValuePair<string, AbstractDeviceJunk> kvp in _invalidDict)
            {
                AbstractDeviceJunk abstractJunk = kvp.Value;
                // Only the children's lists are walked. The merged ScanFileList holds the same
                // objects, so its entries change too.
                if (abstractJunk.ScanFileList != null && abstractJunk.ScanFileList.Count > 0)
                {
                    foreach (ScanFileInfo fileInfo in abstractJunk.ScanFileList)
                    {
                        fileInfo.IsCheck = bl;
                    }
                }
            }
        }
    }
}
