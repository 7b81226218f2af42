using System.Collections.Generic;
using ImobiePodLib;
using CalrivioPodLib.Applications;

namespace PhoneCleanUI.Utilities
{
    /// <summary>
    /// Keeps the apps the user installed: the system's own apps are not scanned.
    /// </summary>
    public class VerifyAppInfo
    {
        private readonly IPod _ipod;

        public VerifyAppInfo(IPod ipod)
        {
            this._ipod = ipod;
        }

        public List<ApplicationEntry> StartVerifyApp(List<ApplicationEntry> appEntryList)
        {
            if (appEntryList == null)
            {
                return new List<ApplicationEntry>();
            }
            return appEntryList.FindAll(a => IsUserApp(a.AppKey));
        }

        public List<ImobiePodLib.Applications.ApplicationEntry> StartVerifyApp(List<ImobiePodLib.Applications.ApplicationEntry> appEntryList)
        {
            if (appEntryList == null)
            {
                return new List<ImobiePodLib.Applications.ApplicationEntry>();
            }
            return appEntryList.FindAll(a => IsUserApp(a.AppKey));
        }

        private static bool IsUserApp(string appKey)
        {
            return !string.IsNullOrEmpty(appKey) && !appKey.StartsWith("com.apple.");
        }
    }
}
