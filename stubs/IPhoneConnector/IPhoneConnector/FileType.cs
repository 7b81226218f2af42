// Stand-in for the phone library's file kind. The programs compare with many spellings of the
// same two kinds; each spelling is a name of one of the two values.
namespace IPhoneConnector
{
    public enum FileType
    {
        File = 0,
        file = File,
        FILE = File,
        FILE_REGULAR = File,
        REGULAR_FILE = File,
        FILETYPE_IS_FILE = File,
        Folder = 1,
        folder = Folder,
        FOLDER = Folder,
        Directory = Folder,
        directory = Folder,
        Dir = Folder,
        FILE_DIRECTORY = Folder,
        FILETYPE_IS_FOLDER = Folder
    }
}
