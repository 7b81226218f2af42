// Stand-in for ToolsHelper.PhoneEntity.ResourceHelper of the maker's ToolsHelper library (not
// available): the program's localized strings, looked up in its WPF application resources.
using System;

namespace ToolsHelper.PhoneEntity
{
    public class ResourceHelper
    {
        private static ResourceHelper _instence;

        public static ResourceHelper getInstence()
        {
            if (_instence == null)
                _instence = new ResourceHelper();
            return _instence;
        }

        /// <summary>The string resource of that key, or "" when the program has none.</summary>
        public string GetKeyValues(string key)
        {
            try
            {
                System.Windows.Application app = System.Windows.Application.Current;
                return app == null ? "" : (app.TryFindResource(key) as string ?? "");
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
