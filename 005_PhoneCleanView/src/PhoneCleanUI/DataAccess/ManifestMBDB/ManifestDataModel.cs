namespace PhoneCleanUI.DataAccess.ManifestMBDB
{
    /// <summary>
    /// A file recorded in the manifest of a device backup.
    /// </summary>
    public class ManifestDataModel
    {
        public string Filekey { get; set; }
        public string Domain { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public string FileBackUpPath { get; set; }
        public bool IsFileExist { get; set; }
    }
}
