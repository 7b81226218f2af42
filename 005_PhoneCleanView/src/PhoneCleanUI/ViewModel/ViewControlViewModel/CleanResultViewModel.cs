namespace PhoneCleanUI.ViewModel.ViewControlViewModel
{
    /// <summary>
    /// The result page of a clean (panel screens); the recommendation page loads once.
    /// </summary>
    public class CleanResultViewModel : ViewModelBase
    {
        public bool IsLoadRecommend { get; set; }
        public long CleanSize { get; set; }
        public int CleanCount { get; set; }
    }
}
