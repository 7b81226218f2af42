// Stand-in for the older media library's base of the app operations: the phone library's
// AppAbstractProgress on the connected phone of a serial number.
using System.Collections.Generic;
using IPhoneConnector;
using IPhoneConnector.Applications;
using ToolsHelper.PcCommunicateTool;

namespace ImobiePodLib.Transfer.AppOperate
{
    public abstract class AbstractProgress : AppAbstractProgress
    {
        protected AbstractProgress(string serialNumber, IEnumerable<IPhoneConnector.Applications.ApplicationEntry> apps, ApplicationMode mode)
            : base(IPhoneConnectionListener.FindDevice(serialNumber), apps, mode)
        {
        }
    }
}
