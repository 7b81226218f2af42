namespace PhoneCleanUI.DataAccess.DeepClean.PushStore
{
    /// <summary>
    /// One stored notification of an app.
    /// </summary>
    public class PushMessageModel
    {
        public double CreateTime { get; set; }
        public string CreateTimeStr { get; set; } = "";
        public string PushMessage { get; set; } = "";
    }
}
