/*
 * Looks in the registry for license entries stored under the publisher's key and keeps one model
 * per matching product in a shared static list. ReadMyCommerceRegistry tries the current user hive
 * first, then the local machine hive under two spellings of the software key, and stops at the
 * first search that fills the list. IsMycommerce is then set to show whether anything was found.
 * GetProductBuyUrl later picks a purchase link from that list, preferring entries whose name
 * contains "personal".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Win32;

using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities
{
    public static class MycommerceManage
    {
        #region Fields

        private static string _publisher = "calriVio Inc.";
        private static string _currVersion = "";

        /// <summary>
        /// True only when the last ReadMyCommerceRegistry call found at least one product entry.
        /// </summary>
        private static bool _isMycommerce = false;
        /// <summary>
        /// Filled by ReadRegisterKeyValues and read by GetProductBuyUrl; a lookup that opens the
        /// publisher key clears it first.
        /// </summary>
        private static List<MyCommerceModel> _commerceList = new List<MyCommerceModel>();

        #endregion

        #region 公开属性

        public static bool IsMycommerce
        {
            get { return _isMycommerce; }
            set { _isMycommerce = value; }
        }

        public static List<MyCommerceModel> CommerceList
        {
            get { return _commerceList; }
            set { _commerceList = value; }
        }

        #endregion

        #region 检测购物车信息

        public static void ReadMyCommerceRegistry()
        {
            LogMessager.WriteInfo("----------------PhoneClean MyCommerce Start------------------");
            // The version string from resources picks the version child key that
            // ReadSubKeyNamesAndValues reads.
            _currVersion = LanguageResManager.GetResourceValue("PhoneClean_Version");

            // The {0} placeholder receives the name of the software root key, so the same template
            // serves both spellings tried below.
            string paths = "{0}\\Digital River\\SoftwarePassport\\";

            StringBuilder buildPath = new StringBuilder();

            buildPath.Append(string.Format(paths, "Software"));
            buildPath.Append(_publisher);
            ReadRegisterKeyValues(buildPath.ToString(), Registry.CurrentUser);

            // The local machine hive is searched only when the current user hive gave no entries,
            // and the second spelling only when the first also gave none.
            if (CommerceList.Count == 0)
            {
                LogMessager.WriteInfo("Registry CurrentUser Not Query Mycommerce Info.");
                ReadRegisterKeyValues(buildPath.ToString(), Registry.LocalMachine);

                if (CommerceList.Count == 0)
                {
                    LogMessager.WriteInfo("Registry LocalMachine Not Query Mycommerce Info.[Lower case]");
                    buildPath.Clear();
                    buildPath.Append(string.Format(paths, "SOFTWARE"));
                    buildPath.Append(_publisher);
                    ReadRegisterKeyValues(buildPath.ToString(), Registry.LocalMachine);
                }
            }

            if (CommerceList.Count > 0)
            {
                IsMycommerce = true;
            }
            else
            {
                IsMycommerce = false;
            }

            LogMessager.WriteInfo("PhoneClean Mycommerce Result:" + IsMycommerce);
            LogMessager.WriteInfo("----------------PhoneClean MyCommerce End------------------");
        }

        /// <summary>
        /// Opens regPath under regKey and adds one model for each child key whose name contains the
        /// search text. Errors while opening or listing are logged and treated as a missing key.
        /// The root key passed in is closed before returning.
        /// </summary>
        private static void ReadRegisterKeyValues(string regPath, RegistryKey regKey)
        {
            RegistryKey regPaths = null;

            try
            {
                regPaths = regKey.OpenSubKey(regPath);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("RegistryKey OpenSubKey Is Error.");
            }

            if (regPaths != null)
            {
                // The list is cleared only once the key has opened, so a lookup that finds no key
                // leaves earlier results in place.
                if (CommerceList.Count > 0)
                {
                    CommerceList.Clear();
                }

                string findSearch = "PhoneClean";

                string[] regPathNames = null;

                try
                {
                    regPathNames = regPaths.GetSubKeyNames();
                }
                catch (Exception ex)
                {
                    regPathNames = null;
                    LogMessager.WriteInfo("GetSubKey Names Is Error.");
                }

                if (regPathNames != null && regPathNames.Count() > 0)
                {
                    foreach (string regPathName in regPathNames)
                    {
                        if (!string.IsNullOrEmpty(regPathName) && regPathName.Contains(findSearch))
                        {
                            MyCommerceModel item = new MyCommerceModel();
                            item.ProductName = regPathName;

                            RegistryKey innerRegKey = null;

                            try
                            {
                                innerRegKey = regPaths.OpenSubKey(regPathName);
                            }
                            catch (Exception ex)
                            {
                                innerRegKey = null;
                            }

                            // A matching child key that cannot be opened adds no entry, so the
                            // list holds only keys that could be read.
                            if (innerRegKey != null)
                            {
                                ReadSubKeyNamesAndValues(innerRegKey, item);
                                CommerceList.Add(item);
                            }
                        }
                    }

                    regPaths.Close();
                }
                else
                {
                    LogMessager.WriteInfo("RegeditKeyNames Is Null.");
                }
            }
            else
            {
                LogMessager.WriteInfo("RegistryKey Not Exist. (" + regPath + ")");
            }
            regKey.Close();
        }

        /// <summary>
        /// Searches the product key for a child whose name equals the current version string. From
        /// that child it takes the version and the optional BuyURL value. When no child matches,
        /// the model keeps only its product name.
        /// </summary>
        private static void ReadSubKeyNamesAndValues(RegistryKey registry, MyCommerceModel commerceItem)
        {
            string[] subKeyNames = null;

            try
            {
                subKeyNames = registry.GetSubKeyNames();
            }
            catch (Exception ex)
            {
                subKeyNames = null;
                LogMessager.WriteInfo("GetSubKey Names Error.");
            }

            if (subKeyNames != null && subKeyNames.Count() > 0)
            {
                foreach (string subKeyName in subKeyNames)
                {
                    if (subKeyName == _currVersion)
                    {
                        commerceItem.ProductVersion = subKeyName;
                        RegistryKey keyPath = null;

                        try
                        {
                            keyPath = registry.OpenSubKey(subKeyName);
                        }
                        catch (Exception ex)
                        {
                            keyPath = null;
                        }

                        if (keyPath != null)
                        {
                            object buyURL = "";

                            try
                            {
                                buyURL = keyPath.GetValue("BuyURL");
                            }
                            catch (Exception ex)
                            {
                                buyURL = null;
                            }

                            // A missing BuyURL value leaves BuyPath unset, and GetProductBuyUrl
                            // then skips the entry.
                            if (buyURL != null)
                            {
                                commerceItem.BuyPath = buyURL.ToString();
                            }
                            keyPath.Close();
                        }
                    }
                }

                registry.Close();
            }
        }

        /// <summary>
        /// 获取有效的购买链接
        /// </summary>
        /// <returns></returns>
        public static string GetProductBuyUrl()
        {
            string buyUrl = "";
            List<string> urlList = new List<string>();

            foreach (MyCommerceModel item in CommerceList)
            {
                if (!string.IsNullOrEmpty(item.ProductName) && item.ProductName.Contains("personal"))
                {
                    if (!string.IsNullOrEmpty(item.BuyPath))
                    {
                        buyUrl = item.BuyPath;
                        break;
                    }
                    else
                    {
                        if (urlList.Count == 0)
                        {
                            continue;
                        }
                        else
                        {
                            buyUrl = urlList.Last();
                            break;
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(item.BuyPath))
                    {
                        urlList.Add(item.BuyPath);
                    }
                }
            }

            // Stays empty when no "personal" entry settles the result, even if plain entries had
            // links.
            return buyUrl;
        }

        #endregion
    }
}
