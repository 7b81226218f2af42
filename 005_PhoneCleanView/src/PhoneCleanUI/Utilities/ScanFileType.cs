/*
 * Names five categories: temp, library temp, cookies, caches and media files.
 */
namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// 文件类型，用于扫描工作中的筛选
    /// </summary>
    public enum ScanFileType
    {
        Tmp,
        LibraryTmp,
        Cookies,
        Caches,
        Media
    }
}
