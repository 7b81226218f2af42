// Stand-in for the older media library's app manager (the phone library's ApplicationManager under
// this name; its app list holds this library's ApplicationEntry).
using System.Collections.Generic;
using IPhoneConnector;

namespace ImobiePodLib.Applications
{
    public class ApplicationManager : CalrivioPodLib.Applications.ApplicationManager
    {
        public ApplicationManager(IPhone phone)
            : base(phone)
        {
        }

        public new List<ApplicationEntry> ParseAppList()
        {
            return Parse<ApplicationEntry>();
        }
    }
}
