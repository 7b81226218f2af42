// Stand-in for the media library's damaged track: a library row whose file is gone (MediaObject the
// row's Track), or a media file no row names (NewTrackItem made from the file).
namespace CalrivioPodLib.RepairCleanMedia
{
    public class TrackStatus
    {
        public long ItemPid { get; set; }
        public string FilePath { get; set; }
        public object MediaObject { get; set; }
        public NewTrack NewTrackItem { get; set; }
    }
}
