/*
 * Loads contacts from a SQLite contact database into an in-memory list, attaches each contact's
 * stored values and an optional full-size image from a second SQLite file, and resolves display
 * names for chats or single addresses against that list. A single shared instance comes from
 * CreateCreateInstence, which also reads both database paths from the configuration tool into
 * static fields. Callers run ReadContactDB first to fill tempContacts, then QueryImage to add
 * image bytes, before either MatchContactPersonReturnDisplayName overload, since both search only
 * tempContacts and fall back to the raw identifier or "Unknown". Each reading method opens its own
 * connection, queries, and closes it again.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using ToolsHelper.SysLog;
using PhoneCleanView.Utilities;
using PhoneCleanView.DataAccess.DeepClean.PrivacyClean.DeviceSmsDB;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.CallHistoryDB
{
    public class CallHistoryContactManage
    {
        /// <summary>
        /// Both paths are filled once, when the first instance is created; while either is empty,
        /// the matching open method returns false without touching the disk.
        /// </summary>
        private static string _contactDBPath = "";
        private static string _imageDataPath = "";
        private static CallHistoryContactManage _instence = null;

        /// <summary>
        /// Paths are read from the configuration only on the call that creates the instance, so
        /// later calls return the same object with the paths it already holds.
        /// </summary>
        public static CallHistoryContactManage CreateCreateInstence()
        {
            if (_instence == null)
            {
                _instence = new CallHistoryContactManage();

                GetContactDataBasePath();
            }
            return _instence;
        }

        /// <summary>
        /// ReadContactDB checks this before each contact row; when true it stops reading names but
        /// keeps the contacts already collected, and still loads their values.
        /// </summary>
        private bool _isSkip;
        public bool IsSkip
        {
            get { return _isSkip; }
            set { _isSkip = value; }
        }

        private static void GetContactDataBasePath()
        {
            ConfigureTool config = ConfigureTool.CreateInstence();
            _contactDBPath = config.GetContactDataBaseFile();
            _imageDataPath = config.GetContactImageDataBaseFile();
        }

        /// <summary>
        /// Opens only when the path is set and the file exists, otherwise returns false and leaves
        /// the field unchanged; on an exception it logs the stack trace and message, releases the
        /// connection and sets the field to null.
        /// </summary>
        private bool OpenContactDBConnection()
        {
            bool IsOpen = false;
            try
            {
                if (!string.IsNullOrEmpty(_contactDBPath) && File.Exists(_contactDBPath))
                {
                    _contactConnection = new SQLiteConnection("Data Source=" + _contactDBPath + ";Version=3;");
                    _contactConnection.Open();
                    IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}",ex.StackTrace,ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                _contactConnection.Dispose();
                _contactConnection = null;
            }
            return IsOpen;
        }
        /// <summary>
        /// The field keeps pointing at the disposed connection; the next OpenContactDBConnection
        /// call replaces it.
        /// </summary>
        private void CloseContactDBConnection()
        {
            if (_contactConnection != null)
            {
                _contactConnection.Close();
                _contactConnection.Dispose();
            }
        }

        private SQLiteConnection _contactConnection;

        private SQLiteConnection imagedbConnection;

        /// <summary>
        /// 根据表名查询数据库是否存在该表
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool CheckTableNameisExist(string tableName)
        {
            // Needs _contactConnection to be open. The LIKE pattern wraps the name in wildcards,
            // so any table whose name contains the text counts, and SQLite LIKE ignores ASCII
            // case; ExecuteScalar gives null when no row comes back.
            bool IsExist = false;
            StringBuilder sb = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%' || @tableName || '%'");
            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), _contactConnection))
            {
                command.Parameters.AddWithValue("@tableName", tableName);
                if (command.ExecuteScalar() != null)
                {
                    IsExist = true;
                }
            }
            return IsExist;
        }

        /// <summary>
        /// Shared result of ReadContactDB, read by both matching overloads and by QueryImage;
        /// entries are unique by ContactId.
        /// </summary>
        public List<TempContactModel> tempContacts = new List<TempContactModel>();

        public void ReadContactDB()
        {
            // Cleared before the open attempt, so a missing or unreadable database leaves an empty
            // list and the matchers fall back to the raw identifier.
            tempContacts.Clear();
            //读取联系人数据库信息
            if (OpenContactDBConnection())
            {
                if (CheckTableNameisExist("ABPerson"))
                {
                    StringBuilder sb = new StringBuilder();
                    // Name parts are joined with no separator and NULL parts become empty, so
                    // First "Ann" and Last "Lee" give "AnnLee".
                    sb.Append("select rowid,IFNULL(First,'')||IFNULL(Middle,'')||IFNULL(Last,'') as Name from abperson");
                    using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), _contactConnection))
                    {
                        using (SQLiteDataReader row = command.ExecuteReader())
                        {
                            if (row.HasRows)
                            {
                                while (row.Read())
                                {
                                    if (IsSkip) { break; }
                                    TempContactModel model = new TempContactModel();
                                    int RowID = row["rowid"] != null ? Convert.ToInt32(row["rowid"]) : 0;
                                    string Name = row["Name"] != null ? row["Name"].ToString() : "";
                                    model.ContactId = RowID;
                                    model.ContactName = Name;
                                    // A rowid already in the list is skipped, keeping one entry
                                    // per contact.
                                    if (tempContacts.Find(c => c.ContactId == RowID) == null)
                                    {
                                        tempContacts.Add(model);
                                    }
                                }
                            }
                        }
                    }

                    int ContactId = 0;
                    if (tempContacts != null && tempContacts.Count > 0)
                    {
                        foreach (TempContactModel model in tempContacts)
                        {
                            ContactId = model.ContactId;
                            // One query per contact: every multivalue row for the record is added,
                            // whatever its property or label, with a NULL value stored as an empty
                            // string.
                            using (SQLiteCommand command = new SQLiteCommand(string.Format("select uid, property,identifier,label,value from abmultivalue where record_id={0}", ContactId), _contactConnection))
                            {
                                using (SQLiteDataReader row = command.ExecuteReader())
                                {
                                    if (row.HasRows)
                                    {
                                        while (row.Read())
                                        {
                                            string value = row["value"] != DBNull.Value ? row["value"].ToString() : "";
                                            // TempContactModel starts with an empty list, so this
                                            // only matters if a caller has set ContactAddress to
                                            // null.
                                            if (model.ContactAddress == null)
                                                model.ContactAddress = new List<string>();
                                            model.ContactAddress.Add(value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only after a successful open, whether or not the ABPerson table was
                // found.
                CloseContactDBConnection();
            }
        }

        /// <summary>
        /// 匹配联系人姓名
        /// </summary>
        /// <param name="chatModel"></param>
        public void MatchContactPersonReturnDisplayName(SMSChatModel chatModel)
        {
            try
            {
                // With no contacts loaded or an empty identifier, nothing is matched and only the
                // fallback at the end runs.
                if (tempContacts.Count > 0 && !string.IsNullOrEmpty(chatModel.ChatIdentifier))
                {
                    bool IsExist = false;
                    foreach (TempContactModel temp in tempContacts)
                    {
                        foreach (string address in temp.ContactAddress)
                        {
                            //如果是Email地址，则直接匹配
                            if (chatModel.ChatIdentifier.Contains('.'))
                            {
                                // An identifier containing a dot is treated like an email address
                                // and needs exact equality with a stored value.
                                if (address == chatModel.ChatIdentifier)
                                {
                                    IsExist = true;
                                    chatModel.ImageBytes = temp.ImageBytes;
                                    chatModel.ContactName = temp.ContactName;
                                    break;
                                }
                            }
                            else
                            {
                                //需求：群聊时，匹配每一个联系人
                                if (chatModel.AddressList.Count > 1)
                                {
                                    // With more than one address the result does not depend on the
                                    // current contact: each number is looked up across all
                                    // contacts and the names are joined, e.g. ["111","222"] with
                                    // "111" stored for "Ann" gives "Ann,222". The loops then end
                                    // after the first stored value, and no image is set.
                                    StringBuilder sb = new StringBuilder();
                                    foreach (string PhoneNumber in chatModel.AddressList)
                                    {
                                        string ContactName = "";
                                        // Matching is by substring, so the first contact with any
                                        // stored value containing the number wins.
                                        TempContactModel match = tempContacts.Find(c => c.ContactAddress.Any(a => a.Contains(PhoneNumber)));
                                        if (match != null)
                                        {
                                            ContactName = match.ContactName;
                                        }
                                        if (!string.IsNullOrEmpty(ContactName))
                                        {
                                            sb.Append(ContactName);
                                            sb.Append(",");
                                        }
                                        else
                                        {
                                            sb.Append(PhoneNumber);
                                            sb.Append(",");
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(sb.ToString()))
                                    {
                                        // Removes the trailing comma; the builder is non-empty
                                        // whenever AddressList has entries.
                                        chatModel.ContactName = sb.ToString().Substring(0, sb.ToString().Length - 1);
                                    }
                                    IsExist = true;
                                    break;
                                }
                                else
                                {
                                    // One-to-one chat: the stored value must contain the
                                    // identifier, so "5551234" matches "+1 5551234" but not
                                    // "555-1234".
                                    if (address.Contains(chatModel.ChatIdentifier))
                                    {
                                        IsExist = true;
                                        chatModel.ImageBytes = temp.ImageBytes;
                                        chatModel.ContactName = temp.ContactName;
                                        break;
                                    }
                                }
                            }
                        }

                        // The first matching contact wins; later contacts are not examined.
                        if (IsExist)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and the fallback below still runs.
                LogMessager.WriteInfo(ex.ToString());
            }
            // A ContactName already set before the call is kept; only an empty one is replaced by
            // the identifier, or by "Unknown" when that is empty too.
            if (string.IsNullOrEmpty(chatModel.ContactName))
            {
                if (string.IsNullOrEmpty(chatModel.ChatIdentifier))
                {
                    chatModel.ContactName = "Unknown";
                }
                else
                {
                    chatModel.ContactName = chatModel.ChatIdentifier;
                }
            }
        }

        public string MatchContactPersonReturnDisplayName(string AddressValue)
        {
            string contactName = "";
            try
            {
                // With no contacts loaded or an empty address, the search is skipped and the
                // fallback below applies.
                if (tempContacts.Count > 0 && !string.IsNullOrEmpty(AddressValue))
                {
                    bool IsExist = false;
                    foreach (TempContactModel temp in tempContacts)
                    {
                        foreach (string address in temp.ContactAddress)
                        {
                            // When both strings are longer than four characters only their last
                            // four are compared, e.g. "+1 555 0199" and "5550199" both end in
                            // "0199" and match; shorter strings need exact equality.
                            if (address.Length > 4 && AddressValue.Length > 4)
                            {
                                string SourceNumber = address.Substring(address.Length - 4, 4);
                                string DestinationNumber = AddressValue.Substring(AddressValue.Length - 4, 4);
                                if (SourceNumber == DestinationNumber)
                                {
                                    IsExist = true;
                                    contactName = temp.ContactName;
                                    break;
                                }
                            }
                            else
                            {
                                if (address == AddressValue)
                                {
                                    IsExist = true;
                                    contactName = temp.ContactName;
                                    break;
                                }
                            }
                        }
                        if (IsExist)
                        {
                            break;
                        }
                    }
                }
                // This fallback is inside the try, so an exception thrown earlier leaves
                // contactName empty and that is what is returned.
                if (string.IsNullOrEmpty(contactName))
                {
                    if (string.IsNullOrEmpty(AddressValue))
                    {
                        contactName = "Unknown";
                    }
                    else
                    {
                        contactName = AddressValue;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(ex.ToString());
            }
            return contactName;
        }

        #region 查询联系人的头像信息
        private bool CheckImageTableExist(string tableName)
        {
            // Guards against being called while the image database is not open.
            if (imagedbConnection == null)
            {
                return false;
            }
            bool IsExist = false;
            StringBuilder sb = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like '%' || @tableName || '%'");
            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), imagedbConnection))
            {
                command.Parameters.AddWithValue("@tableName", tableName);
                if (command.ExecuteScalar() != null)
                {
                    IsExist = true;
                }
            }
            return IsExist;
        }

        public void QueryImage()
        {
            // Needs ReadContactDB to have filled tempContacts; with no contacts or no openable
            // image file this does nothing.
            if (tempContacts != null && tempContacts.Count > 0)
            {
                if (OpenImageDBCon())
                {
                    foreach (TempContactModel model in tempContacts)
                    {
                        // The table check runs again for every contact, against the same open
                        // connection.
                        if (CheckImageTableExist("abfullsizeimage"))
                        {
                            using (SQLiteCommand command = new SQLiteCommand("select record_id, data from abfullsizeimage where record_id=@record_id", imagedbConnection))
                            {
                                command.Parameters.AddWithValue("@record_id", model.ContactId);

                                using (SQLiteDataReader row = command.ExecuteReader())
                                {
                                    if (row.HasRows)
                                    {
                                        // If a record has several rows, the last one with non-null
                                        // data sets ImageBytes; contacts without a row keep null.
                                        while (row.Read())
                                        {
                                            string recordId = row["record_id"] != DBNull.Value ? row["record_id"].ToString() : "";
                                            byte[] data = row["data"] != DBNull.Value ? (byte[])row["data"] : null;

                                            if (!string.IsNullOrEmpty(recordId) && data != null)
                                            {
                                                model.ImageBytes = data;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Closed only after a successful open, once every contact has been visited.
                    CloseImageDBCon();
                }
            }
        }

        private bool OpenImageDBCon()
        {
            bool isopen = false;
            // A missing path or file returns false before any connection is created, and open
            // failures below are not logged.
            if (string.IsNullOrEmpty(_imageDataPath))
            {
                return false;
            }
            if (!File.Exists(_imageDataPath))
            {
                return false;
            }
            try
            {
                imagedbConnection = new SQLiteConnection("Data Source=" + _imageDataPath + ";Version=3;");
                imagedbConnection.Open();
                isopen = true;
            }
            catch
            {
                imagedbConnection.Dispose();
                imagedbConnection = null;
                isopen = false;
            }
            return isopen;
        }
        private void CloseImageDBCon()
        {
            // Like the contact connection, the field still refers to the disposed object until the
            // next open replaces it.
            if (imagedbConnection != null)
            {
                imagedbConnection.Close();
                imagedbConnection.Dispose();
            }
        }
        #endregion

        #region 根据手机号码后4位匹配得到最终的详细手机号码
        /// <summary>
        /// 根据后4位匹配，匹配得到最终的电话号码
        /// </summary>
        /// <param name="PhoneNumber"></param>
        /// <returns></returns>
        private string MacthQueryContactName(string PhoneNumber)
        {
            // Keeps only the last four characters, e.g. "13800138000" becomes "8000"; a string
            // shorter than four makes Remove throw. The query runs on _contactConnection, which
            // must already be open.
            string QueryPhoneNumber = PhoneNumber.Remove(0, PhoneNumber.Length - 4);
            StringBuilder sb = new StringBuilder();
            // ABPhoneLastFour rows holding those four characters are joined to their ABMultiValue
            // row through multivalue_id and UID, giving each owning record and its stored number.
            sb.Append("SELECT b.record_id,b.value FROM ABPhoneLastFour as a,ABMultiValue as b where a.value = @lastFour");
            sb.Append(" AND a.multivalue_id==b.UID");

            Dictionary<int, string> lastFourMatchList = new Dictionary<int, string>();

            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), _contactConnection))
            {
                command.Parameters.AddWithValue("@lastFour", QueryPhoneNumber);
                using (SQLiteDataReader row = command.ExecuteReader())
                {
                    while (row.Read())
                    {
                        int record_id = row["record_id"] != null ? Convert.ToInt32(row["record_id"]) : 0;
                        string queryNumber = row["value"] != null ? row["value"].ToString() : "";
                        if (!string.IsNullOrEmpty(queryNumber))
                        {
                            string PhoneFigureValue = GetPhoneFigureValue(queryNumber);
                            // Keyed by record_id, so a second matching row for the same record
                            // makes Add throw.
                            lastFourMatchList.Add(record_id, PhoneFigureValue);
                        }
                    }
                }
            }
            // Returns the input unchanged when no stored number shares its last four characters,
            // and an empty string when at least one does.
            if (lastFourMatchList.Count == 0)
            {
                return PhoneNumber;
            }

            return "";
        }
        /// <summary>
        /// 获得字符串的电话号码
        /// </summary>
        private string GetPhoneFigureValue(string PhoneNumber)
        {
            // Keeps only characters that char.IsNumber accepts, e.g. "+1 (555) 010-0199" becomes
            // "15550100199"; other Unicode numeric characters are kept as well.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < PhoneNumber.Length; i++)
            {
                if (char.IsNumber(PhoneNumber[i]))
                {
                    sb.Append(PhoneNumber[i]);
                }
            }
            return sb.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Holds one contact: ContactId is the ABPerson rowid, ContactAddress starts as an empty list
    /// filled from ABMultiValue, and ImageBytes stays null until QueryImage finds an image.
    /// </summary>
    public class TempContactModel
    {
        private int _contactId;
        public int ContactId
        {
            get { return _contactId; }
            set { _contactId = value; }
        }
        private string _contactName;
        public string ContactName
        {
            get { return _contactName; }
            set { _contactName = value; }
        }
        private List<string> _contactAddress = new List<string>();
        public List<string> ContactAddress
        {
            get { return _contactAddress; }
            set { _contactAddress = value; }
        }
        private byte[] _imageBytes;
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { _imageBytes = value; }
        }
    }
}
