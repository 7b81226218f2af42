/*
 * Copies the device's media library database, with its write-ahead log and shared-memory files,
 * into the session's temp folder, then reads track paths from that local copy. The constructor
 * checks free disk space against the combined size of the three files before copying. It throws if
 * space is short or a copy fails, so a constructed instance always has local copies in place.
 * GetSqlTracks opens its own connection to the local library file on each call and closes it
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.IO;
using PhoneClean.Model.ModelAccess.Sqlite;
using PhoneClean.Model.ModelAccess;
using System.Diagnostics;
using System.Data.Common;
using ImobiePodLib.Exceptions;
using ImobiePodLib;

namespace PhoneCleanUI.DataAccess.MediaSqlite
{
    public class IOS5MediaSqliteRepository : IOSMediaSqliteRepository
    {
        /// <summary>
        /// Paths of the local temp copies of the WAL and SHM files, which sit next to the local
        /// library copy.
        /// </summary>
        protected string _localSHMFile;
        protected string _localWALFile;

        /// <summary>
        /// Device-side paths of the WAL and SHM files, built from the device's iTunes folder.
        /// </summary>
        protected string _SHMFile;
        protected string _WALFile;

        /// <summary>
        /// Class constructor for the media data source
        /// </summary>
        /// <param name="iPod">Ipod Object from which the datasource should be created</param>
        public IOS5MediaSqliteRepository(IPod iPod)
            : base(iPod)
        {
            System.Diagnostics.Trace.WriteLine("Downloading and connecting to sqlite databases...");

            //first we need to determine if we have the space to download the databases
            DriveInfo di = new DriveInfo(new DirectoryInfo(iPod.Session.TempFilesPath).Root.ToString());
            long spaceToUse;
            spaceToUse = spaceToUse = di.AvailableFreeSpace;
            // A size stays 0 when its file is not on the device, and that 0 is passed on to the
            // copy.
            Int64 fileSize = 0;
            Int64 walfileSize = 0;
            Int64 shmfileSize = 0;
            Int64 totalSize = 0;
            this._libraryFile = iPod.FileSystem.ITunesFolderPath + "/" + "MediaLibrary.sqlitedb";
            this._WALFile = iPod.FileSystem.ITunesFolderPath + "/" + "MediaLibrary.sqlitedb-wal";
            this._SHMFile = iPod.FileSystem.ITunesFolderPath + "/" + "MediaLibrary.sqlitedb-shm";
            if (_iPod.FileSystem.FileExists(_libraryFile))
            {
                fileSize =_iPod.FileSystem.GetFileLength(this._libraryFile);
            }
            if (_iPod.FileSystem.FileExists(_WALFile))
            {
                walfileSize = _iPod.FileSystem.GetFileLength(this._WALFile);
            }
            if (_iPod.FileSystem.FileExists(_SHMFile))
            {
                shmfileSize = _iPod.FileSystem.GetFileLength(this._SHMFile);
            }
            // Example: a 40 MB library, a 4 MB WAL and a 32 KB SHM need just over 44 MB free.
            totalSize = fileSize + walfileSize + shmfileSize;
            // The test is strict, so free space exactly equal to the total still throws.
            if (spaceToUse > totalSize)
            {
                this._localLibraryFile = Path.Combine(iPod.Session.TempFilesPath, "MediaLibrary.sqlitedb");
                // The WAL and SHM copies keep the same base name as the library copy in the same
                // folder, so SQLite pairs them when the local library is opened. Without the WAL
                // copy, changes not yet checkpointed into the main file would be missing.
                this._localWALFile = Path.Combine(iPod.Session.TempFilesPath, "MediaLibrary.sqlitedb-wal");
                this._localSHMFile = Path.Combine(iPod.Session.TempFilesPath, "MediaLibrary.sqlitedb-shm");               

                try
                {
                    this.CopyDBFileToLocal(this._libraryFile, this._localLibraryFile, fileSize);
                    this.CopyDBFileToLocal(this._WALFile, this._localWALFile, walfileSize);
                    this.CopyDBFileToLocal(this._SHMFile, this._localSHMFile, shmfileSize);
                }
                catch (Exception ee)
                {
                    // A copy failure is logged and thrown on, as the lack of space is below, so no
                    // query runs on a missing or incomplete copy.
                    ToolsHelper.SysLog.LogMessager.Init();
                    ToolsHelper.SysLog.LogMessager.Write(ee.StackTrace, ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                    throw;
                }
                Trace.WriteLine("Done downloading and connecting to sqlite databases");
            }
            else
            {
                // The exception carries the drive name so the message can say which drive is full.
                throw new OutOfDiskSpaceException("ITIP054", new string[] { di.Name });
            }
        }

        /// <summary>
        /// Gets the tracks from the local copy of the media library
        /// </summary>
        public override List<SqliteTrackEntity> GetSqlTracks()
        {
            List<SqliteTrackEntity> sqltrackList = new List<SqliteTrackEntity>();

            try
            {
                // The local copy made in the constructor is opened, never the device file.
                _libraryConnection = new SQLiteConnection("Data Source=" + _localLibraryFile + ";Version=3;");
                _libraryConnection.Open();

                // Inner joins drop any item with no matching base_location or item_extra row, and
                // rows come back in ascending item_pid order.
                string sql = "select item.item_pid,path ,item_extra.location  from item, base_location,item_extra "
                        + " where item.base_location_id = base_location.base_location_id "
                        + " and item.item_pid = item_extra.item_pid "
                        + " order by item.item_pid";
                using (SQLiteCommand command = new SQLiteCommand(sql, _libraryConnection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows with a null base path or a null location are skipped.
                            if (!reader.IsDBNull(1) && !reader.IsDBNull(2))
                            {
                                long itemPId = reader.GetInt64(0);
                                // Example: path "Music/F00" with location "ABCD.mp3" gives
                                // "Music/F00/ABCD.mp3".
                                string fullpath = reader.GetString(1) + "/" + reader.GetString(2);

                                sqltrackList.Add(new SqliteTrackEntity()
                                {
                                    Id = itemPId,
                                    fullPath = fullpath
                                });
                            }
                        }
                    }
                }
            }
            catch (System.Exception )
            {          
                throw;
            }
            finally
            {
                // The connection is closed and disposed whether reading succeeded or threw, and
                // the next call creates a new one.
                _libraryConnection.Close();
                _libraryConnection.Dispose();
            }
            return sqltrackList;
        }
    }
}
