// Stand-in for the Windows portable-device interop's device object (the base the code derives from).
namespace PortableDeviceApiLib
{
    public class PortableDeviceObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
