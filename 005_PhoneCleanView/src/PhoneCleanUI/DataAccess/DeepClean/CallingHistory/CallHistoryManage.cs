namespace PhoneCleanUI.DataAccess.DeepClean.CallingHistory
{
    /// <summary>
    /// Reader of the call history database of a device backup; a scan reading it can be skipped.
    /// </summary>
    public class CallHistoryManage
    {
        public bool IsSkip { get; set; }
    }
}
