using System.Windows.Controls;

namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// On/off switch button of the app settings list; its content is the sliding image.
    /// </summary>
    public class SliderRectButton : Button
    {
    }
}
