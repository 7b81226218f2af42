using System.Windows.Controls;

namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// The device-frame button that opens the device menu.
    /// </summary>
    public class DeviceButton : Button
    {
    }
}
