namespace PhoneCleanUI.DataAccess.DeepClean.WebAppCache
{
    /// <summary>
    /// Reader of the web app cache database of a device backup; a scan reading it can be skipped.
    /// </summary>
    public class WebAppCacheManage
    {
        public bool IsSkip { get; set; }
    }
}
