// Stand-in for the phone library's app reinstaller: the chosen apps come back as fresh installs
// (their containers emptied).
using System.Collections.Generic;

namespace IPhoneConnector.Applications
{
    public class AppReinstall : AppAbstractProgress
    {
        public AppReinstall(IPhone phone, List<ApplicationEntry> apps)
            : base(phone, apps, ApplicationMode.Reinstall)
        {
        }
    }
}
