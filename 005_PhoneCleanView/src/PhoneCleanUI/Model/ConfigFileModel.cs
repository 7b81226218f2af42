namespace PhoneCleanUI.Model
{
    /// <summary>
    /// A file of the device backup to act on when the backup is restored.
    /// </summary>
    public class ConfigFileModel
    {
        public string FileName { get; set; }
        public string DomainName { get; set; }
        public string RealFullName { get; set; }
        public int ExecuteType { get; set; }
    }
}
