/*
 * Groups a named mode with its language variants and finds a variant by its language name.
 */
using System;
using System.Collections.Generic;

namespace PhoneCleanUI.Model
{
    public class ModeInfo
    {
        #region 构造函数
        public ModeInfo() 
        {
            // The list starts empty, so AddLanguageModeItem works without any setup.
            this._languageList = new List<LanguageMode>();
        }
        #endregion

        #region 属性
        private string _modeName;
        public string ModeName
        {
            get { return this._modeName; }
            set { this._modeName = value; }
        }

        private List<LanguageMode> _languageList;
        public List<LanguageMode> LanguageList
        {
            get { return this._languageList; }
            set { this._languageList = value; }
        }
        #endregion

        #region 辅助方法
        public void AddLanguageModeItem(LanguageMode LanguageModeItem) 
        {
            if (LanguageModeItem != null) 
            {
                this.LanguageList.Add(LanguageModeItem);
            }
        }

        public LanguageMode QueryLanguageModeItem(string LowerLanguage)
        { 
            LanguageMode resultItem;

            // Null or empty input returns null without searching.
            if (!string.IsNullOrEmpty(LowerLanguage))
            {
                // Only the stored name is lower-cased, so the argument must already be in lower
                // case: en-us finds a LangName of en-US, but en-US finds nothing.
                resultItem = this.LanguageList.Find(t => t.LangName.ToLower() == LowerLanguage);
                return resultItem;
            }
            else 
            {
                return null;
            }
        }
        #endregion
    }
}
