/*
 * Describes one configuration file entry: its name, domain, full path, parent folder, description,
 * note and an integer execute type. Every string starts as empty text except Note, which starts as
 * "No note". A fresh instance therefore returns no null string until a setter assigns one.
 */
namespace PhoneCleanDaemon.Model
{
    /// <summary>
    /// 配置文件model
    /// </summary>
    public class ConfigFileModel
    {
        private string _fileName = "";
        private string _domainName = "";
        private string _realFullName = "";
        private string _parentName = "";
        private string _description = "";
        private string _note = "No note";
        /// <summary>
        /// Starts at 0; this class defines no meaning for any value.
        /// </summary>
        private int _executeType = 0;
        //文件名称
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        //文件所属域名
        public string DomainName
        {
            get { return _domainName; }
            set { _domainName = value; }
        }
        /// <summary>
        /// 文件实际全路径
        /// </summary>
        public string RealFullName
        {
            get { return _realFullName; }
            set { _realFullName = value; }
        }
        /// <summary>
        /// 父目录
        /// </summary>
        public string ParentName
        {
            get { return _parentName; }
            set { _parentName = value; }
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }
        /// <summary>
        /// 执行类型
        /// </summary>
        public int ExecuteType
        {
            get { return _executeType; }
            set { _executeType = value; }
        }
    }
}
