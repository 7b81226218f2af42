namespace PhoneCleanUI.DataAccess.DeepClean.AppRemainFiles
{
    /// <summary>
    /// A file left behind by a removed app.
    /// </summary>
    public class AppRemainFileModel
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
    }
}
