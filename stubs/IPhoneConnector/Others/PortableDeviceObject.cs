// Stand-in for the Windows portable-device interop's device object (the base the code derives from).
namespace PortableDeviceApiLib
{
    public class PortableDeviceObject
    {
        public PortableDeviceObject(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
    }
}
