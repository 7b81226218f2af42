/*
 * Sends usage events to Google Analytics 4 from a Windows desktop program through one shared
 * instance. The instance works out the OS name once, when it is first built. The host then calls
 * SetTraceParameter for product source, trace version and machine id, and may also set Language
 * and RegsiterKey. Each Tracing call copies those values from Instance into a GA payload holding a
 * single event. It hands the payload to GA4Core on a background task, so the caller never waits
 * for the network and never sees a send error.
 */
using Core.Tracing.GA4.Model;
using Core.Tracing.GA4.Utilities;
using System;
using System.Management;
using System.Threading.Tasks;

namespace Core.Tracing.GA4
{
    public class GA4Service
    {
        internal const string _measurementId = "G-XXXXXXXXXX";
        internal const string _appKey = "YOUR_API_SECRET";
        /// <summary>
        /// Sent as client_id with every event.
        /// </summary>
        internal const string _webClientID = "pc_Windwos";



        private static Object _lockInit = new object();

        /// <summary>
        /// PC端产品类型
        /// </summary>
        public String PSource { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public String TraceVersion { get; set; }
        /// <summary>
        /// 操作系统
        /// </summary>
        public String OSVersion { get; private set; }
        /// <summary>
        /// 注册码
        /// </summary>
        public String RegsiterKey { get; set; }
        /// <summary>
        /// 语言
        /// </summary>
        public String Language { get; set; }
        /// <summary>
        /// MachineGuid
        /// </summary>
        private String machineID;
        /// <summary>
        /// Only SetTraceParameter writes machineID; Tracing sends it as user_id, so it is null
        /// until then.
        /// </summary>
        public String MachineID { get { return machineID; } }

        private static GA4Service _instance;

        public event Func<GA4AdditionalParameter> AdditionalParameterCallBack;

        public event Action<String> TestAction = (h) => { };

        /// <summary>
        /// Private so that Instance is the only way to get an object; the OS name is computed here
        /// once and reused by every event.
        /// </summary>
        private GA4Service()
        {
            OSVersion = GetOS();
        }

        public static GA4Service Instance
        {
            get
            {
                // Checked both outside and inside the lock, so threads racing on first use build
                // one instance while later reads skip the lock.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new GA4Service();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// name must be non-null because Contains is called on it; without a prior
        /// SetTraceParameter call, product version, track version and user id go out as null.
        /// </summary>
        public static void Tracing(String name, String action, String label)
        {
            // name becomes the GA4 event name, so spaces turn into underscores, e.g. "Open File"
            // is sent as "Open_File".
            if (name.Contains(" "))
            {
                name = name.Replace(" ", "_");
            }
            GA ga = new GA();
            ga.WebClientID = _webClientID;
            ga.UserID = Instance.MachineID;
            GAEvent ev = new GAEvent();
            ev.EventCategory = name;
            GAEventParmeter par = new GAEventParmeter();
            par.eventAction = action;
            par.eventLable = label;
            par.productVersion = Instance.PSource;
            par.trackVersion = Instance.TraceVersion;
            par.system = Instance.OSVersion;
            par.language = Instance.GetCultureDomainName();
            // Without a key the field keeps its empty-string default instead of null.
            if (!String.IsNullOrEmpty(Instance.RegsiterKey))
            {
                par.registrationCode = Instance.RegsiterKey;
            }
            ev.Parmeter = par;
            ga.Events.Add(ev);
            // The task is not awaited, and CommitGA swallows every exception, so a failed send
            // shows at most as a trace warning.
            Task.Factory.StartNew(() =>
            {
                GA4Core.Instance.CommitGA(ga);
            });
        }

        /// <summary>
        /// Renders an event as lines of "#key= value", e.g. "#ec= Open_File"; the RegisterKey line
        /// is left out when no registration code is set.
        /// </summary>
        String WrapGoogleMessage(GAEvent et)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("#pSource= " + et.Parmeter.productVersion);
            sb.AppendLine("#traceVersion= " + et.Parmeter.trackVersion);
            sb.AppendLine("#language= " + et.Parmeter.language);
            sb.AppendLine("#system= " + et.Parmeter.system);
            if (!String.IsNullOrEmpty(et.Parmeter.registrationCode))
            {
                sb.AppendLine("#RegisterKey= " + et.Parmeter.registrationCode);
            }
            sb.AppendLine("#ec= " + et.EventCategory);
            sb.AppendLine("#ea= "+et.Parmeter.eventAction);
            sb.AppendLine("#el= "+et.Parmeter.eventLable);
            return sb.ToString();
        }


        static String GetOS()
        {
            String version = Environment.OSVersion.Version.Major.ToString() + "." + Environment.OSVersion.Version.Minor;

            String title = "";
            // Environment.OSVersion can report 6.2 on Windows releases after 8, so WMI's Version
            // is read instead. Something like "10.0" plus a build number parses with Major 10 and
            // is folded to "10.0". "6.3.9600" stays as it is and reaches the default case, and an
            // empty WMI result gives just "Windows".
            if (version == "6.2")
            {
                version = GetOSInfo("Version");
                Version ver;
                if (Version.TryParse(version, out ver) && ver.Major == 10)
                {
                    version = "10.0";
                }
            }
            switch (version)
            {
                case "5.0": title = "Windows2000"; break;
                case "5.1": title = "WindowsXP"; break;
                case "5.2": title = "Windows2003"; break;
                case "6.0": title = "WindowsVista"; break;
                case "6.1": title = "Windows7"; break;
                case "6.2": title = "Windows8"; break;
                case "10.0": title = "Windows10"; break;
                // Unlisted versions keep their number, e.g. "6.3" becomes "Windows6.3".
                default:
                    title = "Windows" + version;
                    break;
            }
            // Bitness suffix, e.g. "Windows10_64" on a 64-bit system.
            return title + (Environment.Is64BitOperatingSystem ? "_64" : "_32");
        }

        /// <summary>
        /// Reads one property from the first Win32_OperatingSystem instance only. Any failure is
        /// traced, and the result stays an empty string.
        /// </summary>
        static String GetOSInfo(string key)
        {
            String result = "";
            try
            {
                ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection moc = mc.GetInstances();
                if (moc != null)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        try
                        {
                            result = mo[key].ToString();
                            break;
                        }
                        catch (Exception innerEx)
                        {
                            System.Diagnostics.Trace.TraceError(String.Format("GetOSInfo {0} Exception:{1}", key, innerEx.ToString()));
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(String.Format("GetOSInfo {0} Exception:{1}", key, ex.ToString()));
            }

            return result;
        }

        /// <summary>
        /// The only way to set machineID; call it before Tracing.
        /// </summary>
        public void SetTraceParameter(String traceVersion, String trackSource,String machineID)
        {
            PSource = trackSource;
            TraceVersion = traceVersion;
            this.machineID = machineID;
        }

        /// <summary>
        /// Reduces Language to a short code by substring tests in a fixed order, so the first match
        /// wins. "zh-CN" gives "zh", "ja-JP" gives "jp", and "de-ES" gives "de" because de is
        /// tested before es. Empty, null or unmatched input gives "en".
        /// </summary>
        private String GetCultureDomainName()
        {
            String str = "";
            if (String.IsNullOrEmpty(Language))
            {
                str = "en";
            }
            else if (Language.Contains("zh"))
            {
                str = "zh";
            }
            else if(Language.Contains("ja"))
            {
                str = "jp";
            }
            else if (Language.Contains("fr"))
            {
                str = "fr";
            }
            else if (Language.Contains("de"))
            {
                str = "de";
            }
            else if (Language.Contains("es"))
            {
                str = "es";
            }
            else if (Language.Contains("ar"))
            {
                str = "ar";
            }
            else
            {
                str = "en";
            }
            return str;
        }
    }
}
