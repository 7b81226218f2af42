// Stand-in for the media library's track read from the device's MediaLibrary.sqlitedb.
namespace CalrivioPodLib.ParsesSqlite
{
    public class Track
    {
        public long ItemPid { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string FilePath { get; set; }
        public PodFileSize FileSize { get; set; }
        public PodTrackTime Length { get; set; }
        public bool IsVideo { get; set; }
    }
}
