namespace PhoneClean.Model.Entity
{
    /// <summary>
    /// Storage figures of the connected device as the device panel shows them.
    /// </summary>
    public class DeviceInfo
    {
        public long DiskTotalCapacity { get; set; }
        public long DataAvailableCapacity { get; set; }
        public string DeviceName { get; set; }
        public double ProgressBarWidth { get; set; }
    }
}
