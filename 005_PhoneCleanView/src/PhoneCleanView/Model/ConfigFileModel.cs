/*
 * Plain data holder for one configuration file entry: its name, domain, full name, parent,
 * descriptive text and an integer execute type. Nothing here validates or links the fields.
 */
namespace PhoneCleanView.Model
{
   public class ConfigFileModel
    {
        private string _fileName = "";

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        private string _domainName = "";

        public string DomainName
        {
            get { return _domainName; }
            set { _domainName = value; }
        }
        private string _realFullName = "";

        public string RealFullName
        {
            get { return _realFullName; }
            set { _realFullName = value; }
        }
        private string _parentName = "";

        public string ParentName
        {
            get { return _parentName; }
            set { _parentName = value; }
        }
        private string _description = "";

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// Note alone defaults to placeholder text; the other strings start empty, never null,
        /// until a setter assigns null.
        /// </summary>
        private string _note = "No note";

        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }

        /// <summary>
        /// Any integer is accepted; the meaning of each value is decided by the code that reads it.
        /// </summary>
        private int _executeType;

        public int ExecuteType
        {
            get { return _executeType; }
            set { _executeType = value; }
        }
    }
}
