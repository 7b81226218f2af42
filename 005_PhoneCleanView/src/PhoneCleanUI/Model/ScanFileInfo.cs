namespace PhoneCleanUI.Model
{
    /// <summary>
    /// A junk file found by a scan; checked files are cleaned.
    /// </summary>
    public class ScanFileInfo
    {
        public bool IsCheck { get; set; } = true;
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public bool IsSuspect { get; set; }
        public long FileSize { get; set; }
    }
}
