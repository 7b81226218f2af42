/*
 * Handles the purchase link on the clean-complete screen. It logs the click to analytics along
 * with the UI language. It then opens either the affiliate purchase address, or a
 * language-specific default address filled in with the culture domain, version and session id.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using PhoneCleanView.Utilities;
using GoogleTracing;

namespace PhoneCleanView.View.Control
{
    /// <summary>
    /// Interaction logic for CleanCompleteControl.xaml
    /// </summary>
    
    public partial class CleanCompleteControl : UserControl
    {
        public CleanCompleteControl()
        {
            InitializeComponent();

        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
 
        private void buy_link_Click(object sender, RoutedEventArgs e)
        {
            // Tracking label; with culture domain "com" mapped to "en", it becomes "Software
            // language: en#status=completeview".
            string begininfo = "Software language: {0}#status={1}";

            string language = LangResManager.GetCultureDomainName();
            if (language == "com")
            {
                language = "en";
            }
            begininfo = string.Format(begininfo, language, "completeview");
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.PhoneClean_Agent, "Click to buy PhoneClean for Windows", begininfo);
            AgentsCustom agent = AgentsCustom.CreateInstence();
            // Used as it is when the agent is an affiliate; otherwise a resource template below
            // replaces it.
            string purchasepartID = agent.GetProductAssignUrl("BuyUrl");

            if (!agent.IsAffiliate)//如果不是affiliate，就采用默认的购买链接
            {
                // Contains is checked in order, so a language holding both "en" and "jp" picks the
                // en address; anything else falls back to url_buy.
                if (language.Contains("en"))
                {
                    purchasepartID = LangResManager.GetResourceValue("url_buy_com");
                }
                else if (language.Contains("jp"))
                {
                    purchasepartID = LangResManager.GetResourceValue("url_buy_jp");
                }
                else
                {
                    purchasepartID = LangResManager.GetResourceValue("url_buy");
                }
                string version = LangResManager.GetResourceValue("Product_Version_GA");
                if (string.IsNullOrEmpty(version))
                {
                    version = "4.0.0";
                }
                string cultureId = agent.GetCultureDomain();
                // The culture domain, the version (4.0.0 when the resource is empty) and the
                // session id fill the template's placeholders {0}, {1} and {2} in that order. When
                // the template is empty, no page is opened.
                if (!string.IsNullOrEmpty(purchasepartID))
                {
                    string string_GA_SessionID = PhoneCleanView.Utilities.GoogleSubmite.GoogleSubmitManager.urlArgument; //将要放在购买连接中的ga_sessionids 值

                    //这是采用默认的购买链接
                    ToolsHelperView.OpenWebPage(string.Format(purchasepartID, cultureId, version, string_GA_SessionID));
                }
            }
            else
            {
                ToolsHelperView.OpenWebPage(purchasepartID);
            }
        }
    }
}
