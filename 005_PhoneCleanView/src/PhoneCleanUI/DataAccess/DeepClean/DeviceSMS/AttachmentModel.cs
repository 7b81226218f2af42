using System.Collections.Generic;

namespace PhoneCleanUI.DataAccess.DeepClean.DeviceSMS
{
    /// <summary>
    /// An attachment of a message: its row and guid in the message database and the backup files
    /// matched to it.
    /// </summary>
    public class AttachmentModel
    {
        public bool IsChecked { get; set; }
        public int RowID { get; set; }
        public string AttGUID { get; set; }
        public List<AttachDetailModel> AttachDetailList { get; set; } = new List<AttachDetailModel>();
    }
}
