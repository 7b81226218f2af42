/*
 * Holds a program's version, name and target name together with its list of TriggerInfo entries,
 * which are added, found and removed by their NewsId.
 */
using System;
using System.Collections.Generic;

namespace PhoneCleanUI.Model
{
    public class SoftwareInfomer
    {
        #region 构造函数
        public SoftwareInfomer() 
        {
            // The list is created here so that AddTriggerItem has a list to add to.
            this._triggerList = new List<TriggerInfo>();
        }
        #endregion

        #region 属性
        private string _version;
        public string Version 
        {
            get { return this._version; }
            set { this._version = value; }
        }

        private string _softwareName;
        public string SoftwareName
        {
            get { return this._softwareName; }
            set { this._softwareName = value; }
        }

        private string _targetName;
        public string TargetName 
        {
            get { return this._targetName; }
            set { this._targetName = value; }
        }

        private List<TriggerInfo> _triggerList;
        public List<TriggerInfo> TriggerList
        {
            get { return this._triggerList; }
            set { this._triggerList = value; }
        }
        #endregion

        #region 辅助方法
        public void AddTriggerItem(TriggerInfo TriggerItem) 
        {
            // Only the list is checked, so a null item is still added.
            if (this.TriggerList != null) 
            {
                this.TriggerList.Add(TriggerItem);
            }
        }

        public void RemoveTriggerItem(TriggerInfo TriggerItem) 
        {
            if (this.TriggerList != null && this.TriggerList.Count > 0) 
            {
                // Removal goes by NewsId, so the argument need not be the same instance. Only the
                // first trigger with that ID is removed on each call.
                TriggerInfo SelectedItem = this.QueryTriggerItem(TriggerItem.NewsId);
                if (SelectedItem != null) 
                {
                    this.TriggerList.Remove(SelectedItem);
                }
            }
        }

        public TriggerInfo QueryTriggerItem(string triggerNewsId) 
        {
            // Uses exact, case-sensitive comparison and returns the first match, or null when
            // there is none.
            TriggerInfo resultItem = this.TriggerList.Find(t => t.NewsId == triggerNewsId);
            return resultItem;
        }
        #endregion
    }

}
