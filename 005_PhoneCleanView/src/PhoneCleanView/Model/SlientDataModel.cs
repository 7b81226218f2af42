/*
 * Data contract describing one device message: a command and message name, the device's serial
 * number, name and class, a state string, a file count and size, and five disk capacity and
 * availability figures. Each property carries an explicit DataMember name equal to its property
 * name, so the serialized field names stay fixed even if a property is renamed.
 */
using System.Runtime.Serialization;


namespace PhoneCleanView.Model
{
    /// <summary>
    /// Only members marked DataMember are serialized by DataContractSerializer or
    /// DataContractJsonSerializer; the private backing fields are not.
    /// </summary>
    [DataContract]
    public class SlientDataModel
    {
        /// <summary>
        /// String members start empty rather than null, so a freshly built object serializes them
        /// as empty strings.
        /// </summary>
        private string _commandName = "";
        [DataMemberAttribute(Name = "CommandName")]
        public string CommandName
        {
            get { return _commandName; }
            set { _commandName = value; }
        }

        private string _serialNumber = "";
        [DataMemberAttribute(Name = "SerialNumber")]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        private string _deviceName = "";
        [DataMemberAttribute(Name = "DeviceName")]
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        private string _deviceClass = "";
        [DataMemberAttribute(Name = "DeviceClass")]
        public string DeviceClass
        {
            get { return _deviceClass; }
            set { _deviceClass = value; }
        }

        private string _slientState = "";
        [DataMemberAttribute(Name = "SlientState")]
        public string SlientState
        {
            get { return _slientState; }
            set { _slientState = value; }
        }

        /// <summary>
        /// FileCount and FileSize start at zero and are not checked against each other or against
        /// any file list.
        /// </summary>
        private int _fileCount;
        [DataMemberAttribute(Name = "FileCount")]
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }

        private long _fileSize;
        [DataMemberAttribute(Name = "FileSize")]
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        private string _messageName = "";
        [DataMemberAttribute(Name = "MessageName")]
        public string MessageName
        {
            get { return _messageName; }
            set { _messageName = value; }
        }

        /// <summary>
        /// The five disk figures are independent long values; nothing here checks that the
        /// available values stay within their capacities.
        /// </summary>
        private long _totalDiskCapacity;
        [DataMemberAttribute(Name = "TotalDiskCapacity")]
        public long TotalDiskCapacity
        {
            get { return _totalDiskCapacity; }
            set { _totalDiskCapacity = value; }
        }

        private long _totalDataAvailable;
        [DataMemberAttribute(Name = "TotalDataAvailable")]
        public long TotalDataAvailable
        {
            get { return _totalDataAvailable; }
            set { _totalDataAvailable = value; }
        }

        private long _totalDataCapacity;
        [DataMemberAttribute(Name = "TotalDataCapacity")]
        public long TotalDataCapacity
        {
            get { return _totalDataCapacity; }
            set { _totalDataCapacity = value; }
        }

        private long _totalSystemAvailable;
         [DataMemberAttribute(Name = "TotalSystemAvailable")]
        public long TotalSystemAvailable
        {
            get { return _totalSystemAvailable; }
            set { _totalSystemAvailable = value; }
        }

        private long _totalSystemCapacity;
         [DataMemberAttribute(Name = "TotalSystemCapacity")]
        public long TotalSystemCapacity
        {
            get { return _totalSystemCapacity; }
            set { _totalSystemCapacity = value; }
        }
    }

}
