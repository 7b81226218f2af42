// Stand-in for the media library's app entry (the phone library's ApplicationEntry under this library's name).
namespace CalrivioPodLib.Applications
{
    public class ApplicationEntry : IPhoneConnector.Applications.ApplicationEntry
    {
    }
}
