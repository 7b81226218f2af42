namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebHistory
{
    /// <summary>
    /// Reader of the Safari history database of a device backup; a scan reading it can be skipped.
    /// </summary>
    public class WebHistoryManage
    {
        public bool IsSkip { get; set; }
    }
}
