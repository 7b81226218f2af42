// Stand-in for ToolsBag.Tool.Register of the maker's ToolsBag library (not available):
// a small wrapper over Microsoft.Win32.Registry with the members BugReport.Tool calls.
using Microsoft.Win32;

namespace ToolsBag.Tool
{
    public class Register
    {
        private readonly string _subKey;
        private readonly RegDomain _domain;

        public Register(string subKey, RegDomain domain)
        {
            _subKey = (subKey ?? "").Trim('\\');
            _domain = domain;
        }

        private RegistryKey Root
        {
            get
            {
                switch (_domain)
                {
                    case RegDomain.ClassesRoot: return Registry.ClassesRoot;
                    case RegDomain.LocalMachine: return Registry.LocalMachine;
                    case RegDomain.Users: return Registry.Users;
                    case RegDomain.CurrentConfig: return Registry.CurrentConfig;
                    default: return Registry.CurrentUser;
                }
            }
        }

        public bool IsSubKeyExist()
        {
            using (RegistryKey key = Root.OpenSubKey(_subKey))
            {
                return key != null;
            }
        }

        /// <summary>The value's data, or null when the key or the value is missing.</summary>
        public object ReadRegeditKey(string name)
        {
            using (RegistryKey key = Root.OpenSubKey(_subKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }
    }
}
