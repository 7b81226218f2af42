/*
 * Scans the device photo database for photos whose saved-asset type is 3 and for screenshots,
 * lists them with thumbnails, and deletes the checked ones. ScanJunkFilesData gets the iOS version
 * and a local database copy through PhotoDBTool, opens it with OpenDBCon, counts rows to set
 * TotalCount, then runs version-specific queries whose rows become ScanFileInfo items.
 * CleanJunkFilesData reuses _iphone, _version and _dbPathItem set by the scan, so a scan must come
 * first. It deletes the selected assets in one transaction, in batches of 100. Each database
 * session ends with CloseDBCon, which keeps the WAL and SHM side files across closing.
 */
using IPhoneConnector;
using PhoneCleanView.Model;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.Tool;
using SysLog = ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    /// <summary>
    /// The scan state it updates comes from AbstractDeviceJunk: ScanFileList, CurrCount,
    /// TotalCount, FileCount, FileSize, IsChecked and the Notice methods that report to the UI.
    /// </summary>
    public class OtherPhotoJunk: AbstractDeviceJunk
    {
        //连接手机获取的iphone对象
        private IPhone _iphone = null;

        /// <summary>
        /// 设备的系统版本
        /// </summary>
        private int _version = -1;

        /// <summary>
        /// 其他照片的数据库路径
        /// </summary>
        private DBPathModel _dbPathItem = null;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private SQLiteConnection _dbConnection = null;

        /// <summary>
        /// 扫描手机端其他照片垃圾。
        /// </summary>
        /// <param name="iphone">iphone实例</param>
        public override void ScanJunkFilesData(IPhone iphone)
        {
            // The device is stored for later use by the row handlers, CheckIsApplePhoto, the clean
            // step and CloseDBCon.
            _iphone = iphone;

            if (_iphone == null)
                return;

            PhotoDBTool photoMgr = PhotoDBTool.CreateInstence();
            _version = photoMgr.GetDeviceVersion(iphone);

            // A version of 0 or less ends the scan at once, and NoticeScanComplete is not sent in
            // that case.
            if (_version <= 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Filter photo get device version error. error:" + _version);
                return;
            }

            //检查线程暂停
            CheckSuspendThread();

            // The list is created only when null. Items from an earlier scan on this instance are
            // not removed here.
            if (ScanFileList == null)
                ScanFileList = new List<ScanFileInfo>();

            
            ToolsHelper.SysLog.LogMessager.WriteInfo("--------------Query Other Photos---------------");
            _dbPathItem = photoMgr.GetPhotoDataBase(iphone);
            // _dbPathItem must be set on the line above, because OpenDBCon reads its LocalDBPath.
            if (OpenDBCon())
            {
                try
                {
                    //read sql log in memary
                    using ( SQLiteCommand cmd = new SQLiteCommand("PRAGMA journal_mode=WAL;" , _dbConnection))
                    {
                        // This switches the SQLite database into write-ahead-log journal mode
                        // before any query runs.
                        cmd.ExecuteScalar();
                    }

                    // TotalCount is the sum of both counts and is the denominator of the progress
                    // percentage in both row handlers. Example: 30 saved photos and 10 screenshots
                    // give TotalCount 40, so the 10th row reports 25.
                    CurrCount = 0;
                    int saveDownCount = QuerySaveDownPhotoCount();
                    ToolsHelper.SysLog.LogMessager.WriteInfo("SaveDown Photo Count:" + saveDownCount);
                    int screenshotsCount = QueryScreenshotsCount();
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Screenshots Photo Count:" + screenshotsCount);

                    //Setting TotalCount property value
                    TotalCount = saveDownCount + screenshotsCount;


                    // Saved photos are listed first, then screenshots. Both calls share CurrCount,
                    // so progress runs from 0 up to 100 across the two queries.
                    QueryOtherPhotos();

                    QueryScreenshotsPhotos();


                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("read other photos exception:" + ex.Message);
                }
                // The connection is closed whether or not a query threw, since the catch only
                // logs.
                CloseDBCon();
            }

           
            //Reset check status
            IsChecked = false;


            // This runs when the device is present and its version is positive, even if the
            // database could not be opened.
            NoticeScanComplete();
            
        }

        /// <summary>
        /// 查询<结果截图>的数量（v14以后不包含截图的数量，截图包含在<查询其他照片>中）
        /// </summary>
        /// <returns></returns>
        private int QueryScreenshotsCount()
        {
            int count = 0;

            string sql = "";
            // From version 14 the asset table is ZASSET, and for 9 to 13 it is ZGENERICASSET. In
            // both, a screenshot is a row with ZKINDSUBTYPE 10, joined to its
            // additional-attributes row.
            if (_version >= 14)
            {
                sql = "select count(A.Z_PK) " +
                           "from ZASSET AS A,ZADDITIONALASSETATTRIBUTES AS B " +
                           "where A.ZADDITIONALATTRIBUTES=B.Z_PK AND "+
                           " A.ZKINDSUBTYPE=10";
            }
            else if (_version >= 9)
            {
                sql = "select count(A.Z_PK) " +
                           "from ZGENERICASSET AS A,ZADDITIONALASSETATTRIBUTES AS B " +
                           "where A.ZADDITIONALATTRIBUTES=B.Z_PK AND "+
                           " A.ZKINDSUBTYPE=10";
            }
            else if (_version >= 6 || _version < 9)
            {
                // For versions below 9, a screenshot is matched as a PNG with no embedded
                // thumbnail offset, because there is no subtype test.
                sql = "select count(A.Z_PK) " +
                           "from ZGENERICASSET AS A,ZADDITIONALASSETATTRIBUTES AS B " +
                           "where A.ZADDITIONALATTRIBUTES=B.Z_PK AND " +
                           "A.ZUNIFORMTYPEIDENTIFIER='public.png' AND B.ZEMBEDDEDTHUMBNAILOFFSET IS NULL";

            }
            using (SQLiteCommand cmd = new SQLiteCommand(sql, _dbConnection))
            {
                object ret = cmd.ExecuteScalar();
                // ExecuteScalar gives null when no result row exists, and that is counted as 0.
                count = ret != null ? Convert.ToInt32(ret) : 0;
            }
           
            
            return count;
        }

        /// <summary>
        /// 查询<其他照片>的数量
        /// </summary>
        /// <returns></returns>
        private int QuerySaveDownPhotoCount()
        {
            int count = 0;
            
            string sql = "";

            // The count uses the same filters as the listing in QueryOtherPhotos, except that the
            // listing also excludes saved type 256, which saved type 3 already rules out.
            if (_version >= 14)
            {

                sql = @"SELECT count(A.Z_PK) FROM  ZASSET AS A, ZADDITIONALASSETATTRIBUTES AS B 
where A.ZADDITIONALATTRIBUTES=B.Z_PK AND ZSAVEDASSETTYPE =3 AND ZKIND=0 AND A.ZKINDSUBTYPE!=10";
            }
            else if (_version >= 9)
            {
                //查询26126              大于9版本去掉条件AND B.ZEMBEDDEDTHUMBNAILOFFSET NOT NULL
                sql = @"SELECT count(A.Z_PK) FROM  ZGENERICASSET AS A, ZADDITIONALASSETATTRIBUTES AS B 
where A.ZADDITIONALATTRIBUTES=B.Z_PK AND ZSAVEDASSETTYPE =3 AND ZKIND=0 AND A.ZKINDSUBTYPE!=10";
            }
            else if (_version >= 6 && _version < 9)
            {
                // For 6 to 8 the filter is the mirror of the old screenshot rule: a non-PNG with
                // an embedded thumbnail offset.
                sql = @"SELECT count(A.Z_PK) FROM  ZGENERICASSET AS A, ZADDITIONALASSETATTRIBUTES AS B 
where A.ZADDITIONALATTRIBUTES=B.Z_PK AND ZSAVEDASSETTYPE =3 AND A.ZUNIFORMTYPEIDENTIFIER!='public.png' AND B.ZEMBEDDEDTHUMBNAILOFFSET NOT NULL AND ZKIND=0";

            }
            using (SQLiteCommand cmd = new SQLiteCommand(sql, _dbConnection))
            {
                object ret = cmd.ExecuteScalar();
                count = ret != null ? Convert.ToInt32(ret) : 0;
            }
            
            return count;
        }

        /// <summary>
        /// 查询混合在设备上面的<其他照片>
        /// </summary>
        private void QueryOtherPhotos()
        {
            string sql = "";

            if (_version >= 14)
            {
                sql = @"SELECT A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZFILENAME,ZDIRECTORY,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH FROM  ZASSET AS A, ZADDITIONALASSETATTRIBUTES AS B 
where A.ZADDITIONALATTRIBUTES=B.Z_PK AND ZSAVEDASSETTYPE =3 AND ZKIND=0 AND A.ZKINDSUBTYPE!=10 AND ZSAVEDASSETTYPE!=256";
                // Rows here go through AssignmentConfusedPhotoData, which keeps only files that
                // show no Apple marker in their header. The screenshot query adds every row.
                AssignmentConfusedPhotoData(sql);

            }
            else if (_version >= 9)
            {
                //查询26126               大于9版本去掉条件AND B.ZEMBEDDEDTHUMBNAILOFFSET NOT NULL
                sql = @"SELECT A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZFILENAME,ZDIRECTORY,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH FROM  ZGENERICASSET AS A, ZADDITIONALASSETATTRIBUTES AS B 
where A.ZADDITIONALATTRIBUTES=B.Z_PK AND ZSAVEDASSETTYPE =3 AND ZKIND=0 AND A.ZKINDSUBTYPE!=10 AND ZSAVEDASSETTYPE!=256";

                AssignmentConfusedPhotoData(sql);
            }
            else if (_version >= 6 && _version < 9)
            {
                sql = @"SELECT A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZFILENAME,ZDIRECTORY,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH FROM  ZGENERICASSET AS A, ZADDITIONALASSETATTRIBUTES AS B 
where A.ZADDITIONALATTRIBUTES=B.Z_PK AND ZSAVEDASSETTYPE =3 AND A.ZUNIFORMTYPEIDENTIFIER!='public.png' AND B.ZEMBEDDEDTHUMBNAILOFFSET NOT NULL AND ZKIND=0 AND ZSAVEDASSETTYPE!=256";

                AssignmentConfusedPhotoData(sql);

            }
        }

        
        /// <summary>
        /// 查询制造的<结果截图>
        /// </summary>
        private void QueryScreenshotsPhotos()
        {
            string sql = "";

            // The listing filters match QueryScreenshotsCount, with saved type 256 also excluded.
            // The column aliases ASSETkEY and ADDKEY must match the names read in
            // AssignmentPhotoData.
            if (_version >= 14)
            {
                sql = "select A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZFILENAME,ZDIRECTORY,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH "  +
                           "from ZASSET AS A,ZADDITIONALASSETATTRIBUTES AS B " +
                           "where A.ZADDITIONALATTRIBUTES=B.Z_PK AND "+
                           " A.ZKINDSUBTYPE=10 AND ZSAVEDASSETTYPE!=256";
                

            }
            else if (_version >= 9)
            {
                sql = "select A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZFILENAME,ZDIRECTORY,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH " +
                           "from ZGENERICASSET AS A,ZADDITIONALASSETATTRIBUTES AS B " +
                           "where A.ZADDITIONALATTRIBUTES=B.Z_PK AND "+
                           " A.ZKINDSUBTYPE=10 AND ZSAVEDASSETTYPE!=256";
                
                

            }
            else if (_version >= 6 || _version < 9)
            {
                sql = "select A.Z_PK AS ASSETkEY,B.Z_PK AS ADDKEY,ZORIGINALFILESIZE,ZORIGINALORIENTATION,ZFILENAME,ZDIRECTORY,ZORIGINALFILENAME,ZORIGINALHEIGHT,ZORIGINALWIDTH " +
                           "from ZGENERICASSET AS A,ZADDITIONALASSETATTRIBUTES AS B " +
                           "where A.ZADDITIONALATTRIBUTES=B.Z_PK AND " +
                           "A.ZUNIFORMTYPEIDENTIFIER='public.png' AND B.ZEMBEDDEDTHUMBNAILOFFSET IS NULL AND ZSAVEDASSETTYPE!=256";
                

            }

            //接收数据
            AssignmentPhotoData(sql);

        }

        /// <summary>
        /// 给图片赋值数据
        /// </summary>
        /// <param name="querySql">查询语句</param>
        private void AssignmentPhotoData(string querySql)
        {
            PhotoDBTool photoMgr = PhotoDBTool.CreateInstence();
            // 缩略图路径
            string thumName = "/PhotoData/Thumbnails/V2/{0}/{1}";

            // The command runs on the connection opened in ScanJunkFilesData, so this may be
            // called only while it is open.
            using (SQLiteCommand cmd = new SQLiteCommand(_dbConnection))
            {
                cmd.CommandText = querySql;

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each NULL column falls back to 0 or an empty string, so a row with NULLs
                        // still yields an item instead of throwing.
                        int assetPk = reader["ASSETkEY"] != DBNull.Value ? Convert.ToInt32(reader["ASSETkEY"]) : 0;
                        int addAssetPk = reader["ADDKEY"] != DBNull.Value ? Convert.ToInt32(reader["ADDKEY"]) : 0;

                        // This is a direct cast rather than Convert, so the value must come back
                        // from SQLite as a 64-bit integer.
                        long orgFileSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? (long)reader["ZORIGINALFILESIZE"] : 0;
                        int orientation = reader["ZORIGINALORIENTATION"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALORIENTATION"]) : 0;
                        string fileName = reader["ZFILENAME"] != DBNull.Value ? reader["ZFILENAME"].ToString() : "";
                        string directory = reader["ZDIRECTORY"] != DBNull.Value ? reader["ZDIRECTORY"].ToString() : "";
                        int orgHeight = reader["ZORIGINALHEIGHT"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALHEIGHT"]) : 0;
                        int orgWidth = reader["ZORIGINALWIDTH"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALWIDTH"]) : 0;

                       
                        ScanFileInfo item = new ScanFileInfo();
                        item.AssetID = assetPk;
                        item.AddAssetID = addAssetPk;

                        item.FileName = fileName;
                        item.FileSize = orgFileSize;
                        // ImgPath is the relative directory plus file name. The clean step queues
                        // it for removal.
                        item.ImgPath = System.IO.Path.Combine(directory,fileName);
                        //缩略图路径。
                        string thumImgFile = string.Format(thumName, directory, fileName);
                        // The thumbnail location is built as
                        // /PhotoData/Thumbnails/V2/{directory}/{fileName}. For example,
                        // DCIM/100APPLE and IMG_0001.JPG give
                        // /PhotoData/Thumbnails/V2/DCIM/100APPLE/IMG_0001.JPG. When that is a
                        // folder, a file inside it chosen by PhotoDBTool supplies the thumbnail.
                        if (_iphone.IsDirectory(thumImgFile))
                        {
                            item.ThumbnailsPath = photoMgr.GetThumbnailsFile(_iphone, thumImgFile);

                            //获取缩略图byte[];
                            item.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, item.ThumbnailsPath);
                        }
                        else
                        {
                            // With no thumbnail folder, the original photo is decoded instead, and
                            // ThumbnailsPath stays unset, so the clean step queues only ImgPath.
                            string fullPath = _iphone.GetFullPath(item.ImgPath);
                            item.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, fullPath);
                        }
                        
                        //Update UI with scan item data
                        ScanFileAddUpToList(item);

                        CurrCount++;
                        // The multiplication by 1.0 forces floating-point division. Integer
                        // division would give 0 until the last row.
                        ProgressVal = CurrCount / (TotalCount * 1.0) * 100;
                        NoticeProgressMessage(ProgressVal);

                    }
                }
            }
       
        }

    
        /// <summary>
        /// 给图片赋值数据(查询混淆在图片中的图片)
        /// </summary>
        /// <param name="querySql">查询语句</param>
        private void AssignmentConfusedPhotoData(string querySql)
        {
            PhotoDBTool photoMgr = PhotoDBTool.CreateInstence();
            // 缩略图路径
            string thumName = "/PhotoData/Thumbnails/V2/{0}/{1}";

            using (SQLiteCommand cmd = new SQLiteCommand(_dbConnection))
            {
                cmd.CommandText = querySql;
                
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int assetPk = reader["ASSETkEY"] != DBNull.Value ? Convert.ToInt32(reader["ASSETkEY"]) : 0;
                        int addAssetPk = reader["ADDKEY"] != DBNull.Value ? Convert.ToInt32(reader["ADDKEY"]) : 0;

                        long orgFileSize = reader["ZORIGINALFILESIZE"] != DBNull.Value ? (long)reader["ZORIGINALFILESIZE"] : 0;
                        int orientation = reader["ZORIGINALORIENTATION"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALORIENTATION"]) : 0;
                        string fileName = reader["ZFILENAME"] != DBNull.Value ? reader["ZFILENAME"].ToString() : "";
                        string directory = reader["ZDIRECTORY"] != DBNull.Value ? reader["ZDIRECTORY"].ToString() : "";
                        int orgHeight = reader["ZORIGINALHEIGHT"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALHEIGHT"]) : 0;
                        int orgWidth = reader["ZORIGINALWIDTH"] != DBNull.Value ? Convert.ToInt32(reader["ZORIGINALWIDTH"]) : 0;

                        // The original's relative path is built first, because the header check
                        // must pass before an item is created.
                        string origPath = System.IO.Path.Combine(directory, fileName);

                        // CheckIsApplePhoto returns -1 for a missing file, 1 for a HEIC file or an
                        // Apple marker, and 2 otherwise.
                        int checkResult = CheckIsApplePhoto(origPath);

                        // Only result 2 is kept: files that exist, are not HEIC, and whose header
                        // bytes show no Apple name.
                        if (checkResult > 1)
                        {
                            ScanFileInfo item = new ScanFileInfo();
                            item.AssetID = assetPk;
                            item.AddAssetID = addAssetPk;

                            item.FileName = fileName;
                            item.FileSize = orgFileSize;
                            item.ImgPath = System.IO.Path.Combine(directory, fileName);
                            //缩略图路径。

                            string thumImgFile = string.Format(thumName, directory, fileName);
                            if (_iphone.IsDirectory(thumImgFile))
                            {
                                item.ThumbnailsPath = photoMgr.GetThumbnailsFile(_iphone, thumImgFile);

                                //获取缩略图byte[];
                                item.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, item.ThumbnailsPath);
                            }
                            else
                            {
                                string fullPath = _iphone.GetFullPath(item.ImgPath);
                                item.ImgDataByte = ImageThumbnailTool.GetPhotoThumbnailData(_iphone, fullPath);
                            }

                            

                            

                            //Update UI with scan item data
                            ScanFileAddUpToList(item);
                        }

                        // Progress advances for every row, including rows skipped by the check, so
                        // it still reaches TotalCount.
                        CurrCount++;
                        ProgressVal = CurrCount / (TotalCount * 1.0) * 100;
                        NoticeProgressMessage(ProgressVal);

                    }
                }
            }

        }


        /// <summary>
        /// 检查该图片是否为苹果手机相关图片。
        /// 【1】图片第144个字节之后的内容包含apple。
        /// 【2】图片第156个字节之后的内容包含apple。
        /// </summary>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        private int CheckIsApplePhoto(string imgPath)
        {

            // A file missing on the device returns -1, which the caller treats as not listable.
            if (_iphone.ItemExists(imgPath))
            {

                string fullPath = _iphone.GetFullPath(imgPath);
                string fileExtension = CommonTools.TryGetExtension(imgPath);
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    // A HEIC extension counts as an Apple photo without reading the file.
                    if (fileExtension.ToLower().Contains("heic"))
                    {
                        return 1;
                    }
                }
                // Two header windows are tried: 8 bytes after offset 144, then 8 bytes after
                // offset 156. A match in the first window stops the check.
                string readText = ReadPhotoHead(fullPath, 144);

                if (IsContainsApple(readText) == 1)
                    return 1;
                readText = ReadPhotoHead(fullPath, 156);
                return IsContainsApple(readText);
            }

            // -1 is separate from both IsContainsApple results, so the caller can tell a missing
            // file apart.
            return -1;


        }

        /// <summary>
        /// 读取设备照片，跳过指定长度的头部字节后，读取固定长度的字符串
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="bytelength"></param>
        /// <returns></returns>
        private string ReadPhotoHead(string fullpath, int bytelength)
        {
            string readText = "";
            using (IPhoneFile dFs = new IPhoneFile(_iphone, fullpath, OpenMode.READONLY))
            {
                // Only an open state of 0 is treated as a usable file. Any other state returns an
                // empty string, which IsContainsApple maps to 2.
                if (dFs._openState == 0)
                {
                    //读取头部字节
                    byte[] buffer = new byte[bytelength];
                    // This first read only moves the file position past the header. Its bytes are
                    // thrown away.
                    int readLength = dFs.Read(buffer, 0, bytelength);
                    if (readLength == 0)
                        return "";

                    //重新分配buffer空间，读取字符
                    buffer = new byte[8];
                    // The text returned is the 8 bytes right after the skipped header.
                    // Example: skip 144 gives bytes 144 to 151.
                    readLength = dFs.Read(buffer, 0, buffer.Length);
                    if (readLength <= 0)
                    {
                        return "";
                    }
                    try
                    {
                        // The 8 bytes are decoded with the system default code page, so the match
                        // below is on that text, not on raw bytes.
                        readText = Encoding.Default.GetString(buffer);
                    }
                    catch
                    {
                        readText = "";
                    }
                }
            }

            return readText;
        }


        /// <summary>
        /// 判断是否存在苹果相关的字段。
        /// </summary>
        /// <param name="readText"></param>
        /// <returns>1代表存在，2代表不包含</returns>
        private int IsContainsApple(string readText)
        {
            if (!string.IsNullOrEmpty(readText))
            {
                readText = readText.ToLower();
                // The text is lower-cased first, so APPLE or iPhone also match.
                if (readText.Contains("apple") || readText.Contains("iphone") || readText.Contains("ipad") || readText.Contains("ipod"))
                {
                    return 1;
                }
                else
                    return 2;
            }

            // An empty or null string counts as having no marker, so unreadable headers are kept
            // as junk candidates.
            return 2;
        }

        /// <summary>
        /// 图片垃圾添加到界面扫描结果列表中
        /// </summary>
        /// <param name="scanFileInfo">要添加的扫描结果类实例</param>
        private void ScanFileAddUpToList(ScanFileInfo scanFileInfo)
        {
            // The file name is shown as the current tip before the counters change.
            NoticeTipMessage(scanFileInfo.FileName);
            FileCount += 1;
            FileSize += scanFileInfo.FileSize;
            ScanFileList.Add(scanFileInfo);

            FileTotalCount += 1;
            NoticeFileTotalCount();

            // The running count and total size are reported after each item, with 0 as the middle
            // argument.
            NoticeFileCountAndSize(FileCount, 0, FileSize);
        }

        /// <summary>
        /// 清理图片垃圾。
        /// </summary>
        public override void CleanJunkFilesData()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("----------------------Clean other photo start--------------------------");
            PhotoDBTool photoMgr = PhotoDBTool.CreateInstence();


            // Only items whose IsCheck is set are deleted. With none selected, only logging and
            // NoticeCleanComplete run.
            List<ScanFileInfo> selectedList  = ScanFileList.FindAll(s => s.IsCheck);
            if (selectedList != null && selectedList.Count > 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("other photo selected count:" + selectedList.Count);
                //连接数据库
                if (OpenDBCon())
                {
                    try
                    {
                        // All batch deletes share one transaction, so a failed batch rolls back
                        // earlier batches as well.
                        using (SQLiteTransaction trans = _dbConnection.BeginTransaction())
                        {
                            bool isSucceed = true;
                            int count = 0;
                            long fileSize = 0;
                            StringBuilder builder = new StringBuilder();
                            StringBuilder builder2 = new StringBuilder();
                            for (int i = 0; i < selectedList.Count; i++)
                            {
                                // The batch is sent before adding the next item once 100 IDs have
                                // built up. Example: 250 selected items flush at the 101st and
                                // 201st, and the last 50 are deleted after the loop.
                                if (count == 100)
                                {
                                    if (photoMgr.DeletePhotos(_dbConnection, builder, builder2, _version) == -1)
                                    {
                                        isSucceed = false;
                                        break;
                                    }
                                    count = 0;
                                    builder.Clear();
                                    builder2.Clear();
                                }
                                // Each builder gets an ID followed by a comma, so the lists passed
                                // to DeletePhotos end with a trailing comma.
                                fileSize += selectedList[i].FileSize;
                                ScanFileInfo item = selectedList[i];
                                builder.Append(item.AssetID);
                                builder.Append(",");
                                builder2.Append(item.AddAssetID);
                                builder2.Append(",");

                                //删除Download{n}中文件。
                                if (!string.IsNullOrEmpty(item.ThumbnailsPath))
                                {
                                    // The thumbnail and original paths are queued under the
                                    // OtherPhoto key for removal from the device. This queuing is
                                    // separate from the database transaction.
                                    photoMgr.AddRemovePhotoPath(_iphone, "OtherPhoto", item.ThumbnailsPath);
                                }

                                if (!string.IsNullOrEmpty(item.ImgPath))
                                {
                                    photoMgr.AddRemovePhotoPath(_iphone, "OtherPhoto", item.ImgPath);
                                }


                                count++;
                            }

                            //通知totalCount执行清理的数量
                            NoticeFileCountAndSize(selectedList.Count, 0, fileSize);
                            // The last, partial batch is deleted and the transaction committed
                            // only if no earlier batch returned -1.
                            if (isSucceed)
                            {
                                photoMgr.DeletePhotos(_dbConnection, builder, builder2, _version);
                                trans.Commit();
                            }
                            else
                            {
                                // On rollback, file paths already queued in the loop stay queued.
                                trans.Rollback();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("clean otherphoto junk exception:" + ex.Message);
                    }
                    CloseDBCon();
                }
                
            }
            ToolsHelper.SysLog.LogMessager.WriteInfo("----------------------Clean other photo complete--------------------------");
            //通知清理完成
            NoticeCleanComplete();
        }

        /// <summary>
        /// 修改扫描到垃圾的选中状态。
        /// </summary>
        /// <param name="isChecked">是否选中</param>
        public override void ChangeFilesCheckStatus(bool? isChecked)
        {

            // A null argument is treated as true, so an indeterminate check state selects every
            // item.
            bool check = (!isChecked.HasValue) || isChecked.Value; ;

            if (ScanFileList != null)
            {
                foreach (ScanFileInfo item in ScanFileList)
                {
                    item.IsCheck = check;
                }
            }
        }

        protected bool OpenDBCon()
        {
            bool ret = false;
            // The path comes from the scan, so this returns false when no scan has set
            // _dbPathItem.
            string dataPath = _dbPathItem != null ? _dbPathItem.LocalDBPath : "";
            if (string.IsNullOrEmpty(dataPath))
            {
                return false;
            }

            if (!File.Exists(dataPath))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Check {0} DB Is Not Exist!", dataPath));
                return false;
            }

            try
            {
                // The connection is kept in _dbConnection for the query and clean methods, and
                // CloseDBCon releases it.
                _dbConnection = new SQLiteConnection("Data Source=" + dataPath + ";Version=3;");
                _dbConnection.Open();
                ret = true;
            }
            catch
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + dataPath);
                // On failure the field is reset to null, so CloseDBCon skips closing it.
                _dbConnection.Dispose();
                _dbConnection = null;
                ret = false;
            }
            return ret;
        }

        protected void CloseDBCon()
        {
            PhotoDBTool photoMgr = PhotoDBTool.CreateInstence();
            // The WAL and SHM files are backed up before closing and restored afterwards, because
            // closing a WAL-mode SQLite connection may checkpoint them and remove them.
            DBPathModel item =  photoMgr.BackupSqliteWalShmFile(_iphone);
            if (_dbConnection != null)
            {
                _dbConnection.Close();
                _dbConnection.Dispose();
            }
            if (item != null)
            {
                // A null backup result means there is nothing to restore.
                photoMgr.RestoreSqliteWalShmFile(item);
            }

        }
    }
}
