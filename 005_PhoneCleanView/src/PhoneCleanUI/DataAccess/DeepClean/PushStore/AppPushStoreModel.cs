using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.PushStore
{
    /// <summary>
    /// The stored notifications of one app (one push-store archive file).
    /// </summary>
    public class AppPushStoreModel
    {
        /// <summary>
        /// New entries start checked, so they are cleaned unless unchecked. Strings start empty
        /// rather than null.
        /// </summary>
        public bool IsChecked { get; set; } = true;
        public string FileKey { get; set; } = "";
        public string FilePath { get; set; } = "";
        public string AppTitle { get; set; } = "";
        public byte[] AppIcons { get; set; }
        public long FileSize { get; set; }
        public int PushMsgCount { get; set; }
        public List<PushMessageModel> PushMessageList { get; set; } = new List<PushMessageModel>();
    }
}
