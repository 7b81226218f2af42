using System.Collections.Generic;

namespace PhoneCleanView.DataAccess.DeepClean.PrivacyClean.NoteDB
{
    /// <summary>
    /// The preview images of one note attachment: the row shown and the other preview rows.
    /// </summary>
    public class PreviewImages
    {
        private int _attachmentID;
        public int AttachmentID
        {
            get { return _attachmentID; }
            set { _attachmentID = value; }
        }

        private int _showImageId;
        public int ShowImageId
        {
            get { return _showImageId; }
            set { _showImageId = value; }
        }

        private List<int> _previewRowList = new List<int>();
        public List<int> PreviewRowList
        {
            get { return _previewRowList; }
            set { _previewRowList = value; }
        }

    }
}
