namespace PhoneCleanUI.DataAccess.DeepClean.CallingHistory
{
    /// <summary>
    /// The calls with one contact.
    /// </summary>
    public class CallContactModel
    {
        public bool IsChecked { get; set; } = true;
        public string Address { get; set; }
        public string ContactName { get; set; }
        public int CallCount { get; set; }
    }
}
