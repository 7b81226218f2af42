using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ImobiePodLib;
using PhoneClean.Model.ModelAccess.Sqlite;

namespace PhoneClean.Model.ModelAccess
{
    /// <summary>
    /// The device media library copied to this machine: the file on the device, its local copy and
    /// the connection to it; each iOS generation reads its tracks its own way.
    /// </summary>
    public class IOSMediaSqliteRepository
    {
        protected IPod _iPod;
        protected string _libraryFile;
        protected string _localLibraryFile;
        protected SQLiteConnection _libraryConnection;

        public IOSMediaSqliteRepository(IPod iPod)
        {
            this._iPod = iPod;
        }

        public virtual List<SqliteTrackEntity> GetSqlTracks()
        {
            return new List<SqliteTrackEntity>();
        }

        /// <summary>
        /// Copies a database file of the device to this machine; an absent or empty file is skipped.
        /// </summary>
        protected void CopyDBFileToLocal(string deviceFile, string localFile, long fileSize)
        {
            if (fileSize <= 0 || !_iPod.FileSystem.FileExists(deviceFile))
            {
                return;
            }
            if (File.Exists(localFile))
            {
                File.Delete(localFile);
            }
            _iPod.FileSystem.CopyFileFromDevice(deviceFile, localFile);
        }
    }
}
