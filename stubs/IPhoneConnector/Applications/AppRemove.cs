// Stand-in for the phone library's app uninstaller: removes the chosen apps from the device.
using System.Collections.Generic;

namespace IPhoneConnector.Applications
{
    public class AppRemove : AppAbstractProgress
    {
        public AppRemove(IPhone phone, List<ApplicationEntry> apps)
            : base(phone, apps, ApplicationMode.Remove)
        {
        }
    }
}
