using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using CalrivioPodLib;
using IPhoneConnector;
using PhoneClean.Model.Entity;
using PhoneClean.Model.ModelAccess.Sqlite;

namespace PhoneClean.Model.ModelAccess
{
    /// <summary>
    /// Finds junk media: files in the device's music folders that its media library does not list,
    /// left behind by interrupted syncs. When the library can't be read nothing counts as junk.
    /// </summary>
    public class JunkMediaRepository
    {
        public delegate void ProgressHandler(int TotalCount, int CurrentCount);
        public delegate void MessageHandler(string MessageText);
        public delegate void JunkMediaHandler(MediaInfo JunkMediaItem);
        public delegate void CompletedHandler(object sender);

        public event ProgressHandler ProgressEvent;
        public event MessageHandler MessageEvent;
        public event JunkMediaHandler JunkMediaEvent;
        public event CompletedHandler CompletedEvent;

        private const string MusicFolder = "/iTunes_Control/Music";
        private IPod _ipod;

        public JunkMediaRepository(IPod ipod)
        {
            _ipod = ipod;
        }

        /// <summary>
        /// Set to stop the scan before its next file.
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// Pause in milliseconds after each file checked, to spare the device.
        /// </summary>
        public int SleepValue { get; set; }

        /// <summary>
        /// Files checked so far, carried on from a scan that ran before.
        /// </summary>
        public int CurrScanNum { get; set; }

        /// <summary>
        /// The folders directly under the device's music folder (F00, F01, ...).
        /// </summary>
        public List<IPhoneFileInfo> GetMediaFoldersList()
        {
            List<IPhoneFileInfo> folders = new List<IPhoneFileInfo>();
            IPhone iphone = _ipod.FileSystem.GetProvider() as IPhone;
            // No IPhone provider or no music folder gives an empty list, not an error.
            if (iphone != null && iphone.ItemExists(MusicFolder))
            {
                // Only directories; files lying directly under the music folder are not scanned.
                folders.AddRange(iphone.GetItemsInDirectory(MusicFolder).Where(f => f.Type == FileType.Directory));
            }
            return folders;
        }

        public void GetJunkMedias()
        {
            IPhone iphone = _ipod.FileSystem.GetProvider() as IPhone;
            // Case-insensitive and without a leading '/', so "/iTunes_Control/Music/F00/A.mp3"
            // matches "iTunes_Control/Music/f00/a.mp3".
            HashSet<string> libraryPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<SqliteTrackEntity> tracks = GetSqlTracks();
            if (tracks != null)
            {
                foreach (SqliteTrackEntity track in tracks)
                {
                    libraryPaths.Add(track.fullPath.TrimStart('/'));
                }
            }
            // An unreadable library skips the walk entirely, so nothing is reported as junk.
            List<IPhoneFileInfo> folders = tracks == null ? new List<IPhoneFileInfo>() : GetMediaFoldersList();
            // Progress counts folders, not files; e.g. the third of 20 folders reports (20, 3).
            for (int i = 0; i < folders.Count && !IsCancel; i++)
            {
                ProgressEvent?.Invoke(folders.Count, i + 1);
                // folders is non-empty only when the provider is an IPhone, so iphone is set here.
                foreach (IPhoneFileInfo file in iphone.GetItemsInDirectory(folders[i].Path))
                {
                    if (IsCancel)
                        break;
                    if (file.Type != FileType.File)
                        continue;
                    // Counts files only and continues from any earlier value; it is never reset
                    // here.
                    CurrScanNum++;
                    MessageEvent?.Invoke(string.Format("Checking {0}...", file.Name));
                    if (!libraryPaths.Contains(file.Path.TrimStart('/')))
                    {
                        JunkMediaEvent?.Invoke(new MediaInfo() { FileName = file.Name, FilePath = file.Path, MediaFileSize = file.Size });
                    }
                    // Sleeps after every file checked, junk or not; SleepValue 0 adds no fixed
                    // pause.
                    Thread.Sleep(SleepValue);
                }
            }
            // A cancelled scan raises no CompletedEvent.
            if (!IsCancel)
            {
                CompletedEvent?.Invoke(this);
            }
        }

        public void DeleteFile(string path)
        {
            _ipod.FileSystem.DeleteFile(path);
        }

        /// <summary>
        /// The tracks of the device's media library, read from a local copy of it; null when it
        /// can't be read.
        /// </summary>
        private List<SqliteTrackEntity> GetSqlTracks()
        {
            string libraryFile = _ipod.FileSystem.ITunesFolderPath + "/MediaLibrary.sqlitedb";
            if (!_ipod.FileSystem.FileExists(libraryFile))
                return null;
            // A fresh folder for every call, so concurrent or leftover copies never collide.
            string localFolder = Path.Combine(Path.GetTempPath(), "PhoneCleanLite", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(localFolder);
            try
            {
                string localFile = Path.Combine(localFolder, "MediaLibrary.sqlitedb");
                // The -wal and -shm files are copied with it, so changes not yet merged into the
                // main file are also read.
                foreach (string suffix in new[] { "", "-wal", "-shm" })
                {
                    if (_ipod.FileSystem.FileExists(libraryFile + suffix))
                        _ipod.FileSystem.CopyFileFromDevice(libraryFile + suffix, localFile + suffix);
                }
                List<SqliteTrackEntity> tracks = new List<SqliteTrackEntity>();
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + localFile + ";Version=3;"))
                {
                    connection.Open();
                    // Joins each item to its folder and file name.
                    string sql = "select item.item_pid, base_location.path, item_extra.location from item, base_location, item_extra"
                        + " where item.base_location_id = base_location.base_location_id and item.item_pid = item_extra.item_pid";
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Rows missing either part are dropped; folder "a/F00" and file
                            // "x.mp3" give "a/F00/x.mp3".
                            if (!reader.IsDBNull(1) && !reader.IsDBNull(2))
                                tracks.Add(new SqliteTrackEntity() { Id = reader.GetInt64(0), fullPath = reader.GetString(1) + "/" + reader.GetString(2) });
                        }
                    }
                }
                return tracks;
            }
            catch (Exception)
            {
                // Any copy or read error counts as an unreadable library.
                return null;
            }
            finally
            {
                // Pooled connections keep the file open; clearing them lets the folder be deleted
                // below.
                SQLiteConnection.ClearAllPools();
                // A cleanup failure is ignored so it can't replace the result.
                try { Directory.Delete(localFolder, true); } catch (Exception) { }
            }
        }
    }
}
