namespace PhoneCleanView.DataAccess.DeepClean.SystemClean.AppReaminFilesDB
{
    /// <summary>
    /// The manager of the app-leftover scan (AbstractDeviceJunk.RemainManage); the scan item that
    /// drives it, AppRemainFilesJunk, is not part of this program yet.
    /// </summary>
    public class AppRemainManage
    {
    }
}
