namespace PhoneCleanUI.DataAccess.DeepClean.SurplusFiles
{
    /// <summary>
    /// A file of the device backup that no record refers to any more.
    /// </summary>
    public class SurplusFileModel
    {
        public bool IsChecked { get; set; } = true;
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
    }
}
