/*
 * Serves as the message body exchanged as JSON for silent cleaning. It carries the command, the
 * device's serial number, name and class, the outcome state, the number and size of files cleaned,
 * a message name and five storage figures. Because the class is marked DataContract, only members
 * marked DataMember are serialized. Each member's key is set explicitly to the property's own
 * name, so renaming a property leaves the JSON keys unchanged, but editing a Name value changes
 * them.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace PhoneCleanDaemon.Model
{
    /// <summary>
    /// json数据模型1
    /// </summary>
    [DataContract]
    public class SlientDataModel
    {
        /// <summary>
        /// These initializers run only on normal construction; the DataContract serializers create
        /// instances without running them, so a key missing from incoming JSON leaves a string null
        /// rather than empty and a number at zero.
        /// </summary>
        private string _commandName = "";
        private string _serialNumber = "";
        private string _deviceName = "";
        private string _deviceClass = "";
        /// <summary>
        /// Held as free text; no allowed values are defined here.
        /// </summary>
        private string _slientState = "";
        /// <summary>
        /// FileCount is int while FileSize is long, so the size total can pass 2,147,483,647
        /// without overflow.
        /// </summary>
        private int _fileCount = 0;
        private long _fileSize = 0L;
        private string _messageName = "";

        /// <summary>
        /// The five storage figures are independent longs; nothing here checks that an available
        /// value stays below its capacity.
        /// </summary>
        private long _totalDiskCapacity = 0L;
        private long _totalDataAvailable = 0L;
        private long _totalDataCapacity = 0L;
        private long _totalSystemAvailable = 0L;
        private long _totalSystemCapacity = 0L;

        /// <summary>
        /// json命令
        /// </summary>
        [DataMember(Name = "CommandName")]
        public string CommandName
        {
            get { return _commandName; }
            set { _commandName = value; }
        }
        /// <summary>
        /// 设备序列号
        /// </summary>
        [DataMember(Name = "SerialNumber")]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        /// <summary>
        /// 设备名称
        /// </summary>
        [DataMember(Name = "DeviceName")]
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
        /// <summary>
        /// 设备class
        /// </summary>
        [DataMember(Name = "DeviceClass")]
        public string DeviceClass
        {
            get { return _deviceClass; }
            set { _deviceClass = value; }
        }
        /// <summary>
        /// 静默结果状态
        /// </summary>
        [DataMember(Name = "SlientState")]
        public string SlientState
        {
            get { return _slientState; }
            set { _slientState = value; }
        }
        /// <summary>
        /// 静默清理文件个数
        /// </summary>
        [DataMember(Name = "FileCount")]
        public int FileCount
        {
            get { return _fileCount; }
            set { _fileCount = value; }
        }
        /// <summary>
        /// 静默清理文件大小
        /// </summary>
        [DataMember(Name = "FileSize")]
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        /// <summary>
        /// 静默清理消息
        /// </summary>
        [DataMember(Name = "MessageName")]
        public string MessageName
        {
            get { return _messageName; }
            set { _messageName = value; }
        }

        /// <summary>
        /// 全盘可用容量
        /// </summary>
        [DataMember(Name = "TotalDiskCapacity")]
        public long TotalDiskCapacity
        {
            get { return _totalDiskCapacity; }
            set { _totalDiskCapacity = value; }
        }

        /// <summary>
        /// data分区可用容量
        /// </summary>
        [DataMember(Name = "TotalDataAvailable")]
        public long TotalDataAvailable
        {
            get { return _totalDataAvailable; }
            set { _totalDataAvailable = value; }
        }

        /// <summary>
        /// data分区总容量
        /// </summary>
        [DataMember(Name = "TotalDataCapacity")]
        public long TotalDataCapacity
        {
            get { return _totalDataCapacity; }
            set { _totalDataCapacity = value; }
        }
        /// <summary>
        /// system分区可用容量
        /// </summary>
        [DataMember(Name = "TotalSystemAvailable")]
        public long TotalSystemAvailable
        {
            get { return _totalSystemAvailable; }
            set { _totalSystemAvailable = value; }
        }
        /// <summary>
        /// system分区总容量
        /// </summary>
        [DataMember(Name = "TotalSystemCapacity")]
        public long TotalSystemCapacity
        {
            get { return _totalSystemCapacity; }
            set { _totalSystemCapacity = value; }
        }
    }
}
