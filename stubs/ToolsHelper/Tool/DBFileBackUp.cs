// Stand-in for ToolsHelper.Tool.DBFileBackUp of the maker's ToolsHelper library (not available): the
// names of a device's media database files, by kind, that the send-log screen copies off the device.
using System.Collections.Generic;

namespace ToolsHelper.Tool
{
    public class DBFileBackUp
    {
        public enum BackUpFileEnum
        {
            iTunesDB,
            iTunesCDBFile,
            iTunesSD,
            ArtworkDB,
            IOS5SqliteDB,
            SqliteDB,
            Ringtone,
            iBooksDB
        }

        private static DBFileBackUp _instence;

        public static DBFileBackUp getInstence()
        {
            if (_instence == null)
                _instence = new DBFileBackUp();
            return _instence;
        }

        /// <summary>Kind name → file names, relative to the folder each kind lives in.</summary>
        public Dictionary<string, List<string>> CreateFileNameDirectory()
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            result[BackUpFileEnum.iTunesDB.ToString()] = new List<string> { "iTunesDB" };
            result[BackUpFileEnum.iTunesCDBFile.ToString()] = new List<string> { "iTunesCDB" };
            result[BackUpFileEnum.iTunesSD.ToString()] = new List<string> { "iTunesSD" };
            result[BackUpFileEnum.ArtworkDB.ToString()] = new List<string> { "ArtworkDB" };
            result[BackUpFileEnum.IOS5SqliteDB.ToString()] = new List<string> { "MediaLibrary.sqlitedb" };
            result[BackUpFileEnum.SqliteDB.ToString()] = new List<string> { "Library.itdb", "Locations.itdb", "Dynamic.itdb", "Extras.itdb", "Genius.itdb" };
            result[BackUpFileEnum.Ringtone.ToString()] = new List<string> { "Ringtones.plist" };
            result[BackUpFileEnum.iBooksDB.ToString()] = new List<string> { "Books.plist", "Purchases/Purchases.plist" };
            return result;
        }
    }
}
