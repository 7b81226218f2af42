/*
 * One labelled line of a contact's details: TypeName is the label and ValueName the text, and both
 * raise OnPropertyChanged with their own names when set.
 */
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.ViewModel.Window.ToolBoxViewModel
{
    public class ContactDetailData : ViewModelBase
    {
        /// <summary>
        /// Empty by default, like ValueName.
        /// </summary>
        private string _typeName = "";
        /// <summary>
        /// 显示名称
        /// </summary>
        public string TypeName
        {
            get
            {
                return _typeName;
            }
            set
            {
                _typeName = value;
                OnPropertyChanged("TypeName");
            }
        }

        private string _valueName = "";
        /// <summary>
        /// 显示内容
        /// </summary>
        public string ValueName
        {
            get
            {
                return _valueName;
            }
            set
            {
                _valueName = value;
                OnPropertyChanged("ValueName");
            }
        }
    }
}
