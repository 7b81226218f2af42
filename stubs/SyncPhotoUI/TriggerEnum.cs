// Stand-in for SyncPhotoUI.Controls.WebBrowseControl.TriggerEnum of the maker's SyncPhotoUI library (not available):
// when an advert shows; the names are the trigger names of the news XML.
namespace SyncPhotoUI.Controls.WebBrowseControl
{
    public enum TriggerEnum
    {
        OnStartup,
        OnConnected,
        OnFinished,
        OnExit
    }
}
