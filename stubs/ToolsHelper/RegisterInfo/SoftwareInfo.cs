// Stand-in for ToolsHelper.RegisterInfo.SoftwareInfo of the maker's ToolsHelper library (not
// available): the singleton of the running program's facts. IsRegister starts false; only the
// program's own licence code sets it, nothing here makes it true.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ToolsHelper.Tool;

namespace ToolsHelper.RegisterInfo
{
    public class SoftwareInfo
    {
        private static SoftwareInfo _instence;
        private static readonly object _lock = new object();
        private static string _programAppName;

        /// <summary>The name the program's folders and INI sections go by; the program sets it,
        /// else it is the name of the program's assembly (SilentCleanServer for the daemon).</summary>
        public static string ProgramAppName
        {
            get
            {
                if (string.IsNullOrEmpty(_programAppName))
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    _programAppName = entry != null ? entry.GetName().Name : Process.GetCurrentProcess().ProcessName;
                }
                return _programAppName;
            }
            set { _programAppName = value; }
        }

        public static bool IsDaemon { get; set; }
        public static bool IsAffiliate { get; set; }
        /// <summary>The licence code shown to the user, as the program's licence code last set it.</summary>
        public static string RegCodeText { get; set; }
        /// <summary>Log files of the device libraries.</summary>
        public static string CalrivioDevicePath { get; set; }
        public static string ImobieDevicePath { get; set; }
        /// <summary>The newest iOS version this build knows.</summary>
        public static string IosSupportMaxVersion { get { return "18.0"; } }

        public bool IsRegister { get; set; }
        public bool IsFreeProduct { get { return false; } }
        /// <summary>True on the program's first start for this user (no registration folder yet).</summary>
        public bool IsInitPhoneClean { get; private set; }
        public bool IsSupportWifi { get { return true; } }
        public bool IsSupportJailbreak { get { return false; } }
        /// <summary>The newest iTunes version this build knows.</summary>
        public string ITunesSupportMaxVersion { get { return "12.13"; } }

        public string ProductName
        {
            get { return ProgramAppName; }
        }

        public ProgramBaseInfo ProgramBaseInfo { get; private set; }

        /// <summary>The build date of the program, yyyy-MM-dd.</summary>
        public string ReleaseTime { get; private set; }

        /// <summary>The version of the installed iTunes, or "" when none is installed.</summary>
        public string SystemiTunesVersion
        {
            get
            {
                try
                {
                    Register reg = new Register(@"SOFTWARE\Apple Computer, Inc.\iTunes", RegDomain.LocalMachien);
                    object folder = reg.ReadRegeditKey("ProgramFolder");
                    if (folder != null)
                    {
                        string exe = Path.Combine(folder.ToString(), "iTunes.exe");
                        if (File.Exists(exe))
                            return FileVersionInfo.GetVersionInfo(exe).ProductVersion ?? "";
                    }
                }
                catch (Exception)
                {
                }
                return "";
            }
        }

        private SoftwareInfo()
        {
            IsRegister = false;
            IsInitPhoneClean = !Directory.Exists(CommonTools.GetRegisterFolderPath());
            Directory.CreateDirectory(CommonTools.GetRegisterFolderPath());
            InitProgramDllInfo();
        }

        public static SoftwareInfo getInstence()
        {
            lock (_lock)
            {
                if (_instence == null)
                    _instence = new SoftwareInfo();
                return _instence;
            }
        }

        /// <summary>Reads the program's name, version and build date from its assembly.</summary>
        public void InitProgramDllInfo()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? typeof(SoftwareInfo).Assembly;
            AppNameEnum appName;
            if (!System.Enum.TryParse(ProgramAppName, true, out appName))
                appName = AppNameEnum.PhoneClean;
            ProgramBaseInfo = new ProgramBaseInfo { AppName = appName, AppVersion = entry.GetName().Version.ToString() };
            try
            {
                ReleaseTime = File.GetLastWriteTime(entry.Location).ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                ReleaseTime = "";
            }
        }

        /// <summary>Refreshes the program facts. The licence state is the program's own: this
        /// stand-in keeps no licence record and leaves IsRegister as it is.</summary>
        public void GetRegisterInfo()
        {
            InitProgramDllInfo();
        }
    }
}
