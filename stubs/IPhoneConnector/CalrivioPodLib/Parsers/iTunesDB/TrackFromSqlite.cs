// Stand-in for the media library's duplicate track as read from MediaLibrary.sqlitedb.
namespace CalrivioPodLib.Parsers.iTunesDB
{
    public class TrackFromSqlite
    {
        public long ItemPid { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string FilePath { get; set; }
        public PodFileSize FileSize { get; set; }
        public PodTrackTime TrackLength { get; set; }
    }
}
