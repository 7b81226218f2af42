// Stand-in for the older media library's app entry (the phone library's ApplicationEntry under this name).
namespace ImobiePodLib.Applications
{
    public class ApplicationEntry : CalrivioPodLib.Applications.ApplicationEntry
    {
    }
}
