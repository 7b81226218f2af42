/*
 * Backs an upgrade window with a title, a description and six feature slots, each slot made of an
 * image path, a title and a description. Every property setter stores the value and raises a
 * change notification, so a bound view updates at once. The constructor calls LoadContentToView,
 * which reads the use level from ConfigDataManage and picks what to show. Free users, and users at
 * other levels whose ActivateManager reports no activation, get the LoadFreeContent set. Demo
 * users get their own set. Image paths are literal strings, while titles and descriptions are
 * looked up by key through LanguageResManager.
 */
using PhoneCleanUI.Utilities;
namespace PhoneCleanUI.ViewModel.Window
{
    public class UpgradeViewModel:ViewModelBase
    {
        /// <summary>
        /// Every backing field starts as an empty string rather than null, so bindings get "" when
        /// no branch fills the slot. That happens for users who are neither Free nor Demo and are
        /// already activated.
        /// </summary>
        private string _title="";
        public string Title
        {
            get { return _title; }
            // Raises the notification on every set, even when the value is unchanged. The literal
            // name must match the property name, or bound views will not refresh, so renaming a
            // property means updating this string too.
            set { _title = value; OnPropertyChanged("Title"); }
        }

        private string _describeText="";
        public string DescribeText
        {
            get { return _describeText; }
            set { _describeText = value; OnPropertyChanged("DescribeText"); }
        }

        /// <summary>
        /// Properties that share a number (FunImageN, FunTitleN, FunDescribeN) form one slot. Both
        /// loaders fill slots 1 to 6 together, so adding a slot means adding three properties and
        /// setting them in both branches.
        /// </summary>
        private string _funImage1="";
        public string FunImage1
        {
            get { return _funImage1; }
            set { _funImage1 = value; OnPropertyChanged("FunImage1"); }
        }

        private string _funTitle1 = "";
        public string FunTitle1
        {
            get { return _funTitle1; }
            set { _funTitle1 = value; OnPropertyChanged("FunTitle1"); }
        }

        private string _funDescribe1 = "";
        public string FunDescribe1
        {
            get { return _funDescribe1; }
            set { _funDescribe1 = value; OnPropertyChanged("FunDescribe1"); }
        }

        private string _funImage2 = "";
        public string FunImage2
        {
            get { return _funImage2; }
            set { _funImage2 = value; OnPropertyChanged("FunImage2"); }
        }

        private string _funTitle2 = "";
        public string FunTitle2
        {
            get { return _funTitle2; }
            set { _funTitle2 = value; OnPropertyChanged("FunTitle2"); }
        }

        private string _funDescribe2 = "";
        public string FunDescribe2
        {
            get { return _funDescribe2; }
            set { _funDescribe2 = value; OnPropertyChanged("FunDescribe2"); }
        }

        private string _funImage3 = "";
        public string FunImage3
        {
            get { return _funImage3; }
            set { _funImage3 = value; OnPropertyChanged("FunImage3"); }
        }

        private string _funTitle3 = "";
        public string FunTitle3
        {
            get { return _funTitle3; }
            set { _funTitle3 = value; OnPropertyChanged("FunTitle3"); }
        }

        private string _funDescribe3 = "";
        public string FunDescribe3
        {
            get { return _funDescribe3; }
            set { _funDescribe3 = value; OnPropertyChanged("FunDescribe3"); }
        }

        private string _funImage4 = "";
        public string FunImage4
        {
            get { return _funImage4; }
            set { _funImage4 = value; OnPropertyChanged("FunImage4"); }
        }

        private string _funTitle4 = "";
        public string FunTitle4
        {
            get { return _funTitle4; }
            set { _funTitle4 = value; OnPropertyChanged("FunTitle4"); }
        }

        private string _funDescribe4 = "";
        public string FunDescribe4
        {
            get { return _funDescribe4; }
            set { _funDescribe4 = value; OnPropertyChanged("FunDescribe4"); }
        }

        private string _funImage5 = "";
        public string FunImage5
        {
            get { return _funImage5; }
            set { _funImage5 = value; OnPropertyChanged("FunImage5"); }
        }

        private string _funTitle5 = "";
        public string FunTitle5
        {
            get { return _funTitle5; }
            set { _funTitle5 = value; OnPropertyChanged("FunTitle5"); }
        }

        private string _funDescribe5 = "";
        public string FunDescribe5
        {
            get { return _funDescribe5; }
            set { _funDescribe5 = value; OnPropertyChanged("FunDescribe5"); }
        }

        private string _funImage6 = "";
        public string FunImage6
        {
            get { return _funImage6; }
            set { _funImage6 = value; OnPropertyChanged("FunImage6"); }
        }

        private string _funTitle6 = "";
        public string FunTitle6
        {
            get { return _funTitle6; }
            set { _funTitle6 = value; OnPropertyChanged("FunTitle6"); }
        }

        private string _funDescribe6 = "";
        public string FunDescribe6
        {
            get { return _funDescribe6; }
            set { _funDescribe6 = value; OnPropertyChanged("FunDescribe6"); }
        }

        /// <summary>
        /// Content is loaded once, here, so the values reflect the use level and activation state
        /// at construction. If either changes later, LoadContentToView has to be called again.
        /// </summary>
        public UpgradeViewModel()
        {
            LoadContentToView();
        }


        /// <summary>
        /// Public so it can be rerun. The Free and Demo paths overwrite all 20 properties. The
        /// activated path sets nothing, so any values from an earlier run stay in place.
        /// </summary>
        public void LoadContentToView()
        {
            ConfigDataManage dataManage = ConfigDataManage.CreateInstence();
            if (dataManage.UseLevel == UseLevelType.Free)//免费用户
            {
                LoadFreeContent();
            }
            else if (dataManage.UseLevel == UseLevelType.Demo)
            {
                // Demo uses its own keys for the title, the description and slots 1, 2 and 5.
                // Slots 3 and 4 reuse the keys that LoadFreeContent puts in slots 4 and 5, and
                // slot 6 matches the free slot 6 exactly.
                Title = LanguageResManager.GetResourceValue("text_id_283_1");
                DescribeText = LanguageResManager.GetResourceValue("text_id_284_1");
                // These image file names are separate from the ones LoadFreeContent uses, such as
                // run-faster.png here and run_faster.png there. Both sets of files must exist
                // under the resources folder for the two levels to show their images.
                FunImage1 = "/Resources/Image/UpgradeImage/space.png";
                FunTitle1 = LanguageResManager.GetResourceValue("text_id_285_2");
                FunDescribe1 = LanguageResManager.GetResourceValue("text_id_285_2_1");
                FunImage2 = "/Resources/Image/UpgradeImage/private.png";
                FunTitle2 = LanguageResManager.GetResourceValue("text_id_286_2");
                FunDescribe2 = LanguageResManager.GetResourceValue("text_id_286_2_1");
                FunImage3 = "/Resources/Image/UpgradeImage/internet-trace.png";
                FunTitle3 = LanguageResManager.GetResourceValue("text_id_288");
                FunDescribe3 = LanguageResManager.GetResourceValue("text_id_288_1");
                FunImage4 = "/Resources/Image/UpgradeImage/run-faster.png";
                FunTitle4 = LanguageResManager.GetResourceValue("text_id_289");
                FunDescribe4 = LanguageResManager.GetResourceValue("text_id_289_1");
                FunImage5 = "/Resources/Image/UpgradeImage/advanced.png";
                FunTitle5 = LanguageResManager.GetResourceValue("text_id_289_2");
                FunDescribe5 = LanguageResManager.GetResourceValue("text_id_289_2_1");

                FunImage6 = "/Resources/Image/UpgradeImage/guarantee.png";
                FunTitle6 = LanguageResManager.GetResourceValue("text_id_290");
                FunDescribe6 = LanguageResManager.GetResourceValue("text_id_290_1");
            }
            else
            {
                // Reached for any use level other than Free and Demo. Free content is loaded only
                // when activation is missing, which makes a non-activated user look like a free
                // user.
                ActivateManager activateManager = ActivateManager.CreateInstence();
                if (!activateManager.IsActivate)
                {
                    LoadFreeContent();
                }
            }
        }


        /// <summary>
        /// Sets all 20 properties in a fixed order, and each set raises its own notification. A
        /// bound view therefore sees 20 separate updates, and for a moment it may show some slots
        /// from the new content and some from the old.
        /// </summary>
        private void LoadFreeContent()
        {
            Title = LanguageResManager.GetResourceValue("text_id_283");
            DescribeText = LanguageResManager.GetResourceValue("text_id_284");

            // Paths are root-relative strings passed to the view unchanged. Nothing here checks
            // that the file exists, so a wrong name only shows up as a missing image in the
            // window.
            FunImage1 = "/Resources/Image/UpgradeImage/call_history.png";
            FunTitle1 = LanguageResManager.GetResourceValue("text_id_285");
            FunDescribe1 = LanguageResManager.GetResourceValue("text_id_285_1");

            FunImage2 = "/Resources/Image/UpgradeImage/messages.png";
            FunTitle2 = LanguageResManager.GetResourceValue("text_id_286");
            FunDescribe2 = LanguageResManager.GetResourceValue("text_id_286_1");

            FunImage3 = "/Resources/Image/UpgradeImage/email.png";
            FunTitle3 = LanguageResManager.GetResourceValue("text_id_287");
            FunDescribe3 = LanguageResManager.GetResourceValue("text_id_287_1");

            FunImage4 = "/Resources/Image/UpgradeImage/internet_trace.png";
            // These two keys also appear in the Demo branch, so editing their resource text
            // changes both screens.
            FunTitle4 = LanguageResManager.GetResourceValue("text_id_288");
            FunDescribe4 = LanguageResManager.GetResourceValue("text_id_288_1");

            FunImage5 = "/Resources/Image/UpgradeImage/run_faster.png";
            FunTitle5 = LanguageResManager.GetResourceValue("text_id_289");
            FunDescribe5 = LanguageResManager.GetResourceValue("text_id_289_1");

            FunImage6 = "/Resources/Image/UpgradeImage/guarantee.png";
            FunTitle6 = LanguageResManager.GetResourceValue("text_id_290");
            FunDescribe6 = LanguageResManager.GetResourceValue("text_id_290_1");
        }
    }
}
