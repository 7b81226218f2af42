/*
 * Empty view model deriving ViewModelBase that adds no members of its own.
 */
namespace PhoneCleanUI.ViewModel.InformationViewModel
{
    public class InformationViewModel:ViewModelBase
    {
        public InformationViewModel()
        {
       
        }
    }
}
