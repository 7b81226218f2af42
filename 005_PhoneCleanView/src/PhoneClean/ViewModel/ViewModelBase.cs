namespace PhoneClean.ViewModel
{
    /// <summary>
    /// This program's screen models share PhoneCleanUI's base (compiled in this assembly).
    /// </summary>
    public abstract class ViewModelBase : PhoneCleanUI.ViewModel.ViewModelBase
    {
    }
}
