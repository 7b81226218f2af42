namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebHistory
{
    /// <summary>
    /// Reader of the Safari open pages (browsing history) of a device backup; a scan reading it can be skipped.
    /// </summary>
    public class SuspendStateManage
    {
        public bool IsSkip { get; set; }
    }
}
