// Stand-in for the media library's device watcher: stopping it stops the connection listener.
using ToolsHelper.PcCommunicateTool;

namespace CalrivioPodLib
{
    public static class Device
    {
        public static void StopListeningForDeviceChanges()
        {
            IPhoneConnectionListener.StopListening();
        }
    }
}
