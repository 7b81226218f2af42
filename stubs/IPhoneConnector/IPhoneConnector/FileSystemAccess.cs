// Stand-in for the phone library's file-system access kind handed to the connection listener.
namespace IPhoneConnector
{
    public enum FileSystemAccess
    {
        Normal,
        Jbloader
    }
}
