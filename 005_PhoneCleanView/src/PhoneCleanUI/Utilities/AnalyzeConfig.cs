using System;
using System.Collections.Generic;
using System.IO;
using ToolsHelper.Plist;
using ToolsHelper.SysLog;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Reads the update entry ("win" / "update": "product" and the release notes under "text") of
    /// the downloaded configuration plist.
    /// </summary>
    public class AnalyzeConfig
    {
        private static AnalyzeConfig _instence;
        private Dictionary<string, object> _winDict;

        public string PlistPath { get; set; }
        public UpdateDataModel UpdateModel { get; set; }

        public static AnalyzeConfig getInstence()
        {
            if (_instence == null)
            {
                _instence = new AnalyzeConfig();
            }
            return _instence;
        }

        public void InitAnalyzeConfig()
        {
            _winDict = null;
            if (string.IsNullOrEmpty(PlistPath) || !File.Exists(PlistPath))
            {
                LogMessager.WriteInfo("Download Files ConfigPlist Not Exist!");
                return;
            }
            Dictionary<string, object> dictObj = PListReadWrite.readPlist(PlistPath) as Dictionary<string, object>;
            if (dictObj != null && dictObj.ContainsKey("win"))
            {
                _winDict = dictObj["win"] as Dictionary<string, object>;
            }
        }

        private static string Text(Dictionary<string, object> dict, string key)
        {
            return dict.ContainsKey(key) && dict[key] != null ? dict[key].ToString() : "";
        }

        public void AnalyzeUpdateContent()
        {
            UpdateModel = null;
            if (_winDict == null || !_winDict.ContainsKey("update"))
            {
                return;
            }
            Dictionary<string, object> dictUpdate = _winDict["update"] as Dictionary<string, object>;
            if (dictUpdate == null)
            {
                return;
            }
            UpdateModel = new UpdateDataModel();
            Dictionary<string, object> product = dictUpdate.ContainsKey("product") ? dictUpdate["product"] as Dictionary<string, object> : null;
            if (product != null)
            {
                UpdateModel.Build = Text(product, "build");
                UpdateModel.SupportMinVersion = Text(product, "min");
                UpdateModel.Version = Text(product, "version");
            }
            List<object> texts = dictUpdate.ContainsKey("text") ? dictUpdate["text"] as List<object> : null;
            if (texts == null)
            {
                return;
            }
            foreach (object obj in texts)
            {
                Dictionary<string, object> textDict = obj as Dictionary<string, object>;
                if (textDict == null)
                {
                    continue;
                }
                LanguageModel language = new LanguageModel();
                language.Language = Text(textDict, "language");
                language.Url = Text(textDict, "url");
                List<object> lines = textDict.ContainsKey("text") ? textDict["text"] as List<object> : null;
                if (lines != null)
                {
                    foreach (object line in lines)
                    {
                        language.TextList.Add(Convert.ToString(line));
                    }
                }
                UpdateModel.LanguageList.Add(language);
            }
        }
    }
}
