// Stand-in for the older media library's app uninstaller.
using System.Collections.Generic;
using ImobiePodLib.Transfer.AppOperate;
using IPhoneConnector;

namespace ImobiePodLib.Applications
{
    public class AppRemove : AbstractProgress
    {
        public AppRemove(string serialNumber, List<ApplicationEntry> apps)
            : base(serialNumber, apps, ApplicationMode.Remove)
        {
        }
    }
}
