// Stand-in for the media library's device facts of an IPod, from the phone's device plist.
using System;
using ImobiePodLib;
using IPhoneConnector;

namespace CalrivioPodLib
{
    public class PodDeviceInfo
    {
        internal PodDeviceInfo(IPhone phone)
        {
            DeviceBaseInfo info = phone.DeviceBaseInfo;
            this.DeviceName = info.DeviceName;
            this.SerialNumber = phone.SerialNumber;
            this.SerialNumberForHashing = phone.DeviceId;
            this.ProType = info.ProductType;
            this.Version = info.ProductVersion;
            this.PhoneNumber = phone.Folder.Get("PhoneNumber");
            this.RestorePublicName = info.DeviceClass;
            this.TimeZoneOffsetFromUTC = info.TimeZoneOffset;
            this.TotalDiskCapacity = info.TotalDiskCapacity;
            this.TotalDataCapacity = info.TotalDataCapacity;
            this.TotalDataAvailable = info.TotalDataAvailable;
            this.TotalSystemCapacity = info.TotalSystemCapacity;
            IPodFamily family;
            if (!Enum.TryParse(phone.Folder.Get("Family", ""), out family))
            {
                string type = (info.ProductType ?? info.DeviceClass ?? "").ToLowerInvariant();
                family = type.StartsWith("ipad") ? IPodFamily.IPAD : type.StartsWith("ipod") ? IPodFamily.IPOD_TOUCH : IPodFamily.IPHONE;
            }
            this.Family = family;
        }

        public string DeviceName { get; private set; }
        public string SerialNumber { get; private set; }
        public string SerialNumberForHashing { get; private set; }
        public string ProType { get; private set; }
        public string Version { get; private set; }
        public string PhoneNumber { get; private set; }
        public string RestorePublicName { get; private set; }
        public IPodFamily Family { get; private set; }
        public long TimeZoneOffsetFromUTC { get; private set; }
        public long TotalDiskCapacity { get; private set; }
        public long TotalDataCapacity { get; private set; }
        public long TotalDataAvailable { get; private set; }
        public long TotalSystemCapacity { get; private set; }

        public bool IsIosDevice
        {
            get { return true; }
        }

        /// <summary>iOS 5 and later sync over the air-sync service.</summary>
        public bool IsAirSync
        {
            get
            {
                Version v;
                return System.Version.TryParse(this.Version ?? "", out v) && v.Major >= 5;
            }
        }

        public bool IsSupportRingtone
        {
            get { return this.Family != IPodFamily.IPAD; }
        }
    }
}
