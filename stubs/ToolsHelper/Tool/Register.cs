// Stand-in for ToolsHelper.Tool.Register of the maker's ToolsHelper library (not available):
// a small wrapper over Microsoft.Win32.Registry for one subkey of one root.
using Microsoft.Win32;

namespace ToolsHelper.Tool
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
                    case RegDomain.LocalMachien: return Registry.LocalMachine;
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

        public bool IsRegeditKeyExist(string name)
        {
            using (RegistryKey key = Root.OpenSubKey(_subKey))
            {
                return key != null && key.GetValue(name) != null;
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

        /// <summary>Writes a string value, creating the subkey when missing.</summary>
        public bool WriteRegeditKey(string name, string value)
        {
            using (RegistryKey key = Root.CreateSubKey(_subKey))
            {
                if (key == null)
                    return false;
                key.SetValue(name, value ?? "");
                return true;
            }
        }
    }
}
