namespace PhoneCleanUI.ViewModel.Window
{
    /// <summary>
    /// The guide to the deep clean of the upgraded edition.
    /// </summary>
    public class DeepGuideViewModel : ViewModelBase
    {
        public System.Windows.Window DeepGuideWindowObject { get; set; }
    }
}
