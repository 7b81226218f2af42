using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.WebAppCache
{
    /// <summary>
    /// The cached resources of one web app.
    /// </summary>
    public class CacheGroupsModel
    {
        public bool? IsChecked { get; set; } = true;
        public int CacheId { get; set; }
        public long CacheSize { get; set; }
        public int CacheCount { get; set; }
        public string Origin { get; set; }
        public List<ResourceDataModel> ResourceDataList { get; set; } = new List<ResourceDataModel>();
    }
}
