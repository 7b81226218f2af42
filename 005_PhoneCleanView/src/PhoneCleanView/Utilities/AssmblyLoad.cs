using System.Reflection;
using System.IO;
using ToolsHelper.SysLog;

namespace PhoneCleanView.Utilities
{
    public class AssmblyLoad
    {
        private Assembly ass;
        private static AssmblyLoad _instence;
        public static AssmblyLoad CreateInstence()
        {
            if (_instence == null)
            {
                _instence = new AssmblyLoad();
                return _instence;
            }
            return _instence;
        }

        /// <summary>
        /// Loads the connector from the application directory and creates its listener; nothing happens if the
        /// file is absent, and the created instance is not kept.
        /// </summary>
        public void LoadIPhoneConnectory()
        {
            string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "calriVioConnector.dll");
            if (File.Exists(path))
            {
                ass = Assembly.LoadFile(path);
                ass.CreateInstance("IPhoneConnector.IPhoneConnectionListener");
            }
        }


    }
}
