// Stand-in for the phone library's file open mode of IPhoneFile.
namespace IPhoneConnector
{
    public enum OpenMode
    {
        READONLY = 1,
        READ = READONLY,
        OpenRDOnly = READONLY
    }
}
