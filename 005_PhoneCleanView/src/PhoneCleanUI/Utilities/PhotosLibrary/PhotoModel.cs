namespace PhoneCleanUI.Utilities.PhotosLibrary
{
    /// <summary>
    /// A photo of the device photo database, as the camera roll and photo library readers fill it.
    /// </summary>
    public class PhotoModel
    {
        public bool IsChecked { get; set; }
        public int Z_key { get; set; }
        public int PhotoKey { get; set; }
        public string PhotoName { get; set; }
        public string PhotoDirectory { get; set; }
        public long PhotoTime { get; set; }
        public long PhotoSize { get; set; }
        public int SaveDassetType { get; set; }
        public double CaptureTime { get; set; }
        public string CaptureTimeString { get; set; }
        public string RecordModDateString { get; set; }
        public string Directory { get; set; }
        public string Filename { get; set; }
        public long FileSize { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public string PhotoUUID { get; set; }
        /// <summary>
        /// Only SetOrientation changes this value; the property cannot be assigned from outside.
        /// </summary>
        public int Orientation { get; private set; }

        public void SetOrientation(int orientation)
        {
            this.Orientation = orientation;
        }
    }
}
