namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The backup a restore works on and its manifest file.
    /// </summary>
    public static class FileManager
    {
        public static string iTunesBPath;
        public static string manifestCPath;
    }
}
