// Stand-in for the phone library's listing choice of GetItemsInDirectory.
namespace IPhoneConnector
{
    public enum DirectoryItems
    {
        FilesAndFolders = 0,
        All = FilesAndFolders,
        Files = 1,
        File = Files,
        SHOWFILE = Files,
        Folders = 2
    }
}
