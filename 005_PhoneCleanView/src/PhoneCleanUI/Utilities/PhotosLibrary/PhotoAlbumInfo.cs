/*
 * Holds one photo album's database primary key, name, unique identifier and kind value as plain
 * get/set properties. Nothing here checks or converts the values, so an unset name or identifier
 * stays null and the integers stay 0.
 */
namespace PhoneCleanUI.Utilities.PhotosLibrary
{
    public class PhotoAlbumInfo
    {
        private int _zkey;
        /// <summary>
        /// 专辑对应的主键
        /// </summary>
        public int Zkey
        {
            get { return _zkey; }
            set { _zkey = value; }
        }

        private string _albumName;
        /// <summary>
        /// 专辑名称
        /// </summary>
        public string AlbumName
        {
            get { return _albumName; }
            set { _albumName = value; }
        }

        private string _photoUUID;
        /// <summary>
        /// 专辑唯一标识
        /// </summary>
        public string PhotoUUID
        {
            get { return _photoUUID; }
            set { _photoUUID = value; }
        }

        private int _albumKIND;
        /// <summary>
        /// 专辑类型
        /// </summary>
        public int AlbumKIND
        {
            get { return _albumKIND; }
            set { _albumKIND = value; }
        }
    }
}
