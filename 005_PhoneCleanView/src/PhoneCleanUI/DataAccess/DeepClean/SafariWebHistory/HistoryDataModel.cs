namespace PhoneCleanUI.DataAccess.DeepClean.SafariWebHistory
{
    /// <summary>
    /// A visited page of the Safari history.
    /// </summary>
    public class HistoryDataModel
    {
        public bool IsChecked { get; set; } = true;
        public int KeyId { get; set; }
        public string VisitURL { get; set; }
        public double LastVisitedDate { get; set; }
        public string Title { get; set; }
        public int VisitCount { get; set; }
    }
}
