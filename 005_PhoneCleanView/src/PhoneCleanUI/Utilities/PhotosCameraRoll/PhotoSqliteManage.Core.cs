using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using CalrivioPodLib;
using PhoneCleanUI.Utilities.PhotosLibrary;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities.PhotosCameraRoll
{
    /// <summary>
    /// The connection to the device photo database copied to this machine; the camera-roll readers
    /// of each iOS generation derive from it.
    /// </summary>
    public partial class PhotoSqliteManage
    {
        protected IPod _ipod;
        protected string _dbPath;
        protected SQLiteConnection _photoConnection;

        public PhotoSqliteManage(IPod ipod, string dbPath)
        {
            this._ipod = ipod;
            this._dbPath = dbPath;
        }

        /// <summary>
        /// The base reads nothing and returns an empty list, never null. Derived readers override
        /// it.
        /// </summary>
        public virtual List<PhotoModel> QueryCameraRollData()
        {
            return new List<PhotoModel>();
        }

        /// <summary>
        /// Returns false without throwing when the path is empty, the file is missing or opening
        /// fails. On failure the connection made so far is disposed.
        /// </summary>
        protected bool ConnectionDB()
        {
            if (string.IsNullOrEmpty(_dbPath) || !File.Exists(_dbPath))
            {
                return false;
            }
            try
            {
                _photoConnection = new SQLiteConnection(string.Format("Data Source={0}", _dbPath));
                _photoConnection.Open();
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                CloseDB();
                return false;
            }
        }

        /// <summary>
        /// The field is set to null after disposing, so a second call does nothing.
        /// </summary>
        protected void CloseDB()
        {
            if (_photoConnection != null)
            {
                _photoConnection.Close();
                _photoConnection.Dispose();
                _photoConnection = null;
            }
        }
    }
}
