using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DriverInstall.Utilities
{
    public static class LanguageResManager
    {
        /// <summary>
        /// Looks the key up in the application's resources; "" when there is no application, no
        /// key, or the lookup throws.
        /// </summary>
        public static string GetResourceValue(string ResourceName)
        {
            object resourceVal = null;
            try
            {
                resourceVal = FindResource(ResourceName);
            }
            catch (Exception)
            {
                resourceVal = null;
            }
            return resourceVal != null ? resourceVal.ToString() : "";
        }

        // A method of its own, so that a host without WPF loaded also ends in the catch above.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object FindResource(string ResourceName)
        {
            return Application.Current != null ? Application.Current.TryFindResource(ResourceName) : null;
        }
    }
}
