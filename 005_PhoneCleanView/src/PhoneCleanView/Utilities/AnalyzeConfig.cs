/*
 * Reads a downloaded property-list configuration and turns its Windows section into update and
 * server models. The shared instance from getInstence needs PlistPath set first; InitAnalyzeConfig
 * then loads the file's "win" dictionary into WinDict. AnalyzeUpdateContent and
 * AnalyzeConfigContent read that dictionary into UpdateModel and ConfigDataModel. Each step skips
 * a missing key or a value of the wrong type, so a model field keeps its default when its entry is
 * absent. If WinDict was never filled, both analyze methods do nothing and leave their models as
 * they were.
 */
using System;
using System.Collections.Generic;

namespace PhoneCleanView.Utilities
{
    public class AnalyzeConfig
    {
        private string _plistPath = "";
        public string PlistPath
        {
            get { return _plistPath; }
            set { _plistPath = value; }
        }
        
        private UpdateDataModel _updateModel;
        public UpdateDataModel UpdateModel
        {
            get { return _updateModel; }
            set { _updateModel = value; }
        }
        
        private ConfigModel _configDataModel;
        public ConfigModel ConfigDataModel
        {
            get { return _configDataModel; }
            set { _configDataModel = value; }
        }

        /// <summary>
        /// Holds the value under the root "win" key. It stays null when the file is missing, when
        /// the root is not a dictionary, or when "win" is absent; the as-cast also leaves it null
        /// when "win" holds another type.
        /// </summary>
        private Dictionary<string, object> _winDict;
        public Dictionary<string, object> WinDict
        {
            get { return _winDict; }
            set { _winDict = value; }
        }

        private static AnalyzeConfig _instence;
        /// <summary>
        /// Returns one shared instance, created on the first call, so a path or parsed model set by
        /// one caller is seen by all callers.
        /// </summary>
        public static AnalyzeConfig getInstence()
        {
            if (_instence == null)
            {
                _instence = new AnalyzeConfig();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// When PlistPath is empty or the file does not exist, this only logs a message and leaves
        /// WinDict unchanged.
        /// </summary>
        public void InitAnalyzeConfig()
        {
            if (!string.IsNullOrEmpty(PlistPath) &&System.IO.File.Exists(PlistPath))
            {
                object infoPath = ToolsHelper.Plist.PListReadWrite.readPlist(PlistPath);
                if (infoPath != null)
                {
                    // Only a non-empty root dictionary is used; a root array or a scalar value is
                    // ignored.
                    Dictionary<string, object> dictObj = infoPath as Dictionary<string, object>;
                    if (dictObj != null && dictObj.Count > 0)
                    {
                        if (dictObj.ContainsKey("win"))
                        {
                            WinDict = dictObj["win"] as Dictionary<string, object>;
                        }
                    }
                } 
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Download Files ConfigPlist Not Exist!");
            }

        }

        /// <summary>
        /// Expected shape: win → update → product, holding build, ios, itunes, min, version and
        /// isauto, plus text, a list of per-language entries that each hold a language, a url and a
        /// list of text lines.
        /// </summary>
        public void AnalyzeUpdateContent()
        {
            if (WinDict != null && WinDict.Count > 0)
            {
                // The log message is written only when the "update" key is missing, not when
                // WinDict is empty and not when "update" is something other than a dictionary.
                if (WinDict.ContainsKey("update"))
                {
                    Dictionary<string, object> dictUpdate = WinDict["update"] as Dictionary<string, object>;
                    if (dictUpdate != null && dictUpdate.Count > 0)
                    {
                        // A new model replaces any earlier one, so repeated calls don't pile up
                        // LanguageList entries. It is created only when the update dictionary has
                        // entries.
                        UpdateModel = new UpdateDataModel();
                        if (dictUpdate.ContainsKey("product"))
                        {
                            Dictionary<string, object> productObj = dictUpdate["product"] as Dictionary<string, object>;
                            if (productObj != null && productObj.Count > 0)
                            {
                                if (productObj.ContainsKey("build"))
                                {
                                    // A key that is present with a null value gives an empty
                                    // string; an absent key leaves the model's default, which is
                                    // also empty.
                                    UpdateModel.Build = productObj["build"] != null ? productObj["build"].ToString() : "";
                                }
                                if (productObj.ContainsKey("ios"))
                                {
                                    UpdateModel.IosVersion = productObj["ios"] != null ? productObj["ios"].ToString() : "";
                                }

                                if (productObj.ContainsKey("itunes"))
                                {
                                    UpdateModel.ITunesVersion = productObj["itunes"] != null ? productObj["itunes"].ToString() : "";
                                }
                                if (productObj.ContainsKey("min"))
                                {
                                    UpdateModel.SupportMinVersion = productObj["min"] != null ? productObj["min"].ToString() : "";
                                }
                                if (productObj.ContainsKey("version"))
                                {
                                    UpdateModel.Version = productObj["version"] != null ? productObj["version"].ToString() : "";
                                }
                                if (productObj.ContainsKey("isauto"))
                                {
                                    // A null isauto value gives true. Otherwise Convert.ToBoolean
                                    // decides: a stored boolean passes through, a number counts as
                                    // true when non-zero, and a string must parse as true or false
                                    // or a FormatException is thrown.
                                    UpdateModel.IsAuto = productObj["isauto"] != null ? Convert.ToBoolean(productObj["isauto"]) : true;
                                }
                            }
                        }
                        if (dictUpdate.ContainsKey("text"))
                        {
                            List<object> textObjs = dictUpdate["text"] as List<object>;
                            if (textObjs != null && textObjs.Count > 0)
                            {
                                foreach (object obj in textObjs)
                                {
                                    // List entries that are not non-empty dictionaries are
                                    // skipped, and no LanguageModel is added for them.
                                    Dictionary<string, object> textObjDic = obj as Dictionary<string, object>;
                                    if (textObjDic != null && textObjDic.Count > 0)
                                    {
                                        LanguageModel languModel = new LanguageModel();
                                        if (textObjDic.ContainsKey("language"))
                                        {
                                            languModel.Language = textObjDic["language"] != null ? textObjDic["language"].ToString() : "";
                                        }
                                        if (textObjDic.ContainsKey("url"))
                                        {
                                            languModel.Url = textObjDic["url"] != null ? textObjDic["url"].ToString() : "";
                                        }
                                        if (textObjDic.ContainsKey("text"))
                                        {
                                            List<object> updateTextObjs = textObjDic["text"] as List<object>;
                                            if (updateTextObjs != null && updateTextObjs.Count > 0)
                                            {
                                                foreach (object textObj in updateTextObjs)
                                                {
                                                    // Lines are stored through ToString, so any
                                                    // non-string entry is kept in its string form, in
                                                    // list order.
                                                    languModel.TextList.Add(textObj.ToString());
                                                }
                                            }
                                        }
                                        // An entry is added even when it has no language, url or
                                        // text key, which gives a LanguageModel with empty values.
                                        UpdateModel.LanguageList.Add(languModel);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("No updates data!");
                }
            }
        }

        /// <summary>
        /// Reads win → config, which holds a serverkey string and a server list. A new ConfigModel
        /// replaces the old one only when the config dictionary has entries.
        /// </summary>
        public void AnalyzeConfigContent()
        {
            if (WinDict != null && WinDict.Count > 0)
            {
                if (WinDict.ContainsKey("config"))
                {
                    Dictionary<string, object> dictConfigObj = WinDict["config"] as Dictionary<string, object>;
                    if (dictConfigObj != null && dictConfigObj.Count > 0)
                    {
                        ConfigDataModel = new ConfigModel();
                        if (dictConfigObj.ContainsKey("serverkey"))
                        {
                            ConfigDataModel.ServerKey = dictConfigObj["serverkey"] != null ? dictConfigObj["serverkey"].ToString() : "";
                        }
                        if (dictConfigObj.ContainsKey("server"))
                        {
                            List<object> serverObjs = dictConfigObj["server"] as List<object>;
                            if (serverObjs != null && serverObjs.Count > 0)
                            {
                                foreach (object ob in serverObjs)
                                {
                                    // Servers keep the order they have in the file.
                                    ConfigDataModel.ServerList.Add(ob.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Target of AnalyzeConfigContent. Both members start non-null: an empty list and an empty
    /// string.
    /// </summary>
    public class ConfigModel
    {
        private List<string> _serverList = new List<string>();
        public List<string> ServerList
        {
            get { return _serverList; }
            set { _serverList = value; }
        }

        private string _serverKey = "";
        public string ServerKey
        {
            get { return _serverKey; }
            set { _serverKey = value; }
        }
    }

    /// <summary>
    /// Filled by AnalyzeUpdateContent. Every string starts empty and IsAuto starts true, which are
    /// the same values the parser uses for a key present with a null value.
    /// </summary>
    public class UpdateDataModel
    {
        private string _build = "";

        public string Build
        {
            get { return _build; }
            set { _build = value; }
        }


        private string _iosVersion = "";

        public string IosVersion
        {
            get { return _iosVersion; }
            set { _iosVersion = value; }
        }

        private string _iTunesVersion = "";

        public string ITunesVersion
        {
            get { return _iTunesVersion; }
            set { _iTunesVersion = value; }
        }


        private string _supportMinVersion = "";

        public string SupportMinVersion
        {
            get { return _supportMinVersion; }
            set { _supportMinVersion = value; }
        }


        private string _version = "";

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private bool _isAuto = true;

        public bool IsAuto
        {
            get { return _isAuto; }
            set { _isAuto = value; }
        }
        private List<LanguageModel> _languageList = new List<LanguageModel>();

        public List<LanguageModel> LanguageList
        {
            get { return _languageList; }
            set { _languageList = value; }
        }

    }

    /// <summary>
    /// One per-language entry from the update text list, with its lines kept in file order.
    /// </summary>
    public class LanguageModel
    {
        private string _language = "";
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        private string _url = "";

        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        private List<string> _textList = new List<string>();

        public List<string> TextList
        {
            get { return _textList; }
            set { _textList = value; }
        }
    }

}
