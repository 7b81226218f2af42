// Stand-in for the media library's kind of device error.
namespace ImobiePodLib
{
    public enum ErrorType
    {
        Other,
        FindMyDevice
    }
}
