using System.Windows.Threading;

namespace PhoneCleanUI.Model
{
    /// <summary>
    /// Used with AttributeID as the lookup key in LanguageMode queries.
    /// </summary>
    public enum AttributeType 
    {
        Title,//标题
        Section,//区码
        Button,//按钮
        Unknown//未知
    }
}
