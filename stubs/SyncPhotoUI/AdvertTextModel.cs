// Stand-in for SyncPhotoUI.Controls.WebBrowseControl.AdvertTextModel of the maker's SyncPhotoUI library (not available):
// the advert's page and size for one language ("default" for the fallback).
namespace SyncPhotoUI.Controls.WebBrowseControl
{
    public class AdvertTextModel
    {
        public string Language { get; set; } = "";

        public string HeadText { get; set; }

        public string Url { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
