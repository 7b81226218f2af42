using System.Collections.Generic;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// The update entry of the downloaded configuration: version, build, the oldest version still
    /// supported and the release notes by language.
    /// </summary>
    public class UpdateDataModel
    {
        public string Version { get; set; }
        public string Build { get; set; }
        public string SupportMinVersion { get; set; }
        public List<LanguageModel> LanguageList { get; set; } = new List<LanguageModel>();
    }
}
