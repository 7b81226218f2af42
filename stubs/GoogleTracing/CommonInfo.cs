// Stand-in for GoogleTracing.CommonInfo of the maker's older usage-tracking library (not available):
// the product fields of the tracked events and the machine's processor ID (from WMI), used as the machine ID.
using System;
using System.Management;

namespace GoogleTracing
{
    public class CommonInfo
    {
        private static readonly CommonInfo _instance = new CommonInfo();

        public static CommonInfo GetInstance()
        {
            return _instance;
        }

        public string ProductGAName { get; set; }

        public string ProductGAVersion { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string ProductLanguage { get; set; }

        public bool IsRegister { get; set; }

        /// <summary>
        /// ProcessorId of the first processor; "" when WMI can't tell.
        /// </summary>
        public string GetComputerCpuID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                {
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        object id = mo["ProcessorId"];
                        if (id != null)
                        {
                            return id.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
