/*
 * Marks a device object as a file, adding nothing beyond the base id and name.
 */
using PortableDeviceApiLib;



namespace PhoneCleanUI.Utilities.PortableDevice.PhotoFromWin7
{
	public class PortableDeviceFile : PortableDeviceObject
	{
		public PortableDeviceFile(string id, string name)
			: base(id,name)
		{
		}
	}
}
