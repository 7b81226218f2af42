// Stand-in for the media library's app manager (the phone library's ApplicationManager under this
// library's name; its app list holds this library's ApplicationEntry).
using System.Collections.Generic;
using IPhoneConnector;

namespace CalrivioPodLib.Applications
{
    public class ApplicationManager : IPhoneConnector.Applications.ApplicationManager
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
