namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebEmail
{
    /// <summary>
    /// Reader of the web mail database of a device backup; a scan reading it can be skipped.
    /// </summary>
    public class WebEmailHistory
    {
        public bool IsSkip { get; set; }
    }
}
