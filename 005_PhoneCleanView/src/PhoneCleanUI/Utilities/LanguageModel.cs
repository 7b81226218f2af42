using System.Collections.Generic;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The release notes and download address of an update in one language.
    /// </summary>
    public class LanguageModel
    {
        public string Language { get; set; } = "";
        public string Url { get; set; } = "";
        public List<string> TextList { get; set; } = new List<string>();
    }
}
