// Stand-in for SyncPhotoUI.Controls.WebBrowseControl.AdvertDataModel of the maker's SyncPhotoUI library (not available):
// one advert (a trigger of the news XML) with its texts per language.
using System.Collections.Generic;

namespace SyncPhotoUI.Controls.WebBrowseControl
{
    public class AdvertDataModel
    {
        public string NewsID { get; set; }

        /// <summary>
        /// How many more times the advert is shown; 0 when it has no limit.
        /// </summary>
        public int DisplayCount { get; set; }

        public List<AdvertTextModel> AdvertTextList { get; set; } = new List<AdvertTextModel>();
    }
}
