/*
 * Reads contacts from an address-book SQLite database and its separate image database, and deletes
 * chosen contacts from both. QueryData is the entry point. It first loads ABPerson column info.
 * Three readers then recover deleted rows from ABPerson, ABMultiValue and ABMultiValueEntry
 * through delegates obtained from dllInvoke, and all of them append ContactModel items to one
 * shared list. Each reader sets per-column rules with SetValidRule, walks rows by 1-based index,
 * then closes the table and frees the library. Images are attached last by row id, and
 * DeleteContactDBContent needs both connections open together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using static PhoneCleanView.DataAccess.DataBaseParse.DllInvoke;
using PhoneCleanView.DataAccess.DataBaseParse;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.ContactDB
{
    /// <summary>
    /// Uses two connections: the base class's dbConnection for the contact database and
    /// imagedbConnection for the file at imageDataPath. The readers open them one at a time, but
    /// the delete path holds both open together.
    /// </summary>
    public class ContactManage : AbstractDataDB
    {
        /// <summary>
        /// Label names from abmultivaluelabel in table order. Only QueryAllValue fills this list,
        /// and while it is null every label lookup falls back to "Other".
        /// </summary>
        private List<string> labelList = null;
        /// <summary>
        /// Connection to the image database. OpenImageDBCon sets it, and CloseImageDBCon closes and
        /// disposes it.
        /// </summary>
        private SQLiteConnection imagedbConnection = null;
        /// <summary>
        /// Path of the image database file. When it is empty or the file is missing, OpenImageDBCon
        /// returns false, so contacts get no Image and DeleteContactDBContent deletes nothing.
        /// </summary>
        private string imageDataPath = "";

        /// <summary>
        /// Only stores the two paths and logs a start marker; no database is opened here.
        /// </summary>
        public ContactManage(string dbPath, string imageDataPath)
            : base(dbPath)
        {
            this.dbPath = dbPath;
            this.imageDataPath = imageDataPath;
            LogMessager.WriteInfo("---------Query Contact Datas----------");
        }

        /// <summary>
        /// Builds the contact list in a fixed order and returns an empty list, never null, when
        /// nothing is found.
        /// </summary>
        public List<ContactModel> QueryData()
        {
            List<ContactModel> contactModelList = new List<ContactModel>();
            // QueryDeletedContact calls SearchColumnsInfo for ABPerson without loading that
            // table's column info itself, so this call must stay ahead of it. The other two
            // readers load their own tables first.
            if (OpenDBCon())
            {
                QueryTablePragma("ABPerson");
                CloseDBCon();
            }
            // All three readers append to the same list, so the result holds person records first,
            // then grouped multi-value records, then address-only records.
            QueryDeletedContact(contactModelList);
            QueryDeletedMultiValue(contactModelList);
            QueryDeletedAddress(contactModelList);
            // Images are looked up only when at least one contact was found, so the image database
            // is not opened for an empty result.
            if (contactModelList != null && contactModelList.Count > 0)
            {
                QueryImage(contactModelList);
            }
            LogMessager.WriteInfo("---------Query Contact Datas End----------");
            return contactModelList;
        }

        /// <summary>
        /// For each contact, reads its abmultivalue rows over dbConnection and appends one
        /// ValueModel per row, adding each value's byte length to ContactSize. dbConnection must
        /// already be open; a null or empty list does nothing.
        /// </summary>
        private void QueryAllValue(List<ContactModel> modelList)
        {
            if (modelList != null && modelList.Count > 0)
            {
                // The labels are reloaded on every call, so they match the database this
                // connection points at.
                labelList = GetAllLabel();
                int recordID = 0;
                foreach (ContactModel model in modelList)
                {
                    recordID = model.RowID;
                    // RowID is an int, so the formatted query only ever holds a number.
                    string sql = string.Format("select uid, property,identifier,label,value from abmultivalue where record_id={0}", recordID);
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, this.dbConnection))
                    {
                        using (SQLiteDataReader sdr = cmd.ExecuteReader())
                        {
                            if (sdr.HasRows)
                            {
                                if (model.ValueList == null)
                                {
                                    model.ValueList = new List<ValueModel>();
                                }
                                while (sdr.Read())
                                {
                                    long size = 0;
                                    ValueModel valueModel = new ValueModel();
                                    valueModel.UID = sdr["uid"] != null ? sdr["uid"].ToString() : "";
                                    valueModel.Value = sdr["value"] != null ? sdr["value"].ToString() : "";
                                    // Size is the byte count under Encoding.Default. An ASCII
                                    // value such as "555-1234" adds 8.
                                    byte[] value = Encoding.Default.GetBytes(valueModel.Value);
                                    if (value != null && value.Length != 0)
                                    {
                                        size = value.Length;
                                    }
                                    model.ContactSize += size;
                                    valueModel.Identifier = sdr["identifier"] != null ? Convert.ToInt32(sdr["identifier"]) : 0;
                                    valueModel.Label = "Other";
                                    // The label column holds a 1-based index into labelList. With
                                    // labels Home and Work, index 2 gives Work, while 0 or
                                    // anything past the end keeps "Other".
                                    if (sdr["label"] != null && !string.IsNullOrEmpty(sdr["label"].ToString()))
                                    {
                                        int index = Convert.ToInt32(sdr["label"].ToString());
                                        if (labelList != null && index > 0 && index <= labelList.Count)
                                        {
                                            valueModel.Label = labelList[index - 1];
                                        }
                                        
                                    }
                                    // Property codes pick the content type: 3 phone, 4 email, 5
                                    // address, 12 anniversary, 13 IM, 22 URL, 23 relation. Any
                                    // other code is treated as a phone.
                                    int property = sdr["property"] != null ? Convert.ToInt32(sdr["property"]) : 0;
                                    switch (property)
                                    {
                                        case 3:
                                            valueModel.ContentType = ContactContentType.Phone;
                                            break;
                                        case 4:
                                            valueModel.ContentType = ContactContentType.Email;
                                            break;
                                        case 5:
                                            valueModel.ContentType = ContactContentType.Address;
                                            // Address and IM rows keep their parts in
                                            // abmultivalueentry, keyed by this row's uid. Each
                                            // such row runs a second query while the outer reader
                                            // is still open.
                                            QueryAddressDetail(valueModel);
                                            break;
                                        case 12:
                                            valueModel.ContentType = ContactContentType.Anniversary;
                                            if (sdr["value"] != null)
                                            {
                                                // For an anniversary the numeric value is kept as
                                                // Date as well as the text Value.
                                                valueModel.Date = Convert.ToDouble(sdr["value"]);
                                            }
                                            break;
                                        case 13:
                                            valueModel.ContentType = ContactContentType.IM;
                                            QueryIMService(valueModel);
                                            break;
                                        case 22:
                                            valueModel.ContentType = ContactContentType.Url;
                                            break;
                                        case 23:
                                            valueModel.ContentType = ContactContentType.Relation;
                                            break;
                                        default:
                                            valueModel.ContentType = ContactContentType.Phone;
                                            break;
                                    }
                                    model.ValueList.Add(valueModel);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns label names in row order, so index n in abmultivalue maps to element n-1.
        /// Returns an empty list when the table does not exist.
        /// </summary>
        private List<string> GetAllLabel()
        {
            List<string> values = new List<string>();
            if (CheckTableExist("abmultivaluelabel"))
            {
                string value = "";
                string sql = "select * from abmultivaluelabel ";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, this.dbConnection))
                {
                    using (SQLiteDataReader sdr = cmd.ExecuteReader())
                    {
                        if (sdr.HasRows)
                        {
                            while (sdr.Read())
                            {
                                value = (sdr["value"] != null) ? sdr["value"].ToString() : "Other";
                                // Strips the "_$!<" and ">!$_" wrapper, e.g. "_$!<Home>!$_"
                                // becomes "Home"; labels without it pass through unchanged.
                                value = value.Replace("_$!<", "").Replace(">!$_","");
                                values.Add(value);
                            }
                        }
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Fills an IM entry from abmultivalueentry rows whose parent_id equals the entry's UID.
        /// Does nothing for a null model or when the table is absent.
        /// </summary>
        private void QueryIMService(ValueModel model)
        {
            if (model != null && CheckTableExist("abmultivalueentry"))
            {
                string sql = "select key,value from abmultivalueentry where parent_id=@parentId";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, this.dbConnection))
                {
                    cmd.Parameters.AddWithValue("@parentId", model.UID);
                    using (SQLiteDataReader sdr = cmd.ExecuteReader())
                    {
                        if (sdr.HasRows)
                        {
                            while (sdr.Read())
                            {
                                int key = sdr["key"] != null ? Convert.ToInt32(sdr["key"]) : 0;
                                string value = sdr["value"] != null ? sdr["value"].ToString() : "";
                                // Key 6 replaces Value. Every other key is stored as Service, so
                                // with several such rows the last one read wins.
                                if (key == 6)
                                {
                                    model.Value = value;
                                }
                                else
                                {
                                    model.Service = value;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the address parts of an entry from abmultivalueentry rows whose parent_id equals
        /// its UID, using the same keys as QueryDeletedAddress.
        /// </summary>
        private void QueryAddressDetail(ValueModel model)
        {
            if (model != null && CheckTableExist("abmultivalueentry"))
            {
                string sql = "select key,value from abmultivalueentry where parent_id=@parentId";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, this.dbConnection))
                {
                    cmd.Parameters.AddWithValue("@parentId", model.UID);
                    using (SQLiteDataReader sdr = cmd.ExecuteReader())
                    {
                        if (sdr.HasRows)
                        {
                            while (sdr.Read())
                            {
                                int key = sdr["key"] != null ? Convert.ToInt32(sdr["key"]) : 0;
                                string value = sdr["value"] != null ? sdr["value"].ToString() : "";
                                // Key map: 1 Country, 2 Street, 3 PotalCode, 4 City, 5 State, 8
                                // CountryCode. Other keys are ignored, and a repeated key
                                // overwrites the earlier value.
                                switch (key)
	                            {
                                    case 1:
                                        model.Country = value;
                                        break;
                                    case 2:
                                        model.Street = value;
                                        break;
                                    case 3:
                                        model.PotalCode = value;
                                        break;
                                    case 4:
                                        model.City = value;
                                        break;
                                    case 5:
                                        model.State = value;
                                        break;
                                    case 8:
                                        model.CountryCode = value;
                                        break;
		                            default :
                                        break;
	                            }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads every abfullsizeimage row into a map keyed by record_id text and closes the image
        /// database. It then sets Image on each contact whose RowID matches a key. A null or empty
        /// list does nothing, and unmatched contacts keep their current Image.
        /// </summary>
        private void QueryImage(List<ContactModel> contactList)
        {
            if (contactList != null && contactList.Count() > 0)
            {
                // Created before the open attempt, so a failed open or a missing table leaves it
                // empty and the matching step is skipped.
                Dictionary<string, byte[]> recordIDImageDic = new Dictionary<string, byte[]>();
                if (OpenImageDBCon())
                {
                    if (CheckImageTableExist("abfullsizeimage"))
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand("select record_id, data from abfullsizeimage", this.imagedbConnection))
                        {
                            using (SQLiteDataReader sdr = cmd.ExecuteReader())
                            {
                                if (sdr.HasRows)
                                {
                                    while (sdr.Read())
                                    {
                                        string recordID = (sdr["record_id"] != DBNull.Value) ? sdr["record_id"].ToString() : "";
                                        byte[] imgByte = (sdr["data"] != DBNull.Value) ? (byte[])sdr["data"] : null;
                                        // Rows with a NULL id or NULL data are skipped, and for a
                                        // repeated record_id only the first image read is kept.
                                        if (!string.IsNullOrEmpty(recordID) && imgByte != null && !recordIDImageDic.ContainsKey(recordID))
                                        {
                                            recordIDImageDic.Add(recordID, imgByte);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    CloseImageDBCon();
                }
                if (recordIDImageDic != null && recordIDImageDic.Count > 0)
                {
                    foreach (ContactModel contact in contactList)
                    {
                        // Keys are record_id as text, so RowID 42 matches only the key "42".
                        if (recordIDImageDic.ContainsKey(contact.RowID.ToString()))
                        {
                            contact.Image = recordIDImageDic[contact.RowID.ToString()];
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Opens imagedbConnection on imageDataPath as SQLite version 3. Returns false at once when
        /// the path is empty or the file does not exist, and true only after Open succeeds.
        /// </summary>
        private bool OpenImageDBCon()
        {
            bool bSucess = false;
            if (string.IsNullOrEmpty(imageDataPath))
            {
                return false;
            }
            if (!File.Exists(imageDataPath))
            {
                return false;
            }
            try
            {
                this.imagedbConnection = new SQLiteConnection("Data Source=" + this.imageDataPath + ";Version=3;");
                this.imagedbConnection.Open();
                bSucess = true;
            }
            catch (System.Exception ex)
            {
                this.imagedbConnection.Dispose();
                this.imagedbConnection = null;
                bSucess = false;
            }

            return bSucess;
        }

        /// <summary>
        /// Closes and disposes the image connection; does nothing when none was created.
        /// </summary>
        private void CloseImageDBCon()
        {
            if (this.imagedbConnection != null)
            {
                this.imagedbConnection.Close();
                this.imagedbConnection.Dispose();
            }
        }
        /// <summary>
        /// Reports whether the image database has a table whose name contains tableName. Returns
        /// false when there is no image connection.
        /// </summary>
        private bool CheckImageTableExist(string tableName)
        {
            if (this.imagedbConnection == null)
            {
                return false;
            }

            bool isExist = false;

            // LIKE with '%' on both sides matches substrings, and SQLite LIKE ignores ASCII case,
            // so "abfullsizeimage" also matches "ABFullSizeImage" or any longer name containing
            // it.
            StringBuilder cmdStr = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%' || @tableName || '%'");

            using (SQLiteCommand cmd = new SQLiteCommand(cmdStr.ToString(), this.imagedbConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", tableName);
                if (cmd.ExecuteScalar() != null)
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        /// <summary>
        /// Recovers deleted ABPerson rows through the dllInvoke library and appends one
        /// ContactModel for each row with some name part. Each added row raises a name message and
        /// a size-and-count notice. Without resolvePath or the ABPerson column info it logs and
        /// returns early.
        /// </summary>
        public void QueryDeletedContact(List<ContactModel> modelList)
        {
            if (modelList == null)
            {
                modelList = new List<ContactModel>();
            }
            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }
            // Column ids for these names are looked up in the loaded column info, and each one
            // found gets an empty rule below.
            string[] columns = { "displayname","first","last","middle","nickname","organization","department","jobtitle","note","birthday" };
            List<SqlitePragma> pragmaList = base.SearchColumnsInfo(columns);
            if (pragmaList == null || pragmaList.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            string tableName = "ABPerson";
            if (TableIsReady(tableName))
            {
                try
                {
                    // A failure while setting rules is logged, and reading still goes on with
                    // whatever rules were set.
                    SetValidRule setValidHandle = (SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(SetValidRule));
                    if (setValidHandle == null)
                    {
                        return;
                    }
                    foreach (SqlitePragma pragma in pragmaList)
                    {
                        setValidHandle(pragma.ColumnId, "");
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                // Rows are addressed by a 1-based index from 1 to totalRows inclusive.
                int totalRows = GetTableRows(tableName);
                if (totalRows > 0)
                {
                    for (int i = 1; i <= totalRows; i++)
                    {
                        try
                        {
                            long size = 0;
                            string first = GetTextColumnData(tableName, "first", i);
                            string last = GetTextColumnData(tableName, "last", i);
                            string middle = GetTextColumnData(tableName, "middle", i);
                            // NUL characters are removed from each name part before the emptiness
                            // test, so a part made only of NULs counts as empty.
                            if (!string.IsNullOrEmpty(first))
                            {
                                first = first.Replace("\0", "");
                            }
                            if (!string.IsNullOrEmpty(last))
                            {
                                last = last.Replace("\0", "");
                            }
                            if (!string.IsNullOrEmpty(middle))
                            {
                                middle = middle.Replace("\0", "");
                            }
                            if (string.IsNullOrEmpty(first) && string.IsNullOrEmpty(last) && string.IsNullOrEmpty(middle))//获取不到姓名时认为不是联系人信息
                            {
                                continue;
                            }
                            ContactModel contactModel = new ContactModel();
                            contactModel.IsDeleteData = true;
                            contactModel.DisplayedName = GetTextColumnData(tableName, "displayname", i);
                            // Parts are joined without separators in first, middle, last order, so
                            // "Ann", "", "Lee" gives "AnnLee".
                            contactModel.Name = first + middle + last;
                            // Only the name bytes count toward ContactSize; the other text columns
                            // are read but not sized. "AnnLee" counts 6.
                            byte[] nameByte = Encoding.Default.GetBytes(contactModel.Name);
                            if (nameByte != null && nameByte.Length != 0)
                            {
                                size = nameByte.Length;
                            }
                            contactModel.ContactSize = size;
                            contactModel.NickName = GetTextColumnData(tableName, "nickname", i);
                            contactModel.Company = GetTextColumnData(tableName, "organization", i);
                            contactModel.Department = GetTextColumnData(tableName, "department", i);
                            contactModel.JobTitle = GetTextColumnData(tableName, "jobtitle", i);
                            contactModel.Note = GetTextColumnData(tableName, "note", i);
                            contactModel.BirthDay = GetInt64ColumnData(tableName, "birthday", i);
                            modelList.Add(contactModel);
                            NoticeCallMessageEvent(contactModel.Name);
                            NoticeDeepCleanSizeAndCountEvent(size, 1);
                        }
                        catch (Exception ex)
                        {
                            // A failure on one row is logged and the loop moves on to the next
                            // index.
                            LogMessager.WriteInfo(string.Format("query sigle ABPerson(delete) error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }
            // Cleanup runs whether or not TableIsReady succeeded, but the early returns above skip
            // it.
            CloseTable(tableName);
            FreeSqlLibraryData();
            FreeLoadLibrary();
        }

        /// <summary>
        /// Recovers deleted ABMultiValue rows and groups them by record_id into one ContactModel
        /// each. Groups are appended after all rows are read, with one size-and-count notice per
        /// group. This reader loads the table's column info itself before looking up column ids.
        /// </summary>
        public void QueryDeletedMultiValue(List<ContactModel> modelList)
        {
            if (modelList == null)
            {
                modelList = new List<ContactModel>();
            }
            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }
            string tableName = "ABMultiValue";
            if (OpenDBCon())
            {
                QueryTablePragma(tableName);
                CloseDBCon();
            }
            string[] columns = { "record_id" , "value", "identifier", "label", "property" };
            List<SqlitePragma> pragmaList = base.SearchColumnsInfo(columns);
            if (pragmaList == null || pragmaList.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            if (TableIsReady(tableName))
            {
                try
                {
                    SetValidRule setValidHandle = (SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(SetValidRule));
                    foreach (SqlitePragma pragma in pragmaList)
                    {
                        // value gets a single-space rule and property gets a "*"-separated list of
                        // allowed codes. The remaining columns get an empty rule. The list holds
                        // the codes the switch below names, without 5 and 13.
                        if (pragma.SearchName == "value")
                        {
                            setValidHandle(pragma.ColumnId, " ");
                        }
                        else if (pragma.SearchName == "property")
                        {
                            setValidHandle(pragma.ColumnId, "3*4*12*22*23 ", "*");
                        }
                        else
                        {
                            setValidHandle(pragma.ColumnId, "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                int totalRows = GetTableRows(tableName);
                Dictionary<int, ContactModel> modelDic = new Dictionary<int, ContactModel>();
                if (totalRows > 0)
                {
                    for (int i = 1; i <= totalRows; i++)
                    {
                        try
                        {
                            long size = 0;
                            // A record_id of 0 or an empty value marks a row that is skipped.
                            int record_id = GetInt32ColumnData(tableName, "record_id", i);
                            if (record_id == 0)
                            {
                                continue;
                            }
                            string value = GetTextColumnData(tableName, "value", i);
                            if (string.IsNullOrEmpty(value))
                            {
                                continue;
                            }
                            
                            byte[] nameByte = Encoding.Default.GetBytes(value);
                            if (nameByte != null && nameByte.Length != 0)
                            {
                                size = nameByte.Length;
                            }
                            ValueModel valueModel = new ValueModel();
                            valueModel.RecordId = record_id;
                            valueModel.Identifier = GetInt32ColumnData(tableName, "identifier", i);
                            valueModel.Label = "Other";
                            // Labels resolve through labelList as in QueryAllValue, so they stay
                            // "Other" until that method has filled the list.
                            int label = GetInt32ColumnData(tableName, "label", i);
                            if (labelList != null && label > 0 && label <= labelList.Count)
                            {
                                valueModel.Label = labelList[label - 1];
                            }
                            valueModel.Value = value;
                            valueModel.Property = GetInt32ColumnData(tableName, "property", i);
                            switch (valueModel.Property)
                            {
                                case 3:
                                    valueModel.ContentType = ContactContentType.Phone;
                                    break;
                                case 4:
                                    valueModel.ContentType = ContactContentType.Email;
                                    break;
                                case 12:
                                    valueModel.ContentType = ContactContentType.Anniversary;
                                    // A value that does not parse as a number leaves Date at 0
                                    // instead of dropping the row.
                                    if (valueModel.Value != null)
                                    {
                                        try
                                        {
                                            valueModel.Date = Convert.ToDouble(valueModel.Value);
                                        }
                                        catch
                                        {
                                            valueModel.Date = 0;
                                        }
                                        
                                    }
                                    break;
                                case 22:
                                    valueModel.ContentType = ContactContentType.Url;
                                    break;
                                case 23:
                                    valueModel.ContentType = ContactContentType.Relation;
                                    break;
                                default:
                                    valueModel.ContentType = ContactContentType.Phone;
                                    break;
                            }
                            if (!modelDic.ContainsKey(record_id))
                            {
                                ContactModel contactModel = new ContactModel();
                                contactModel.IsDeleteData = true;
                                contactModel.ContactSize = size;
                                contactModel.Name = value;
                                contactModel.ValueList = new List<ValueModel>();
                                contactModel.ValueList.Add(valueModel);
                                modelDic.Add(record_id, contactModel);
                            }
                            else
                            {
                                modelDic[record_id].ValueList.Add(valueModel);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("query sigle ABMultiValue(delete) error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                        }
                    }
                    // Groups are added in dictionary enumeration order, and none raises a name
                    // message.
                    if (modelDic != null && modelDic.Count > 0)
                    {
                        foreach (var item in modelDic)
                        {
                            if (item.Value != null)
                            {
                                modelList.Add(item.Value);
                                NoticeDeepCleanSizeAndCountEvent(item.Value.ContactSize, 1);
                            }
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }
            CloseTable(tableName);
            FreeSqlLibraryData();
            FreeLoadLibrary();
        }

        /// <summary>
        /// Recovers deleted ABMultiValueEntry rows and merges them by parent_id into one ValueModel
        /// each. It adds a contact with a placeholder name for each merged entry that has address
        /// parts.
        /// </summary>
        private void QueryDeletedAddress(List<ContactModel> modelList)
        {
            if (modelList == null)
            {
                modelList = new List<ContactModel>();
            }
            if (string.IsNullOrEmpty(resolvePath))
            {
                LogMessager.WriteInfo("Resolve Path Is Null. Read Delete Data Is Failed.");
                return;
            }
            string tableName = "ABMultiValueEntry";
            if (OpenDBCon())
            {
                QueryTablePragma(tableName);
                CloseDBCon();
            }
            string[] columns = { "parent_id", "key", "value" };
            List<SqlitePragma> pragmaList = base.SearchColumnsInfo(columns);
            if (pragmaList == null || pragmaList.Count <= 0)
            {
                LogMessager.WriteInfo("sqliteprargmas is null.");
                return;
            }
            if (TableIsReady(tableName))
            {
                try
                {
                    SetValidRule setValidHandle = (SetValidRule)dllInvoke.Invoke("SetValidRule", typeof(SetValidRule));
                    foreach (SqlitePragma pragma in pragmaList)
                    {
                        if (pragma.SearchName == "key")
                        {
                            // key gets the "*"-separated list of the keys handled below (1, 2, 3,
                            // 4, 5, 8), value a single-space rule, and parent_id an empty rule.
                            setValidHandle(pragma.ColumnId, "1*2*3*4*5*8", "*");
                        }
                        else if (pragma.SearchName == "value")
                        {
                            setValidHandle(pragma.ColumnId, " ");
                        }
                        else
                        {
                            setValidHandle(pragma.ColumnId, "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(ex.ToString());
                }
                int totalRows = GetTableRows(tableName);
                Dictionary<int, ValueModel> modelDic = new Dictionary<int, ValueModel>();
                if (totalRows > 0)
                {
                    for (int i = 1; i <= totalRows; i++)
                    {
                        try
                        {
                            // Rows with an empty value are skipped before any ValueModel is
                            // created, so a parent_id whose rows are all empty yields nothing.
                            int parent_id = GetInt32ColumnData(tableName, "parent_id", i);
                            int key = GetInt32ColumnData(tableName, "key", i);
                            string value = GetTextColumnData(tableName, "value", i);
                            if (string.IsNullOrEmpty(value))
                            {
                                continue;
                            }
                            // Rows sharing a parent_id fill the same ValueModel, and a later row
                            // with the same key overwrites the earlier field.
                            if (!modelDic.ContainsKey(parent_id))
                            {
                                ValueModel valueModel = new ValueModel();
                                modelDic.Add(parent_id, valueModel);
                            }
                            switch (key)
                            {
                                case 1:
                                    modelDic[parent_id].Country = value;
                                    break;
                                case 2:
                                    modelDic[parent_id].Street = value;
                                    break;
                                case 3:
                                    modelDic[parent_id].PotalCode = value;
                                    break;
                                case 4:
                                    modelDic[parent_id].City = value;
                                    break;
                                case 5:
                                    modelDic[parent_id].State = value;
                                    break;
                                case 8:
                                    modelDic[parent_id].CountryCode = value;
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("query sigle ValueModel-ABMultiValueEntry(delete) error!---StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                        }
                    }
                    if (modelDic != null && modelDic.Count > 0)
                    {
                        foreach (var item in modelDic)
                        {
                            if (item.Value != null)
                            {
                                // An entry is kept only when Country, Street, City or State is
                                // set. One with only a postal or country code is dropped.
                                if (!string.IsNullOrEmpty(item.Value.Country) 
                                    || !string.IsNullOrEmpty(item.Value.Street)
                                    || !string.IsNullOrEmpty(item.Value.City)
                                    || !string.IsNullOrEmpty(item.Value.State))
                                {
                                    ContactModel contactModel = new ContactModel();
                                    contactModel.IsDeleteData = true;
                                    // The name comes from a localized resource string. The notice
                                    // reports size 0 because no byte size is computed here.
                                    contactModel.Name = LangResManager.GetResourceValue("IMB_Common_Text_id_6");
                                    contactModel.ValueList = new List<ValueModel>();
                                    contactModel.ValueList.Add(item.Value);
                                    modelList.Add(contactModel);
                                    NoticeDeepCleanSizeAndCountEvent(0, 1);
                                }                                
                            }
                        }
                    }
                }
                else
                {
                    LogMessager.WriteInfo(string.Format("{0} Delete Data Row Count 0", tableName));
                }
            }
            CloseTable(tableName);
            FreeSqlLibraryData();
            FreeLoadLibrary();
        }

        /// <summary>
        /// With isDelete true, runs VACUUM on the contact database and then reports the summed
        /// ContactSize and the count of the given list. With false nothing happens. A failure is
        /// logged and the report is skipped. The list must be non-null when isDelete is true.
        /// </summary>
        public void DeleteSafeContactContent(List<ContactModel> contactList, bool isDelete)
        {
            StringBuilder cmdStr = new StringBuilder();
            cmdStr.Append("VACUUM");
            if (isDelete)
            {
                if (OpenDBCon())
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(cmdStr.ToString(), this.dbConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        // Two contacts of sizes 6 and 3 report 9 bytes and a count of 2.
                        NoticeDeepCleanSizeAndCountEvent(contactList.Sum(contact => contact.ContactSize), contactList.Count());
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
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
        /// Deletes every checked contact from both databases, but only when the list is non-empty
        /// and both connections open. Progress and message events fire for every contact, checked
        /// or not.
        /// </summary>
        public void DeleteContactDBContent(List<ContactModel> contactList)
        {
            if (contactList != null && contactList.Count > 0)
            {
                if (OpenDBCon())
                {
                    if (OpenImageDBCon())
                    {
                        // These base-class counters are reset here so progress starts from 0 for
                        // this list.
                        _currCount = 0;
                        _totalCount = contactList.Count;
                        foreach (ContactModel contact in contactList)
                        {
                            if (contact.IsChecked)
                            {
                                // Each delete logs its own failure and returns, so one failed step
                                // does not stop the following ones.
                                CommonDeleteContactImage(contact.RowID);
                                CommonDeleteContactValueMethod(contact.RowID);
                                CommonDeleteContactMethod(contact.RowID);
                                NoticeDeepCleanSizeAndCountEvent(contact.ContactSize, 1);
                            }
                            _currCount++;
                            NoticeCallMessageEvent(contact.Name);
                            // Percent of contacts visited: the third of four gives 3 / 4 * 100 =
                            // 75, and the last always gives 100.
                            double progressValue = (double)_currCount / (double)_totalCount * 100;
                            NoticeProgressEvent(progressValue);
                        }
                        CloseImageDBCon();
                    }
                    CloseDBCon();
                }
            }
        }

        /// <summary>
        /// Deletes the ABPerson row whose rowid equals the id on dbConnection; errors are logged,
        /// not thrown.
        /// </summary>
        private void CommonDeleteContactMethod(int deleteWhereSql)
        {
            string tableName = "ABPerson";
            string columnName = "rowid";
            StringBuilder cmdStr = new StringBuilder();
            // The int is appended as decimal text, so 42 gives "DELETE FROM ABPerson WHERE rowid =
            // 42".
            cmdStr.Append("DELETE FROM " + tableName + " WHERE " + columnName + " = ");
            cmdStr.Append(deleteWhereSql);
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(cmdStr.ToString(), this.dbConnection))
                {
                    cmd.ExecuteNonQuery();
                    
                }
            }
            catch (System.Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Deletes all abmultivalue rows whose record_id equals the id on dbConnection; errors are
        /// logged, not thrown.
        /// </summary>
        private void CommonDeleteContactValueMethod(int deleteWhereSql)
        {
            string tableName = "abmultivalue";
            string columnName = "record_id";
            StringBuilder cmdStr = new StringBuilder();
            cmdStr.Append("DELETE FROM " + tableName + " WHERE " + columnName + " = ");
            cmdStr.Append(deleteWhereSql);
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(cmdStr.ToString(), this.dbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Runs on imagedbConnection, so the image database must be open; errors are logged, not
        /// thrown.
        /// </summary>
        private void CommonDeleteContactImage(int deleteWhereSql)
        {
            string tableName = "abfullsizeimage";
            string columnName = "record_id";
            StringBuilder cmdStr = new StringBuilder();
            cmdStr.Append("DELETE FROM " + tableName + " WHERE " + columnName + " = ");
            cmdStr.Append(deleteWhereSql);
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(cmdStr.ToString(), this.imagedbConnection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

    }
}
