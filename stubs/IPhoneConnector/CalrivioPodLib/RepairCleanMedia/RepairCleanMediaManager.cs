// Stand-in for the media library's repair and clean of the device's music library
// (/iTunes_Control/iTunes/MediaLibrary.sqlitedb, tables item, item_extra, base_location): finds rows
// whose file is gone, media files no row names, and duplicate rows; repairs by adding rows for the
// lost files, cleans by deleting the chosen rows (and the duplicates' files).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using CalrivioPodLib.Parsers.iTunesDB;
using CalrivioPodLib.ParsesSqlite;
using IPhoneConnector;

namespace CalrivioPodLib.RepairCleanMedia
{
    public class RepairCleanMediaManager
    {
        public delegate void MediaCleanErrorMessageHandler(string messageId, params object[] parms);
        public delegate void MediaRepairAllCompleteHandle(int totalItem, int successItem);
        public delegate void MediaCleanAllCompleteHandle();

        public event MediaCleanErrorMessageHandler MediaCleanErrorMessageEvent;
        public event MediaRepairAllCompleteHandle MediaRepairAllCompleteEvent;
        public event MediaCleanAllCompleteHandle MediaCleanAllCompleteEvent;

        private const string LibraryPath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
        private const string MusicPath = "/iTunes_Control/Music";
        private static readonly string[] VideoExtensions = { ".mp4", ".m4v", ".mov" };
        private static readonly string[] MediaExtensions = { ".mp3", ".m4a", ".aac", ".wav", ".aif", ".aiff", ".m4b", ".mp4", ".m4v", ".mov" };
        private readonly IPhone _phone;

        public RepairCleanMediaManager(IPodBase iPod)
        {
            _phone = iPod.FileSystem.Phone;
        }

        private string LocalLibrary
        {
            get { return _phone.ToLocal(LibraryPath); }
        }

        /// <summary>Rows that name the same title, artist and size as an earlier row.</summary>
        public List<SimilarTrack> SimilarTrackList
        {
            get
            {
                List<SimilarTrack> result = new List<SimilarTrack>();
                HashSet<string> seen = new HashSet<string>();
                foreach (Track t in ReadTracks())
                {
                    if (!seen.Add(t.Title + "\n" + t.Artist + "\n" + t.FileSize.ByteCount))
                        result.Add(new SimilarTrack
                        {
                            ItemPid = t.ItemPid,
                            MediaObject = new TrackFromSqlite
                            {
                                ItemPid = t.ItemPid, Title = t.Title, Artist = t.Artist, Album = t.Album, Genre = t.Genre,
                                FilePath = t.FilePath, FileSize = t.FileSize, TrackLength = t.Length
                            }
                        });
                }
                return result;
            }
        }

        /// <summary>Looks the library over for duplicates (read again by SimilarTrackList).</summary>
        public void SearchSimilarTack()
        {
            CheckTrackPlaylistValidity();
        }

        /// <summary>Checks that the library can be read; reports an error otherwise.</summary>
        public void CheckTrackPlaylistValidity()
        {
            if (!File.Exists(this.LocalLibrary) && MediaCleanErrorMessageEvent != null)
                MediaCleanErrorMessageEvent("NoMediaLibrary", LibraryPath);
        }

        /// <summary>Rows whose media file is not on the device.</summary>
        public List<TrackStatus> GetUnFixeMedia()
        {
            return ReadTracks().Where(t => !_phone.ItemExists(t.FilePath))
                .Select(t => new TrackStatus { ItemPid = t.ItemPid, FilePath = t.FilePath, MediaObject = t }).ToList();
        }

        /// <summary>Media files of the device that no row names.</summary>
        public List<TrackStatus> GetFixeMedia()
        {
            HashSet<string> known = new HashSet<string>(ReadTracks().Select(t => t.FilePath), StringComparer.OrdinalIgnoreCase);
            string music = _phone.ToLocal(MusicPath);
            List<TrackStatus> result = new List<TrackStatus>();
            if (!Directory.Exists(music))
                return result;
            foreach (string file in Directory.GetFiles(music, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (!MediaExtensions.Contains(ext))
                    continue;
                string devicePath = MusicPath + "/" + file.Substring(music.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                if (known.Contains(devicePath))
                    continue;
                result.Add(new TrackStatus
                {
                    FilePath = devicePath,
                    NewTrackItem = new NewTrack
                    {
                        Title = Path.GetFileNameWithoutExtension(file),
                        Artist = "", Album = "", Genre = "",
                        FilePath = devicePath,
                        IsVideo = VideoExtensions.Contains(ext)
                    }
                });
            }
            return result;
        }

        /// <summary>Adds library rows for the given lost files.</summary>
        public void FixingInvalidTrack(List<TrackStatus> tracks)
        {
            int success = 0;
            using (SQLiteConnection conn = Open())
            {
                foreach (TrackStatus status in tracks)
                {
                    try
                    {
                        AddRow(conn, status);
                        success++;
                    }
                    catch (Exception ex)
                    {
                        if (MediaCleanErrorMessageEvent != null)
                            MediaCleanErrorMessageEvent("RepairFailed", status.FilePath, ex.Message);
                    }
                }
            }
            SQLiteConnection.ClearAllPools();
            if (MediaRepairAllCompleteEvent != null)
                MediaRepairAllCompleteEvent(tracks.Count, success);
        }

        /// <summary>Deletes the rows of the duplicates (with their files) and of the tracks whose file is gone.</summary>
        public void CleanSimilarAndUnfixeTrack(List<SimilarTrack> similar, List<TrackStatus> unfixed)
        {
            using (SQLiteConnection conn = Open())
            {
                foreach (SimilarTrack s in similar ?? new List<SimilarTrack>())
                {
                    TrackFromSqlite t = s.MediaObject as TrackFromSqlite;
                    if (t != null && !ReadTracks(conn).Any(o => o.ItemPid != s.ItemPid && o.FilePath == t.FilePath))
                        _phone.DeleteFile(t.FilePath);
                    DeleteRow(conn, s.ItemPid);
                }
                foreach (TrackStatus u in unfixed ?? new List<TrackStatus>())
                    DeleteRow(conn, u.ItemPid);
            }
            SQLiteConnection.ClearAllPools();
            if (MediaCleanAllCompleteEvent != null)
                MediaCleanAllCompleteEvent();
        }

        private SQLiteConnection Open()
        {
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + this.LocalLibrary);
            conn.Open();
            return conn;
        }

        private List<Track> ReadTracks()
        {
            if (!File.Exists(this.LocalLibrary))
                return new List<Track>();
            try
            {
                using (SQLiteConnection conn = Open())
                    return ReadTracks(conn);
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
            }
        }

        private static List<Track> ReadTracks(SQLiteConnection conn)
        {
            List<Track> result = new List<Track>();
            string sql = "SELECT a.item_pid, a.media_type, b.title, b.location, b.file_size, b.total_time_ms, c.path FROM item a "
                + "LEFT JOIN item_extra b ON a.item_pid = b.item_pid LEFT JOIN base_location c ON a.base_location_id = c.base_location_id ORDER BY a.item_pid";
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            using (SQLiteDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    long mediaType = r.IsDBNull(1) ? 0 : Convert.ToInt64(r.GetValue(1));
                    string folder = r.IsDBNull(6) ? "" : r.GetString(6).Trim('/');
                    string location = r.IsDBNull(3) ? "" : r.GetString(3);
                    result.Add(new Track
                    {
                        ItemPid = Convert.ToInt64(r.GetValue(0)),
                        Title = r.IsDBNull(2) ? "" : r.GetString(2),
                        Artist = "", Album = "", Genre = "",
                        FilePath = "/" + (folder.Length > 0 ? folder + "/" : "") + location,
                        FileSize = new PodFileSize(r.IsDBNull(4) ? 0 : Convert.ToInt64(r.GetValue(4))),
                        Length = new PodTrackTime(r.IsDBNull(5) ? 0 : Convert.ToInt64(r.GetValue(5))),
                        IsVideo = (mediaType & (0x400 | 0x800 | 0x20 | 0x2000)) != 0
                    });
                }
            }
            return result;
        }

        private void AddRow(SQLiteConnection conn, TrackStatus status)
        {
            string path = status.FilePath.TrimStart('/');
            string folder = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/')) : "";
            string location = path.Substring(folder.Length).TrimStart('/');
            long baseId;
            using (SQLiteCommand find = new SQLiteCommand("SELECT base_location_id FROM base_location WHERE path = @path", conn))
            {
                find.Parameters.AddWithValue("@path", folder);
                object id = find.ExecuteScalar();
                if (id == null)
                {
                    using (SQLiteCommand insert = new SQLiteCommand("INSERT INTO base_location (base_location_id, path) VALUES ((SELECT IFNULL(MAX(base_location_id), 0) + 1 FROM base_location), @path)", conn))
                    {
                        insert.Parameters.AddWithValue("@path", folder);
                        insert.ExecuteNonQuery();
                    }
                    id = find.ExecuteScalar();
                }
                baseId = Convert.ToInt64(id);
            }
            NewTrack track = status.NewTrackItem;
            long pid;
            using (SQLiteCommand next = new SQLiteCommand("SELECT IFNULL(MAX(item_pid), 0) + 1 FROM item", conn))
                pid = Convert.ToInt64(next.ExecuteScalar());
            using (SQLiteCommand item = new SQLiteCommand("INSERT INTO item (item_pid, media_type, base_location_id) VALUES (@pid, @type, @base)", conn))
            {
                item.Parameters.AddWithValue("@pid", pid);
                item.Parameters.AddWithValue("@type", track != null && track.IsVideo == true ? 1024 : 8);
                item.Parameters.AddWithValue("@base", baseId);
                item.ExecuteNonQuery();
            }
            using (SQLiteCommand extra = new SQLiteCommand("INSERT INTO item_extra (item_pid, title, location, file_size, total_time_ms) VALUES (@pid, @title, @location, @size, @time)", conn))
            {
                IPhoneFileInfo info = _phone.GetFileInfo(status.FilePath);
                extra.Parameters.AddWithValue("@pid", pid);
                extra.Parameters.AddWithValue("@title", track != null ? track.Title : Path.GetFileNameWithoutExtension(location));
                extra.Parameters.AddWithValue("@location", location);
                extra.Parameters.AddWithValue("@size", info == null ? 0 : info.Size);
                extra.Parameters.AddWithValue("@time", track != null ? track.Length : 0);
                extra.ExecuteNonQuery();
            }
            status.ItemPid = pid;
        }

        private static void DeleteRow(SQLiteConnection conn, long pid)
        {
            foreach (string table in new string[] { "item_extra", "item" })
            {
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM " + table + " WHERE item_pid = @pid", conn))
                {
                    cmd.Parameters.AddWithValue("@pid", pid);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
