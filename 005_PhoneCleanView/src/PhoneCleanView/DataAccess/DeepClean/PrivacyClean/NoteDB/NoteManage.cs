/*
 * Reads note records and their attachments from a notes SQLite database taken from a phone, and
 * deletes selected notes or attachments from it. The constructor parses the device's product
 * version, and every query and delete picks its tables by the major number: 9 and above use
 * ZICCLOUDSYNCINGOBJECT with ZICNOTEDATA, lower versions use ZNOTE with ZNOTEBODY. QueryData and
 * QueryNoteAttachmentContent build NoteModel and NoteAttachment lists through plain SQL.
 * QuerySafeDeleteData also reads removed rows through the inherited table helpers.
 * DeleteNoteDBContent and DeleteAttachment remove rows, refresh Z_PRIMARYKEY and run VACUUM, and
 * removing attachments also marks their backup-plist entries as deleted. QueryData,
 * QueryNoteContent, QueryNoteAttachmentContent, QuerySafeDeleteData and the delete entry points
 * open and close the connection themselves; the private helpers they call run on that open
 * connection and report progress through the inherited notice events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.IO;
using System.Diagnostics;
using SysLog = ToolsHelper.SysLog;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB
{
    /// <summary>
    /// NoteManage takes the connection (dbConnection), the skip flag (IsSkip), the progress
    /// counters (_currCount, _totalCount) and the notice events from AbstractDataDB. Most runs
    /// reset _currCount and set _totalCount at their start, so two runs on one instance share and
    /// overwrite the same counters.
    /// </summary>
    public class NoteManage : AbstractDataDB
    {
        /// <summary>
        /// Parsed device version. Every layout choice reads its Major part, and the one 9.0 column
        /// variant is picked by full equality with 9.0.0.
        /// </summary>
        System.Version _iosVersion = null;

        /// <summary>
        /// Raw ProductVersion text as the device reports it; it is only used to build _iosVersion.
        /// </summary>
        private string deviceType = "";

        /// <summary>
        /// 记录所有的附件列表
        /// </summary>
        List<NoteAttachment> AttachmentList = new List<NoteAttachment>();

        /// <summary>
        /// Z_ENT numbers of the preview-image, media, note and attachment entities, read from
        /// Z_PRIMARYKEY by QueryHightDB. They stay 0 until that method runs, and a name missing
        /// from Z_PRIMARYKEY also leaves 0, because Convert.ToInt32 turns a null scalar into 0.
        /// </summary>
        int media_zent = 0;
        int attach_zent = 0;
        int preview_zent = 0;
        int note_zent = 0;

        public bool IsQuerydelete = true;

        public bool IsQueryAtta = true;

        #region constractor

        /// <summary>
        /// The product version must parse as System.Version, which needs at least a major and a
        /// minor part. For example "10.3.1" gives Major 10, while a bare "10" or text with letters
        /// makes the constructor throw before any database work happens. dbPath is handed to the
        /// base class, which owns the connection that OpenDBCon opens later.
        /// </summary>
        public NoteManage(IPhoneConnector.IPhone iphone, string dbPath)
            : base(dbPath)
        {
            deviceType = iphone.DeviceBaseInfo.ProductVersion;
            _iosVersion = new System.Version(deviceType);
        }


        #endregion

        /// <summary>
        /// Returns the notes that are not marked for deletion. A device on 10.3 takes QueryHightDB
        /// and one on 8.4 takes QueryLowDB. The result is null when the connection cannot be
        /// opened, when ZNOTE is absent on old layouts, or when the skip flag is set before the
        /// note pass.
        /// </summary>
        public List<NoteModel> QueryData()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("---------Query Note Datas----------");
            List<NoteModel> listNotes = null;

            if (_iosVersion.Major >= 9)
            {
                listNotes = QueryHightDB();
            }
            else
            {
                listNotes = QueryLowDB();
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("---------Query Note Datas End----------");
            return listNotes;
        }

        /// <summary>
        /// Writes every ZICNOTEDATA blob into the temp folder as "&lt;z_pk&gt;.jpg", so row 7
        /// becomes 7.jpg; nothing is returned and only the files remain. FileMode.Create overwrites
        /// a file of the same name, and a NULL key becomes 0, so all such rows land in 0.jpg and
        /// the last one is kept. Rows whose zdata is not a byte array are skipped.
        /// </summary>
        public void QueryNoteContent()
        {
            if (OpenDBCon())
            {
                Dictionary<int, string> dicContent = new Dictionary<int, string>();
                string sql = @"select z_pk,zdata from ZICNOTEDATA ";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, dbConnection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int rowId = reader["z_pk"] != DBNull.Value ? Convert.ToInt32(reader["z_pk"]) : 0;
                            object objData = reader["zdata"];
                            if (objData != null && objData is byte[])
                            {
                                byte[] bytesData = objData as byte[];
                                string unzipData = Encoding.Unicode.GetString(bytesData);

                                using (FileStream _fs = new FileStream(Path.Combine(PhoneCleanView.Utilities.ToolsHelperView.GetTempFolderPath(), rowId.ToString() + ".jpg"), FileMode.Create, FileAccess.Write))
                                {
                                    _fs.Write(bytesData, 0, bytesData.Length);
                                    _fs.Close();
                                }

                            }

                        }
                    }
                }

                CloseDBCon();
            }
        }

        #region Query Hight Db

        /// <summary>
        /// Builds the note list for version 9 and above in four passes over one open connection: a
        /// preview-image map from the old link table, the ids of notes in the local trash folder
        /// (below 11 only), the notes themselves, and finally every attachment, media and preview
        /// row, each hung on its note. Each pass uses what the earlier ones built, so their order
        /// has to stay. The skip flag is checked between passes.
        /// </summary>
        private List<NoteModel> QueryHightDB()
        {
            PhoneCleanView.Utilities.ConfigureTool configure = PhoneCleanView.Utilities.ConfigureTool.CreateInstence();

            // list stays null unless the connection opens, so a failed open returns null while an
            // empty database returns an empty list.
            List<NoteModel> list = null;
            // Keys of notes that sit in the local trash folder. Notes in this set are dropped in
            // the note pass.
            List<int> noteIdList = new List<int>();
            //主附件中有附件的列表
            List<PreviewImages> previewImageList = new List<PreviewImages>();
            // Attachment id of the last map entry created. Grouping compares only against it, so
            // rows of one attachment are folded together only when they come one after another.
            int currentAttachementId = 0;
            if (OpenDBCon())
            {
                //先查 老格式 紧接着是iOS 10的表中搜索。 
                string previewManageSql = @"SELECT Z_4ATTACHMENTS,Z_5PREVIEWIMAGES FROM Z_4PREVIEWIMAGES";


 
                // Only some layouts have this link table. When it is missing the map stays empty,
                // and below version 10 the attachment pass then has nothing to match attachment
                // rows against.
                string tableName = "Z_4PREVIEWIMAGES";
                if (CheckTableExist(tableName))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(previewManageSql, dbConnection))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    int attachementId = reader["Z_4ATTACHMENTS"] != DBNull.Value ?
                                        Convert.ToInt32(reader["Z_4ATTACHMENTS"]) : 0;
                                    int rowId = reader["Z_5PREVIEWIMAGES"] != DBNull.Value ?
                                        Convert.ToInt32(reader["Z_5PREVIEWIMAGES"]) : 0;
                                    // Rows where either side is missing (0) are ignored. Worked
                                    // example: rows (5,11), (5,12), (7,20) give two entries:
                                    // attachment 5 with ShowImageId 11 and PreviewRowList [12],
                                    // and attachment 7 with ShowImageId 20 and an empty list. The
                                    // first preview of each attachment becomes the shown image,
                                    // and only the later ones go to PreviewRowList.
                                    if (attachementId != 0 && rowId != 0)
                                    {
                                        if (attachementId != currentAttachementId)
                                        {
                                            PreviewImages pi = new PreviewImages();
                                            currentAttachementId = attachementId;
                                            pi.AttachmentID = attachementId;
                                            pi.ShowImageId = rowId;
                                            previewImageList.Add(pi);
                                        }
                                        else
                                        {
                                            // Find returns the first entry with this attachment
                                            // id, so extra rows attach to the earliest one. It is
                                            // not null here: this branch runs only when the id
                                            // equals currentAttachementId, which was set when that
                                            // entry was added.
                                            previewImageList.Find(i => i.AttachmentID == attachementId).PreviewRowList.Add(rowId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Returning here gives the caller null instead of a partial list.
                if (IsSkip)
                {
                    return null;
                }

                // _currCount restarts at 0, and _totalCount becomes the number of rows of every
                // entity kind not marked for deletion. The note pass divides by it to get its
                // progress percentage.
                _currCount = 0;
                StringBuilder sqlString = new StringBuilder();
                sqlString.Append("SELECT Count(*) FROM ZICCLOUDSYNCINGOBJECT where ZMARKEDFORDELETION = 0");

                using (SQLiteCommand cmd = new SQLiteCommand(sqlString.ToString(), dbConnection))
                {
                    var result = cmd.ExecuteScalar();
                    if (result != null)
                    {
                        _totalCount = Convert.ToInt32(result);
                    }
                }

                // Both queries fetch the keys of notes linked to the folder whose ZIDENTIFIER is
                // 'TrashFolder-LocalAccount'. The link table and its column numbers differ between
                // layouts, so the query is chosen by which link table exists.
                string sqlForDeletes = "SELECT Z_9NOTES FROM Z_12NOTES WHERE Z_12FOLDERS IN (SELECT Z_PK FROM ZICCLOUDSYNCINGOBJECT WHERE ZIDENTIFIER = 'TrashFolder-LocalAccount')";
                string sqlForiOS9Deletes = "SELECT Z_8NOTES FROM Z_11NOTES WHERE Z_11FOLDERS IN (SELECT Z_PK FROM ZICCLOUDSYNCINGOBJECT WHERE ZIDENTIFIER = 'TrashFolder-LocalAccount')";

                using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                {                    
                    // Only versions below 11 collect trash ids this way. On 11 and above
                    // noteIdList stays empty, and trashed notes are kept out only by the
                    // ZMARKEDFORDELETION test in the note query.
                    if (_iosVersion.Major < 11)
                    {
                        if (CheckTableExist("Z_11NOTES", cmd))
                        {
                            cmd.CommandText = sqlForiOS9Deletes;
                        }
                        else
                        {
                            cmd.CommandText = sqlForDeletes;
                        }

                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int rowId = 0;
                                // The column is chosen by major version rather than by the table
                                // picked above: 10 reads Z_8NOTES and 9 reads Z_9NOTES. An id that
                                // appears twice is stored once.
                                if (_iosVersion.Major >= 10)
                                {
                                    rowId = reader["Z_8NOTES"] != null ? Convert.ToInt32(reader["Z_8NOTES"]) : 0;
                                }
                                else
                                {
                                    rowId = reader["Z_9NOTES"] != null ? Convert.ToInt32(reader["Z_9NOTES"]) : 0;
                                }

                                if (!noteIdList.Contains(rowId))
                                {
                                    noteIdList.Add(rowId);
                                }
                            }
                        }
                    }

                    // Each lookup reads the Z_ENT number of one entity name from Z_PRIMARYKEY into
                    // its field. A missing name makes ExecuteScalar return null, which
                    // Convert.ToInt32 turns into 0.
                    cmd.CommandText = "select Z_ENT from Z_PRIMARYKEY where Z_NAME='ICAttachmentPreviewImage'";
                    preview_zent = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.CommandText = "select Z_ENT from Z_PRIMARYKEY where Z_NAME='ICMedia'";
                    media_zent = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.CommandText = "select Z_ENT from Z_PRIMARYKEY where Z_NAME='ICNote'";
                    note_zent = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.CommandText = "select Z_ENT from Z_PRIMARYKEY where Z_NAME='ICAttachment'";
                    attach_zent = Convert.ToInt32(cmd.ExecuteScalar());
                }
                if (IsSkip)
                {
                    return null;
                }

                //Query note content
                string noteContentNoEnt = ""; 
                
                // Version 10 and above read the creation date from ZCREATIONDATE1, earlier
                // versions from ZCREATIONDATE. Both queries keep the same column order because the
                // loop reads the dates by position 4 and 5, so no column may be inserted before
                // them. Rows with ZMARKEDFORDELETION=1 are left out here; QueryDeletedData reads
                // those.
                if (_iosVersion.Major >= 10)
                {
                    noteContentNoEnt = @"SELECT A.Z_PK,ZSNIPPET,ZTITLE1,ZDATA,ZCREATIONDATE1,ZMODIFICATIONDATE1,ZIDENTIFIER,ZNEEDSINITIALFETCHFROMCLOUD,ZMARKEDFORDELETION FROM ZICCLOUDSYNCINGOBJECT AS A,ZICNOTEDATA AS B WHERE A.ZNOTEDATA=B.Z_PK AND A.Z_ENT=(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICNote') and ZMARKEDFORDELETION!=1";
                }
                else
                {
                    noteContentNoEnt = @"SELECT A.Z_PK,ZSNIPPET,ZTITLE1,ZDATA,ZCREATIONDATE,ZMODIFICATIONDATE1,ZIDENTIFIER,ZNEEDSINITIALFETCHFROMCLOUD,ZMARKEDFORDELETION FROM ZICCLOUDSYNCINGOBJECT AS A,ZICNOTEDATA AS B WHERE A.ZNOTEDATA=B.Z_PK AND A.Z_ENT=(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICNote') and ZMARKEDFORDELETION!=1";
                }
             
            
                list = new List<NoteModel>();
                using (SQLiteCommand cmd = new SQLiteCommand(noteContentNoEnt, dbConnection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // A skip here keeps the notes read so far, and the attachment pass
                                // still runs for them, unlike the earlier checks that return null.
                                if (IsSkip)
                                {
                                    break;
                                }

                                try
                                {
                                    // fileSize adds the title's byte length in the default
                                    // encoding to the raw ZDATA length. Worked example: the title
                                    // "Milk" is 4 bytes and ZDATA is 120 bytes, so NoteSize is
                                    // 124. If the decoded content is empty, the title becomes the
                                    // content and its 4 bytes are added again, giving 128. A NULL
                                    // ZDATA gives just the 4 title bytes.
                                    long fileSize = 0;
                                    int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;

                                    NoteModel model = new NoteModel();
                                    model.IsCheck = false;
                                    model.RowId = rowId;
                                    model.Title = reader["ZTITLE1"] != DBNull.Value ? reader["ZTITLE1"].ToString() : "";
                                    byte[] tSize = System.Text.Encoding.Default.GetBytes(model.Title);
                                    if (tSize != null && tSize.Length > 0)
                                    {
                                        fileSize = tSize.Length;
                                    }

                                    object noteContent = reader["ZDATA"] != DBNull.Value ? reader["ZDATA"] : null;

                                    if (noteContent == null)
                                    {
                                        model.Content = model.Title;
                                    }
                                    else
                                    {
                                        if (noteContent != null && noteContent is Byte[])
                                        {
                                            Byte[] bytesData = noteContent as Byte[];
                    
                                            // AnalysisNoteData turns the ZDATA blob into text. Its
                                            // result becomes Content, and an empty result falls
                                            // back to the title below, while fileSize counts the
                                            // raw blob length, not the decoded text.
                                            string content = NoteDataManager.AnalysisNoteData(bytesData, true);

                                            model.Content = content;

                                            fileSize += bytesData.Length;
                                            

                                        }

                                        // A ZDATA value that is not a byte array also ends here,
                                        // because Content was never set, so such a note shows its
                                        // title.
                                        if (string.IsNullOrEmpty(model.Content))
                                        {
                                            model.Content = model.Title;
                                            tSize = System.Text.Encoding.Default.GetBytes(model.Content);
                                            if (tSize != null && tSize.Length > 0)
                                            {
                                                fileSize += tSize.Length;
                                            }
                                        }   
                                    }
                                    // The trash check comes after the model is built, so a trashed
                                    // note is read but neither added to the list nor counted in
                                    // progress.
                                    if (noteIdList.Contains(rowId))
                                    {
                                        continue;
                                    }

                                    model.NoteSize = fileSize;
                                    // Dates are read by ordinal (4 creation, 5 modification) and
                                    // stored as raw doubles; NULL becomes 0.0.
                                    model.CreatDate = reader.IsDBNull(4) ? 0.0 : reader.GetDouble(4);
                                    model.ModifyDate = reader.IsDBNull(5) ? 0.0 : reader.GetDouble(5);
                                    list.Add(model);

                                    // Progress is computed before _currCount is raised, so the
                                    // first note reports 0 percent. With _totalCount at 4, the
                                    // first four notes report 0, 25, 50 and 75.
                                    double progress = (double)_currCount / (double)_totalCount * 100;
                                    NoticeCallMessageEvent(model.Title);
                                    NoticeProgressEvent(progress);
                                    NoticeDeepCleanSizeAndCountEvent(fileSize, 1);
                                    _currCount++;

                                   
                                }
                                catch(Exception ex)
                                {
                                    // A failure on one row is logged, that row is left out, and
                                    // the loop goes on with the next note.
                                    ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                                }                             
                            }
                        }

                    }
                }

                
                StringBuilder sqlAttachmentSb = new StringBuilder();
                //查询附件,选择相关的列。包括Media的rowid和附件的Name。
                string querySqlIos9 = @"select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER4,ZCREATIONDATE,ZMODIFICATIONDATE1 from ZICCLOUDSYNCINGOBJECT where Z_ENT in(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment' OR Z_NAME='ICMedia' OR Z_NAME='ICAttachmentPreviewImage')";
                string querySql = @"select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER,ZCREATIONDATE,ZMODIFICATIONDATE1 from ZICCLOUDSYNCINGOBJECT where Z_ENT in(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment' OR Z_NAME='ICMedia' OR Z_NAME='ICAttachmentPreviewImage')";
                string querySqlIos10 = @"select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER,ZCREATIONDATE1,ZMODIFICATIONDATE1,ZATTACHMENT from ZICCLOUDSYNCINGOBJECT where Z_ENT in(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment' OR Z_NAME='ICMedia' OR Z_NAME='ICAttachmentPreviewImage')";

                using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                {
                    // Three column sets are possible. Exactly 9.0.0 reads the identifier from
                    // ZIDENTIFIER4. Version 10 and above read ZCREATIONDATE1 and add ZATTACHMENT,
                    // which links a preview image to its attachment row. Version equality compares
                    // every part, so "9.0.0" takes the ZIDENTIFIER4 query, while "9.0" (build -1)
                    // or "9.0.1" take the plain one. All three select rows of the attachment,
                    // media and preview-image entities in a single pass.
                    if (_iosVersion.Major >= 10)
                    {
                        cmd.CommandText = querySqlIos10;
                    }
                    else if (_iosVersion == new System.Version("9.0.0"))
                    {
                        cmd.CommandText = querySqlIos9;
                    }
                    else
                    {
                        cmd.CommandText = querySql;
                    }

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                bool isFound = false;

                                // First stage: a row that names a note or a media row is looked up
                                // by its ZNOTE among the notes built above. When only ZMEDIA is
                                // set, noteId is 0 and Find looks for a note with RowId 0. Rows
                                // whose note is not in the list, such as trashed ones, fall
                                // through to the second stage.
                                int noteId = reader["ZNOTE"] != DBNull.Value ? Convert.ToInt32(reader["ZNOTE"]) : 0;
                                int zMedia = reader["ZMEDIA"] != DBNull.Value ? Convert.ToInt32(reader["ZMEDIA"]) : 0;
                                int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                                int attachment = 0;
                                // ZATTACHMENT is read only on 10 and above; on other versions
                                // attachment stays 0.
                                if (_iosVersion.Major >= 10)
                                {
                                    attachment = reader["ZATTACHMENT"] != DBNull.Value ? Convert.ToInt32(reader["ZATTACHMENT"]) : 0;
                                }
                                
                                //查看是否在长列表中能找到
                                if (zMedia != 0 || noteId != 0)
                                {
                                    NoteModel model = list.Find(n => n.RowId == noteId);
                                    if (model != null)
                                    {
                                        // On 10 and above, any row pointing at a known note
                                        // becomes one of its attachments. Below 10, the row must
                                        // also be an attachment listed in the preview map, and the
                                        // map entry supplies its shown preview id and extra
                                        // preview rows. PreviewRowList is assigned the map entry's
                                        // list object, so both refer to the same list.
                                        if (_iosVersion.Major >= 10)
                                        {
                                            NoteAttachment attachModel = new NoteAttachment();
                                            attachModel.NoteID = noteId;
                                            attachModel.RowID = rowId;
                                            attachModel.MediaId = zMedia;
                                            // Column 6 is ZMODIFICATIONDATE in every query variant
                                            // and is read by position.
                                            attachModel.ModifyDate = reader.GetDouble(6);
                                            
                                            model.AttachmentList.Add(attachModel);
                                            isFound = true;
                                        }
                                        else
                                        {
                                            foreach (PreviewImages previewObj in previewImageList)
                                            {
                                                if (previewObj.AttachmentID == rowId)
                                                {
                                                    NoteAttachment attachModel = new NoteAttachment();
                                                    attachModel.NoteID = noteId;
                                                    attachModel.RowID = rowId;
                                                    attachModel.MediaId = zMedia;
                                                    attachModel.PreviewId = previewObj.ShowImageId;
                                                    attachModel.ModifyDate = reader.GetDouble(6);
                                                    attachModel.PreviewRowList = previewObj.PreviewRowList;
                                                    
                                                    model.AttachmentList.Add(attachModel);
                                                    isFound = true;
                                                    break;
                                                }
                                            }

                                        }

                                        // A row matched in the first stage is finished; an
                                        // unmatched row moves on to the second stage.
                                        if (isFound) { continue; }
                                    }
                                }

                                //没找到则进行下一步处理，ios 10 之前的记录，分别记录原始图片和需要显示的图片
                                bool isInclud = false;

                                //没找到就继续找，找到预览图，找到Media，看File是否已经设定了文件名，如果设置了文件名则认为是正确的附件，
                                //接下来根据设置的文件名来获取之前的类型是否为主文件，还是预览图，还是
                                //完成主附件和预览图的附件的设置
                                //附件里面滴Z_PK对应的行为0，则查看主附件是否存在，存在则是设置预览图，
                                //如果不存在，则继续寻找，是否预览图，是否Media,预览图的话，只需要
                                if (list.Count > 0)
                                {
                                    // Second stage: the row is compared with every attachment of
                                    // every note collected so far, and the first match decides
                                    // what the row is. Matching only sees attachments already
                                    // created, so a preview or media row is linked only when its
                                    // attachment row came earlier in this result set. isInclud
                                    // ends both loops after the first match.
                                    foreach (NoteModel noteModel in list)
                                    {
                                        foreach (NoteAttachment att in noteModel.AttachmentList)
                                        {
                                            string tmpMediaFileName = "";
                                            // On 10 and above ZATTACHMENT points from a preview
                                            // image to its attachment. The first preview found
                                            // becomes the main one, setting PreviewId, Identifer
                                            // as ZIDENTIFIER plus ".png", and the backup path.
                                            // Later previews only add rows and backup paths.
                                            if (_iosVersion.Major >= 10)
                                            {
                                                tmpMediaFileName = reader["ZIDENTIFIER"] != DBNull.Value ? reader["ZIDENTIFIER"].ToString() : "";
                                                if (att.RowID == attachment)
                                                {
                                                    // PreviewId 0 means no main preview has been set
                                                    // yet. Worked example: attachment 10 meets preview
                                                    // rows 31 then 32. Row 31 becomes PreviewId with the
                                                    // file "<ZIDENTIFIER>.png". Row 32 goes to
                                                    // PreviewRowList, and its path goes to
                                                    // PreviewBackupPathList if that backup file exists.
                                                    if (att.PreviewId == 0)
                                                    {
                                                        att.PreviewId = rowId;
                                                        att.Identifer = tmpMediaFileName;
                                                        att.Identifer += ".png"; 
                                                        att.FileName = att.Identifer;
                                                        long fileSize = 0;
                                                        // GetNoteChildDBPath maps the file name to a backup
                                                        // path and returns a size. When the file is on disk,
                                                        // the size is replaced by the file's length and the
                                                        // attachment is added to the AttachmentList field.
                                                        att.BackUpFilePath = configure.GetNoteChildDBPath(att.Identifer, out fileSize);
                                                        if (File.Exists(att.BackUpFilePath))
                                                        {
                                                            FileInfo fileInfo = new FileInfo(att.BackUpFilePath);
                                                            if (fileInfo != null)
                                                            {
                                                                fileSize = fileInfo.Length;
                                                            }
                                                            att.FileSize = fileSize;
                                                            AttachmentList.Add(att);
                                                        }
                                                        else
                                                        {
                                                            // When the main preview's backup file is missing,
                                                            // the note's attachment list is replaced with an
                                                            // empty one, so that note is left with no
                                                            // attachments. The break then ends the scan for this
                                                            // row.
                                                            noteModel.AttachmentList = new List<NoteAttachment>();
                                                        }

                                                        isInclud = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        att.PreviewRowList.Add(rowId);
                                                        tmpMediaFileName += ".png";
                                                        long fileSize = 0;
                                                        string backuppath = configure.GetNoteChildDBPath(tmpMediaFileName, out fileSize);
                                                        // An extra preview is recorded only when its backup
                                                        // file exists. If the attachment has no main backup
                                                        // path yet, this preview's name and size are copied
                                                        // into the attachment.
                                                        if (!string.IsNullOrEmpty(backuppath) && File.Exists(backuppath))
                                                        {
                                                            if (string.IsNullOrEmpty(att.BackUpFilePath))
                                                            {
                                                                att.Identifer = tmpMediaFileName;
                                                                att.FileName = tmpMediaFileName;
                                                                att.FileSize = fileSize;
                                                            }
                                                            att.PreviewBackupPathList.Add(backuppath);
                                                        }

                                                        isInclud = true;
                                                        break;
                                                    }
                                                }

                                                // A media row matches through the attachment's
                                                // MediaId. Its file list comes from
                                                // GetNoteMediaChildDBPath, and a null result leaves
                                                // MediaFilePath unchanged.
                                                if (rowId == att.MediaId)
                                                {
                                                    string _tmpMediaFileName = tmpMediaFileName;
                                                    long fileSize = 0;
                                                    List<string> mediapaths = configure.GetNoteMediaChildDBPath(_tmpMediaFileName, out fileSize);
                                                    if (mediapaths != null)
                                                    {
                                                        att.MediaFilePath = mediapaths;
                                                    }
                                                    isInclud = true;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Below 10, every attachment visited takes this
                                                // row's identifier before the tests run, so a
                                                // matched attachment carries the identifier of the
                                                // row that matched it. Exactly 9.0.0 reads
                                                // ZIDENTIFIER4; other versions read ZIDENTIFIER.
                                                if (_iosVersion == new System.Version("9.0.0"))
                                                {
                                                    att.Identifer = reader["ZIDENTIFIER4"] != DBNull.Value ? reader["ZIDENTIFIER4"].ToString() : "";
                                                }
                                                else
                                                {
                                                    att.Identifer = reader["ZIDENTIFIER"] != DBNull.Value ? reader["ZIDENTIFIER"].ToString() : "";
                                                }

                                                // Here the map built from Z_4PREVIEWIMAGES decides
                                                // the role. The row equal to PreviewId is the main
                                                // preview, a row listed in PreviewRowList is an
                                                // extra preview, and a row equal to MediaId is the
                                                // media. The first two build "<identifier>.png"
                                                // backup paths the same way as the version 10
                                                // branch.
                                                if (att.PreviewId == rowId)
                                                {
                                                    att.Identifer += ".png";
                                                    att.FileName = att.Identifer;
                                                    long fileSize = 0;
                                                    att.BackUpFilePath = configure.GetNoteChildDBPath(att.Identifer, out fileSize);
                                                    if (File.Exists(att.BackUpFilePath))
                                                    {
                                                        FileInfo fileInfo = new FileInfo(att.BackUpFilePath);
                                                        if (fileInfo != null)
                                                        {
                                                            fileSize = fileInfo.Length;
                                                        }

                                                        att.FileSize = fileSize;
                                                        AttachmentList.Add(att);
                                                    }
                                                    else
                                                    {
                                                        noteModel.AttachmentList = new List<NoteAttachment>();
                                                    }

                                                    isInclud = true;

                                                    break;
                                                }
                                                else if (att.PreviewRowList.Contains(rowId))
                                                {
                                                    tmpMediaFileName += ".png";

                                                    long fileSize = 0;
                                                    string backuppath = configure.GetNoteChildDBPath(tmpMediaFileName, out fileSize);
                                                    if (!string.IsNullOrEmpty(backuppath) && File.Exists(backuppath))
                                                    {
                                                        if (string.IsNullOrEmpty(att.BackUpFilePath))
                                                        {
                                                            att.Identifer = tmpMediaFileName;
                                                            att.FileName = tmpMediaFileName;
                                                            att.FileSize = fileSize;
                                                        }
                                                        att.PreviewBackupPathList.Add(backuppath);
                                                    }

                                                    isInclud = true;

                                                    break;
                                                }
                                                else if (rowId == att.MediaId)
                                                {
                                                    string _tmpMediaFileName = tmpMediaFileName;
                                                    long fileSize = 0;
                                                    List<string> mediapaths = configure.GetNoteMediaChildDBPath(_tmpMediaFileName, out fileSize);
                                                    if (mediapaths != null)
                                                    {
                                                        att.MediaFilePath = mediapaths;
                                                    }

                                                    isInclud = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (isInclud)
                                        {
                                            break;
                                        }
                                    }
                                }

                            }
                        }

                    }
                }

                // The connection is closed on this path only. The returned notes carry any
                // attachments found for them.
                CloseDBCon();
            }

            return list;
        }

        #endregion

        /// <summary>
        /// Builds a flat list of attachments that is not grouped under notes. It first builds a
        /// preview map from each attachment id to its shown preview and extra previews, then makes
        /// one pass over all attachment, media and preview rows that creates attachments and fills
        /// in their preview and media paths. Returns an empty list when the connection cannot be
        /// opened, and null when the skip flag is set before the main pass.
        /// </summary>
        public List<NoteAttachment> QueryNoteAttachmentContent()
        {
            List<NoteAttachment> list = new List<NoteAttachment>();

            PhoneCleanView.Utilities.ConfigureTool configure = PhoneCleanView.Utilities.ConfigureTool.CreateInstence();
            //主附件中有附件的列表
            List<PreviewImages> previewImageList = new List<PreviewImages>();
            int currentAttachementId = 0;
            if (OpenDBCon())
            {
                // _totalCount counts only attachment-entity rows not marked for deletion, while
                // _currCount below rises for every row read, media and preview rows included.
                _currCount = 0;
                StringBuilder sqlString = new StringBuilder();
                sqlString.Append("SELECT Count(*) FROM ZICCLOUDSYNCINGOBJECT where Z_ENT=(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment') and ZMARKEDFORDELETION==0");

                using (SQLiteCommand cmd = new SQLiteCommand(sqlString.ToString(), dbConnection))
                {
                    var result = cmd.ExecuteScalar();
                    if (result != null)
                    {
                        _totalCount = Convert.ToInt32(result);
                    }
                }

                //ios 10 先处理attach之里面的自己ZATTACHMENT新添加字段的包含关系
                if (_iosVersion.Major >= 10)
                {
                    // On 10 and above the map is built from the preview-image rows themselves
                    // through their ZATTACHMENT link, leaving out rows marked for deletion; below
                    // 10 the Z_4PREVIEWIMAGES link table is used instead. Both fill the same list
                    // with the same grouping: the first preview of an attachment becomes
                    // ShowImageId, and later consecutive ones go to PreviewRowList.
                    using (SQLiteCommand cmd = new SQLiteCommand(@"select Z_PK,ZATTACHMENT FROM ZICCLOUDSYNCINGOBJECT " +
                        "WHERE ZMARKEDFORDELETION==0 AND " +
                            "Z_ENT=(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachmentPreviewImage')", dbConnection))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int attachementId = reader["ZATTACHMENT"] != DBNull.Value ? Convert.ToInt32(reader["ZATTACHMENT"]) : 0;
                                int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;

                                if (attachementId != 0 && rowId != 0)
                                {
                                    if (attachementId != currentAttachementId)
                                    {
                                        PreviewImages pi = new PreviewImages();
                                        currentAttachementId = attachementId;
                                        pi.AttachmentID = attachementId;
                                        pi.ShowImageId = rowId;
                                        previewImageList.Add(pi);
                                    }
                                    else
                                    {
                                        previewImageList.Find(i => i.AttachmentID == attachementId).PreviewRowList.Add(rowId);
                                    }
                                }
                            }
                        }
                    }

                } 
                
                // For any version only one of the two map builders runs, so currentAttachementId
                // carries nothing from one to the other.
                const string previewManageSql = @"SELECT Z_4ATTACHMENTS,Z_5PREVIEWIMAGES FROM Z_4PREVIEWIMAGES";
                if (_iosVersion.Major < 10 && CheckTableExist("Z_4PREVIEWIMAGES"))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(previewManageSql, dbConnection))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    int attachementId = reader["Z_4ATTACHMENTS"] != DBNull.Value ?
                                        Convert.ToInt32(reader["Z_4ATTACHMENTS"]) : 0;
                                    int rowId = reader["Z_5PREVIEWIMAGES"] != DBNull.Value ?
                                        Convert.ToInt32(reader["Z_5PREVIEWIMAGES"]) : 0;
                                    if (attachementId != 0 && rowId != 0)
                                    {
                                        if (attachementId != currentAttachementId)
                                        {
                                            PreviewImages pi = new PreviewImages();
                                            currentAttachementId = attachementId;
                                            pi.AttachmentID = attachementId;
                                            pi.ShowImageId = rowId;
                                            previewImageList.Add(pi);
                                        }
                                        else
                                        {
                                            previewImageList.Find(i => i.AttachmentID == attachementId).PreviewRowList.Add(rowId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                

                // The main pass needs ZICCLOUDSYNCINGOBJECT; when it is missing, the list stays
                // empty.
                if (CheckTableExist("ZICCLOUDSYNCINGOBJECT"))
                {
                    //Query attach content
                    //IOS 10 新增加了一个删除字段，对于删除的都是标位删除。
                    string querySqlIos9 = "select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER4,ZCREATIONDATE,ZMODIFICATIONDATE1 from ZICCLOUDSYNCINGOBJECT where Z_ENT in(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment' OR Z_NAME='ICMedia' OR Z_NAME='ICAttachmentPreviewImage')";
                    string querySql = "select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER,ZCREATIONDATE,ZMODIFICATIONDATE1 from ZICCLOUDSYNCINGOBJECT where Z_ENT in(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment' OR Z_NAME='ICMedia' OR Z_NAME='ICAttachmentPreviewImage')";
                    string querySqlIos10 = "select Z_PK,ZSNIPPET,ZTITLE1,ZFILESIZE,ZNOTE,ZMEDIA,ZMODIFICATIONDATE,ZFILENAME,ZIDENTIFIER,ZCREATIONDATE1,ZMODIFICATIONDATE1,ZATTACHMENT from ZICCLOUDSYNCINGOBJECT " +
                        "where Z_ENT in(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICAttachment'  OR Z_NAME='ICMedia' OR Z_NAME='ICAttachmentPreviewImage')";

                    // A skip before the main pass returns null instead of an empty list.
                    if (IsSkip)
                    {
                        return null;
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                    {
                        if (_iosVersion.Major >= 10)
                        {
                            cmd.CommandText = querySqlIos10;
                        }
                        else if (_iosVersion == new System.Version("9.0.0"))
                        {
                            cmd.CommandText = querySqlIos9;
                        }
                        else
                        {
                            cmd.CommandText = querySql;
                        }

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    if (IsSkip)
                                    {
                                        break;
                                    }

                                    int noteId = reader["ZNOTE"] != DBNull.Value ? Convert.ToInt32(reader["ZNOTE"]) : 0;
                                    int zMedia = reader["ZMEDIA"] != DBNull.Value ? Convert.ToInt32(reader["ZMEDIA"]) : 0;
                                    int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                                    if (_iosVersion.Major >= 10 && reader["ZATTACHMENT"] != DBNull.Value)
                                    {
                                        int attachment = Convert.ToInt32(reader["ZATTACHMENT"]);
                                    }
                                    

                                    // A row naming a note or a media row, whose own Z_PK is a
                                    // mapped attachment id, becomes a new NoteAttachment. The
                                    // backup path for its bare ZIDENTIFIER, with no extension,
                                    // goes into PreviewBackupPathList, and its main preview id and
                                    // extra preview rows come from the map entry.
                                    if (zMedia != 0 || noteId != 0)
                                    {

                                        if (previewImageList.Count > 0)
                                        {
                                            foreach (PreviewImages previewObj in previewImageList)
                                            {
                                                if (previewObj.AttachmentID == rowId)
                                                {
                                                    NoteAttachment model = new NoteAttachment();
                                                    model.IsCheck = false;
                                                    model.RowID = rowId;
                                                    string tmpMediaFileName = reader["ZIDENTIFIER"] != DBNull.Value ? reader["ZIDENTIFIER"].ToString() : "";
                                                    long fileSize = 0;
                                                    string previewBackUpFilePath = configure.GetNoteChildDBPath(tmpMediaFileName, out fileSize);
                                                    model.PreviewBackupPathList.Add(previewBackUpFilePath);
                                                    model.MediaId = zMedia;
                                                    model.PreviewId = previewObj.ShowImageId;
                                                    model.ModifyDate = reader.GetDouble(6);
                                                    model.PreviewRowList = previewObj.PreviewRowList;
                                                    list.Add(model);
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    // The same row is then tested three more times, each test on
                                    // its own: as the media of an attachment (MediaId), as its
                                    // main preview (PreviewId), and as one of its extra previews
                                    // (PreviewRowList). Find stops at the first attachment that
                                    // passes each test, so a row shared by two attachments is
                                    // applied to only one of them.
                                    NoteAttachment model1 = list.Find(attach => attach.MediaId == rowId);
                                    if (model1 != null)
                                    {
                                        string tmpMediaFileName = reader["ZIDENTIFIER"] != DBNull.Value ?
                                        reader["ZIDENTIFIER"].ToString() : "";
                                        string fileName = reader["ZFILENAME"] != DBNull.Value ?
                                            reader["ZFILENAME"].ToString() : "";
                                        // Media files are addressed as
                                        // "<ZIDENTIFIER>/<ZFILENAME>". For example, the identifier
                                        // abc with the file name photo.jpg gives "abc/photo.jpg".
                                        string _tmpMediaFileName = tmpMediaFileName + "/" + fileName;
                                        long fileSize = 0;
                                        string mediaFilePath = configure.GetNoteChildDBPath(_tmpMediaFileName, out fileSize);
                                        model1.PreviewBackupPathList.Add(mediaFilePath);
                                    }

                                    // The main preview gives the attachment its visible name
                                    // "<ZIDENTIFIER>.png", its backup path and its size. The size
                                    // is the out value of GetNoteChildDBPath, not a length read
                                    // from disk, and this is the only point where this method
                                    // reports size and count.
                                    NoteAttachment model2 = list.Find(attach => attach.PreviewId == rowId);
                                    if (model2 != null)
                                    {
                                        model2.Identifer = reader["ZIDENTIFIER"] != DBNull.Value ? reader["ZIDENTIFIER"].ToString() : "";
                                        model2.Identifer += ".png";
                                        model2.FileName = model2.Identifer;

                                        long fileSize = 0;
                                        model2.BackUpFilePath = configure.GetNoteChildDBPath(model2.Identifer, out fileSize);

                                        model2.FileSize = fileSize;

                                        NoticeDeepCleanSizeAndCountEvent(model2.FileSize, 1);
                                        NoticeCallMessageEvent(model2.Identifer + "...");
                                    }

                                    // An extra preview without a file name uses
                                    // "<ZIDENTIFIER>.png". A row with a file name is kept only
                                    // when the name contains ".drawing"; any other named row hits
                                    // continue, which also skips the progress update below for
                                    // that row.
                                    NoteAttachment model3 = list.Find(attach => attach.PreviewRowList.Contains(rowId));
                                    if (model3 != null)
                                    {
                                        string fileName = reader["ZFILENAME"] != DBNull.Value ?
                                            reader["ZFILENAME"].ToString() : "";
                                        string tmpMediaFileName = "";
                                        if (string.IsNullOrEmpty(fileName))
                                        {
                                            tmpMediaFileName = reader["ZIDENTIFIER"] != DBNull.Value ? reader["ZIDENTIFIER"].ToString() : "";
                                            tmpMediaFileName += ".png";
                                        }
                                        else
                                        {
                                            if (!fileName.Contains(".drawing"))
                                            {
                                                continue;
                                            }
                                            tmpMediaFileName = fileName;
                                        }

                                        long fileSize = 0;
                                        string mediaFilePath = configure.GetNoteChildDBPath(tmpMediaFileName, out fileSize);
                                        model3.PreviewBackupPathList.Add(mediaFilePath);

                                    }

                                    // Progress is computed before the increment, so the first row
                                    // that reaches this point reports 0 percent.
                                    double progress = (double)_currCount / (double)_totalCount * 100;
                                    NoticeProgressEvent(progress);
                                    _currCount++;
                                }
                            }
                        }
                    }
                }


                CloseDBCon();

            }
            return list;
        }

        #region Query Low Db

        /// <summary>
        /// Reads notes from the layout used below version 9: ZNOTE left-joined with ZNOTEBODY on
        /// ZOWNER, so a note without a body still appears with empty content, and a note with two
        /// body rows appears twice. Returns null when the connection fails, when ZNOTE is absent,
        /// or when the skip flag is set before the read; a skip during the read keeps the notes
        /// read so far.
        /// </summary>
        List<NoteModel> QueryLowDB()
        {
            List<NoteModel> list = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("znote"))
                {
                    if (IsSkip)
                    {
                        return null;
                    }

                    _currCount = 0;

                    StringBuilder sql = new StringBuilder();
                    sql.Append("SELECT Count(*) FROM ZNOTE");

                    using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                    {
                        var result = cmd.ExecuteScalar();
                        if (result != null)
                        {
                            _totalCount = Convert.ToInt32(result);
                        }
                    }

                    if (IsSkip)
                    {
                        return null;
                    }
                    // Dates are read by position, 4 for ZCREATIONDATE and 5 for ZMODIFICATIONDATE,
                    // so the column order of this SELECT has to stay as it is.
                    const string noteContentSql = @"SELECT A1.Z_PK,A2.ZOWNER,A1.ZCONTENTTYPE,A1.ZDELETEDFLAG,A1.ZCREATIONDATE,A1.ZMODIFICATIONDATE,A1.ZAUTHOR,A1.ZGUID,A1.ZSERVERID,A1.ZSUMMARY,A1.ZTITLE,A2.ZCONTENT FROM ZNOTE A1 LEFT JOIN ZNOTEBODY A2 ON A1.Z_PK=A2.ZOWNER";
                    list = new List<NoteModel>();
                    using (SQLiteCommand cmd = new SQLiteCommand(noteContentSql, dbConnection))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    if (IsSkip)
                                    {
                                        break;
                                    }


                                    // NoteSize is the default-encoding byte length of the title
                                    // plus the body text. For example, the title "Milk" and the
                                    // body "Buy 2 litres" give 4 + 12 = 16.
                                    long fileSize = 0;
                                    NoteModel model = new NoteModel();
                                    model.IsCheck = false;

                                    model.RowId = reader["z_pk"] != DBNull.Value ? Convert.ToInt32(reader["z_pk"]) : 0;
                                    model.Author = reader["zauthor"] != DBNull.Value ? reader["zauthor"].ToString() : "";
                                    model.Title = reader["ztitle"] != DBNull.Value ? reader["ztitle"].ToString() : "";
                                    byte[] tSize = System.Text.Encoding.Default.GetBytes(model.Title);
                                    if (tSize != null && tSize.Length > 0)
                                    {
                                        fileSize = tSize.Length;
                                    }
                                    model.Content = reader["zcontent"] != DBNull.Value ? reader["zcontent"].ToString() : "";
                                    tSize = System.Text.Encoding.Default.GetBytes(model.Content);
                                    if (tSize != null && tSize.Length > 0)
                                    {
                                        fileSize += tSize.Length;
                                    }
                                    model.NoteSize = fileSize;
                                    model.CreatDate = reader.GetDouble(4);
                                    model.ModifyDate = reader.GetDouble(5);
                                    list.Add(model);

                                    double progress = (double)_currCount / (double)_totalCount * 100;
                                    NoticeCallMessageEvent(model.Title);
                                    NoticeProgressEvent(progress);
                                    NoticeDeepCleanSizeAndCountEvent(fileSize, 1);
                                    _currCount++;
                                }
                            }

                        }
                    }

                }

                CloseDBCon();
            }
            return list;
        }

        #endregion

        #region Load Delete Data
        /// <summary>
        /// Collects deleted notes into one list. On 9 and above, the ZICCLOUDSYNCINGOBJECT helper
        /// reads rows through the inherited table helpers, and then the rows that are still present
        /// but flagged ZMARKEDFORDELETION=1 are added through plain SQL. Below 9, QureyDeleteData
        /// reads ZNOTE and ZNOTEBODY the same way. The list is empty, never null, when the
        /// connection cannot be opened.
        /// </summary>
        public List<NoteModel> QuerySafeDeleteData()
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("---------Query Note Delete Datas----------");
            List<NoteModel> list = new List<NoteModel>();
            if (OpenDBCon())
            {                
                if (_iosVersion.Major >= 9)
                {
                    // SearchColumnsInfo in the helpers takes no table name. In this class each use
                    // of it follows a QueryTablePragma call for the table being read, as here.
                    QueryTablePragma("ZICCLOUDSYNCINGOBJECT");
                    QueryHightDeleteData(list);

                    // QueryDeletedData runs after the helper above has freed its library data and
                    // still reads through the open dbConnection.
                    QueryDeletedData(list);
                }
                else
                {
                    QueryTablePragma("ZNOTE");
                    QureyDeleteData(list);
                }

                CloseDBCon();
            }

            return list;

        }
        #endregion

        /// <summary>
        /// Query Delete Data.Ios 8.3,8.4
        /// </summary>
        /// <returns></returns>
        public void QureyDeleteData(List<NoteModel> modelList)
        {
            // Reads deleted notes of the older layout in two parts. ZNOTE rows give the author,
            // the title and the dates, with the title reused as content. ZNOTEBODY text then gives
            // one more model for each non-empty body. Both parts walk row indexes 1 to
            // GetTableRows and read columns through the inherited helpers. A null list or an empty
            // resolvePath ends the method before any table is read.
            if (modelList == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(resolvePath))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }

            #region Column

            // The order of this array matters: index 0 is the author, 1 the title, 2 the creation
            // date and 3 the modification date, and the code below reads them by these positions.
            string[] columns = new string[4] { "zauthor", "ztitle", "zcreationdate", "zmodificationdate" };

            List<SqlitePragma> znoteColumns = SearchColumnsInfo(columns);
            if (znoteColumns == null || znoteColumns.Count <= 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            #endregion

            #region Znote
            string tableName = "ZNOTE";
            if (TableIsReady(tableName))
            {
                try
                {
                    // SetValidRule is fetched from the loaded library by name and called once for
                    // each requested column with an empty string. A failure here is logged, and
                    // reading the rows still goes ahead.
                    DataBaseParse.DllInvoke.SetValidRule maxColumnDelegate = dllInvoke.Invoke("SetValidRule", typeof(DataBaseParse.DllInvoke.SetValidRule)) as DataBaseParse.DllInvoke.SetValidRule;

                    foreach (SqlitePragma sp in znoteColumns)
                    {
                        maxColumnDelegate(sp.ColumnId, "", null);
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                }

                int totalRow = GetTableRows(tableName);
                if (totalRow > 0)
                {
                    // Row indexes start at 1 and run to totalRow inclusive. Each row is read in
                    // its own try, so a failing row is logged and skipped.
                    for (int i = 1; i <= totalRow; i++)
                    {
                        try
                        {
                            long size = 0;
                            NoteModel model = new NoteModel();
                            model.IsDeleteData = true;

                            model.Author = GetTextColumnData(tableName, columns[0], i);
                            model.Title = GetTextColumnData(tableName, columns[1], i);

                            // These rows give no body text, so the title is used as content and
                            // NoteSize is its byte length in the default encoding. Rows with an
                            // empty title are dropped after their dates have been read.
                            model.Content = model.Title;
                            byte[] bList = System.Text.Encoding.Default.GetBytes(model.Content);
                            if (bList != null && bList.Length > 0)
                            {
                                size = bList.Length;
                            }
                            model.NoteSize = size;                            
                            model.CreatDate = GetTimeStampColumnData(tableName, columns[2], i);
                            model.ModifyDate = GetTimeStampColumnData(tableName, columns[3], i);

                            if (string.IsNullOrEmpty(model.Title))
                            {
                                continue;
                            }

                            modelList.Add(model);

                            NoticeCallMessageEvent(model.Title);
                            NoticeDeepCleanSizeAndCountEvent(size, 1);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("query sigle znote(delete) error!---StackTrace:{0}---Message:{1}",
                                ex.StackTrace, ex.Message));
                        }
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }

            // CloseTable runs whether or not the table was ready.
            CloseTable(tableName);

            #endregion

            //Delete data znotebody
            #region Column

            QueryTablePragma("ZNOTEBODY");

            List<string> noteContentList = new List<string>();
            string[] ncolumns = new string[1] { "zcontent" };

            List<SqlitePragma> zNoteBodyColumns = SearchColumnsInfo(ncolumns);
            if (zNoteBodyColumns == null || zNoteBodyColumns.Count <= 0)
            {
                // Without a zcontent column, the library data is freed and the method ends; the
                // ZNOTE results already in modelList are kept.
                FreeSqlLibraryData();
                FreeLoadLibrary();
                return;
            }
            #endregion

            #region Znotebody

            tableName = "ZNOTEBODY";

            if (TableIsReady(tableName))
            {
                try
                {
                    DataBaseParse.DllInvoke.SetValidRule maxColumnDelegate = dllInvoke.Invoke("SetValidRule", typeof(DataBaseParse.DllInvoke.SetValidRule)) as DataBaseParse.DllInvoke.SetValidRule;

                    foreach (SqlitePragma sp in zNoteBodyColumns)
                    {
                        // Unlike the ZNOTE columns, the body column is registered with a single
                        // space.
                        maxColumnDelegate(sp.ColumnId, " ", null);
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                }

                {
                    int totalRow = GetTableRows(tableName);
                    if (totalRow > 0)
                    {
                        for (int i = 1; i <= totalRow; i++)
                        {
                            // Bodies are first gathered into noteContentList, with empty text
                            // skipped, and only then turned into models. These models have no
                            // author and no dates.
                            string tmpCon = GetTextColumnData(tableName, "zcontent", i);
                            if (!string.IsNullOrEmpty(tmpCon))
                            {
                                noteContentList.Add(tmpCon);
                            }
                        }
                    }

                    if (noteContentList != null && noteContentList.Count > 0)
                    {
                        foreach (string con in noteContentList)
                        {
                            try
                            {
                                long size = 0;
                                NoteModel model = new NoteModel();

                                if (string.IsNullOrEmpty(con))
                                {
                                    continue;
                                }

                                // The deleted-note title is the text before the first "<div>". For
                                // example, "Shopping<div>milk</div>" gives "Shopping", and
                                // "&nbsp;" becomes a space.
                                if (con.Contains("<div>"))
                                {
                                    model.Title = con.Substring(0, con.IndexOf("<div>"));
                                }
                                else
                                {
                                    model.Title = con;
                                }

                                // NoteSize for a body is the default-encoding byte length of the
                                // whole body, markup included, not of the title.
                                model.IsDeleteData = true;
                                model.Title = model.Title.Replace("&nbsp;"," ");
                                model.Title = model.Title.Trim();

                                model.Content = con;

                                byte[] bList = System.Text.Encoding.Default.GetBytes(con);
                                if (bList != null && bList.Length > 0)
                                {
                                    size = bList.Length;
                                }
                                model.NoteSize = size;
                                
                                modelList.Add(model);

                                NoticeCallMessageEvent(model.Title);
                                NoticeDeepCleanSizeAndCountEvent(size, 1);
                            }
                            catch (Exception ex)
                            {
                                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("query sigle notecontent(delete) error!---StackTrace:{0}---Message:{1}",
                                    ex.StackTrace, ex.Message));
                            }
                        }
                    }
                }
            }

            CloseTable(tableName);

            #endregion

            // The library data and the loaded library are released once both parts are done.
            FreeSqlLibraryData();
            FreeLoadLibrary();
        }

        /// <summary>
        /// Query Deleted Data
        /// </summary>
        /// <returns></returns>
        private void QueryHightDeleteData(List<NoteModel> modelList)
        {
            // Follows the same pattern as QureyDeleteData, for ZICCLOUDSYNCINGOBJECT only. The
            // title comes from ZTITLE1, the content from ZSNIPPET (or the title when the snippet
            // is empty), the dates come by column name, and rows with an empty title are dropped.
            // It ends by freeing the library data and the library, so any reading after it goes
            // through dbConnection.
            if (modelList == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(resolvePath))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }

            #region Column

            // Index 0 is the snippet, 1 the title, 2 the creation date and 3 the modification
            // date; the reads below use these positions.
            string[] columns = new string[4] { "ZSNIPPET", "ZTITLE1", "ZCREATIONDATE", "ZMODIFICATIONDATE1" };

            List<SqlitePragma> znoteColumns = SearchColumnsInfo(columns);
            if (znoteColumns == null || znoteColumns.Count <= 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            #endregion

            #region Znote
            string tableName = "ZICCLOUDSYNCINGOBJECT";
            if (TableIsReady(tableName))
            {
                try
                {
                    DataBaseParse.DllInvoke.SetValidRule maxColumnDelegate = dllInvoke.Invoke("SetValidRule", typeof(DataBaseParse.DllInvoke.SetValidRule)) as DataBaseParse.DllInvoke.SetValidRule;

                    foreach (SqlitePragma sp in znoteColumns)
                    {
                        maxColumnDelegate(sp.ColumnId, "", null);
                    }
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                }

                int totalRow = GetTableRows(tableName);
                if (totalRow > 0)
                {
                    for (int i = 1; i <= totalRow; i++)
                    {
                        try
                        {
                            long size = 0;
                            NoteModel model = new NoteModel();
                            model.IsDeleteData = true;

                            model.Title = GetTextColumnData(tableName, columns[1], i);
                            byte[] bList = System.Text.Encoding.Default.GetBytes(model.Content);
                            if (bList != null && bList.Length > 0)
                            {
                                size = bList.Length;
                            }

                            // When a snippet exists it becomes the content and its bytes are added
                            // to size. When it is empty, the title serves as content and size is
                            // not raised again.
                            string snippet = GetTextColumnData(tableName, columns[0], i);
                            if (string.IsNullOrEmpty(snippet))
                            {
                                model.Content = model.Title;
                            }
                            else
                            {
                                model.Content = snippet;
                                bList = System.Text.Encoding.Default.GetBytes(model.Content);
                                if (bList != null && bList.Length > 0)
                                {
                                    size += bList.Length;
                                }
                            }

                            

                            
                            model.NoteSize = size;                            
                            model.CreatDate = GetTimeStampColumnData(tableName, columns[2], i);
                            model.ModifyDate = GetTimeStampColumnData(tableName, columns[3], i);

                            if (string.IsNullOrEmpty(model.Title))
                            {
                                continue;
                            }

                            modelList.Add(model);

                            NoticeCallMessageEvent(model.Title);
                            NoticeDeepCleanSizeAndCountEvent(size, 1);
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("query sigle znote(delete) error!---StackTrace:{0}---Message:{1}",
                                ex.StackTrace, ex.Message));
                        }
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }

            CloseTable(tableName);

            #endregion

            FreeSqlLibraryData();
            FreeLoadLibrary();
        }

        /// <summary>
        /// Query Deleted Data
        /// </summary>
        /// <returns></returns>
        private void QueryDeletedData(List<NoteModel> modelList)
        {
            // Reads notes that are still present but flagged ZMARKEDFORDELETION=1, joined with
            // their ZICNOTEDATA row. This mirrors the note query in QueryHightDB but uses
            // ZCREATIONDATE for every version. It runs on the connection opened by
            // QuerySafeDeleteData and leaves it open, and its models do not set IsDeleteData.
            const string noteContentSql = @"SELECT A.Z_PK,ZSNIPPET,ZTITLE1,ZDATA,ZCREATIONDATE,ZMODIFICATIONDATE1,ZIDENTIFIER,ZNEEDSINITIALFETCHFROMCLOUD,ZMARKEDFORDELETION FROM ZICCLOUDSYNCINGOBJECT AS A,ZICNOTEDATA AS B WHERE A.ZNOTEDATA=B.Z_PK AND A.Z_ENT=(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICNote') and ZMARKEDFORDELETION=1";
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(noteContentSql, dbConnection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (IsSkip)
                                {
                                    break;
                                }

                                try
                                {
                                    long fileSize = 0;
                                    int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;

                                    NoteModel model = new NoteModel();
                                    model.IsCheck = false;
                                    model.RowId = rowId;
                                    model.Title = reader["ZTITLE1"] != DBNull.Value ? reader["ZTITLE1"].ToString() : "";
                                    byte[] tSize = System.Text.Encoding.Default.GetBytes(model.Title);
                                    if (tSize != null && tSize.Length > 0)
                                    {
                                        fileSize = tSize.Length;
                                    }

                                    object noteContent = reader["ZDATA"] != DBNull.Value ? reader["ZDATA"] : null;

                                    if (noteContent == null)
                                    {
                                        model.Content = model.Title;
                                    }
                                    else
                                    {
                                        // A ZDATA value that is not a byte array leaves bytesData
                                        // null; the exception that follows is caught by the
                                        // per-row handler and the row is dropped. NoteSize is the
                                        // title's bytes plus the raw ZDATA length, so the decoded
                                        // text is not counted.
                                        Byte[] bytesData = noteContent as Byte[];

                                        string content = NoteDataManager.AnalysisNoteData(bytesData, true);

                                        model.Content = content;
                                        tSize = System.Text.Encoding.Default.GetBytes(model.Content);

                                        fileSize += bytesData.Length;
                                    }

                                    model.NoteSize = fileSize;
                                    
                                    model.CreatDate = reader.IsDBNull(4) ? 0.0 : reader.GetDouble(4);
                                    model.ModifyDate = reader.IsDBNull(5) ? 0.0 : reader.GetDouble(5);
                                    modelList.Add(model);

                                    // _currCount and _totalCount are not reset in this method, so
                                    // progress continues from the values the previous run left.
                                    double progress = (double)_currCount / (double)_totalCount * 100;
                                    NoticeCallMessageEvent(model.Title);
                                    NoticeProgressEvent(progress);
                                    NoticeDeepCleanSizeAndCountEvent(fileSize, 1);
                                    _currCount++;
                                    
                                }
                                catch (Exception ex)
                                {
                                    ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("query deleted note failed.Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        #region Delete Note
        public void DeleteNoteDBContent(List<NoteModel> noteList)
        {
            // Deletes the checked notes of the list, then runs VACUUM so SQLite rewrites the file
            // without its freed pages. A null or empty list does nothing. The connection is opened
            // and closed once more at the end.
            if (noteList != null && noteList.Count > 0)
            {
                if (OpenDBCon())
                {
                    _currCount = 0;
                    // _totalCount is the whole list size, unchecked notes included, so progress
                    // reaches 100 only when every note in the list is checked and deleted.
                    _totalCount = noteList.Count;
                    if (_iosVersion.Major >= 9)
                    {
                        CommonDeleteHightData(noteList);
                    }
                    else
                    {
                        CommonDeleteLowData(noteList);
                    }

                    StringBuilder sql = new StringBuilder();
                    sql.Append("VACUUM");

                    //Vacuum

                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                            ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    }

                    CloseDBCon();
                }

                if (OpenDBCon())
                {
                    CloseDBCon();
                }
            }
        }

        /// <summary>
        /// For each checked note, this removes all of its attachments first, whatever their own
        /// check state, and then the note rows. Afterwards it removes every note flagged
        /// ZMARKEDFORDELETION=1, whether or not it was in the list. Unchecked notes are passed over
        /// without any event, and after a skip every remaining note is reported as failed with the
        /// skip reason.
        /// </summary>
        private void CommonDeleteHightData(List<NoteModel> noteList)
        {
            foreach (NoteModel model in noteList)
            {
                if (IsSkip)
                {
                    PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                    status.FileName = model.Title;
                    status.FileSize = model.NoteSize;
                    status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");

                    
                    CleanFailedEvent(status);
                }
                else
                {
                    try
                    {
                        // IsCheck is nullable here. A null value throws on .Value, and the catch
                        // below reports it as an unknown failure.
                        if (model.IsCheck.Value)
                        {
                            //删除之前先删除附件
                            if (model.AttachmentList.Count > 0)
                            {
                                DeleteCheckedAttachement(model.AttachmentList, true);
                            }

                            // CommonDeleteNoteMethod returns 0 when no row had that key and -1 on
                            // an exception; both are reported with the not-exist reason. For
                            // example, a note already removed by an earlier pass returns 0.
                            if (CommonDeleteNoteMethod(model.RowId) <= 0)
                            {
                                PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                                status.FileName = model.Title;
                                status.FileSize = model.NoteSize;
                                status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                
                               

                                CleanFailedEvent(status);
                            }
                            else
                            {
                                _currCount++;

                                NoticeCallMessageEvent(model.Title);

                                // With a list of 3 notes, the first two successful deletes report
                                // 33.3 and 66.7 percent.
                                double progress = (double)_currCount / (double)_totalCount * 100;
                                NoticeProgressEvent(progress);                                
                                NoticeDeepCleanSizeAndCountEvent(model.NoteSize, 1);
                            }
                        }
                    }
                    catch (Exception dex)
                    {
                        PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                        status.FileName = model.Title;
                        status.FileSize = model.NoteSize;
                        status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");
                       

                        CleanFailedEvent(status);

                        ToolsHelper.SysLog.LogMessager.WriteInfo(dex.ToString());
                    }
                }
            }


            //删除另外一个文件删除项
            List<int> deleteIds = new List<int>();
            StringBuilder sqlString = new StringBuilder();

            // The ids are gathered first and deleted after this reader is disposed. The results of
            // these deletes are not checked, and they raise no events.
            using (SQLiteCommand cmd = new SQLiteCommand(string.Format(@"SELECT Z_PK from ZICCLOUDSYNCINGOBJECT where ZMARKEDFORDELETION=1 AND Z_ENT =(select Z_ENT FROM Z_PRIMARYKEY WHERE Z_NAME='ICNote')"),
                dbConnection))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                            if (rowId != 0)
                            {
                                deleteIds.Add(rowId);
                            }

                        }
                    }
                }
            }
            if (deleteIds.Count > 0)
            {
                foreach (int rowid in deleteIds)
                {
                    CommonDeleteNoteMethod(rowid);
                }
            }
            
           
        }

        /// <summary>
        /// This is the counterpart for the older layout. For each checked note, the ZNOTEBODY rows
        /// it owns are removed before its ZNOTE row. Only the ZNOTE delete decides success, so a
        /// note with no body still counts as deleted.
        /// </summary>
        private void CommonDeleteLowData(List<NoteModel> noteList)
        {
            foreach (NoteModel model in noteList)
            {
                if (IsSkip)
                {
                    PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                    status.FileName = model.Title;
                    status.FileSize = model.NoteSize;
                    status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");

                    CleanFailedEvent(status);
                }
                else
                {
                    try
                    {
                        if (model.IsCheck.Value)
                        {

                            DeleteNoteBodyMethod(model.RowId);

                            if (CommonDeleteNoteMethod(model.RowId) <= 0)
                            {
                                PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                                status.FileName = model.Title;
                                status.FileSize = model.NoteSize;
                                status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_NotExist");
                                
                  
                                CleanFailedEvent(status);
                            }
                            else
                            {
                                _currCount++;

                                NoticeCallMessageEvent(model.Title);

                                double progress = (double)_currCount / (double)_totalCount * 100;
                                NoticeProgressEvent(progress);                                                               
                                NoticeDeepCleanSizeAndCountEvent(model.NoteSize, 1);
                            }
                        }
                    }
                    catch (Exception dex)
                    {
                        PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                        status.FileName = model.Title;
                        status.FileSize = model.NoteSize;
                        status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Unknow");

                        CleanFailedEvent(status);

                        ToolsHelper.SysLog.LogMessager.WriteInfo(dex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one note by key and, on 9 and above, its dependent rows. Worked example on 10.3
        /// with note 42: first ZICCLOUDSYNCINGOBJECT row 42, then its folder link in Z_11NOTES (or
        /// Z_12NOTES), then ZICCLOUDSTATE rows with ZCLOUDSYNCINGOBJECT 42 and ZICNOTEDATA rows
        /// with ZNOTE 42. Returns the rows removed by the first delete only, or -1 if any statement
        /// throws, even one after the first delete succeeded.
        /// </summary>
        int CommonDeleteNoteMethod(int noteId)
        {
            int resultNum = 0;

            string MMSTable = "";
            if (_iosVersion.Major >= 9)
            {
                MMSTable = "ZICCLOUDSYNCINGOBJECT";
            }
            else
            {
                MMSTable = "znote";
            }

            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
                {
                    string deleteSql = string.Format(@"DELETE FROM {0} WHERE  z_pk= {1}",
                       MMSTable, noteId);


                    cmd.CommandText = deleteSql;
                    resultNum = cmd.ExecuteNonQuery();

                    if (_iosVersion.Major >= 9)
                    {
                        if (_iosVersion.Major < 11)
                        {
                            // The link-table pair matches the one used to find trashed notes in
                            // QueryHightDB: Z_11NOTES with Z_8NOTES, otherwise Z_12NOTES with
                            // Z_9NOTES. On 11 and above no link row is removed.
                            if (CheckTableExist("Z_11NOTES", cmd))
                            {
                                deleteSql = String.Format(@"delete FROM Z_11NOTES where Z_8NOTES in ({0})",
                                    noteId);
                            }
                            else
                            {
                                deleteSql = String.Format(@"delete FROM Z_12NOTES where Z_9NOTES in ({0})",
                                noteId);
                            }
                            cmd.CommandText = deleteSql;
                            cmd.ExecuteNonQuery();
                        }

                        deleteSql = String.Format(@"delete FROM ZICCLOUDSTATE where ZCLOUDSYNCINGOBJECT in ({0})",
                                noteId);
                        cmd.CommandText = deleteSql;
                        cmd.ExecuteNonQuery();

                        //IOS 10 删除的时候ZICNOTEDATA 对应的内容要删除
                        string query = String.Format(@"delete FROM ZICNOTEDATA where ZNOTE in ({0})",
                              noteId);
                        cmd.CommandText = query;
                        cmd.ExecuteNonQuery();
                    }

                    // On the newer layout, Z_MAX in Z_PRIMARYKEY is reset to the current highest
                    // Z_PK of each table after the delete.
                    if (_iosVersion.Major >= 9)
                    {
                        UpdateHigthPrimerKey(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                resultNum = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }



            return resultNum;
        }

        /// <summary>
        /// Covers four entity names, ICNoteData, ICCloudSyncingObject, ICCloudState and
        /// ICNoteChange, each from its own table, and reuses the caller's command. On an empty
        /// table MAX returns NULL, so Z_MAX becomes NULL. Any failure, such as a table that does
        /// not exist, throws to the caller, whose catch turns it into -1 in CommonDeleteNoteMethod
        /// or 0 in DeleteAttachementContent.
        /// </summary>
        void UpdateHigthPrimerKey(SQLiteCommand targetCmd)
        {
            ToolsHelper.SysLog.LogMessager.WriteInfo("UpdatePrimerKey method.start update primerkey");

            targetCmd.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select Max(Z_PK) FROM ZICNOTEDATA) WHERE Z_NAME='ICNoteData'";
            targetCmd.ExecuteNonQuery();

            targetCmd.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select Max(Z_PK) FROM ZICCLOUDSYNCINGOBJECT) WHERE Z_NAME='ICCloudSyncingObject'";
            targetCmd.ExecuteNonQuery();


            targetCmd.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select Max(Z_PK) FROM ZICCLOUDSTATE) WHERE Z_NAME='ICCloudState'";
            targetCmd.ExecuteNonQuery();

            targetCmd.CommandText = "update Z_PRIMARYKEY set Z_MAX=(select Max(Z_PK) FROM ZICNOTECHANGE) WHERE Z_NAME='ICNoteChange'";
            targetCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes the ZNOTEBODY rows whose zowner equals the given note key; the parameter holds
        /// that key, not SQL text. For key 42 the statement is "DELETE FROM znotebody WHERE zowner
        /// = 42". Returns the rows removed, or -1 on error.
        /// </summary>
        int DeleteNoteBodyMethod(int deleteWhereSql)
        {
            int resultNum = 0;

            string MMSTable = "znotebody";
            string notequery = "zowner";

            StringBuilder delReserveSql = new StringBuilder();
            delReserveSql.Append("DELETE FROM " + MMSTable + " WHERE " + notequery + " = ");
            delReserveSql.Append(deleteWhereSql);

            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(delReserveSql.ToString(), dbConnection))
                {
                    resultNum = cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                resultNum = -1;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }

            return resultNum;
        }

        #endregion

        #region Delete Safe Delete Note
        /// <summary>
        /// Removes no rows itself. When isDelete is true it runs VACUUM, so SQLite rewrites the
        /// file without its free pages, and then reports the summed NoteSize and the count of the
        /// list as cleaned. With isDelete false nothing happens. A null list makes the report throw
        /// inside the try, where it is logged after VACUUM has already run.
        /// </summary>
        public void DeleteSafeDeleteNoteDBContent(List<NoteModel> noteList,bool isDelete)
        {
                StringBuilder sql = new StringBuilder();
                sql.Append("VACUUM");

                if (isDelete)
                {                   
                    //Vacuum
                    if (OpenDBCon())
                    {
                        try
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sql.ToString(), dbConnection))
                            {
                                cmd.ExecuteNonQuery();
                            }

                            NoticeDeepCleanSizeAndCountEvent(noteList.Sum(note => note.NoteSize), noteList.Count());
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                            ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }

                        CloseDBCon();
                    }

                    if (OpenDBCon())
                    {
                        CloseDBCon();
                    }
                    
                }
        }
        #endregion

        #region ClearNoteMediaData

        /// <summary>
        /// The list must not be null, since its Count is read first. Only attachments with IsCheck
        /// set are removed, because isDeleteNoteAtt keeps its default of false.
        /// </summary>
        public void DeleteAttachment(List<NoteAttachment> noteAttachmentList)
        {
            if (noteAttachmentList.Count > 0)
            {
                if (OpenDBCon())
                {
                    DeleteCheckedAttachement(noteAttachmentList);
                    CloseDBCon();
                    
                }
            }
        }

        /// <summary>
        /// 执行附件相关的删除
        /// </summary>
        /// <param name="noteAttachmentList"></param>
        private void DeleteCheckedAttachement(List<NoteAttachment> noteAttachmentList, bool isDeleteNoteAtt = false)
        {
            // Collects the ids to delete as text. For each selected attachment, sb gets its extra
            // preview rows, RowID, MediaId and PreviewId, and sbmedia gets RowID alone for the old
            // link table. Every row flagged ZMARKEDFORDELETION=1, of any entity, is added to sb as
            // well. The ids are then deleted from ZICCLOUDSYNCINGOBJECT in batches split at '|'.
            StringBuilder sb = new StringBuilder();
            StringBuilder sbmedia = new StringBuilder();
            // num counts selected attachments, not ids. When it reaches 400, a '|' is written and
            // it restarts, so one batch holds the ids of about 400 attachments.
            int num = 0;
            List<NoteAttachment> noteAttechmentList = new List<NoteAttachment>();

            foreach (NoteAttachment att in noteAttachmentList)
            {
                if (IsSkip)
                {
                    PhoneCleanView.Model.CleanFailInfo status = new PhoneCleanView.Model.CleanFailInfo();
                    status.FileName = att.FileName;
                    status.FileSize = att.FileSize;
                    status.FailReson = PhoneCleanView.Utilities.LangResManager.GetResourceValue("IMB_CleanFialReason_Skip");

                    CleanFailedEvent(status);
                }
                else
                {
                    bool canSelect = false;
                    if (isDeleteNoteAtt)
                    {
                        canSelect = true;
                    }
                    else
                    {
                        if (att.IsCheck)
                        {
                            canSelect = true;
                        }
                    }


                    // Worked example: an attachment with RowID 10, MediaId 11, PreviewId 12 and
                    // PreviewRowList [13] adds "13,10,11,12," to sb and "10," to sbmedia.
                    if (canSelect)
                    {
                        foreach (int attid in att.PreviewRowList)
                        {
                            sb.Append(attid);
                            sb.Append(",");
                            if (num == 400)
                            {
                                num = 0;
                                sb.Append("|");
                            }
                        }

                        sb.Append(att.RowID);
                        sb.Append(",");
                        sbmedia.Append(att.RowID);
                        sbmedia.Append(",");

                        sb.Append(att.MediaId);
                        sb.Append(",");
                        sb.Append(att.PreviewId);
                        sb.Append(",");
                        if (num == 400)
                        {
                            num = 0;
                            sb.Append("|");
                        }

                        // noteAttechmentList keeps the selected attachments so that their backup
                        // entries and sizes can be handled after the deletes.
                        noteAttechmentList.Add(att);
                        num++;
                    }
                }
            }

            //IOS 10 附件最后删除的部分
            using (SQLiteCommand cmd = new SQLiteCommand(string.Format(@"SELECT Z_PK from ZICCLOUDSYNCINGOBJECT where ZMARKEDFORDELETION=1"),
                dbConnection))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            int rowId = reader["Z_PK"] != DBNull.Value ? Convert.ToInt32(reader["Z_PK"]) : 0;
                            if (rowId != 0)
                            {
                                sb.Append(rowId);
                                sb.Append(",");
                                if (num == 400)
                                {
                                    num = 0;
                                    sb.Append("|");
                                }
                            }

                        }
                    }
                }
            }

            try
            {
                // Below 10, the link rows in Z_4PREVIEWIMAGES are removed first for every selected
                // RowID, so "10,20," becomes the list "10,20" once its trailing comma is cut. A
                // failure here is logged, and the main delete still runs.
                if (_iosVersion.Major < 10)
                {
                    string previewImageWhere = "";
                    if (sbmedia != null && sbmedia.Length > 0)
                    {
                        previewImageWhere = sbmedia.ToString();
                        if (!string.IsNullOrEmpty(previewImageWhere))
                        {
                            previewImageWhere = previewImageWhere.Remove(previewImageWhere.Length - 1, 1);
                        }

                        sbmedia.Clear();
                    }

                    StringBuilder preSql = new StringBuilder();
                    preSql.Append("delete FROM Z_4PREVIEWIMAGES where Z_4ATTACHMENTS in (");
                    preSql.Append(previewImageWhere);
                    preSql.Append(")");
                    using (SQLiteCommand cmd = new SQLiteCommand(preSql.ToString(), dbConnection))
                    {
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                                ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                        }

                    }
                }


                // whereSql loses its final comma, but each '|' chunk may still end with one, which
                // CreateWhereSql removes. Example: "13,10,11,12,|20,21," becomes
                // "13,10,11,12,|20,21", which splits into "13,10,11,12," and "20,21", and the
                // first is cut to "13,10,11,12".
                string whereSql = "";
                if (sb != null && sb.Length > 0)
                {
                    whereSql = sb.ToString();
                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        whereSql = whereSql.Remove(whereSql.Length - 1, 1);
                    }

                    sb.Clear();
                }


                // result keeps the count from the last batch only. When it is positive, the
                // selected attachments' backup entries are marked deleted, their summed FileSize
                // and count are reported, and the list is cleared.
                int result = 0;
                if (!string.IsNullOrEmpty(whereSql))
                {
                    try
                    {
                        string[] arrarString = whereSql.Split('|');
                        foreach (string str in arrarString)
                        {
                            if (!string.IsNullOrEmpty(str))
                            {
                                string whereSqlStr = CreateWhereSql(str);
                                result = DeleteAttachementContent(whereSqlStr);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result = -1;
                        ToolsHelper.SysLog.LogMessager.WriteInfo(string.Format("Stack:{0},Message:{1}", ex.StackTrace, ex.Message));
                    }

                    if (result > 0)
                    {
                        RecordDeleteNoteAttachment(noteAttechmentList);
                        NoticeDeepCleanSizeAndCountEvent(noteAttechmentList.Sum(att => att.FileSize), noteAttechmentList.Count);
						noteAttechmentList.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo(ex.ToString());
            }
           
            
        }

        
        
        /// <summary>
        /// Deletes the ZICCLOUDSYNCINGOBJECT rows whose Z_PK is in the comma list and then
        /// refreshes Z_PRIMARYKEY. Returns the number of rows removed, or 0 on any error, so a
        /// failing batch gives the same result as one that matched nothing.
        /// </summary>
        int DeleteAttachementContent(string whereSql)
        {
            int resultNum = 0;

            using (SQLiteCommand cmd = new SQLiteCommand(dbConnection))
            {
                try
                {
                    string sql = string.Format(@"delete FROM ZICCLOUDSYNCINGOBJECT where Z_PK in ({0})",
                        whereSql);
                    cmd.CommandText = sql;
                    resultNum = cmd.ExecuteNonQuery();

                    UpdateHigthPrimerKey(cmd);
                    return resultNum;
                }
                catch (Exception ex)
                {
                    ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",
                    ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    resultNum = 0;
                    return resultNum;
                }
            }

            
        }


        /// <summary>
        /// 创建关于剔除最后一个"," 的sql语句
        /// </summary>
        /// <param name="sqlText"></param>
        /// <returns></returns>
        private string CreateWhereSql(string sqlText)
        {
            // Cuts one trailing comma: "1,2," gives "1,2", while "1,2" and an empty string come
            // back unchanged.
            if (!string.IsNullOrEmpty(sqlText) && (sqlText[sqlText.Length - 1] == ','))
            {
                sqlText = sqlText.Remove(sqlText.Length - 1, 1);
            }

            return sqlText;
        }
        #endregion




        /// <summary>
        /// For each attachment, marks as deleted the plist entries of its media files, its main
        /// backup file and its extra preview files. MediaFilePath must not be null, since its Count
        /// is read first. A null or empty list does nothing.
        /// </summary>
        public void RecordDeleteNoteAttachment(List<NoteAttachment> AttachmentList)
        {
            PhoneCleanView.Utilities.ConfigureTool configure = PhoneCleanView.Utilities.ConfigureTool.CreateInstence();
            if (AttachmentList != null && AttachmentList.Count > 0)
            {
                foreach (NoteAttachment attachment in AttachmentList)
                {
                    if (attachment.MediaFilePath.Count > 0)
                    {
                        foreach (string str in attachment.MediaFilePath)
                        {
                            UpdateConfigExcuteType(str);
                        }

                    }

                    UpdateConfigExcuteType(attachment.BackUpFilePath);

                    foreach (string str in attachment.PreviewBackupPathList)
                    {
                        UpdateConfigExcuteType(str);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the file-name part of the path as the key into dictionaryPlist; for
        /// "backup\\ab\\note.png" the key is "note.png". Only an entry that is itself a dictionary
        /// with an "ExecuteType" key is changed, and it is set to the integer value of
        /// ExecuteType.Delete. Empty paths and unknown keys are ignored.
        /// </summary>
        private void UpdateConfigExcuteType(string backupPath)
        {
            if (!string.IsNullOrEmpty(backupPath))
            {
                PhoneCleanView.Utilities.ConfigureTool configureTool = PhoneCleanView.Utilities.ConfigureTool.CreateInstence();
                string key = Path.GetFileName(backupPath);
                if (configureTool.dictionaryPlist.ContainsKey(key))
                {
                    object obj = configureTool.dictionaryPlist[key];
                    if (obj is Dictionary<string, object>)
                    {
                        Dictionary<string, object> dic = obj as Dictionary<string, object>;
                        if (dic.ContainsKey("ExecuteType"))
                        {
                            dic["ExecuteType"] =Convert.ToInt32(PhoneCleanView.Utilities.ExecuteType.Delete);
                        }
                    }
                }
            }
        }
    }
}
