// Stand-in for ToolsHelper.StatueEnum of the maker's ToolsHelper library (not available): the state
// of the config download (DownloadConfig.StatueTypeEnum); the same members as the copy in
// PhoneCleanView.Utilities.
namespace ToolsHelper
{
    public enum StatueEnum
    {
        Success,
        Failed,
        ServerRespondError,
        NetworkOrNotAllowAccess,
        BadRequest,
        NoDownLoadDLL,
        StartError,
        Waiting
    }
}
