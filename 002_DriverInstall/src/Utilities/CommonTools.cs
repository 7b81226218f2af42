using System;

namespace DriverInstall.Utilities
{
    public static class CommonTools
    {
        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    // Process.Start opens the address in the shell's default handler; any failure
                    // is swallowed, so callers get no signal.
                    System.Diagnostics.Process.Start(url);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
