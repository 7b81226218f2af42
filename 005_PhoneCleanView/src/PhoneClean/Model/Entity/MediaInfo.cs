/*
 * Carries one media file's name, path and size, kept both as display text and as a long that
 * starts at zero.
 */
namespace PhoneClean.Model.Entity
{
    public class MediaInfo
    {
        private long _mediaFileSize = 0;

        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileSize { get; set; }

        public long MediaFileSize
        {
            get { return _mediaFileSize; }
            set { _mediaFileSize = value; }
        }
    }
}
