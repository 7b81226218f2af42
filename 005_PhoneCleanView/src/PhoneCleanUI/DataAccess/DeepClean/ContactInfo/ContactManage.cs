/*
 * Loads contact records from a SQLite contacts database into an in-memory list, then finds a
 * display name for a record id or an address value in that list. One shared instance is created
 * through CreateCreateInstence, which also reads the database path from ConfigureTool on that
 * first call. ReadContactDB opens a connection and checks that the ABPersonFullTextSearch_content
 * table exists and has rows. It then fills the list from that table and closes the connection.
 * MatchContactPersonReturnDisplayName only searches the cached list, so it finds names only after
 * ReadContactDB has filled it. The other query methods run on the connection field, which must
 * already be open.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ToolsHelper.SysLog;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.DataAccess.DeepClean.ContactInfo
{
    public class ContactManage
    {
        /// <summary>
        /// Static and set once, when the instance is first created. While it is empty,
        /// OpenContactDBConnection treats the database as absent.
        /// </summary>
        private static string _contactDBPath = "";
        /// <summary>
        /// Opened by OpenContactDBConnection and closed by CloseContactDBConnection. Every query
        /// method runs its commands on this field, so it must be open before they are called.
        /// </summary>
        private SQLiteConnection _contactConnection;
        /// <summary>
        /// ReadContactDB returns at once when this list is non-empty, so contacts load once per
        /// instance. Nothing in this class clears the list.
        /// </summary>
        private List<ContactInfoModel> _contactList = new List<ContactInfoModel>();

        private static ContactManage _instence = null;

        /// <summary>
        /// Creates the instance lazily. The database path is read only on this first creation, so a
        /// later change to the configured path is not picked up.
        /// </summary>
        public static ContactManage CreateCreateInstence()
        {
            if (_instence == null)
            {
                _instence = new ContactManage();
                GetContactDataBasePath();
                return _instence;
            }
            return _instence;
        }

        private static void GetContactDataBasePath()
        {
            ConfigureTool tool = ConfigureTool.CreateInstence();
            _contactDBPath = tool.GetContactDataBaseFile();
        }

        /// <summary>
        /// Returns false when the path is empty or the file does not exist, and the field is then
        /// left unchanged. On an exception the error is logged, the field is set to null and the
        /// result is false. It returns true only after Open succeeds.
        /// </summary>
        private bool OpenContactDBConnection()
        {
            bool flag = false;
            try
            {
                if (!string.IsNullOrEmpty(_contactDBPath) && System.IO.File.Exists(_contactDBPath))
                {
                    // Version=3 asks System.Data.SQLite for the SQLite 3 file format.
                    string connectionString = "Data Source=" + _contactDBPath + ";Version=3;";
                    this._contactConnection = new SQLiteConnection(connectionString);
                    this._contactConnection.Open();
                    return true;
                }
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
                this._contactConnection.Dispose();
                this._contactConnection = null;
            }
            return flag;
        }

        private void CloseContactDBConnection()
        {
            if (this._contactConnection != null)
            {
                this._contactConnection.Close();
                this._contactConnection.Dispose();
            }
        }

        /// <summary>
        /// The pattern is wrapped in % on both sides, so it matches any table whose name contains
        /// tableName, not only an exact name. In LIKE, "_" also matches any single character.
        /// ExecuteScalar yields null when no row matches, which gives false.
        /// </summary>
        public bool CheckTableNameisExist(string tableName)
        {
            bool flag = false;
            var sb = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName");
            using (var cmd = new SQLiteCommand(sb.ToString(), this._contactConnection))
            {
                cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                var obj = cmd.ExecuteScalar();
                if (obj != null)
                {
                    flag = true;
                }
                else
                {
                    flag= false;
                }
            }
            return flag;
        }
		/// <summary>
		/// Does nothing once contacts are cached. If the connection cannot open, the list stays
		/// empty and no close is attempted.
		/// </summary>
		public void ReadContactDB()
        {
            if (_contactList.Count > 0)
            {
                return;
            }
            if (OpenContactDBConnection())
            {
                if (CheckTableNameisExist("ABPersonFullTextSearch_content"))
                {
                    StringBuilder strQuery = new StringBuilder();
                    strQuery.Append("SELECT Count(docid) FROM ABPersonFullTextSearch_content");
                    // If the count query fails, it is treated as zero rows, so the table is
                    // skipped rather than read.
                    int num = 0;
                    using (var cmd = new SQLiteCommand(strQuery.ToString(), this._contactConnection))
                    {
                        try
                        {
                            var obj = cmd.ExecuteScalar();
                            if (obj != null)
                            {
                                num = Convert.ToInt32(obj);
                            }
                        }
                        catch (Exception)
                        {
                            num = 0;
                        }
                        // The rows are read while the count command is still in scope, on the same
                        // open connection.
                        if (num > 0)
                        {
                            ReadPersonFullTextSearchTable();
                        }
                    }
                }
                // Runs whenever the open succeeded, whether or not the table existed.
                CloseContactDBConnection();
            }
        }

        /// <summary>
        /// Needs an open connection, which ReadContactDB provides. Rows are appended with no check
        /// for duplicates. DisplayName joins the names with a space, so First "Ann" and an empty
        /// Last give "Ann ".
        /// </summary>
        public void ReadPersonFullTextSearchTable()
        {
            if (CheckTableNameisExist("ABPersonFullTextSearch_content"))
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("SELECT docid,c0First,c1Last,c15Phone FROM ABPersonFullTextSearch_content");
                using (var cmd = new SQLiteCommand(strQuery.ToString(), this._contactConnection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                ContactInfoModel model = new ContactInfoModel();
                                model.RowID = reader["docid"] != null ? Convert.ToInt32(reader["docid"]) : 0;
                                model.FirstName = reader["c0First"] != null ? reader["c0First"].ToString() : "";
                                model.LastName = reader["c1Last"] != null ? reader["c1Last"].ToString() : "";
                                model.ContactValue = reader["c15Phone"] != null ? reader["c15Phone"].ToString() : "";
                                model.DisplayName = model.FirstName + " " + model.LastName;
                                this._contactList.Add(model);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A record_id of -1 means search by address; any other value is an exact RowID lookup.
        /// Both searches are skipped when AddressValue is empty, even with a valid id. If no name
        /// is found, the address itself is returned, or the resource text "text_id_17" when the
        /// address is empty. For example, id 5 with an empty address returns that resource text.
        /// </summary>
        public string MatchContactPersonReturnDisplayName(int record_id, string AddressValue)
        {
            string strDispaly = "";
            if (this._contactList.Count > 0 && !string.IsNullOrEmpty(AddressValue))
            {
                if (record_id == -1)
                {
                    // Contains is an ordinal, case-sensitive substring test, and the first hit
                    // wins. "5551234" matches a ContactValue of "+1 5551234". An address of "123"
                    // would match the first contact whose value contains those digits.
                    ContactInfoModel tempModel = this._contactList.Find(c => c.ContactValue.Contains(AddressValue));
                    if (tempModel != null)
                    {
                        strDispaly = tempModel.DisplayName;
                    }
                }
                else
                {
                    ContactInfoModel tempModel = this._contactList.Find(c => c.RowID == record_id);
                    if (tempModel != null)
                    {
                        strDispaly = tempModel.DisplayName;
                    }
                }
            }
            if (string.IsNullOrEmpty(strDispaly))
            {
                if (string.IsNullOrEmpty(AddressValue))
                {
                    strDispaly = LanguageResManager.GetResourceValue("text_id_17");
                }
                else
                {
                    strDispaly = AddressValue;
                }
            }
            return strDispaly;
        }
		
		/// <summary>
		/// Joins ABPerson to ABMultiValue by record_id and adds one model per multi-value row. A
		/// person with two values therefore appears twice with the same RowID. Needs an open
		/// connection. Errors are logged, and any rows read before the error stay in the list.
		/// </summary>
		public void ReadMultiValueTable()
        {
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("SELECT rowid,First,Last,value FROM ABPerson as a,ABMultiValue as b where b.record_id = a.rowId");
            try
            {
                using (var cmd = new SQLiteCommand(strQuery.ToString(), this._contactConnection))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                ContactInfoModel model = new ContactInfoModel();
                                model.RowID = reader["rowid"] != null?Convert.ToInt32(reader["rowid"]) :0;
                                model.FirstName = reader["First"] != null? reader["First"].ToString():"";
                                model.LastName = reader["Last"] != null ? reader["Last"].ToString() : "";
                                model.ContactValue = reader["value"] != null? reader["value"].ToString():"";
                                model.DisplayName = model.FirstName + " " + model.LastName;
                                this._contactList.Add(model);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", e.StackTrace, e.Message), LogMessager.LogMessageType.Error);
            }
		}

        /// <summary>
        /// Remove(0, Length - 4) keeps the last four characters, so "5551234" becomes "1234". An
        /// input shorter than four characters makes the count negative, and Remove then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string MacthQueryContactName(string PhoneNumber)
        {
            string lastFourNum = PhoneNumber.Remove(0, PhoneNumber.Length - 4);
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("SELECT b.record_id,b.value FROM ABPhoneLastFour as a,ABMultiValue as b where a.value = @lastFour");
            strQuery.Append(" AND a.multivalue_id==b.UID");
            Dictionary<int, string> dic = new Dictionary<int, string>();
            using (var cmd = new SQLiteCommand(strQuery.ToString(), this._contactConnection))
            {
                cmd.Parameters.AddWithValue("@lastFour", lastFourNum);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Dictionary.Add throws ArgumentException if the same record_id comes back
                        // twice.
                        int record_id = reader["record_id"] != null ? Convert.ToInt32(reader["record_id"]) : 0;
                        string strValue = reader["value"] != null ? reader["value"].ToString() : "";
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            string numFigure = GetPhoneFigureValue(strValue);
                            dic.Add(record_id, numFigure);
                        }
                    }
                }
            }
            // With no matching rows, the input number is returned unchanged. Otherwise the method
            // returns an empty string.
            if (dic.Count == 0)
            {
                return PhoneNumber;
            }
            string currNumFiger = GetPhoneFigureValue(PhoneNumber);
            return "";
        }

        /// <summary>
        /// Keeps only characters that Char.IsNumber accepts: "+1 (555) 123-4567" gives
        /// "15551234567". Char.IsNumber also accepts other Unicode numeric characters, not only 0
        /// to 9.
        /// </summary>
        private string GetPhoneFigureValue(string PhoneNumber)
        {
            StringBuilder strAppend = new StringBuilder();
            for (int i = 0; i < PhoneNumber.Length; i++)
            {
                if (Char.IsNumber(PhoneNumber[i]))
                {
                    strAppend.Append(PhoneNumber[i]);
                }
            }
            return strAppend.ToString();
        }
    }

    /// <summary>
    /// One contact value per row. The string fields start as "", so the properties are non-null
    /// unless set to null, and RowID defaults to 0.
    /// </summary>
    public class ContactInfoModel
    {
        private int _rowID;

        public int RowID
        {
            get { return _rowID; }
            set { _rowID = value; }
        }
        private string _firstName = "";
        private string _lastName = "";
        private string _contactValue = "";
        private string _displayName = "";

        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        public string ContactValue
        {
            get { return _contactValue; }
            set { _contactValue = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
    }
}
