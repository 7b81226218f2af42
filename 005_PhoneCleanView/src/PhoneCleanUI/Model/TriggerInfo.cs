/*
 * Carries one broadcast message: its trigger name, message ID, wait and display strings, and a
 * ModeInfo holding the content for each language. All members are plain get/set pairs with no
 * parsing or validation.
 */
namespace PhoneCleanUI.Model
{
    /// <summary>
    /// 广播信息内容
    /// </summary>
    public class TriggerInfo
    {
        /// <summary>
        /// All fields start as null, including ModeItem, unlike the lists that ModeInfo and
        /// LanguageMode create in their constructors.
        /// </summary>
        private string _triggerName;
        private string _newsId;
        private string _wait;
        private string _display;
        private ModeInfo _modeItem;

        /// <summary>
        /// 广播名称(如：OnStartup/OnConnected/OnFinished/OnExit)
        /// </summary>
        public string TriggerName
        {
            // Stored as free text; nothing here links it to the TriggerOccasion enum, whose
            // members carry the same four names.
            get
            {
                return this._triggerName;
            }
            set
            {
                this._triggerName = value;
            }
        }

        /// <summary>
        /// 消息(建议同一个软件中是全局唯一ID)，实用于区分具体的内容，区分要实现的功能
        /// </summary>
        public string NewsId
        {
            // SoftwareInfomer.QueryTriggerItem and RemoveTriggerItem find entries by exact
            // equality on this value, so when IDs are duplicated only the first entry is reached.
            get 
            {
                return this._newsId;
            }
            set 
            {
                this._newsId = value;
            }
        }
        /// <summary>
        /// 消息驻留的时间，如果为空则不设置，表示系统默认值
        /// </summary>
        public string Wait
        {
            // Kept as a string; this class does no conversion of it to a number or duration.
            get 
            {
                return this._wait;
            }
            set 
            {
                this._wait = value;
            }
        }
        /// <summary>
        /// 默认为空，时间
        /// </summary>
        public string Display 
        {
            get
            {
                return this._display;
            }
            // Like Wait, this is stored unchanged, and an empty or null value is not interpreted
            // here.
            set
            {
                this._display = value;
            }
        }
        /// <summary>
        /// 消息体内容（如：
        /// "<mode>
        ///   < language lowerarg="en-us">
        ///        <attributes>
        ///            <version>1.0.0</version>
        ///        <attributes>
        ///        <stylesheet>
        ///            <width>300</width>
        ///            <heigth>400</heigth>
        ///            <head>point</head>
        ///        </stylesheet>
        ///      </attributes>
        ///   </language>
        ///   <language lowerarg="zh-cn">
        ///        <attributes>
        ///            <version>版本：1.0.0</version>
        ///        <attributes>
        ///        <stylesheet>
        ///            <width>300</width>
        ///            <heigth>400</heigth>
        ///            <head>会话窗</head>
        ///            <notepadcontent>这个是广播结果的广播消息窗</notepadcontent>
        ///        </stylesheet>
        ///      </attributes>
        ///   </language>
        ///</mode>
        ///）
        /// </summary>
        public ModeInfo ModeItem 
        {
            // The XML in the summary is only an example; this class stores a ModeInfo that is
            // already built and does not parse any XML.
            get 
            {
                return this._modeItem;
            }
            set 
            { 
                this._modeItem = value;
            }
        }
    }
}
