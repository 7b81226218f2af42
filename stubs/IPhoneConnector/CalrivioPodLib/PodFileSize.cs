// Stand-in for the media library's file size value of a track.
namespace CalrivioPodLib
{
    public class PodFileSize
    {
        public PodFileSize(long byteCount)
        {
            this.ByteCount = byteCount;
        }

        public long ByteCount { get; private set; }
    }
}
