/*
 * Finds photos on a connected device that have edit records in its photo database, and removes the
 * originals, the edited renders or both when asked. ScanJunkFilesData gets the device version and
 * a local copy of the database from PhotoDBTool, collects the keys listed in the adjustment table,
 * then turns each matching asset row into a PhotoCleanData with paths, sizes and a thumbnail
 * directory. CleanJunkFilesData walks that list inside one SQLite transaction, deleting or queuing
 * device files and rewriting or deleting rows. The device handle, version and database path saved
 * by the scan are reused by the clean, so the scan must run first.
 */
namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    using IPhoneConnector;
    using PhoneCleanView.Model;
    using PhoneCleanView.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using ToolsHelper.SysLog;

    /// <summary>
    /// FilterPhotoJunkFiles
    /// </summary>
    public class FilterPhotoJunk : AbstractDeviceJunk
    {
        /// <summary>
        /// Device handle saved by ScanJunkFilesData and used by every later device call.
        /// CleanJunkFilesData and GetPhotoThumbnailData check it for null, so before a scan they
        /// return without doing any device work.
        /// </summary>
        private IPhone _iphone;
        /// <summary>
        /// Version number from PhotoDBTool.GetDeviceVersion. The reads and row updates choose their
        /// SQL by the thresholds 14, 8 and 7. The three delete helpers instead test for exactly 8
        /// to decide between the Mutations directory and the single edited file, so 8 and 9 take
        /// different file paths while sharing the same SQL.
        /// </summary>
        private int _version;

        /// <summary>
        /// PhotoBackup DB data path
        /// </summary>
        private DBPathModel _dbPathItem;

        /// <summary>
        /// DB数据库连接
        /// </summary>
        private SQLiteConnection _dbConnection;

        /// <summary>
        /// 编辑过的照片ID
        /// </summary>
        private List<int> editerPhotoIds = new List<int>();

        /// <summary>
        /// 扫描指定设备文件夹碎片
        /// </summary>
        /// <param name="iphone">The connection iphone.</param>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            // The handle is stored before the null test, so a call with null also clears it, and a
            // clean that follows then does nothing.
            this._iphone = iphone;
            if (this._iphone == null)
            {
                // Leaves without NoticeScanComplete, so listeners get no completion notice when
                // there is no device.
                return;
            }

            // PhotoDBTool supplies both the version used here and the database path read further
            // down.
            PhotoDBTool photoDBInstence = PhotoDBTool.CreateInstence();
            ////Get Device Version
            this._version = photoDBInstence.GetDeviceVersion(iphone);
            // Zero or a negative result counts as a failed lookup. It is logged and the scan ends
            // early, again without NoticeScanComplete and without creating or changing the result
            // lists.
            if (this._version <= 0)
            {
                LogMessager.WriteInfo("Filter photo get device version error. error:" + this._version);
                return;
            }

            // CheckSuspendThread is called once here and again for every row that either query
            // reads.
            this.CheckSuspendThread();
            ////初始化对象

            if (this.ScanFileList == null)
            {
                // Both lists are created only when they are null and are never cleared here, so a
                // second scan on the same object appends to the results of the first.
                this.ScanFileList = new List<ScanFileInfo>();
            }

            if (this.PhotoCleanDatas == null)
            {
                this.PhotoCleanDatas = new List<PhotoCleanData>();
            }

            // The model's LocalDBPath is the file OpenDBCon opens. The field keeps the model so
            // that CleanJunkFilesData can open the same local file again later.
            this._dbPathItem = photoDBInstence.GetPhotoDataBase(iphone);
            // When the file is missing or cannot be opened, nothing is read. The scan still ends
            // with an empty list, IsChecked set to false and the completion notice.
            if (this.OpenDBCon())
            {
                // QueryEditerPhoto must run first, because QueryPhotoDBData reads rows only when
                // editerPhotoIds has entries and keeps only the rows whose key is in it. An
                // exception in either query, for example from a path with no dot in the Substring
                // calls, is logged and stops the reading. Items already added stay in the lists.
                try
                {
                    ////读取数据
                    this.QueryEditerPhoto(this._version);

                    ////读取数据
                    this.QueryPhotoDBData(this._version);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("read filter photo exception:" + ex.Message);
                }

                // Placed after the try/catch so the connection is closed both after a full read
                // and after a logged failure.
                this.CloseDBCon();
            }

            // IsChecked is set to null rather than true when items were found, and to false when
            // the list is empty.
            if (this.PhotoCleanDatas != null && this.PhotoCleanDatas.Count > 0)
            {
                this.IsChecked = null;
            }
            else
            {
                this.IsChecked = false;
            }

            // Sent on every path that got past the device and version checks, whether or not
            // anything was found.
            this.NoticeScanComplete();
        }

        /// <summary>
        /// 清理指定设备上的碎片
        /// </summary>
        public override void CleanJunkFilesData()
        {
            // Relies on ScanJunkFilesData having stored a device. Without one this returns before
            // any logging and before NoticeCleanComplete.
            if (this._iphone == null)
            {
                return;
            }

            // The failure list is created only if it is null and is then appended to; nothing here
            // clears it between runs.
            if (this.CleanFailedList == null)
            {
                this.CleanFailedList = new List<CleanFailInfo>();
            }

            LogMessager.WriteInfo("----------------------Clean filter photo Start--------------------------");
            PhotoDBTool photoDBInstence = PhotoDBTool.CreateInstence();

            // When the scan found no items, nothing is opened or counted, but the completion log
            // line and NoticeCleanComplete still follow.
            if (this.PhotoCleanDatas != null && this.PhotoCleanDatas.Count() > 0)
            {
                // CurrCount is reset to zero here, while TotalCount is only ever added to below,
                // so it keeps any value it already held.
                this.CurrCount = 0;
                // Both Where queries are lazy, so each Count() call and each null test walks
                // PhotoCleanDatas again. The results are never null; an empty selection simply has
                // a count of 0.
                var sourcePictures = this.PhotoCleanDatas.Where(p => p.IsSourceCheck);
                LogMessager.WriteInfo("FilterSourcePhotos selected count:" + sourcePictures.Count().ToString());

                var thmDirectorys = this.PhotoCleanDatas.Where(p => p.IsThumCheck);
                LogMessager.WriteInfo("FilterPhotos selected count:" + thmDirectorys.Count().ToString());
                // TotalCount counts checked boxes, not items, so an item with both boxes checked
                // adds 2. Example: 3 items where 2 have the source box and 2 have the thumbnail
                // box, with one item having both, add 2 + 2 = 4.
                if (sourcePictures != null && sourcePictures.Count() > 0)
                {
                    this.TotalCount += sourcePictures.Count();
                }

                if (thmDirectorys != null && thmDirectorys.Count() > 0)
                {
                    this.TotalCount += thmDirectorys.Count();
                }

                // The database is opened again from the path saved during the scan. If it cannot
                // be opened, no item is touched and no item goes on the failure list, though the
                // counts above were already added to TotalCount.
                if (this.OpenDBCon())
                {
                    try
                    {
                        // All selected items are processed in one transaction. The first exception
                        // stops the loop and takes back that item's own database changes; those of
                        // the items before it are kept, as their device files are already deleted.
                        using (SQLiteTransaction transaction = this._dbConnection.BeginTransaction())
                        {
                            // isSucess turns false only in the catch, just before the loop is
                            // left.
                            bool isSucess = true;
                            // The loop walks every scanned item, not only the checked ones. An
                            // item with neither box checked gets a savepoint and then passes
                            // through with no device or database change.
                            foreach (var item in this.PhotoCleanDatas)
                            {
                                // Once IsSkip is set, each remaining item goes to the failure list
                                // with the skip reason and CleanFailCount grows by one, with no
                                // device or database work for it.
                                if (this.IsSkip || !isSucess)
                                {
                                    this.CleanFailCount++;
                                    CleanFailInfo fail = new CleanFailInfo();
                                    fail.FileName = item.FileName;
                                    fail.FileSize = item.FileSize;
                                    fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");
                                    this.CleanFailedList.Add(fail);
                                    continue;
                                }

                                // A named savepoint inside the open transaction marks where this
                                // item's changes begin, so the catch can undo only them. SQLite
                                // allows the same name to be reused, and ROLLBACK TO goes back to
                                // the most recent savepoint of that name. The savepoints are never
                                // released, so they stay open until the commit.
                                using (SQLiteCommand savepoint = new SQLiteCommand("SAVEPOINT FilterPhotoItem", this._dbConnection))
                                {
                                    savepoint.ExecuteNonQuery();
                                }

                                try
                                {
                                    // With both boxes checked, DeleteAllFileterPhoto removes the
                                    // original and the edited data and deletes the photo's rows.
                                    // With only one box checked, each choice is handled on its own
                                    // and the rows are updated rather than deleted.
                                    if (item.IsSourceCheck && item.IsThumCheck)
                                    {
                                        ////源文件和缩略图都勾选
                                        this.DeleteAllFileterPhoto(item);
                                    }
                                    else
                                    {
                                        ////单独处理源文件
                                        if (item.IsSourceCheck)
                                        {
                                            // Source box only: DeleteOriginalPhoto passes the
                                            // edited render and the original path to PhotoDBTool
                                            // and rewrites the attributes row with the render's
                                            // size and dimensions.
                                            this.DeleteOriginalPhoto(item);
                                        }

                                        ////单独删除缩略图
                                        if (item.IsThumCheck)
                                        {
                                            // Thumbnail box only: DeleteEditerPhoto removes the
                                            // edit data, rebuilds the thumbnails from the original
                                            // file when the version is 7 or above, and clears the
                                            // edit markers in the rows.
                                            this.DeleteEditerPhoto(item);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    isSucess = false;
                                    // ROLLBACK TO undoes every database change made since this
                                    // item's savepoint. That includes triggers dropped by
                                    // UpdateAllPhotoSqlite, because DDL is part of the transaction
                                    // in SQLite. Device files that the helper had already deleted
                                    // are not brought back.
                                    using (SQLiteCommand rollbackItem = new SQLiteCommand("ROLLBACK TO FilterPhotoItem", this._dbConnection))
                                    {
                                        rollbackItem.ExecuteNonQuery();
                                    }

                                    ////更新列表状态
                                    this.CleanFailCount++;

                                    // The failure entry carries the item's original FileSize,
                                    // whichever file the exception came from.
                                    CleanFailInfo fail = new CleanFailInfo();
                                    fail.FileName = item.FileName;
                                    fail.FileSize = item.FileSize;
                                    fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                                    this.CleanFailedList.Add(fail);
                                    LogMessager.WriteInfo("Change filter photo exception:" + ex.Message);
                                    // The loop is left here; the items cleaned before this one are
                                    // still committed below.
                                    break;
                                }
                            }

                            // If Commit itself throws, the outer catch logs the error, and
                            // disposing the transaction in the using block rolls back everything
                            // that was not committed.
                            transaction.Commit();

                            transaction.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from BeginTransaction, the savepoint or rollback commands,
                        // the failure handling or Commit end up here. They are only logged, and no
                        // failure entry is added for them.
                        LogMessager.WriteInfo("clean filter photo exception:" + ex.Message);
                    }

                    // Called after the catch so that CloseDBCon, with its WAL and SHM handling,
                    // runs whether or not the batch failed.
                    this.CloseDBCon();
                }
            }

            LogMessager.WriteInfo("----------------------Clean filter photo complete--------------------------");
            // Sent whenever a device was stored, including when there was nothing to clean or the
            // database could not be opened.
            this.NoticeCleanComplete();
        }

        /// <summary>
        ///  GetDefaultCleanSizeCount
        /// </summary>
        /// <param name="fileSize">file size</param>
        /// <param name="fileCount">file count</param>
        public void GetDefaultCleanSizeCount(ref long fileSize, ref int fileCount)
        {
            // Only items with the source box checked count. Thumbnail-only selections add nothing
            // to either the size or the count, and a null list gives 0 and 0.
            if (this.PhotoCleanDatas != null)
            {
                // FindAll returns an empty list, not null, when nothing matches, so with no source
                // box checked the result is 0 bytes and 0 files. Example: two source-checked items
                // of 1,000,000 and 500,000 bytes give fileSize 1,500,000 and fileCount 2.
                List<PhotoCleanData> tmpData = this.PhotoCleanDatas.FindAll(p => p.IsSourceCheck);
                if (tmpData != null)
                {
                    fileSize = tmpData.Sum(f => f.FileSize);
                    fileCount = tmpData.Count;
                }
                else
                {
                    fileSize = 0;
                    fileCount = 0;
                }
            }
            else
            {
                fileSize = 0;
                fileCount = 0;
            }
        }

        /// <summary>
        /// 查询照片数据库数据
        /// </summary>
        /// <param name="version">device version </param>
        private void QueryPhotoDBData(int version)
        {
            LogMessager.WriteInfo("--------------Query PhotoDB Datas---------------");
            using (SQLiteCommand command = new SQLiteCommand(this._dbConnection))
            {
                // There are three queries, chosen by version. Versions of 14 and above read
                // ZASSET, and versions 8 to 13 read ZGENERICASSET; both skip rows whose
                // ZTRASHEDSTATE is 1. Below 8 the query has no trashed-state, avalanche or subtype
                // columns. All three left-join the attributes row through ZADDITIONALATTRIBUTES,
                // require a directory and a file name, and leave out ZSAVEDASSETTYPE 256.
                if (version >= 14)
                {
                    command.CommandText = @"select b.Z_PK,b.ZASSET,ZAVALANCHEUUID,ZKINDSUBTYPE,ZKIND,ZTRASHEDSTATE,ZDATECREATED,ZMODIFICATIONDATE,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,a.ZAVALANCHEPICKTYPE,ZORIENTATION,ZORIGINALORIENTATION,a.ZHEIGHT,a.ZWIDTH, b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH FROM ZASSET as a left join ZADDITIONALASSETATTRIBUTES b ON a.ZADDITIONALATTRIBUTES=b.Z_PK where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZTRASHEDSTATE != 1 AND ZSAVEDASSETTYPE!=256";
                }
                else if (version >= 8)
                {
                    command.CommandText = @"select b.Z_PK,b.ZASSET,ZAVALANCHEUUID,ZKINDSUBTYPE,ZKIND,ZTRASHEDSTATE,ZDATECREATED,ZMODIFICATIONDATE,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,a.ZAVALANCHEPICKTYPE,ZORIENTATION,ZORIGINALORIENTATION,a.ZHEIGHT,a.ZWIDTH, b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH FROM ZGENERICASSET as a left join ZADDITIONALASSETATTRIBUTES b ON a.ZADDITIONALATTRIBUTES=b.Z_PK where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZTRASHEDSTATE != 1 AND ZSAVEDASSETTYPE!=256";
                }
                else
                {
                    command.CommandText = @"select b.Z_PK,b.ZASSET,ZKIND,ZDATECREATED,ZMODIFICATIONDATE,ZFILENAME,ZUUID,ZDIRECTORY,ZSAVEDASSETTYPE,ZORIENTATION,ZORIGINALORIENTATION,a.ZHEIGHT,a.ZWIDTH, b.ZORIGINALFILESIZE,b.ZORIGINALHEIGHT,b.ZORIGINALWIDTH FROM ZGENERICASSET as a left join ZADDITIONALASSETATTRIBUTES b ON a.ZADDITIONALATTRIBUTES=b.Z_PK where ZDIRECTORY IS NOT NULL AND ZFILENAME IS NOT NULL AND ZSAVEDASSETTYPE!=256";
                }

                // With no edited keys collected, the query is never executed, so nothing is listed
                // and no totals change.
                if (this.editerPhotoIds.Count > 0)
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            this.CheckSuspendThread();
                            if (this.IsSkip)
                            {
                                break;
                            }

                            int rowZPK = 0;
                            // Choice of match key: for version 8 and above it is the attributes
                            // row's Z_PK, the value that ZUNMANAGEDADJUSTMENT.ZASSETATTRIBUTES
                            // holds; below 8 it is the ZASSET column, matched against
                            // ZADJUSTMENT.ZASSET. A null key reads as 0.
                            if (version >= 8)
                            {
                                rowZPK = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                            }
                            else
                            {
                                rowZPK = reader["ZASSET"] != DBNull.Value ? Convert.ToInt32(reader["ZASSET"]) : 0;
                            }

                            // editerPhotoIds is a List, so each Contains call searches all the
                            // collected keys in turn, for every row the query returns.
                            if (this.editerPhotoIds.Contains(rowZPK))
                            {
                                string fileName = reader["ZFILENAME"] != DBNull.Value ? reader["ZFILENAME"].ToString() : string.Empty;
                                string file_Format = reader["ZDIRECTORY"] != DBNull.Value ? reader["ZDIRECTORY"].ToString() : string.Empty;
                                // Both parts are needed to build FilePath, so a row missing either
                                // one is skipped before anything is counted.
                                if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(file_Format))
                                {
                                    PhotoCleanData data = new PhotoCleanData();
                                    // Column 0 is b.Z_PK in all three queries, so Zpk is the
                                    // attributes key that the update and delete statements use as
                                    // Z_PK. Asset is the key of the asset row itself.
                                    data.Zpk = reader.GetInt32(0);
                                    data.FileName = fileName;
                                    data.Asset = reader["ZASSET"] != DBNull.Value ? Convert.ToInt32(reader["ZASSET"]) : 0;
                                    // ZORIENTATION is stored as OrientationEdit and
                                    // ZORIGINALORIENTATION as Orientation. Only Orientation is
                                    // tested later, against the value 6.
                                    data.OrientationEdit = reader["ZORIENTATION"] != DBNull.Value ? Convert.ToInt32(reader["ZORIENTATION"]) : 0;
                                    data.Orientation = reader["ZORIGINALORIENTATION"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALORIENTATION"]) : 0;
                                    data.OriginalHeigth = reader["ZORIGINALHEIGHT"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALHEIGHT"]) : 0;
                                    data.OriginalWidth = reader["ZORIGINALWIDTH"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALWIDTH"]) : 0;

                                    // FilePath is the directory, a slash and the file name,
                                    // relative to the device root. Example: directory dir/sub and
                                    // name IMG_0001.JPG give dir/sub/IMG_0001.JPG.
                                    data.FilePath = !string.IsNullOrEmpty(file_Format) ? file_Format + "/" + fileName : string.Empty;
                                    // FileSize is the original size taken from the attributes row,
                                    // or 0 when that is null. The running FileCount and FileSize
                                    // totals grow before the edited file has even been looked up.
                                    data.FileSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? Convert.ToInt64(reader["ZORIGINALFILESIZE"]) : 0;
                                    this.NoticeTipMessage(fileName);
                                    this.FileCount++;
                                    this.FileSize += data.FileSize;
                                    if (!string.IsNullOrEmpty(data.FilePath))
                                    {
                                        if (version >= 8)
                                        {
                                            // For version 8 and above the edited render path is
                                            // built from FilePath cut at its first dot. Example:
                                            // dir/sub/IMG_0001.JPG gives
                                            // PhotoData/Mutations/dir/sub/IMG_0001/Adjustments/FullSizeRender.jpg.
                                            // A dot earlier in the directory part would cut the
                                            // path there, and a path with no dot makes Substring
                                            // throw, which ends the whole read in the caller's
                                            // catch.
                                            data.EditerFilePath = "PhotoData/Mutations/" + data.FilePath.Substring(0, data.FilePath.IndexOf('.')) + "/Adjustments/FullSizeRender.jpg";
                                        }
                                        else
                                        {
                                            // Below version 8, the Metadata copy under the same
                                            // relative path is used when it exists. Otherwise the
                                            // path is cut at its first dot and .medium.JPG is
                                            // appended, for example
                                            // PhotoData/Metadata/dir/sub/IMG_0001.medium.JPG.
                                            string metaPath = "PhotoData/Metadata/" + data.FilePath;
                                            if (this._iphone.ItemExists(metaPath))
                                            {
                                                data.EditerFilePath = metaPath;
                                            }
                                            else
                                            {
                                                data.EditerFilePath = metaPath.Substring(0, metaPath.IndexOf('.')) + ".medium.JPG";
                                            }
                                        }

                                        // The size is read only when the chosen file exists on the
                                        // device; otherwise the fallback below is tried.
                                        if (this._iphone.ItemExists(data.EditerFilePath))
                                        {
                                            data.EditerFileSize = this._iphone.GetFileInfo(data.EditerFilePath).Size;
                                        }
                                        else
                                        {
                                            ////高质量文件不存在，再去查找低质量的满屏预览图文件
                                            data.EditerFilePath = "PhotoData/Mutations/" + data.FilePath.Substring(0, data.FilePath.IndexOf('.')) + "/Adjustments/SubstandardFullSizeRender.jpg";
                                            // The fallback uses the Mutations form for every
                                            // version, so a missing file below version 8 is also
                                            // replaced by the SubstandardFullSizeRender.jpg path.
                                            // If that file is missing too, EditerFilePath still
                                            // points at it and EditerFileSize is not set.
                                            if (this._iphone.ItemExists(data.EditerFilePath))
                                            {
                                                data.EditerFileSize = this._iphone.GetFileInfo(data.EditerFilePath).Size;
                                            }
                                        }

                                        // Only Orientation 6 reads the edited image to get its
                                        // width and height. For any other value both are set to 0,
                                        // and those zeros are what UpdateEditerPhotoSqlite later
                                        // writes as ZORIGINALHEIGHT and ZORIGINALWIDTH in a
                                        // source-only clean.
                                        if (data.Orientation == 6)
                                        {
                                            Image img = null;
                                            // The path is looked up even when no edited file was
                                            // found above. A null result leaves img null, so the
                                            // width and height are not set.
                                            IPhoneFileInfo photoFilePathFileInfo = this._iphone.GetFileInfo(data.EditerFilePath);
                                            if (photoFilePathFileInfo != null)
                                            {
                                                string photoPath = photoFilePathFileInfo.Path;
                                                if (this._iphone.ItemExists(photoPath))
                                                {
                                                    try
                                                    {
                                                        // The image is decoded straight from the device
                                                        // stream. A decoding error is logged and leaves img
                                                        // null, so the dimensions stay unset.
                                                        using (Stream outStreams = new IPhoneFile(this._iphone, photoPath, OpenMode.READ))
                                                        {
                                                            img = System.Drawing.Image.FromStream(outStreams);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        img = null;
                                                        LogMessager.WriteInfo("image from stream exception:" + ex.Message);
                                                    }
                                                }
                                            }

                                            if (img != null)
                                            {
                                                try
                                                {
                                                    data.EditerFileWidth = img.Width;
                                                    data.EditerFileHeight = img.Height;
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else
                                        {
                                            data.EditerFileWidth = 0;
                                            data.EditerFileHeight = 0;
                                        }

                                        // The thumbnail directory is named after the photo's full
                                        // relative path, extension included, for example
                                        // /PhotoData/Thumbnails/V2/dir/sub/IMG_0001.JPG. The path
                                        // of the first file listed in it is kept.
                                        string scanPath = "/PhotoData/Thumbnails/V2/" + data.FilePath;
                                        if (this._iphone.ItemExists(scanPath))
                                        {
                                            List<IPhoneFileInfo> list = this._iphone.GetItemsInDirectory(scanPath, DirectoryItems.SHOWFILE);
                                            if (list != null && list.Count > 0)
                                            {
                                                data.EditerThumImgDirectory = list.First().Path;
                                            }
                                        }

                                        // When there is no thumbnail directory, or it is empty,
                                        // the edited render path is used as the thumbnail source
                                        // instead.
                                        if (string.IsNullOrEmpty(data.EditerThumImgDirectory))
                                        {
                                            data.EditerThumImgDirectory = data.EditerFilePath;
                                        }

                                        // Each matching row adds one PhotoCleanData and one
                                        // ScanFileInfo. The ScanFileInfo shows the edited render's
                                        // path and size, while FileSize and the notices below use
                                        // the original's size.
                                        this.PhotoCleanDatas.Add(data);

                                        ScanFileInfo fileItem = new ScanFileInfo();
                                        fileItem.FileName = fileName;
                                        fileItem.FilePath = data.EditerFilePath;
                                        fileItem.FileSize = data.EditerFileSize;
                                        this.ScanFileList.Add(fileItem);

                                        // NoticeFileCountAndSize reports the running count and the
                                        // running total of original sizes, with 0 passed as the
                                        // middle argument.
                                        this.FileTotalCount++;
                                        this.NoticeFileTotalCount();
                                        ////通知扫描数量
                                        this.NoticeFileCountAndSize(this.FileCount, 0, this.FileSize);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            LogMessager.WriteInfo("--------------Query PhotoDB Datas End---------------");
        }

        /// <summary>
        /// 查询编辑的照片
        /// </summary>
        /// <param name="version">device version</param>
        private void QueryEditerPhoto(int version)
        {
            LogMessager.WriteInfo("--------------Query EditerPhoto Datas---------------");
            using (SQLiteCommand command = new SQLiteCommand(this._dbConnection))
            {
                // For version 8 and above, ZASSETATTRIBUTES is read from ZUNMANAGEDADJUSTMENT; for
                // earlier versions, ZASSET is read from ZADJUSTMENT. These are the keys that
                // QueryPhotoDBData later matches against.
                if (version >= 8)
                {
                    command.CommandText = "select ZASSETATTRIBUTES from ZUNMANAGEDADJUSTMENT";
                }
                else
                {
                    command.CommandText = "select ZASSET from ZADJUSTMENT";
                }

                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        this.CheckSuspendThread();
                        // Stopping on IsSkip leaves the key list incomplete, so photos whose keys
                        // were not read yet are not matched later.
                        if (this.IsSkip)
                        {
                            break;
                        }

                        int rowZPK = 0;
                        if (version >= 8)
                        {
                            // A null key is stored as 0 rather than skipped, and repeated keys are
                            // stored again. The list is never cleared, so keys from an earlier
                            // scan on the same object stay in it.
                            rowZPK = reader["ZASSETATTRIBUTES"] != DBNull.Value ? Convert.ToInt32(reader["ZASSETATTRIBUTES"]) : 0;
                        }
                        else
                        {
                            rowZPK = reader["ZASSET"] != DBNull.Value ? Convert.ToInt32(reader["ZASSET"]) : 0;
                        }

                        this.editerPhotoIds.Add(rowZPK);
                    }
                }
            }
        }

        /// <summary>
        ///  delete all filter photo (source and edit picture)
        /// </summary>
        /// <param name="photoEntity">picture entity</param>
        private void DeleteAllFileterPhoto(PhotoCleanData photoEntity)
        {
            // Handles items with both boxes checked: it removes the original file and the edited
            // data from the device, then deletes the photo's rows.
            PhotoDBTool photoDBInstence = PhotoDBTool.CreateInstence();
            string originalScanPath_jpg = photoEntity.FilePath;

            // The original's path is recorded with AddRemovePhotoPath before DeleteFile is called,
            // so the record exists before the delete is attempted.
            if (this._iphone.ItemExists(photoEntity.FilePath))
            {
                photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", photoEntity.FilePath);
                this._iphone.DeleteFile(photoEntity.FilePath);
            }
            else
            {
                ////更新列表状态
                this.CleanFailCount++;

                // A missing original becomes a NotExist failure entry, but the method goes on with
                // the edited data and the database rows.
                CleanFailInfo fail = new CleanFailInfo();
                fail.FileName = photoEntity.FileName;
                fail.FileSize = photoEntity.FileSize;
                fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                this.CleanFailedList.Add(fail);
                LogMessager.WriteInfo(string.Format("{0} does not exist!", photoEntity.FilePath));
            }

            // When the version is exactly 8, the whole Mutations directory for the photo is
            // deleted, with its path built from FilePath cut at its first dot. Any other version
            // deletes only EditerFilePath. In both cases the delete comes before the record, the
            // opposite order to the original file above.
            if (this._version == 8)
            {
                if (!string.IsNullOrEmpty(originalScanPath_jpg))
                {
                    string key = "PhotoData/Mutations/" + originalScanPath_jpg.Substring(0, photoEntity.FilePath.IndexOf('.'));
                    if (this._iphone.IsDirectory(key))
                    {
                        this._iphone.DeleteItem(key);
                        photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", key);
                    }
                }
            }
            else
            {
                // When the edited file is missing as well, a second NotExist entry is added. One
                // item can then appear twice in CleanFailedList and raise CleanFailCount by 2.
                if (this._iphone.ItemExists(photoEntity.EditerFilePath))
                {
                    this._iphone.DeleteFile(photoEntity.EditerFilePath);
                    photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", photoEntity.EditerFilePath);
                }
                else
                {
                    ////更新列表状态
                    this.CleanFailCount++;

                    CleanFailInfo fail = new CleanFailInfo();
                    fail.FileName = photoEntity.FileName;
                    fail.FileSize = photoEntity.FileSize;
                    fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                    this.CleanFailedList.Add(fail);
                    LogMessager.WriteInfo(string.Format("{0} does not exist!", photoEntity.FilePath));
                }
            }

            ////更新进度信息
            this.NoticeFileCountAndSize(1, 0, photoEntity.FileSize + photoEntity.EditerFileSize);
            // Progress is reported with the original and edited sizes added together.
            // UpdateAllPhotoSqlite runs last, and if it throws, the exception reaches the per-item
            // catch in CleanJunkFilesData.
            this.UpdateAllPhotoSqlite(photoEntity);
        }

        /// <summary>
        /// delete original Photo
        /// </summary>
        /// <param name="photoEntity">photo entity</param>
        private void DeleteOriginalPhoto(PhotoCleanData photoEntity)
        {
            bool isSucess = true;
            PhotoDBTool photoDBInstence = PhotoDBTool.CreateInstence();
            // No device file is deleted in this method. The edited render path and the original
            // path are passed, in that order, to AddMovePhotoPath, and the remaining steps only
            // record paths with AddRemovePhotoPath.
            string originalFilePath = photoEntity.FilePath;

            ////高清图不存在,且编辑图存在时
            if (string.IsNullOrEmpty(originalFilePath) && !string.IsNullOrEmpty(photoEntity.EditerFilePath) && this._iphone.ItemExists(photoEntity.EditerFilePath))
            {
                isSucess = true;
            }

            if (isSucess)
            {
                ////更新进度信息
                this.NoticeFileCountAndSize(1, 0, photoEntity.FileSize);
                ////移动到回收站
                photoDBInstence.AddMovePhotoPath(this._iphone, "FilterPhoto", photoEntity.EditerFilePath, photoEntity.FilePath);
                isSucess = true;
            }
            else
            {
                ////更新进度信息
                this.CleanFailCount++;

                CleanFailInfo fail = new CleanFailInfo();
                fail.FileName = photoEntity.FileName;
                fail.FileSize = photoEntity.FileSize;
                fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                this.CleanFailedList.Add(fail);
            }

            if (isSucess)
            {
                // When the version is exactly 8, the photo's Mutations directory is recorded with
                // AddRemovePhotoPath but not deleted here. For other versions the edited file is
                // recorded the same way, or a NotExist failure is added when it is missing.
                if (this._version == 8)
                {
                    if (!string.IsNullOrEmpty(originalFilePath))
                    {
                        string key = "PhotoData/Mutations/" + originalFilePath.Substring(0, originalFilePath.IndexOf('.'));
                        if (this._iphone.IsDirectory(key))
                        {
                            photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", key);
                        }
                    }
                }
                else
                {
                    ////移动到回收站
                    if (this._iphone.ItemExists(photoEntity.EditerFilePath))
                    {
                        photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", photoEntity.EditerFilePath);
                    }
                    else
                    {
                        ////更新进度信息
                        this.CleanFailCount++;

                        CleanFailInfo fail = new CleanFailInfo();
                        fail.FileName = photoEntity.FileName;
                        fail.FileSize = photoEntity.FileSize;
                        fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                        this.CleanFailedList.Add(fail);
                    }
                }

                // ismode true makes UpdateEditerPhotoSqlite write the edited render's size and
                // dimensions into the original-size columns and clear the embedded-thumbnail
                // columns.
                this.UpdateEditerPhotoSqlite(photoEntity, true);
            }
        }

        /// <summary>
        ///  delete picture edit
        /// </summary>
        /// <param name="photoEntity">picture entity</param>
        private void DeleteEditerPhoto(PhotoCleanData photoEntity)
        {
            PhotoDBTool photoDBInstence = PhotoDBTool.CreateInstence();
            // When the version is exactly 8, the photo's Mutations directory is deleted. Example:
            // dir/sub/IMG_0001.JPG gives PhotoData/Mutations/dir/sub/IMG_0001, the folder that
            // holds the Adjustments files the scan looked at. Other versions delete
            // EditerFilePath, or record a NotExist failure when it is missing.
            if (this._version == 8)
            {
                string key = "PhotoData/Mutations/" + photoEntity.FilePath.Substring(0, photoEntity.FilePath.IndexOf('.'));
                if (this._iphone.IsDirectory(key))
                {
                    this._iphone.DeleteItem(key);
                    photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", key);
                }
            }
            else
            {
                if (this._iphone.ItemExists(photoEntity.EditerFilePath))
                {
                    this._iphone.DeleteFile(photoEntity.EditerFilePath);
                    photoDBInstence.AddRemovePhotoPath(this._iphone, "FilterPhoto", photoEntity.EditerFilePath);
                }
                else
                {
                    ////更新进度信息
                    this.CleanFailCount++;

                    CleanFailInfo fail = new CleanFailInfo();
                    fail.FileName = photoEntity.FileName;
                    fail.FileSize = photoEntity.FileSize;
                    fail.FailReson = LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                    this.CleanFailedList.Add(fail);
                }
            }

            ////更新进度信息
            this.NoticeFileCountAndSize(1, 0, photoEntity.FileSize);
            // From version 7 on, when the photo has a thumbnail directory, a new square thumbnail
            // is built from the original file and written over the thumbnails in that directory.
            // GetPhotoThumbnailData returns null when the file cannot be read or decoded, and that
            // null is passed on unchanged.
            if (this._version >= 7)
            {
                //// 替换缩略图
                string scanPath = "/PhotoData/Thumbnails/V2/" + photoEntity.FilePath;
                if (this._iphone.IsDirectory(scanPath))
                {
                    string key = photoEntity.FilePath;
                    byte[] Thumbnail_Data = this.GetPhotoThumbnailData(key);

                    ////替换已经生成的缩略图
                    this.ReplaceThumbnialImage(scanPath, Thumbnail_Data);
                }
            }

            // ismode false clears only the edit markers and leaves the original-size columns as
            // they are, since the original file stays on the device.
            this.UpdateEditerPhotoSqlite(photoEntity, false);
        }

        /// <summary>
        /// 已经生成缩略图时未能通过删除MediaBackup.sqlite里的条目和目录来使缩略图失效，所以用这种方式覆盖已经生成的缩略图，使缩略图失效
        /// </summary>
        /// <param name="scanPath">缩略图路径</param>
        /// <param name="thumbnailByte">缩略图数据</param>
        private void ReplaceThumbnialImage(string scanPath, byte[] thumbnailByte)
        {
            PhotoDBTool photodbTool = PhotoDBTool.CreateInstence();
            // The directory is walked through a native handle. GetDirectoryBuffer gives the first
            // entry name, and ReadBuffer gives each next one until it returns null.
            string fullDirectorys = this._iphone.GetFullPath(scanPath);
            IntPtr handle = this._iphone.GetDirectoryHandle(fullDirectorys);
            // A zero handle means the directory could not be opened, so only a log line is written
            // and no thumbnail is replaced.
            if (handle != IntPtr.Zero)
            {
                try
                {
                    string thumbnailFilePath = string.Empty;
                    string directoryBuffer = this._iphone.GetDirectoryBuffer(fullDirectorys, handle);
                    if (!string.IsNullOrEmpty(directoryBuffer))
                    {
                        while (directoryBuffer != null)
                        {
                            // The . and .. entries are skipped. IsSkip ends the walk early, and
                            // the code then falls through to the default file name below.
                            if (directoryBuffer != "." && directoryBuffer != "..")
                            {
                                if (this.IsSkip)
                                {
                                    break;
                                }

                                IPhoneFileInfo photoFileInfo = this._iphone.GetItemsInDirectoryInfo(fullDirectorys, handle, directoryBuffer);
                                // Only regular files with a .jpg extension qualify; the extension
                                // is lowered first, so .JPG matches as well.
                                if (photoFileInfo.Type == FileType.REGULAR_FILE && Path.GetExtension(photoFileInfo.Path).ToLower().Equals(".jpg"))
                                {
                                    // The first qualifying file that exists becomes the target and
                                    // ends the walk. A listed file that does not exist is passed
                                    // straight away, together with the new bytes, to
                                    // AddMovePhotoPath.
                                    if (this._iphone.ItemExists(photoFileInfo.Path))
                                    {
                                        thumbnailFilePath = photoFileInfo.Path;
                                        break;
                                    }
                                    else
                                    {
                                        ////add back
                                        photodbTool.AddMovePhotoPath(this._iphone, "FilterPhoto", thumbnailByte, photoFileInfo.Path);
                                    }
                                }
                            }

                            directoryBuffer = this._iphone.ReadBuffer(handle, directoryBuffer, fullDirectorys);
                        }
                    }

                    ////结束查找
                    this._iphone.CloseDirectory(handle);
                    if (string.IsNullOrEmpty(thumbnailFilePath))
                    {
                        // With no existing .jpg found, 5003.JPG inside the directory becomes the
                        // target name.
                        thumbnailFilePath = Path.Combine(fullDirectorys, "5003.JPG");
                    }

                    if (!string.IsNullOrEmpty(thumbnailFilePath))
                    {
                        // AddMovePhotoPath receives the new JPEG bytes and the chosen target path
                        // under the same FilterPhoto tag used by the other file operations.
                        photodbTool.AddMovePhotoPath(this._iphone, "FilterPhoto", thumbnailByte, thumbnailFilePath);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                }
            }
            else
            {
                LogMessager.WriteInfo("Path does not exist!");
            }
        }

        /// <summary>
        /// 读取照片缩略图数据
        /// </summary>
        /// <param name="photoThumbnailPath">缩略图路径</param>
        /// <returns>byte</returns>
        public byte[] GetPhotoThumbnailData(string photoThumbnailPath)
        {
            // Returns null when there is no device, when the path does not exist, when the file is
            // empty, or when it cannot be decoded. Otherwise it returns the cropped JPEG bytes
            // from GetThumbnailDataFromStream.
            byte[] data = null;
            if (this._iphone != null)
            {
                IPhoneFileInfo photoFilePathFileInfo = null;
                try
                {
                    ////get total page
                    if (this._iphone.ItemExists(photoThumbnailPath))
                    {
                        // The path is looked up through GetFileInfo, and the Path it reports is
                        // the one that is checked and read below.
                        photoFilePathFileInfo = this._iphone.GetFileInfo(photoThumbnailPath);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("ReadSingleThumbnailsDirectory:GetItemsInDirectory Error. Exception:" + ex.Message);
                }

                if (photoFilePathFileInfo != null)
                {
                    string photoPath = photoFilePathFileInfo.Path;
                    if (this._iphone.ItemExists(photoPath))
                    {
                        try
                        {
                            using (Stream outStreams = new IPhoneConnector.IPhoneFile(this._iphone, photoPath, IPhoneConnector.OpenMode.READ))
                            {
                                if (outStreams != null && outStreams.Length > 0)
                                {
                                    // The buffer is sized to the whole file. The loop keeps
                                    // calling Read because a single Read may return fewer bytes
                                    // than requested, and it stops once the buffer is full or Read
                                    // returns 0. If the stream ends early, the rest of the buffer
                                    // stays zero.
                                    byte[] buffer = new byte[outStreams.Length];
                                    ////读取文件
                                    int totalRead = 0;
                                    int bytesRead;
                                    while (totalRead < buffer.Length && (bytesRead = outStreams.Read(buffer, totalRead, buffer.Length - totalRead)) > 0)
                                    {
                                        totalRead += bytesRead;
                                    }
                                    // The same bytes go in twice: as a stream, used to measure the
                                    // image, and as an array, used to decode it again at the
                                    // reduced size.
                                    using (MemoryStream ms = new MemoryStream(buffer))
                                    {
                                        data = this.GetThumbnailDataFromStream(ms, buffer);
                                    }

                                    buffer = null;
                                }
                            }
                        }
                        catch (IOException ex)
                        {
                            // Only IOException is caught here. Other exception types raised while
                            // reading go up to DeleteEditerPhoto and then to the per-item catch in
                            // the clean loop.
                            LogMessager.WriteInfo("read device photo error" + ex.ToString());
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("device photo thumbnail not exist!" + photoPath);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// 读取图片流.如果图片大于256*342则压缩.最好是压缩的分辨率和缩略图的原图分辨率一致.否则会出现改变缩略图大小的问题.
        /// </summary>
        /// <param name="fs">stream</param>
        /// <param name="buffer">文件数据</param>
        /// <returns>byte</returns>
        private byte[] GetThumbnailDataFromStream(Stream fs, byte[] buffer)
        {
            byte[] pixelData = null;
            Image sourceImg = null;
            try
            {
                // System.Drawing decodes the image only to learn its width and height, and the
                // image is disposed right after.
                sourceImg = Image.FromStream(fs);
            }
            catch
            {
                sourceImg = null;
            }

            if (sourceImg == null)
            {
                // When the data is not a readable image, the stream passed in is closed and null
                // is returned.
                fs.Close();

                return null;
            }

            double imgWidth = sourceImg.Width; //// 原图宽度
            double imgHeight = sourceImg.Height; //// 原图高度
            sourceImg.Dispose();
            sourceImg = null;

            BitmapImage converImage = new BitmapImage();
            using (MemoryStream mkmStream = new MemoryStream(buffer))
            {
                converImage.BeginInit();
                converImage.StreamSource = mkmStream;
                // Landscape images wider than 256 are decoded 256 wide. Portrait and square images
                // taller than 342 are decoded 342 high. The aspect ratio is kept, and smaller
                // images keep their size. Example: 1024 by 768 gives 256 by 192, since 768 × 256 /
                // 1024 = 192. 768 by 1024 gives 256 by 342, since 768 × 342 / 1024 = 256.5, which
                // is truncated. 500 by 500 gives 342 by 342.
                if (imgWidth > imgHeight)
                {
                    if (imgWidth > 256)
                    {
                        converImage.DecodePixelWidth = 256;
                        converImage.DecodePixelHeight = (int)(imgHeight * (256 / imgWidth));
                    }
                }
                else if (imgHeight > 342)
                {
                    converImage.DecodePixelHeight = 342;
                    converImage.DecodePixelWidth = (int)(imgWidth * (342 / imgHeight));
                }

                converImage.EndInit();

                // ConvertThumbnailImage is called inside the using block, while the MemoryStream
                // that feeds the BitmapImage is still open.
                pixelData = this.ConvertThumbnailImage(converImage);
            }

            // A full garbage collection is forced after every thumbnail is built.
            GC.Collect();
            return pixelData;
        }

        /// <summary>
        /// 将图片裁剪成正方形，为适应设备的Photos.app的缩略图显示方式
        /// </summary>
        /// <param name="sourceBitmap">缩略图大小</param>
        /// <returns>byte[]</returns>
        private byte[] ConvertThumbnailImage(BitmapImage sourceBitmap)
        {
            Int32Rect rect = new Int32Rect();
            int stride;
            byte[] pixelData;
            byte[] newPixelData = null;
            // The centred square whose side equals the shorter side is cut out. Example: 256 by
            // 192 gives X = (256 − 192) / 2 = 32 and a 192 by 192 square. The division is done on
            // integers before the conversion to double, so an odd difference such as 257 − 192 =
            // 65 gives 32 and leaves the extra column on the right.
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                double witdh = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                rect.X = Convert.ToInt32(witdh);
                rect.Y = 0;
                rect.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                rect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                double heigth = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                rect.X = 0;
                rect.Y = Convert.ToInt32(heigth);
                rect.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                rect.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }

            PixelFormat format = sourceBitmap.Format;
            // Stride is the number of bytes in one row of the cut rectangle, BitsPerPixel × width
            // / 8. Example: 32 × 192 / 8 = 768, so the buffer holds 192 × 768 = 147,456 bytes.
            stride = format.BitsPerPixel * (rect.Width) / 8;

            pixelData = new byte[rect.Height * stride];
            try
            {
                sourceBitmap.CopyPixels(rect, pixelData, stride, 0);

                if (pixelData == null || stride == 0)
                {
                    return null;
                }

                // The copied bytes are labelled Bgra32 at 96 DPI whatever the source format was,
                // and are then encoded again as a single JPEG frame.
                BitmapSource bitmap = BitmapSource.Create(rect.Width, rect.Height, 96, 96, PixelFormats.Bgra32, null, pixelData, stride);

                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));

                using (MemoryStream fileStream = new MemoryStream())
                {
                    encoder.Save(fileStream);
                    newPixelData = fileStream.ToArray();
                }

                bitmap = null;
                encoder = null;
                sourceBitmap = null;
            }
            catch (Exception ex)
            {
                // Any failure while copying, creating or encoding is logged and yields null.
                LogMessager.WriteInfo("get photo data error:" + ex.ToString());
                newPixelData = null;
            }

            return newPixelData;
        }

        /// <summary>
        ///  更新照片数据库
        /// </summary>
        /// <param name="photoEntity">photo entity</param>
        private void UpdateAllPhotoSqlite(PhotoCleanData photoEntity)
        {
            // Removes the asset row, its extra attributes row and its unmanaged-adjustment row for
            // one photo. It runs inside the caller's transaction, which keeps these deletes when a
            // later item in the batch fails and takes them back when this item fails.
            int count = 0;
            // The first statement on the shared command sets the journal mode to WAL. The same
            // command object then carries the trigger SQL and every delete below, and each
            // AddWithValue adds to its parameter collection.
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA journal_mode=WAL", this._dbConnection))
            {
                command.ExecuteNonQuery();
                // Version 14 and above drops 14 triggers: the seven ZDETECTEDFACE visibility
                // triggers in their ZASSET form and the seven ZPERSON face-count triggers. It then
                // runs the three deletes, and finally recreates each trigger whose drop did not
                // return -1.
                if (this._version >= 14)
                {
                    ////消除触发器对删除照片的影响
                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT
                    int a1 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(command, true);

                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT
                    int a2 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT
                    int a3 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(command, true);

                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT
                    int a4 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT
                    int a5 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL
                    int a6 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, true);

                    ////影响ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT
                    int a7 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT
                    int a8 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT
                    int a9 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT
                    int a10 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT
                    int a11 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT
                    int a12 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT
                    int a13 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, true);

                    ////影响ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT
                    int a14 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, true);

                    // The attribute row is keyed by the Zpk value and the asset row by the Asset value.
                    // Zpk is column 0 of the scan query, which is b.Z_PK.
                    string deleteSql = @"delete from ZADDITIONALASSETATTRIBUTES  WHERE Z_PK = @Z_PK";
                    command.CommandText = deleteSql;
                    command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                    // The count is only written to the log, so a delete that matches no rows is
                    // not treated as an error.
                    count = command.ExecuteNonQuery();
                    LogMessager.WriteInfo("delete 1:" + count.ToString());

                    string deleteSql2 = @"delete from ZASSET  WHERE Z_PK = @ZASSET_PK ";
                    command.CommandText = deleteSql2;
                    // The asset row is deleted while the dropped triggers are absent, so this
                    // delete does not change ZASSETVISIBLE in ZDETECTEDFACE or ZFACECOUNT in
                    // ZPERSON.
                    command.Parameters.AddWithValue("@ZASSET_PK", photoEntity.Asset);
                    count = command.ExecuteNonQuery();
                    LogMessager.WriteInfo("delete 2:" + count.ToString());

                    string unmanageradjustments = @"delete from ZUNMANAGEDADJUSTMENT where ZASSETATTRIBUTES = @ZASSETATTRIBUTES";
                    // The edit record keyed by the same Zpk is deleted last, and its row count is
                    // the value the "delete 3" log line reports once the triggers are back.
                    command.Parameters.AddWithValue("@ZASSETATTRIBUTES", photoEntity.Zpk);
                    command.CommandText = unmanageradjustments;
                    count = command.ExecuteNonQuery();
                    ////恢复触发器对删除照片的影响
                    if (a1 >= 0)
                    {
                        // Only triggers whose drop succeeded are recreated. A drop that threw, for
                        // example because the trigger does not exist, returned -1, and that
                        // trigger is left absent rather than created new.
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(command, false);
                    }

                    if (a2 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a3 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(command, false);
                    }

                    if (a4 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    if (a5 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    if (a6 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, false);
                    }

                    if (a7 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a8 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, false);
                    }

                    if (a9 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a10 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, false);
                    }

                    if (a11 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    if (a12 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a13 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, false);
                    }

                    if (a14 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    LogMessager.WriteInfo("delete 3:" + count.ToString());
                }
                else if (this._version >= 8)
                {
                    ////消除触发器对删除照片的影响
                    int a1 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, true);
                    // Versions 8 to 13 follow the same order of drop, delete and recreate. They
                    // use the ZGENERICASSET forms of the seven visibility triggers and the same
                    // seven ZPERSON triggers, and the asset row is deleted from ZGENERICASSET.
                    int a2 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, true);
                    int a3 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, true);
                    int a4 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, true);
                    int a5 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, true);
                    int a6 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, true);
                    int a7 = ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);
                    int a8 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, true);
                    int a9 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, true);
                    int a10 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, true);
                    int a11 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, true);
                    int a12 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, true);
                    int a13 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, true);
                    int a14 = ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, true);

                    string deleteSql = @"delete from ZADDITIONALASSETATTRIBUTES  WHERE Z_PK = @Z_PK";
                    command.CommandText = deleteSql;
                    command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                    count = command.ExecuteNonQuery();
                    LogMessager.WriteInfo("delete 1:" + count.ToString());

                    string deleteSql2 = @"delete from ZGENERICASSET  WHERE Z_PK = @ZASSET_PK ";
                    command.CommandText = deleteSql2;
                    command.Parameters.AddWithValue("@ZASSET_PK", photoEntity.Asset);
                    count = command.ExecuteNonQuery();
                    LogMessager.WriteInfo("delete 2:" + count.ToString());

                    string unmanageradjustments = @"delete from ZUNMANAGEDADJUSTMENT where ZASSETATTRIBUTES = @ZASSETATTRIBUTES";
                    command.Parameters.AddWithValue("@ZASSETATTRIBUTES", photoEntity.Zpk);
                    command.CommandText = unmanageradjustments;
                    count = command.ExecuteNonQuery();
                    ////恢复触发器对删除照片的影响
                    if (a1 >= 0)
                    {
                        // As in the branch above, only triggers whose drop returned a non-negative
                        // result are recreated, each with the helper called once more with
                        // isRemove false.
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(command, false);
                    }

                    if (a2 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a3 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(command, false);
                    }

                    if (a4 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    if (a5 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    if (a6 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(command, false);
                    }

                    if (a7 >= 0)
                    {
                        ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a8 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(command, false);
                    }

                    if (a9 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a10 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(command, false);
                    }

                    if (a11 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    if (a12 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(command, false);
                    }

                    if (a13 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(command, false);
                    }

                    if (a14 >= 0)
                    {
                        ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(command, false);
                    }

                    LogMessager.WriteInfo("delete 3:" + count.ToString());
                }
                else
                {
                    // Below version 8 no triggers are touched. Only the attributes row and the
                    // ZADJUSTMENT rows for the asset are deleted, and the ZGENERICASSET row itself
                    // is kept.
                    string deleteSql = @"delete from ZADDITIONALASSETATTRIBUTES  WHERE Z_PK =  @Z_PK";
                    command.CommandText = deleteSql;
                    command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                    count = command.ExecuteNonQuery();
                    LogMessager.WriteInfo("delete 1-1:" + count.ToString());

                    string delAdjustment = @"delete from ZADJUSTMENT where ZASSET = @ZASSET";
                    // ZADJUSTMENT is keyed by Asset, not Zpk, which matches the column
                    // QueryEditerPhoto reads below version 8.
                    command.Parameters.AddWithValue("@ZASSET", photoEntity.Asset);
                    command.CommandText = delAdjustment;
                    count = command.ExecuteNonQuery();
                    LogMessager.WriteInfo("delete 1-2:" + count.ToString());
                }
            }
        }

        /// <summary>
        /// 更新DB文件中数据
        /// </summary>
        /// <param name="photoEntity">照片数据</param>
        /// <param name="ismode">是否为mode</param>
        private void UpdateEditerPhotoSqlite(PhotoCleanData photoEntity, bool ismode)
        {
            using (SQLiteCommand command = new SQLiteCommand("PRAGMA journal_mode=WAL", this._dbConnection))
            {
                command.ExecuteNonQuery();
                if (this._version >= 14)
                {
                    if (ismode)
                    {
                        // ismode true, used for a source-only clean, also clears the
                        // embedded-thumbnail columns and sets ZORIGINALFILESIZE, ZORIGINALHEIGHT
                        // and ZORIGINALWIDTH to the edited render's values. Example: a
                        // 2,400,000-byte render with Orientation 6, read as 3024 by 4032, writes
                        // those three numbers. With any other orientation, 0 is written for height
                        // and width.
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZUNMANAGEDADJUSTMENT = NULL, ZEDITORBUNDLEID = NULL, ZEMBEDDEDTHUMBNAILHEIGHT = NULL, ZEMBEDDEDTHUMBNAILLENGTH = NULL, ZEMBEDDEDTHUMBNAILOFFSET = NULL, ZEMBEDDEDTHUMBNAILWIDTH = NULL, ZEXIFTIMESTAMPSTRING = NULL, ZORIGINALFILESIZE = @ZORIGINALFILESIZE, ZORIGINALHEIGHT =@ZORIGINALHEIGHT, ZORIGINALWIDTH =@ZORIGINALWIDTH WHERE Z_PK =@Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@ZORIGINALFILESIZE", photoEntity.EditerFileSize);
                        command.Parameters.AddWithValue("@ZORIGINALHEIGHT", photoEntity.EditerFileHeight);
                        command.Parameters.AddWithValue("@ZORIGINALWIDTH", photoEntity.EditerFileWidth);
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();

                        // ZHASADJUSTMENTS is cleared on the asset row that points to this
                        // attributes row through ZADDITIONALATTRIBUTES.
                        string updateGenericassetasset = @"update ZASSET set ZHASADJUSTMENTS = NULL WHERE ZADDITIONALATTRIBUTES = @ZADDITIONALATTRIBUTES ";
                        command.CommandText = updateGenericassetasset;
                        command.Parameters.AddWithValue("@ZADDITIONALATTRIBUTES", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        // ismode false, used for a thumbnail-only clean, clears only
                        // ZUNMANAGEDADJUSTMENT, ZEDITORBUNDLEID and ZEXIFTIMESTAMPSTRING and
                        // leaves the size columns alone.
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZUNMANAGEDADJUSTMENT = NULL, ZEDITORBUNDLEID = NULL, ZEXIFTIMESTAMPSTRING = NULL WHERE Z_PK = @Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();

                        string updateGenericassetasset = @"update ZASSET set ZHASADJUSTMENTS = NULL WHERE ZADDITIONALATTRIBUTES = @ZADDITIONALATTRIBUTES ";
                        command.CommandText = updateGenericassetasset;
                        command.Parameters.AddWithValue("@ZADDITIONALATTRIBUTES", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }

                    // In both modes the ZUNMANAGEDADJUSTMENT row for this attributes key is
                    // deleted. That is the row QueryEditerPhoto found the photo by, so a scan of
                    // the updated database no longer matches it.
                    string unmanageradjustments = @"delete from ZUNMANAGEDADJUSTMENT where ZASSETATTRIBUTES = @ZASSETATTRIBUTES";
                    command.Parameters.AddWithValue("@ZASSETATTRIBUTES", photoEntity.Zpk);
                    command.CommandText = unmanageradjustments;
                    command.ExecuteNonQuery();
                }
                else if (this._version >= 8)
                {
                    // Versions 8 to 13 run the same statements as the branch above, but against
                    // ZGENERICASSET instead of ZASSET.
                    if (ismode)
                    {
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZUNMANAGEDADJUSTMENT = NULL, ZEDITORBUNDLEID = NULL, ZEMBEDDEDTHUMBNAILHEIGHT = NULL, ZEMBEDDEDTHUMBNAILLENGTH = NULL, ZEMBEDDEDTHUMBNAILOFFSET = NULL, ZEMBEDDEDTHUMBNAILWIDTH = NULL, ZEXIFTIMESTAMPSTRING = NULL, ZORIGINALFILESIZE = @ZORIGINALFILESIZE, ZORIGINALHEIGHT =@ZORIGINALHEIGHT, ZORIGINALWIDTH =@ZORIGINALWIDTH WHERE Z_PK =@Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@ZORIGINALFILESIZE", photoEntity.EditerFileSize);
                        command.Parameters.AddWithValue("@ZORIGINALHEIGHT", photoEntity.EditerFileHeight);
                        command.Parameters.AddWithValue("@ZORIGINALWIDTH", photoEntity.EditerFileWidth);
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();

                        string updateGenericassetasset = @"update ZGENERICASSET set ZHASADJUSTMENTS = NULL WHERE ZADDITIONALATTRIBUTES = @ZADDITIONALATTRIBUTES ";
                        command.CommandText = updateGenericassetasset;
                        command.Parameters.AddWithValue("@ZADDITIONALATTRIBUTES", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZUNMANAGEDADJUSTMENT = NULL, ZEDITORBUNDLEID = NULL, ZEXIFTIMESTAMPSTRING = NULL WHERE Z_PK = @Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();

                        string updateGenericassetasset = @"update ZGENERICASSET set ZHASADJUSTMENTS = NULL WHERE ZADDITIONALATTRIBUTES = @ZADDITIONALATTRIBUTES ";
                        command.CommandText = updateGenericassetasset;
                        command.Parameters.AddWithValue("@ZADDITIONALATTRIBUTES", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }

                    string unmanageradjustments = @"delete from ZUNMANAGEDADJUSTMENT where ZASSETATTRIBUTES = @ZASSETATTRIBUTES";
                    command.Parameters.AddWithValue("@ZASSETATTRIBUTES", photoEntity.Zpk);
                    command.CommandText = unmanageradjustments;
                    command.ExecuteNonQuery();
                }
                else if (this._version >= 7 && this._version < 8)
                {
                    // Version 7 sets no ZUNMANAGEDADJUSTMENT column and updates no asset row. The
                    // edit record is deleted from ZADJUSTMENT by Asset, the key QueryEditerPhoto
                    // reads below version 8.
                    if (ismode)
                    {
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZEDITORBUNDLEID =NULL, ZEXIFTIMESTAMPSTRING = NULL, ZEMBEDDEDTHUMBNAILHEIGHT = NULL, ZEMBEDDEDTHUMBNAILLENGTH = NULL, ZEMBEDDEDTHUMBNAILOFFSET = NULL, ZEMBEDDEDTHUMBNAILWIDTH = NULL, ZORIGINALFILESIZE = @ZORIGINALFILESIZE, ZORIGINALHEIGHT =@ZORIGINALHEIGHT, ZORIGINALWIDTH =@ZORIGINALWIDTH WHERE Z_PK = @Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@ZORIGINALFILESIZE", photoEntity.EditerFileSize);
                        command.Parameters.AddWithValue("@ZORIGINALHEIGHT", photoEntity.EditerFileHeight);
                        command.Parameters.AddWithValue("@ZORIGINALWIDTH", photoEntity.EditerFileWidth);
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }
                    else
                    {
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZEDITORBUNDLEID =NULL, ZEXIFTIMESTAMPSTRING = NULL WHERE Z_PK = @Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }

                    string updateAdjustment = @"delete from ZADJUSTMENT where ZASSET = @ZASSET";
                    command.Parameters.AddWithValue("@ZASSET", photoEntity.Asset);
                    command.CommandText = updateAdjustment;
                    command.ExecuteNonQuery();
                }
                else
                {
                    // Below version 7, only a source-only clean changes the attributes row; a
                    // thumbnail-only clean just deletes the ZADJUSTMENT record.
                    if (ismode)
                    {
                        string updateAdditionalassetattributes = @"update ZADDITIONALASSETATTRIBUTES set ZEMBEDDEDTHUMBNAILHEIGHT = NULL, ZEMBEDDEDTHUMBNAILLENGTH = NULL, ZEMBEDDEDTHUMBNAILOFFSET = NULL, ZEMBEDDEDTHUMBNAILWIDTH = NULL, ZORIGINALFILESIZE = @ZORIGINALFILESIZE, ZORIGINALHEIGHT =@ZORIGINALHEIGHT, ZORIGINALWIDTH = @ZORIGINALWIDTH WHERE Z_PK =  @Z_PK";
                        command.CommandText = updateAdditionalassetattributes;
                        command.Parameters.AddWithValue("@ZORIGINALFILESIZE", photoEntity.EditerFileSize);
                        command.Parameters.AddWithValue("@ZORIGINALHEIGHT", photoEntity.EditerFileHeight);
                        command.Parameters.AddWithValue("@ZORIGINALWIDTH", photoEntity.EditerFileWidth);
                        command.Parameters.AddWithValue("@Z_PK", photoEntity.Zpk);
                        command.ExecuteNonQuery();
                    }

                    string delAdjustment = @"delete from ZADJUSTMENT where ZASSET = @ZASSET";
                    command.Parameters.AddWithValue("@ZASSET", photoEntity.Asset);
                    command.CommandText = delAdjustment;
                    command.ExecuteNonQuery();
                }
            }
        }

        ////************************************************照片数据库相关操作*****************************************************

        /// <summary>
        /// 打开数据库连接
        /// </summary>
        /// <returns>return true/false</returns>
        protected bool OpenDBCon()
        {
            bool returnValue = false;
            // Opens the local copy named by _dbPathItem.LocalDBPath. With no path model or an
            // empty path it returns false without writing a log line.
            string CustomSqlitePath = this._dbPathItem != null ? this._dbPathItem.LocalDBPath : string.Empty;
            if (string.IsNullOrEmpty(CustomSqlitePath))
            {
                return false;
            }

            // File.Exists checks the local disk, not the device.
            if (!File.Exists(CustomSqlitePath))
            {
                LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", CustomSqlitePath));
                return false;
            }

            try
            {
                // A new connection object replaces the field on each call. Both callers follow a
                // successful open with CloseDBCon.
                this._dbConnection = new SQLiteConnection("Data Source=" + CustomSqlitePath + ";Version=3;");
                this._dbConnection.Open();
                returnValue = true;
            }
            catch
            {
                LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + CustomSqlitePath);
                this._dbConnection.Dispose();
                this._dbConnection = null;
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        protected void CloseDBCon()
        {
            PhotoDBTool photoDBInstence = PhotoDBTool.CreateInstence();
            // The backup is requested before the connection is closed, and the restore runs after
            // the close with the model the backup returned. A null model skips the restore.
            DBPathModel dbPath = photoDBInstence.BackupSqliteWalShmFile(this._iphone);
            // With no open connection, only the backup and restore calls run.
            if (this._dbConnection != null)
            {
                this._dbConnection.Close();
                this._dbConnection.Dispose();
                this._dbConnection = null;
            }

            if (dbPath != null)
            {
                photoDBInstence.RestoreSqliteWalShmFile(dbPath);
            }
        }

        /// <summary>
        /// read photo thumbnail
        /// </summary>
        /// <param name="photoPath">The photo path.</param>
        /// <returns>return photo thumbnail</returns>
        public byte[] ReadPhotoThumbnial(string photoPath)
        {
            // A null or empty path returns null. Otherwise the work is done by ImageThumbnailTool
            // using the stored device, which is null until a scan has run.
            if (string.IsNullOrEmpty(photoPath))
            {
                return null;
            }

            return ImageThumbnailTool.GetPhotoThumbnailData(this._iphone, photoPath);
        }

        /// <summary>
        /// delete device ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            // Every trigger helper has the same shape. With isRemove true it drops the named
            // trigger; otherwise it recreates it from the SQL text given here. It returns
            // ExecuteNonQuery's result, or -1 when the statement threw, and the caller uses that
            // -1 to skip recreating a trigger it never dropped. The caller's command is passed in,
            // so its CommandText is overwritten each time.
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // After a ZASSET row is deleted whose trashed state, visibility state and hidden
                // flag are all 0, this trigger lowers ZASSETVISIBLE on that asset's ZDETECTEDFACE
                // rows by 1, not below 0, and then calls
                // NSCoreDataTriggerUpdateAffectedObjectValue for each such row.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_DELETE_DECREMENT AFTER DELETE ON ZASSET FOR EACH ROW WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The error is logged at error level with its stack trace instead of being thrown,
                // so the caller goes on with its deletes.
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// insert ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // After an insert into ZASSET with all three states at 0, this trigger adds 1 to
                // ZASSETVISIBLE for that asset's faces, treating null as 0.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_INSERT_INCREMENT AFTER INSERT ON ZASSET FOR EACH ROW WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // Fires when ZTRASHEDSTATE, ZVISIBILITYSTATE or ZHIDDEN changes on a ZASSET row
                // that had all three at 0, and lowers its faces' ZASSETVISIBLE by 1 with a floor
                // of 0.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // The counterpart of the decrement trigger: it fires when a row changes to all
                // three states at 0, and adds 1.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZASSET FOR EACH ROW WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // This trigger is defined on ZDETECTEDFACE, not ZASSET. When a face gets a new
                // ZASSET, its ZASSETVISIBLE is set to 1 or 0, depending on whether that asset has
                // all three states at 0.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZASSET to Null ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // When a face's ZASSET is set to null, its ZASSETVISIBLE becomes 0.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// insert ZDETECTEDFACE ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // On a new face row, ZASSETVISIBLE is computed from its asset in the same way as
                // in the reassignment trigger.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// delete ZGENERICASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // The ZGENERICASSET form of the ZASSET delete trigger, used for versions 8 to 13.
                // Its SQL differs only in the table name and the trigger name.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_DELETE_DECREMENT AFTER DELETE ON ZGENERICASSET FOR EACH ROW WHEN OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = OLD.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// insert ZGENERICASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // The ZGENERICASSET form of the insert trigger; its body adds 1 for a fully
                // visible new asset, as in the ZASSET form.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_INSERT_INCREMENT AFTER INSERT ON ZGENERICASSET FOR EACH ROW WHEN NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0 BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZGENERICASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // The ZGENERICASSET form of the state-change decrement trigger, with the same
                // condition and floor of 0.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_DECREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZGENERICASSET FOR EACH ROW WHEN (OLD.ZTRASHEDSTATE == 0 AND OLD.ZVISIBILITYSTATE == 0 AND OLD.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = MAX(0,IFNULL(ZASSETVISIBLE,0) - 1) WHERE OLD.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZGENERICASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // The ZGENERICASSET form of the state-change increment trigger.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_UPDATE_INCREMENT AFTER UPDATE OF ZTRASHEDSTATE, ZVISIBILITYSTATE, ZHIDDEN ON ZGENERICASSET FOR EACH ROW WHEN (NEW.ZTRASHEDSTATE == 0 AND NEW.ZVISIBILITYSTATE == 0 AND NEW.ZHIDDEN == 0) AND (NEW.ZTRASHEDSTATE != OLD.ZTRASHEDSTATE OR NEW.ZVISIBILITYSTATE != OLD.ZVISIBILITYSTATE OR NEW.ZHIDDEN != OLD.ZHIDDEN) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = IFNULL(ZASSETVISIBLE,0) + 1 WHERE NEW.Z_PK = ZASSET; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE ZASSET = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZGENERICASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // The ZGENERICASSET forms of the three triggers on ZDETECTEDFACE match the ZASSET
                // forms except for the table that is counted and the trigger name.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_INCREMENT AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN ((NEW.ZASSET IS NOT NULL AND OLD.ZASSET IS NULL) OR (NEW.ZASSET != OLD.ZASSET)) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZGENERICASSET WHERE Z_PK = NEW.ZASSET AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZGENERICASSET ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // When a face's ZASSET is set to null, ZASSETVISIBLE becomes 0, exactly as in the
                // ZASSET form.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZASSET_UPDATE_TO_NULL AFTER UPDATE OF ZASSET ON ZDETECTEDFACE WHEN (NEW.ZASSET IS NULL AND OLD.ZASSET IS NOT NULL) BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = 0 WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// insert ZDETECTEDFACE ios9 corevisual ZDETECTEDFACE条目触发器
        /// </summary>
        private static int ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // On a new face row, ZASSETVISIBLE is counted from ZGENERICASSET.
                sql.Append("CREATE TRIGGER ZT_ZDETECTEDFACE_ZASSETVISIBLE_ZGENERICASSET_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW BEGIN UPDATE ZDETECTEDFACE SET ZASSETVISIBLE = (SELECT COUNT(Z_PK) FROM ZGENERICASSET WHERE (Z_PK = NEW.ZASSET) AND (ZTRASHEDSTATE == 0 AND ZVISIBILITYSTATE == 0 AND ZHIDDEN == 0)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZDETECTEDFACE', Z_ENT, Z_PK, 'ZASSETVISIBLE', ZASSETVISIBLE) FROM ZDETECTEDFACE WHERE Z_PK = NEW.Z_PK; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// delete ZDETECTEDFACE ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // Used by both versioned branches. After a face row with ZHIDDEN 0 and
                // ZASSETVISIBLE 1 is deleted, this trigger lowers its person's ZFACECOUNT by 1,
                // not below 0.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_DELETE_DECREMENT AFTER DELETE ON ZDETECTEDFACE FOR EACH ROW WHEN OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1 BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE OLD.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = OLD.ZPERSON; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// insert ZDETECTEDFACE ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // Adds 1 to the person's ZFACECOUNT when a face with ZHIDDEN 0 and ZASSETVISIBLE 1
                // is inserted.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_INSERT_INCREMENT AFTER INSERT ON ZDETECTEDFACE FOR EACH ROW WHEN NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1 BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE NEW.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZDETECTEDFACE ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // Fires when ZHIDDEN or ZASSETVISIBLE changes on a counted face whose person stays
                // the same, and lowers that person's count by 1.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_DECREMENT AFTER UPDATE OF ZHIDDEN, ZASSETVISIBLE ON ZDETECTEDFACE FOR EACH ROW WHEN (OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZASSETVISIBLE != OLD.ZASSETVISIBLE) AND (OLD.ZPERSON == NEW.ZPERSON) BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE OLD.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZDETECTEDFACE ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // Raises the person's count by 1 when a face with an unchanged person changes to
                // ZHIDDEN 0 and ZASSETVISIBLE 1.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_UPDATE_INCREMENT AFTER UPDATE OF ZHIDDEN, ZASSETVISIBLE ON ZDETECTEDFACE FOR EACH ROW WHEN (NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1) AND (NEW.ZHIDDEN != OLD.ZHIDDEN OR NEW.ZASSETVISIBLE != OLD.ZASSETVISIBLE) AND (NEW.ZPERSON == OLD.ZPERSON) BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE NEW.ZPERSON = Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// insert ZPERSON ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // On a new ZPERSON row, ZFACECOUNT is set by counting its faces that have ZHIDDEN
                // 0 and ZASSETVISIBLE 1.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_INSERT_INCREMENT AFTER INSERT ON ZPERSON FOR EACH ROW BEGIN UPDATE ZPERSON SET ZFACECOUNT = (SELECT COUNT(Z_PK) FROM ZDETECTEDFACE WHERE (ZPERSON = NEW.Z_PK) AND (ZHIDDEN == 0 AND ZASSETVISIBLE == 1)) WHERE Z_PK = NEW.Z_PK; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.Z_PK; END;");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZPERSON ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // When a counted face leaves a person, either to another person or to null, that
                // person's count drops by 1, not below 0.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_DECREMENT AFTER UPDATE OF ZPERSON ON ZDETECTEDFACE WHEN (OLD.ZHIDDEN == 0 AND OLD.ZASSETVISIBLE == 1) AND ((OLD.ZPERSON IS NOT NULL AND NEW.ZPERSON IS NULL) OR (NEW.ZPERSON != OLD.ZPERSON)) BEGIN UPDATE ZPERSON SET ZFACECOUNT = MAX(0,IFNULL(ZFACECOUNT,0) - 1) WHERE Z_PK = OLD.ZPERSON; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = OLD.ZPERSON; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// update ZPERSON ios9 corevisual ZPERSON条目触发器
        /// </summary>
        private static int ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT_Trigger(SQLiteCommand targetCmd, bool isRemove)
        {
            int count = 0;
            StringBuilder sql = new StringBuilder();
            if (isRemove)
            {
                LogMessager.WriteInfo("Drop trigger ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT ");
                sql.Append("DROP TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT");
                targetCmd.CommandText = sql.ToString();
            }
            else
            {
                // When a counted face is assigned to a new person, that person's count rises by 1.
                sql.Append("CREATE TRIGGER ZT_ZPERSON_ZFACECOUNT_ZDETECTEDFACE_ZPERSON_UPDATE_INCREMENT AFTER UPDATE OF ZPERSON ON ZDETECTEDFACE WHEN (NEW.ZHIDDEN == 0 AND NEW.ZASSETVISIBLE == 1) AND ((NEW.ZPERSON IS NOT NULL AND OLD.ZPERSON IS NULL) OR (NEW.ZPERSON != OLD.ZPERSON)) BEGIN UPDATE ZPERSON SET ZFACECOUNT = IFNULL(ZFACECOUNT,0) + 1 WHERE Z_PK = NEW.ZPERSON; SELECT NSCoreDataTriggerUpdateAffectedObjectValue('ZPERSON', Z_ENT, Z_PK, 'ZFACECOUNT', ZFACECOUNT) FROM ZPERSON WHERE Z_PK = NEW.ZPERSON; END");
                targetCmd.CommandText = sql.ToString();
            }

            try
            {
                count = targetCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                count = -1;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }

            return count;
        }

        /// <summary>
        /// change the check status of all files
        /// </summary>
        /// <param name="isChecked">The check status.</param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {
            // Only an explicit false unchecks; null and true both check. Every item's source and
            // thumbnail flags get the same value, and those flags drive the selection counts in
            // CleanJunkFilesData and GetDefaultCleanSizeCount.
            bool ischeck = isChecked != null && !isChecked.Value ? false : true;
            if (this.PhotoCleanDatas != null)
            {
                foreach (PhotoCleanData item in this.PhotoCleanDatas)
                {
                    item.IsSourceCheck = ischeck;
                    item.IsThumCheck = ischeck;                  
                }
            }
        }
    }
}
