// Stand-in for the phone library's kind of app operation reported by AppRemove / AppReinstall.
namespace IPhoneConnector
{
    public enum ApplicationMode
    {
        Remove,
        Reinstall
    }
}
