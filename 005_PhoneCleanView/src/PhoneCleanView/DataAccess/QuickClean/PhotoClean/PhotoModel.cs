namespace PhoneCleanView.DataAccess.QuickClean.PhotoClean
{
    /// <summary>
    /// One camera-roll photo of the photo library: its asset key, file and date.
    /// </summary>
    public class PhotoModel
    {
        public int PhotoKey { get; set; }

        /// <summary>
        /// The folder on the device, e.g. "/DCIM/100APPLE".
        /// </summary>
        public string PhotoDirectory { get; set; }

        public string PhotoName { get; set; }

        public long PhotoSize { get; set; }

        /// <summary>
        /// Seconds since 2001-01-01 (ZDATECREATED).
        /// </summary>
        public long PhotoTime { get; set; }
    }
}
