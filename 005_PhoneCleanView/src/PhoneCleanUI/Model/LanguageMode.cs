/*
 * Describes one language variant of a message: its language name, width and height, head text,
 * link and a list of AttributeContent items, with helpers to add and find those items. The
 * constructor creates an empty list, so adding works straight away.
 */
using System.Collections.Generic;

namespace PhoneCleanUI.Model
{
    /// <summary>
    /// 消息内容体中的基本数据，最小单元
    /// </summary>
    public class LanguageMode
    {
        #region 构造函数
        public LanguageMode() 
        {
            this._attributeContentList = new List<AttributeContent>();
        }
        #endregion

        #region 属性
        private string _langName;
        public string LangName
        {
            get { return this._langName; }
            set { this._langName = value; }
        }

        private double _width;
        public double Width
        {
            get { return this._width; }
            set { this._width = value; }
        }

        private double _heigth;
        public double Heigth
        {
            get { return this._heigth; }
            set { this._heigth = value; }
        }

        private string _head;
        public string Head
        {
            get { return this._head; }
            set { this._head = value; }
        }

        private string _linkUrl;
        public string LinkUrl
        {
            get { return this._linkUrl; }
            set { this._linkUrl = value; }
        }

        /// <summary>
        /// The setter accepts any list, including null, and the helpers below work on whatever was
        /// assigned.
        /// </summary>
        private List<AttributeContent> _attributeContentList;
        public List<AttributeContent> AttributeContentList
        {
            get { return this._attributeContentList; }
            set { this._attributeContentList = value; }
        }
        #endregion

        #region 辅助方法
        public void AddAttributeItem(AttributeContent AttributeItem)
        {
            // Null items are ignored, and duplicates are not checked.
            if (AttributeItem != null) 
            {
                this.AttributeContentList.Add(AttributeItem);
            }
        }

        public AttributeContent QueryAttributeItem(int AttributeID,AttributeType attributeType) 
        {
            // Returns the first item that matches both the ID and the type, or null when none
            // does.
            AttributeContent resultItem = this.AttributeContentList.Find(t => t.AttributeID == AttributeID && t.AttributeType == attributeType);
            return resultItem;
        }

        public List<AttributeContent> QueryAttributeItem(AttributeType attributeType) 
        {
            // Skips items with ID 0 and returns a new list, which is empty when nothing matches.
            // Example: items (0, Button), (3, Button) and (5, Title) queried with Button give only
            // (3, Button).
            List<AttributeContent> ResultList = this.AttributeContentList.FindAll(t => t.AttributeID != 0 && t.AttributeType == attributeType);
            return ResultList;
        }
        #endregion
    }


}
