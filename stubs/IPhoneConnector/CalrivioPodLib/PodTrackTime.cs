// Stand-in for the media library's play time value of a track.
namespace CalrivioPodLib
{
    public class PodTrackTime
    {
        public PodTrackTime(long milliSeconds)
        {
            this.MilliSeconds = milliSeconds;
        }

        public long MilliSeconds { get; private set; }

        public long Seconds
        {
            get { return this.MilliSeconds / 1000; }
        }
    }
}
