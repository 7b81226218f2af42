// Stand-in for the older media library's app reinstaller (the chosen apps come back as fresh installs).
using System.Collections.Generic;
using ImobiePodLib.Applications;
using IPhoneConnector;

namespace ImobiePodLib.Transfer.AppOperate
{
    public class AppReinstall : AbstractProgress
    {
        public AppReinstall(string serialNumber, List<ApplicationEntry> apps)
            : base(serialNumber, apps, ApplicationMode.Reinstall)
        {
        }
    }
}
