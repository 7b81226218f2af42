using System.Windows.Controls;

namespace PhoneCleanUI.Controls
{
    /// <summary>
    /// Button of the window heads and option panels; its look comes from the ImageButton style in App.xaml.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
