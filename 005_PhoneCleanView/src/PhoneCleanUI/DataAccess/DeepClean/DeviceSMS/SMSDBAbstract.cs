namespace PhoneCleanUI.DataAccess.DeepClean.DeviceSMS
{
    /// <summary>
    /// The message database taken from the device backup; a scan reading it can be skipped.
    /// </summary>
    public class SMSDBAbstract
    {
        public string SMSDBPath { get; set; }
        public bool IsSkip { get; set; }
    }
}
