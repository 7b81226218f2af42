namespace PhoneCleanUI.DataAccess.DeepClean.DeviceSMS
{
    /// <summary>
    /// One backup file of a message attachment.
    /// </summary>
    public class AttachDetailModel
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string BackUpFilePath { get; set; }
        public string BackFileName { get; set; }
        public bool IsPerviewImage { get; set; }
    }
}
