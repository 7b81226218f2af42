// Stand-in for the media library's duplicate track (same title, artist and size as an earlier row).
namespace CalrivioPodLib.RepairCleanMedia
{
    public class SimilarTrack
    {
        public long ItemPid { get; set; }
        public object MediaObject { get; set; }
    }
}
