/*
 * Holds one photo's database primary key, unique identifier and modification date as plain get/set
 * properties, with no validation; unset fields stay 0, null and 0.
 */
namespace PhoneCleanUI.Utilities.PhotosLibrary
{
    public class PhotoInfo
    {
        private int _photoKeys;
        /// <summary>
        /// 图片对应数据库的主键
        /// </summary>
        public int PhotoKeys
        {
            get { return _photoKeys; }
            set { _photoKeys = value; }
        }

        private string _photoUUID;
        /// <summary>
        /// 图片唯一标识
        /// </summary>
        public string PhotoUUID
        {
            get { return _photoUUID; }
            set { _photoUUID = value; }
        }

        /// <summary>
        /// Kept as a decimal, the same type the camera roll query uses when it reads dates.
        /// </summary>
        private decimal _modificationDate;
        /// <summary>
        /// 图片更改时间
        /// </summary>
        public decimal ModificationDate
        {
            get { return _modificationDate; }
            set { _modificationDate = value; }
        }
    }
}
