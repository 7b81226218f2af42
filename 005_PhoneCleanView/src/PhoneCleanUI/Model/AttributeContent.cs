/*
 * Holds one styled text item: an ID and a name, an AttributeType, font settings, and a value
 * string and a text string. It has no behaviour beyond get/set pairs over private fields, and
 * nothing is validated or converted. LanguageMode keeps a list of these items and looks them up by
 * AttributeID and AttributeType.
 */
namespace PhoneCleanUI.Model
{
    /// <summary>
    /// 消息内容体中的基本数据，最小单元
    /// </summary>
    public class AttributeContent
    {
        /// <summary>
        /// The backing fields start at their defaults: 0 for the ID and font size, null for the
        /// strings and false for bold.
        /// </summary>
        private int _attributeID;
        private string _attributeName;
        /// <summary>
        /// Until set, this is Title, the first AttributeType member.
        /// </summary>
        private AttributeType _attributeType;
        private int _fontSize;
        private string _fontColor;
        private bool _fontBold;
        private string _fontAlign;
        private string _attributeValue;
        private string _attributeText;

        /// <summary>
        /// ID 与Name是两种格式，建议他们与属性配对出现，同时存在（一部分特殊情况，没有ID，是否需要反射这个类都是值得考虑的）
        /// </summary>
        public int AttributeID
        {
            // LanguageMode.QueryAttributeItem(AttributeType) skips items whose ID is 0, so an item
            // meant for that lookup needs a nonzero ID.
            get 
            {
                return this._attributeID;
            }
            set 
            {
                this._attributeID = value;
            }
        }
        /// <summary>
        /// ID 与Name是两种格式，建议他们与属性配对出现，同时存在（一部分特殊情况，没有ID，是否需要反射这个类都是值得考虑的）
        /// </summary>
        public string AttributeName
        {
            get 
            {
                return this._attributeName;
            }
            set 
            {
                this._attributeName = value;
            }
        }

        public AttributeType AttributeType
        {
            get 
            {
                return this._attributeType;
            }
            set
            {
                this._attributeType = value;
            }
        }

        /// <summary>
        /// There is no range check, so zero or negative sizes are stored as given.
        /// </summary>
        public int FontSize
        {
            get 
            {
                return this._fontSize;
            }
            set 
            {
                this._fontSize = value;
            }
        }

        /// <summary>
        /// Colour and alignment are stored as plain strings; this class does no parsing of them.
        /// </summary>
        public string FontColor
        {
            get 
            {
                return this._fontColor;
            }
            set 
            {
                this._fontColor = value;
            }
        }

        public bool FontBold
        {
            get
            {
                return this._fontBold;
            }
            set
            {
                this._fontBold = value;
            }
        }

        public string FontAlign
        {
            get 
            {
                return this._fontAlign;
            }
            set 
            {
                this._fontAlign = value;
            }
        }

        public string AttributeValue
        {
            get 
            {
                return this._attributeValue;
            }
            set 
            {
                this._attributeValue = value;
            }
        }

        public string AttributeText
        {
            get 
            {
                return this._attributeText;
            }
            set
            {
                this._attributeText = value;
            }
        }
    }
}
