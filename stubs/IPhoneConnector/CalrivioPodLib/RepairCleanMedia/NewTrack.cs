// Stand-in for the media library's track made for a media file of the device that the library lost.
namespace CalrivioPodLib.RepairCleanMedia
{
    public class NewTrack
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string FilePath { get; set; }
        public long Length { get; set; }
        public bool? IsVideo { get; set; }
    }
}
