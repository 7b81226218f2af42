/*
 * Builds a table of named link addresses and hands the addresses out by key. CreateInstence
 * returns one shared instance, created on the first call. InitAgentsCustom must then run once to
 * fill the table, either with fixed affiliate addresses or with addresses read from language
 * resources. GetCulturePageUrl and GetProductAssignUrl read from the table. Before
 * InitAgentsCustom runs the table is empty, so both getters return an empty string for every key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper;

namespace PhoneCleanView.Utilities
{
    public class AgentsCustom
    {
        private bool _isAffiliate = false;
        private bool _isFamily = false;
        /// <summary>
        /// Key-to-address table filled only by InitAgentsCustom. Keys go in with Add, so a second
        /// InitAgentsCustom call on the same instance throws ArgumentException at the first
        /// repeated key.
        /// </summary>
        Dictionary<string, string> dictObject = new Dictionary<string, string>();

        private static AgentsCustom _instence;

        public bool IsAffiliate
        {
            get { return _isAffiliate; }
            set { _isAffiliate = value; }
        }

        public bool IsFamily
        {
            get { return _isFamily; }
            set { _isFamily = value; }
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static AgentsCustom CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new AgentsCustom();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// The affiliate flag is settled first because it picks which set of keys is filled, and it
        /// also decides whether GetCulturePageUrl formats the stored values.
        /// </summary>
        public void InitAgentsCustom()
        {
            IsAffiliate = LangResManager.GetBoolResourceValue("IsAffiliate");
            // The JP proxy build counts as affiliate whatever the resource value says.
            if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
            {
                IsAffiliate = true;
            }
            if (IsAffiliate)
            {
                dictObject.Add("GOPro", "http://vendor.example/rd/phoneclean/go-pro");
                dictObject.Add("BuyUrl", "http://vendor.example/rd/phoneclean/buy-win");
                dictObject.Add("AboutUrl", "http://vendor.example");
                dictObject.Add("DownLoadUrl", "http://vendor.example/rd/phoneclean/download");
                dictObject.Add("PhoneCleanUrl", "http://pclean.jp.vendor-site.example/");
                dictObject.Add("GuideUrl", "http://vendor.example/rd/phoneclean/guide");
                dictObject.Add("SupportUrl", "support@vendor.example");

                // In the affiliate set only the JP proxy build gets UpdateUrl and ContactUrl. In
                // other affiliate builds GetCulturePageUrl returns null for those keys and
                // GetProductAssignUrl returns an empty string.
                if (CustomizedVersionHelper.softwareVersion == EnumVersion.ProxyVersion_JP)
                {
                    dictObject.Add("UpdateUrl", LangResManager.GetResourceValue("url_config_jp"));
                    dictObject.Add("ContactUrl", "http://vendor.example/support");
                }
                dictObject.Add("FAQUrl", "http://vendor.example/support/faq");
                dictObject.Add("request_url", "http://vendor.example/support");
            }
            else
            {
                // IsFamily is read only on the non-affiliate path, so it stays false in affiliate
                // builds.
                IsFamily = LangResManager.GetBoolResourceValue("IsFamily");
                if (IsFamily)
                {
                    dictObject.Add("GOPro", LangResManager.GetResourceValue("url_upgrade"));
                    dictObject.Add("BuyUrl", "https://store.vendor-site.example/order/checkout.php?PRODS=4607008&QTY=1&AFFILIATE=32702&AFFSRC=best&CART=1");
                }
                else
                {
                    dictObject.Add("GOPro", LangResManager.GetResourceValue("url_upgrade"));
                    // Culture is matched by substring, in the order jp, then com, then the default
                    // resource, so a culture string holding both jp and com picks jp.
                    if (LangResManager.Culture.Contains("jp"))
                    {
                        dictObject.Add("BuyUrl", LangResManager.GetResourceValue("url_buy_jp"));
                    }
                    else if (LangResManager.Culture.Contains("com"))
                    {
                        dictObject.Add("BuyUrl", LangResManager.GetResourceValue("url_buy_com"));
                    }
                    else
                    {
                        dictObject.Add("BuyUrl", LangResManager.GetResourceValue("url_buy"));
                    }
                }
                // Any culture string containing "ar" selects the alternate download, about and
                // home resources.
                if(LangResManager.Culture.Contains("ar"))
                {
                    dictObject.Add("DownLoadUrl", LangResManager.GetResourceValue("url_pc_download_ar"));
                    dictObject.Add("AboutUrl", LangResManager.GetResourceValue("url_calrivio_home_ar"));
                    dictObject.Add("PhoneCleanUrl", LangResManager.GetResourceValue("url_pc_home_ar"));
                }
                else
                {
                    dictObject.Add("DownLoadUrl", LangResManager.GetResourceValue("url_pc_download"));
                    dictObject.Add("AboutUrl", LangResManager.GetResourceValue("url_calrivio_home"));
                    dictObject.Add("PhoneCleanUrl", LangResManager.GetResourceValue("url_pc_home"));
                }
                dictObject.Add("GuideUrl", LangResManager.GetResourceValue("url_guide"));
                dictObject.Add("SupportUrl", LangResManager.GetResourceValue("sendlog_url"));
                dictObject.Add("UpdateUrl", LangResManager.GetResourceValue("url_config4"));
                dictObject.Add("ContactUrl", LangResManager.GetResourceValue("ContactUs_url"));
                dictObject.Add("FAQUrl", LangResManager.GetResourceValue("faq_url"));
                dictObject.Add("request_url", LangResManager.GetResourceValue("request_url"));
            }

        }

        /// <summary>
        /// Returns an empty string for a null or empty key or for an empty table, and null when the
        /// key is absent. For non-affiliate builds the stored value is used as a format string with
        /// the culture domain as {0}. For example, "x{0}y" with culture "de-DE" gives "xdey".
        /// </summary>
        public string GetCulturePageUrl(string keyName)
        {
            if (string.IsNullOrEmpty(keyName))
            {
                return "";
            }
            if (dictObject == null || dictObject.Count == 0)
            {
                return "";
            }
            if (dictObject.ContainsKey(keyName))
            {
                // Affiliate values are returned exactly as stored, with no formatting.
                if (IsAffiliate)
                {
                    return dictObject[keyName];
                }
                string url = dictObject[keyName];
                string culture = GetCultureDomain();
                return string.Format(url, culture);

            }
            return null;
        }

        /// <summary>
        /// Returns the stored value unformatted, and an empty string in every other case, including
        /// an absent key.
        /// </summary>
        public string GetProductAssignUrl(string keyName)
        {
            if (string.IsNullOrEmpty(keyName))
            {
                return "";
            }
            if (dictObject == null || dictObject.Count == 0)
            {
                return "";
            }
            if (dictObject.ContainsKey(keyName))
            {
                return dictObject[keyName];
            }
            return "";
        }

        /// <summary>
        /// Only the exact culture names listed below map to their own code. Any other culture, such
        /// as "en-US", gives "com".
        /// </summary>
        public string GetCultureDomain()
        {
            string domainName = "";
            switch (LangResManager.Culture)
            { 
                case "fr-FR":
                    domainName = "fr";
                    break;

                case "ja-JP":
                    domainName = "jp";
                    break;
                case "de-DE":
                    domainName = "de";
                    break;
                case "es-MX":
                    domainName = "es";
                    break;
                case "ar-AR":
                    domainName = "ar";
                    break;
                default:
                    domainName = "com";
                    break;
            }

            return domainName;
        }
    }
}
