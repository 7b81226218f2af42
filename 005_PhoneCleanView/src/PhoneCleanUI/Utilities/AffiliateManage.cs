using ToolsHelper.RegisterInfo;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The buy and upgrade addresses of an affiliate edition.
    /// </summary>
    public static class AffiliateManage
    {
        public static bool IsAffiliate
        {
            get { return SoftwareInfo.IsAffiliate; }
        }

        public static string GetAffiliateReplaceURL(ReplaceEnum replaceType)
        {
            string key = replaceType == ReplaceEnum.Upgrade ? "url_upgrade" : "url_buy";
            return LanguageResManager.GetResourceValue(key);
        }
    }
}
